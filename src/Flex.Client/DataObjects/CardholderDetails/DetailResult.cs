/*
 * Collects a cardholder with its company, groups and credentials. The two Guid-keyed access maps
 * start empty, while the other members start as null!.
 */
using Flex.Client.DataObjects.Hardware;
using Flex.Shared.DataObjects;

namespace Flex.Client.DataObjects.CardholderDetails;

public class DetailResult
{
    public Cardholder Cardholder { get; set; } = null!;
    public Company Company { get; set; } = null!;
    public List<PersonnelGroup> PersonnelGroups { get; set; } = null!;
    public List<Credential> Credentials { get; set; } = null!;
    public Dictionary<Guid, List<AccessLevelGroup>> AccessLevelGroups { get; set; } = new();
    public Dictionary<Guid, CredentialAccessLevelDetails> AccessLevels { get; set; } = new();
}
