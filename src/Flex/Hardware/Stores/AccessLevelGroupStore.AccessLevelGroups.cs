/*
 * Loads access level groups through a caller-supplied query, then decides for each whether the
 * current operator may assign it. Assignability starts from an explicit list that depends on
 * whether the caller is a tenant, an operator or neither, and is then narrowed by the Edit_Groups
 * right at each group's security level. Each group then gets its default time schedule key
 * resolved from its rights mask and has placeholder activation dates cleared. When asked, its
 * items are also loaded one group at a time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Data;
using Microsoft.Extensions.Localization;
using Microsoft.EntityFrameworkCore;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using System.Linq.Expressions;
using Flex.Localization;
using Flex.Hardware.DataObjects;
using AutoMapper;
using Flex.API;
using Flex.Hardware.Stores.Abstraction;
using Flex.API.DataObjects;
using Z.EntityFramework.Plus;
using Flex.API.Services;
using Flex.Privileges.Extensions;
using Flex.Privileges;
using Flex.Common;
using Flex.Hardware.Executors;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.Hardware.Stores;

public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
{
    public async Task<StoreResult<IEnumerable<AccessLevelGroup>>> AccessLevelGroups(Func<Task<List<AccessLevelGroup>>> accessLevels, bool includeItems = false)
    {
        var dbGroups = await accessLevels();
        // An empty result returns Failure with null data and a localized no-records message
        // instead of an empty success.
        if (!dbGroups.Any())
        {
            LocalizedString resource = _liquidLocalizer[Localize.NoRecordsFound, recordType => Localize.None];
            return new(StoreOperationResult.Failure, null, resource);
        }

        // Staying null means no list restricts assignment, so every group becomes assignable
        // below.
        IEnumerable<InternalGroups>? ssplists = default;

        if (await IsTenant())
        {
            ssplists = await OperatorExplicitGroups();
        }
        else if (await IsOperator())
        {
            ssplists = await TenantExplicitGroups();
        }
        else
        {
            var settings = await _settings.SettingsAsync();
            // Outside the tenant and operator cases, a list applies only when one of these
            // settings is true.
            if (settings.Segregation.UseTenentSSPLists == true || settings.UseOperatorSSPLists == true)
            {
                ssplists = await AssignableGroups();
            }
        }

        if (ssplists == null)
        {
            dbGroups.ForEach(p => p.CanAssign = true);
        }
        else
        {
            foreach (var item in ssplists)
            {
                var group = dbGroups.FirstOrDefault(p => p.UniqueKey == item.UniqueKey);
                // A group already marked false stays false, and groups without a list entry keep
                // their loaded value; for example, null with an assignable entry becomes true.
                if (group != null && group.CanAssign != false)
                {
                    group.CanAssign = item.IsAssignable;
                }
            }
        }

        var assignables = dbGroups.Where(p => p.CanAssign == true);
        foreach (var group in assignables)
        {
            // The required right is scaled by the group's own security level, so higher-level
            // groups can need a stronger right.
            var requiredUserRight = UserRights.Edit_Groups.ToSecurityLevel(securityLevel: group.SecurityLevel);
            if (!_operatorRights[requiredUserRight].HasPermission())
            {
                group.CanAssign = false;
            }
        }

        // Only schedules in set 0 are used, keyed by schedule number; a repeated number would make
        // ToDictionaryAsync throw.
        var schedules = await _context.TimeSchedules.AsNoTracking().Where(p => p.TimeScheduleSet == 0)
             .Select(p => new
             {
                 p.TimeScheduleSet,
                 p.TimeSchedule1,
                 p.UniqueKey,
                 p.Description
             })
              .ToDictionaryAsync(p => p.TimeSchedule1);

        foreach (var accessLevelGroup in dbGroups)
        {
            var rightsMask = (AccessLevelGroupRightsMask)accessLevelGroup.RightsMask;

            // If the mask's schedule number is not in set 0, DefaultTimeSchedule keeps its loaded
            // value.
            if (schedules.TryGetValue(rightsMask.DefaultTimeSchedule, out var schedule))
            {
                accessLevelGroup.DefaultTimeSchedule = schedule.UniqueKey;
            }

            if (accessLevelGroup.GroupType == Flex.API.DataObjects.Enumerations.AccessLevelType.Immediately)
            {
                accessLevelGroup.Activation = null;
                accessLevelGroup.Deactivation = null;
            }
            else
            {
                // The shared default date stands for "not set" and is turned into null.
                if (accessLevelGroup.Activation == Globals.DefaultDateTime)
                {
                    accessLevelGroup.Activation = null;
                }

                if (accessLevelGroup.Deactivation == Globals.DefaultDateTime)
                {
                    accessLevelGroup.Deactivation = null;
                }
            }

            if (!includeItems)
            {
                continue;
            }

            // Items are awaited one group after another, so the cost grows with the number of
            // groups.
            accessLevelGroup.Items = await _itemsExecutor.GetItems(accessLevelGroup);
        }

        return new(StoreOperationResult.Success, dbGroups);
    }
}
