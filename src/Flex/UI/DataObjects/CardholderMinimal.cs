/*
 * Holds a cardholder's key, name parts, optional company number and type code, plus maps from Guid
 * keys to strings for credentials and groups.
 */
using System;
using System.Collections.Generic;

namespace Flex.UI.DataObjects
{
	public class CardholderMinimal
	{
	  public Guid CardholderKey { get; set; }

	  public string FirstName { get; set; }

	  public string MiddleName { get; set; }

	  public string LastName { get; set; }

	  public int? CompanyId { get; set; }

	  public int CardholderType { get; set; }

	  public IDictionary<Guid, string> Credentials { get; set; }

	  public IDictionary<Guid, string> CardholderGroups { get; set; }
	}
}
