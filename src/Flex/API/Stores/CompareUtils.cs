using Flex.API.DataObjects;
using Flex.EntityFrameworkCore;

namespace Flex.API.Stores;

/// <summary>
/// Tells whether an incoming data object would change its stored record.
/// </summary>
internal static class CompareUtils
{
    /// <summary>
    /// True when the group's name, description and tenant are those of the record.
    /// </summary>
    public static bool CompareCardholderGroups(CardholderGroup cardholderGroup, Group record) =>
        record != null
        && cardholderGroup.Name == record.GroupName
        && cardholderGroup.Description == record.GroupDescription
        && cardholderGroup.TenantId == record.GroupRestrictions;
}
