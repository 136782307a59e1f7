/*
 * Returns the groups reachable through explicit-filter routes whose tenants belong to the current
 * operator profile, each marked assignable and given a security level taken from its rights mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Flex.API.Services;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Stores.Abstraction;
using Flex.Privileges.Enumerators;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Stores {

    public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover {

        private async Task<IEnumerable<InternalGroups>> GetTenantRouteGroups() {

            // Builds a single query with nested subqueries, so nothing runs until ToListAsync.
            var query = _context.Groups.AsNoTracking()
                            .Where(g => _context.RouteDefinitions
                                .Join(
                                    _context.RoutingTables,
                                    rd => rd.RouteID,
                                    rt => rt.RouteID,
                                    (rd, rt) => new { rd, rt })
                                .Where(t => t.rd.FilterType == (int)RouteFilterType.Explicit
                                    && _context.RouteTenants.Any(d => d.RouteID == t.rd.RouteID && _context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == _operatorRights.ProfileName).Select(p => p.OperatorTenant).Contains(d.TenantID.Value)))
                                .Select(t => t.rt.UniqueKey)
                                .Any(p => p.Value == g.UniqueKey || p.Value == new Guid("00000000-0000-0000-0000-00000000FFFF")));

            return await query
                        .Select(g => new InternalGroups {
                            UniqueKey = g.UniqueKey,
                            SecurityLevel = (SecurityLevel)(g.RightsMask / 0x100000 & 0xFF),
                            IsAssignable = true
                        }).ToListAsync();
        }

    }
}
