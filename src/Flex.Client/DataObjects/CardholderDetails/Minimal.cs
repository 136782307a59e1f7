/*
 * A minimal cardholder summary: names, company and type, plus credentials and cardholder groups as
 * Guid-to-text maps. CardholderKey starts as Guid.Empty.
 */
namespace Flex.Client.DataObjects.CardholderDetails;

public class Minimal
{
    public Guid CardholderKey { get; set; } = Guid.Empty;
    public string FirstName { get; set; } = null!;
    public string MiddleName { get; set; } = null!;
    public string LastName { get; set; } = null!;
    public int? CompanyId { get; set; }
    public int CardholderType { get; set; }
    public IDictionary<Guid, string> Credentials { get; set; } = null!;
    public IDictionary<Guid, string> CardholderGroups { get; set; } = null!;
}
