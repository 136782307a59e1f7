// ReSharper disable HeapView.BoxingAllocation

using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Services
{
    /// <inheritdoc />
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        #region Public Methods

        /// <inheritdoc cref="IAccessLevelGroupItemsService.CannotAssign" />
        public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
        {
            using var _ = _logger.TrackMethod(Level.Verbose, this, "CannotAssign");

            // The array fixes the requested keys once so that the query's Contains check runs
            // against a single fixed set.
            var doorKeys = items.ToArray();

            // Doors whose PackedAddress appears as a DoorId in TKEKiosks or KoneDOPs are left out.
            // The level comes from the low four bits of DistributionMask and only the exact values
            // 8, 4 and 2 match, so a mask of 0x14 gives 4 (Employee) and 0x06 gives None.
            var doors = await _context.Doors.AsNoTracking()
                .Where(d => _context.TKEKiosks.All(p => p.DoorId != d.PackedAddress) &&
                            _context.KoneDOPs.All(p => p.DoorId != d.PackedAddress))
                .Where(d => doorKeys.Contains(d.UniqueKey))
                .Select(p => new AccessLevelGroupItem
                {
                    Type = p.Elevator ? Globals.ElevatorType : Globals.DoorType,
                    Address = p.Elevator
                        ? $"{p.Site}.{p.SSP}.E{p.DoorID}"
                        : $"{p.Site}.{p.SSP}.D{p.DoorID}",
                    Description = p.Description,
                    UniqueKey = p.UniqueKey,
                    ParentKey = p.ControllerRecord.UniqueKey,
                    SecurityLevel = (p.DistributionMask & 0xf) == 8
                        ? SecurityLevel.Visitor
                        : (p.DistributionMask & 0xf) == 4
                            ? SecurityLevel.Employee
                            : (p.DistributionMask & 0xf) == 2
                                ? SecurityLevel.Resident
                                : SecurityLevel.None,
                    CanAssign = true
                })
                .ToArrayAsync();

            // Every item still has CanAssign set to true here, so each one is checked against
            // operator rights.
            foreach (var p in doors.Where(p => p.CanAssign == true))
            {
                var right = UserRights.AccessUser.ToSecurityLevel(null, p.SecurityLevel);

                // If the operator lacks the access-user right for the item's security level, the
                // item is marked unassignable.
                if (!_operatorRights[right].HasPermission())
                    p.CanAssign = false;
            }

            var options = await _filtering.RetrieveOptionsAsync();

            // Because && binds tighter than ||, filtering applies when Operator is set, or when
            // both tenant flags are set.
            if (options.Operator || options.TenantsEnabled && options.TenantsFiltering)
            {
                var allowed = await _filtering.AllowedItemsAsync();

                foreach (var item in doors)
                {
                    // An item stays assignable only if the allowed list holds its own key or its
                    // controller's key.
                    if (allowed.All(p => p.UniqueKey != item.UniqueKey && p.UniqueKey != item.ParentKey))
                        item.CanAssign = false;
                }
            }

            // The doors that failed either check are returned.
            return doors.Where(p => p.CanAssign != true);
        }

        #endregion
    }
}
