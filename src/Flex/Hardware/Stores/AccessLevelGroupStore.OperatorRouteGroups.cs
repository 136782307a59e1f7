/*
 * Lists the groups that the current operator can reach through explicit routes, as InternalGroups
 * entries that are all marked assignable. The query runs against the shared _context, filters by
 * the profile name in _operatorRights, and is evaluated asynchronously into a list.
 */
using Flex.API.Services;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Helpers;
using Flex.Hardware.Services;
using Flex.Hardware.Stores.Abstraction;
using Flex.Privileges.Enumerators;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.Hardware.Stores
{

    public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
    {



        private async Task<IEnumerable<InternalGroups>> GetOperatorRouteGroups()
        {
            // A group qualifies if a routing table row of an explicit route tied to the operator's
            // profile carries its key. If any such row carries the fixed GUID instead, every group
            // qualifies.
            return await _context.Groups
                // 确保您链接到实体但未更改它们的任何查询使用 AsNoTracking()以大幅度提高性能
                .AsNoTracking()
                .Where(g => (from rd in _context.RouteDefinitions
                             join rt in _context.RoutingTables on rd.RouteID equals rt.RouteID
                             where rd.FilterType == (int)RouteFilterType.Explicit
                                && _context.DRARAVANOperatorRoutes.Any(p =>
                                    p.OperatorProfileName == _operatorRights.ProfileName
                                    && p.RouteID == rd.RouteID)
                             select rt.UniqueKey)
                    .Any(p => p.Value == g.UniqueKey
                    || p.Value == new Guid("00000000-0000-0000-0000-00000000FFFF")))
                .Select(g => new InternalGroups
                {
                    // The security level takes bits 20 to 27 of RightsMask. For example, a mask of
                    // 3145728 divided by 1048576 gives 3, and 3 & 255 gives level 3.
                    UniqueKey = g.UniqueKey,
                    SecurityLevel = (SecurityLevel)(((g.RightsMask / 1048576) & 255)),
                    IsAssignable = true
                })
                .ToListAsync();
        }



    }
}
