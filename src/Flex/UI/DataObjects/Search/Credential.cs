/*
 * Search-result shape for one credential. Every member is nullable, so a field that is never set
 * reads as null instead of zero, false or DateTime.MinValue.
 */
using System;

namespace Flex.UI.DataObjects.Search
{
	public class Credential
	{
	  public virtual DateTime? Activation { get; set; }
	  public virtual bool? Active { get; set; }
	  public virtual ulong? CardNumber { get; set; }
	  public virtual int? CardType { get; set; }
	  public virtual DateTime? Expiration { get; set; }
	  public virtual int? FacilityCode { get; set; }
	  public virtual string GsaCredential { get; set; }
	  public virtual ulong? HotStamp { get; set; }
	  public virtual int? Mode { get; set; }
	  public virtual Guid? UniqueKey { get; set; }
	}
}
