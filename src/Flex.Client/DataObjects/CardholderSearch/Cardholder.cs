/*
 * Search-result row for one cardholder, with its credentials and group names and read-only strings
 * built from them for display.
 */
namespace Flex.Client.DataObjects.CardholderSearch
{
	public class Cardholder
	{
		public virtual int Company { get; set; }
		public virtual string CompanyName { get; set; } = null!;
		public virtual string? Department { get; set; }
		public virtual string? Email { get; set; }
		public virtual string FirstName { get; set; } = null!;
		public virtual string LastName { get; set; } = null!;
		public virtual string? Location { get; set; }
		public virtual string? MiddleName { get; set; }
		public virtual string? Title { get; set; }
		public virtual Guid? UniqueKey { get; set; }
		public virtual string? WorkPhone { get; set; }
		public List<Credential> Credentials { get; set; } = new List<Credential>();
		public List<string> Groups { get; set; } = new List<string>();
		/// <summary>
		/// Joins each credential's raw CardNumber, not DisplayedCardNumber, with ", "; a null
		/// CardNumber adds an empty entry.
		/// </summary>
		public string CredentialStr => string.Join(", ", Credentials.Select(p => p.CardNumber));
		public string GroupStr => string.Join(", ", Groups);
		/// <summary>
		/// Only the end is trimmed, so "Ann" plus an empty last name gives "Ann", but an empty
		/// first name leaves a leading space.
		/// </summary>
		public string FullName => (FirstName + " " + LastName).TrimEnd();
		public string UrlName  {
			get
			{
				var name = FullName;
				// Both names null or empty gives " " trimmed to "", which falls through to the
				// fallback text.
				if (!String.IsNullOrEmpty(name))
				{
					return name;
				}
				return "Name Unavailable";
			}
		}
	}

}
