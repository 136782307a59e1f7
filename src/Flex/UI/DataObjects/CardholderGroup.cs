/*
 * Carries a cardholder group's name, description, unique key and optional tenant number.
 */
using System;

namespace Flex.UI.DataObjects
{
	public class CardholderGroup
	{
	  public virtual string Description { get; set; }
	  public virtual string Name { get; set; }
	  public virtual Guid UniqueKey { get; set; }
	  public virtual int? TenantId { get; set; }
	}
}
