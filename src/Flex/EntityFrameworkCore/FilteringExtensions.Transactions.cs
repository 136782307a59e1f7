/*
 * Narrows a queryable of FlexV2Transaction rows to the ones a profile may see. The predicate
 * depends on the source system and on whether the filtered service has explicit filtering enabled.
 * With explicit filtering, a row must have a hardware unique key found in at least one of the
 * service's seven collections. In the default branch, the packed-address tenant check must also
 * pass. Each branch adds a Where to the incoming query, so callers can keep chaining.
 */
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Services.Abstractions;
using System.Linq;

namespace Flex.EntityFrameworkCore
{
    public static partial class FilteringExtensions
    {
        public static IQueryable<FlexV2Transaction> ApplyFiltering(this IQueryable<FlexV2Transaction> self, ITreeBuilderFilteredService filteredService, string profileName, SourceSystem sourceSystem = SourceSystem.Mercury)
        {
            // A null or empty profile name returns the query unchanged and skips even the
            // source-system match.
            if (string.IsNullOrEmpty(profileName))
            {
                return self;
            }

            switch (sourceSystem)
            {
                // Isonas and Engage rows are matched by source system and, when explicit filtering
                // is on, by key, but never by packed address.
                case SourceSystem.Isonas:
                case SourceSystem.Engage:
                    if (!filteredService.ExplicitFilteringEnabled)
                    {
                        return self.Where(p => p.SrcSystem == (int)sourceSystem);
                    }
                    // A row passes if its key appears in any one of the seven collections; for
                    // example, a key found only in Readers still qualifies.
                    return self.Where(p =>
                        p.SrcSystem == (int)sourceSystem &&
                        ((filteredService.Doors.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Inputs.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Outputs.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Readers.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.MonitorPointGroups.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.SubControllers.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Controllers.Contains(p.HdwUniqueKey.Value))));
                // Every other source system, including the default Mercury, also needs
                // FlexV2FilterTenantByPackedAddress to return true for the row's packed address
                // and the profile name.
                default:
                    if (!filteredService.ExplicitFilteringEnabled)
                    {
                        return self.Where(p => p.SrcSystem == (int)sourceSystem && BaseDraravanFusionModel.FlexV2FilterTenantByPackedAddress(p.PackedAddress, profileName) == true);
                    }
                    return self.Where(p =>
                        p.SrcSystem == (int)sourceSystem &&
                        ((filteredService.Doors.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Inputs.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Outputs.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Readers.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.MonitorPointGroups.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.SubControllers.Contains(p.HdwUniqueKey.Value)) ||
                        (filteredService.Controllers.Contains(p.HdwUniqueKey.Value))) &&
                    BaseDraravanFusionModel.FlexV2FilterTenantByPackedAddress(p.PackedAddress, profileName) == true);
            }
        }
    }
}
