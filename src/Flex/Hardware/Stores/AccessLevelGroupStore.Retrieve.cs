/*
 * Runs a caller-supplied query for one access level group or a list of them, fills in computed
 * fields on each result, and wraps the outcome in a StoreResult. Both methods pick the
 * assignable-group list the same way: operator explicit groups, else tenant explicit groups, else
 * settings-driven assignable groups, else none. Each group's CanAssign comes from that list and is
 * then forced to false when the operator lacks access level group rights. The default time
 * schedule number in the rights mask becomes a schedule unique key, and daily groups lose their
 * activation window. The single-record path always loads items, while the list path loads them
 * only on request.
 */
using AutoMapper;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Enumerations;
using Flex.API.Services;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Z.EntityFramework.Plus;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Flex.Mqtt;
using System.Diagnostics.CodeAnalysis;
using Flex.API.DataObjects.Settings;
using System.Linq.Expressions;
using LinqKit;
using Microsoft.Extensions.DependencyInjection;
using CodexMicroORM.Core.Collections;
using System.ComponentModel.DataAnnotations;
using FluentValidation;
using Flex.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Stores
{
    public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
    {
        /// <summary>
        /// Awaits the query delegate, then decorates the single group it returns; the caller owns
        /// how the group is looked up.
        /// </summary>
        public async Task<StoreResult<AccessLevelGroup>> RetrieveByUniqueKey(Func<Task<AccessLevelGroup>> accessLevel)
        {
            AccessLevelGroup result = await accessLevel();

            // A null result ends here with NoRecordsFound and a localized message, so no items or
            // schedules are loaded.
            if (result is null)
            {
                LocalizedString message = _liquidLocalizer[Localize.RecordTypeNotFound, (recordType => Localize.AccessLevel)]!;
                return new StoreResult<AccessLevelGroup>(StoreOperationResult.NoRecordsFound, null, message);
            }

            // Left null when no branch applies, which makes the group assignable below.
            IEnumerable<InternalGroups> assignableGroups = null;

            if (await ViewAccessAssignable())
            {
                assignableGroups = await OperatorExplicitGroups();
            }
            else if (await ViewAccessTenantAssignable())
            {
                assignableGroups = await TenantExplicitGroups();
            }
            else
            {
                Settings settings = await _settings.SettingsAsync();
                if (settings.Segregation.UseTenentSSPLists == true || settings.UseOperatorSSPLists == true)
                {
                    assignableGroups = await AssignableGroups();
                }
            }

            if (assignableGroups is null)
            {
                result.CanAssign = true;
            }
            else
            {
                // Only entries whose UniqueKey matches this group affect it; if none match,
                // CanAssign keeps the value the query loaded.
                foreach (var assignableGroup in assignableGroups)
                {
                    // The != false check makes a false sticky: entries (key, false) then (key,
                    // true) leave CanAssign false.
                    if (assignableGroup.UniqueKey == result.UniqueKey && result.CanAssign != false)
                    {
                        result.CanAssign = assignableGroup.IsAssignable;
                    }
                }
            }

            // Rights are resolved at this group's own security level, so a missing right overrides
            // any assignable value set above.
            var rights = _operatorRights[UserRights.AccessLevelGroups.ToSecurityLevel(null, result.SecurityLevel)];
            if (!rights.HasPermission())
            {
                result.CanAssign = false;
            }

            // Only schedules in set 0 are read, keyed by TimeSchedule1; ToDictionaryAsync throws
            // if two rows share that number.
            var schedules = await _context.TimeSchedules.AsNoTracking().Where(p => p.TimeScheduleSet == 0).Select(p => new { p.TimeScheduleSet, p.TimeSchedule1, p.UniqueKey, p.Description }).ToDictionaryAsync(p => p.TimeSchedule1, p => p, default);
            var mask = (AccessLevelGroupRightsMask)result.RightsMask;

            // If the mask's schedule number has no match in set 0, DefaultTimeSchedule keeps its
            // loaded value.
            if (schedules.TryGetValue(mask.DefaultTimeSchedule, out var schedule))
            {
                result.DefaultTimeSchedule = schedule.UniqueKey;
            }

            if (result.GroupType == AccessLevelType.Daily)
            {
                result.Activation = null;
                result.Deactivation = null;
            }
            else
            {
                // For non-daily groups, the default date value is treated as no date and returned
                // as null.
                if (result.Activation is null || result.Activation == Globals.DefaultDateTime)
                {
                    result.Activation = null;
                }

                if (result.Deactivation is null || result.Deactivation == Globals.DefaultDateTime)
                {
                    result.Deactivation = null;
                }
            }

            // Items are attached after all other fields are set, so the item query sees the
            // decorated group.
            IEnumerable<AccessLevelGroupItem> items = await _itemsExecutor.GetItems(result);
            result.Items = items;

            return new StoreResult<AccessLevelGroup>(StoreOperationResult.Success, result);
        }

        /// <summary>
        /// Same decoration as RetrieveByUniqueKey, applied to every group in the list; items are
        /// added only when includeItems is true.
        /// </summary>
        public async Task<StoreResult<IEnumerable<AccessLevelGroup>>> RetrieveByCriteria(Func<Task<List<AccessLevelGroup>>> accessLevels, bool includeItems = false)
        {
            List<AccessLevelGroup> results = await accessLevels();

            // Only a null list is reported as NoRecordsFound; an empty list falls through and
            // returns Success with no groups.
            if (results is null)
            {
                LocalizedString message = _liquidLocalizer[Localize.RecordTypeNotFound, (recordType => Localize.AccessLevel)]!;
                return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.NoRecordsFound, null, message);
            }

            IEnumerable<InternalGroups> assignableGroups = null;

            if (await ViewAccessAssignable())
            {
                assignableGroups = await OperatorExplicitGroups();
            }
            else if (await ViewAccessTenantAssignable())
            {
                assignableGroups = await TenantExplicitGroups();
            }
            else
            {
                Settings settings = await _settings.SettingsAsync();
                if (settings.Segregation.UseTenentSSPLists == true || settings.UseOperatorSSPLists == true)
                {
                    assignableGroups = await AssignableGroups();
                }
            }

            // For an empty list the schedule query is skipped and schedules stays null, which is
            // never read because the loop below does not run.
            var schedules = results.Count > 0
                ? await _context.TimeSchedules.AsNoTracking().Where(p => p.TimeScheduleSet == 0).Select(p => new { p.TimeScheduleSet, p.TimeSchedule1, p.UniqueKey, p.Description }).ToDictionaryAsync(p => p.TimeSchedule1, p => p, default)
                : null;

            foreach (AccessLevelGroup result in results)
            {
                if (assignableGroups is null)
                {
                    result.CanAssign = true;
                }
                else
                {
                    foreach (var assignableGroup in assignableGroups)
                    {
                        if (assignableGroup.UniqueKey == result.UniqueKey && result.CanAssign != false)
                        {
                            result.CanAssign = assignableGroup.IsAssignable;
                        }
                    }
                }

                // Unlike the single-record path, rights are resolved without the group's security
                // level, so the same check applies to every group.
                var rights = _operatorRights[UserRights.AccessLevelGroups.ToSecurityLevel()];
                if (!rights.HasPermission())
                {
                    result.CanAssign = false;
                }

                var mask = (AccessLevelGroupRightsMask)result.RightsMask;

                if (schedules.TryGetValue(mask.DefaultTimeSchedule, out var schedule))
                {
                    result.DefaultTimeSchedule = schedule.UniqueKey;
                }

                // Here only daily groups are changed; default activation dates on other groups are
                // returned as loaded.
                if (result.GroupType == AccessLevelType.Daily)
                {
                    result.Activation = null;
                    result.Deactivation = null;
                }

                // Items are loaded one group at a time, so each requested group costs a separate
                // call to the items executor.
                if (includeItems && _itemsExecutor is not null)
                {
                    var items = (await _itemsExecutor.GetItems(result)).Cast<object>();
                    result.Items = items;
                }
            }

            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Success, results);
        }
    }
}
