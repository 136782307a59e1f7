/*
 * Flat search-result shape for a cardholder: company number and name, contact and job fields, name
 * parts, optional key and tenant, plus lists of credentials and group names.
 */
using System;
using System.Collections.Generic;

namespace Flex.UI.DataObjects.Search
{
	public class Cardholder
	{
	  public virtual int Company { get; set; }
		public virtual string CompanyName { get; set; }
		public virtual string Department { get; set; }
	  public virtual string Email { get; set; }
	  public virtual string FirstName { get; set; }
		/// <summary>
		/// Starts as an empty list, so results can be filled by adding credentials without a null
		/// check; Groups below does the same for group names.
		/// </summary>
		public List<Credential> Credentials { get; set; } = new List<Credential>();
	  public virtual string LastName { get; set; }
		public virtual string Location { get; set; }
		public List<string> Groups { get; set; } = new List<string>();
		public virtual string MiddleName { get; set; }
		public virtual string Title { get; set; }
	  public virtual Guid? UniqueKey { get; set; }
	  public virtual int? TenantId { get; set; }
	  public virtual string WorkPhone { get; set; }
	}
}
