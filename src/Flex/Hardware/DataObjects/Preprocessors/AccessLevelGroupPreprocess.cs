/*
 * Validates create, edit, delete and item add/edit/remove requests for access level groups before
 * they run, and reports problems as a list of ValidationFailure instead of throwing. Each public
 * On* method gathers failures from private Ensure* checks and returns them together, so one call
 * can report several problems at once. Group lookups match both GroupType.AccessLevelGroup and the
 * UniqueKey. The entity is then mapped with AutoMapper to read its SecurityLevel, which selects
 * the EditAccessLevelGroup right checked in the operator rights store. Item assignability and time
 * schedule rules are delegated to the injected AccessLevelGroupItemsExecutor.
 */
using AutoMapper;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Services;
using Flex.Authorization;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Services;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Group = Flex.EntityFrameworkCore.Group;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.DataObjects.Preprocessors
{
    /// <summary>
    /// Relies on the base class for the database context, the operator rights store and the Failure
    /// helper; only the logger, items executor and mapper are held here.
    /// </summary>
    public class AccessLevelGroupPreprocess : BasicPreprocess
    {
        private readonly ISession _logger;
        /// <summary>
        /// Reports which item keys the operator cannot assign, lists a group's current items and
        /// validates time schedules.
        /// </summary>
        private readonly AccessLevelGroupItemsExecutor _itemsExecutor;
        /// <summary>
        /// Turns Group entities into API AccessLevelGroup objects so that SecurityLevel can be read
        /// in its API form.
        /// </summary>
        private readonly IMapper _mapper;

        public AccessLevelGroupPreprocess(ISession<AccessLevelGroupPreprocess> logger, DraravanFusionModel context, ISettingsService settings,
            IOperatorRightsStore operatorRights,
            AccessLevelGroupItemsExecutor itemsExecutor,
            IMapper mapper) : base(context, settings, operatorRights)
        {
            _logger = logger;
            _itemsExecutor = itemsExecutor;
            _mapper = mapper;
        }

        /// <summary>
        /// Checks run in this order: group existence and edit right, then item assignability, then
        /// time schedules. All failures are merged, and a missing group does not stop the later
        /// item checks. Passing force as true skips only the assignability check.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnAddItems(Guid uniqueKey, IEnumerable<AccessLevelGroupAddItem> items, bool force)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnAddItems)))
            {

                List<ValidationFailure> result = new List<ValidationFailure>();
                result.SafeAddRange<ValidationFailure>(await EnsureGroupExists(uniqueKey));
                result.SafeAddRange<ValidationFailure>(await EnsureItemCanBeAssigned(items.Select(p => p.UniqueKey), force));

                result.SafeAddRange<ValidationFailure>(await EnsureTimeSchedules(items));

                return result;
            }
        }

        /// <summary>
        /// Makes the same checks as OnAddItems except that force is fixed to false, so item
        /// assignability is always checked on edit.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnEditItems(Guid uniqueKey, IEnumerable<AccessLevelGroupAddItem> items)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnEditItems)))
            {
                List<ValidationFailure> result = new List<ValidationFailure>();
                result.SafeAddRange<ValidationFailure>(await EnsureGroupExists(uniqueKey));
                result.SafeAddRange<ValidationFailure>(await EnsureItemCanBeAssigned(items.Select(p => p.UniqueKey), false));
                result.SafeAddRange<ValidationFailure>(await EnsureTimeSchedules(items));
                return result;
            }
        }

        /// <summary>
        /// The keys being removed go through the same assignability check as added ones, so an
        /// operator who cannot assign an item also cannot remove it from the group. No time
        /// schedule check is made here.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnDeleteItems(Guid uniqueKey, IEnumerable<Guid> items)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnDeleteItems)))
            {
                List<ValidationFailure> result = new List<ValidationFailure>();
                result.SafeAddRange<ValidationFailure>(await EnsureGroupExists(uniqueKey));
                result.SafeAddRange<ValidationFailure>(await EnsureItemCanBeAssigned(items, false));

                return result;
            }
        }

        /// <summary>
        /// No existing group is looked up. Instead, the name must be unused among access level
        /// groups and any requested security level must be within the operator's rights. force
        /// again skips only the item assignability check.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnCreate(CreateAccessLevelGroup level, bool force)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnCreate)))
            {

                List<ValidationFailure> result = new List<ValidationFailure>();
                // EnsureSameNameDoesNotExist returns null when the name is free, and
                // EnsureGroupSecurityLevel returns null when no level is requested.
                result.SafeAdd<ValidationFailure>(await EnsureSameNameDoesNotExist(level));
                result.SafeAdd<ValidationFailure>(EnsureGroupSecurityLevel(level));
                result.SafeAddRange<ValidationFailure>(await EnsureItemCanBeAssigned(level.Items.Select(p => p.UniqueKey), force));
                result.SafeAddRange<ValidationFailure>(await EnsureTimeSchedules(level.Items));

                return result;
            }
        }

        public async Task<IEnumerable<ValidationFailure>> OnDelete(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnDelete)))
            {

                List<ValidationFailure> result = new List<ValidationFailure>();

                // A missing group ends validation at once, because the rights and item checks
                // below need the mapped group.
                Group group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == (int)GroupType.AccessLevelGroup && p.UniqueKey == uniqueKey);

                if (group == null)
                {
                    result.Add(Failure("uniqueKey", $"Access level group does not exist [{uniqueKey}]"));
                    return result;
                }

                AccessLevelGroup mapped = _mapper.Map<AccessLevelGroup>(group);

                // The base EditAccessLevelGroup right becomes the variant for this group's
                // security level. Lacking it is reported, but the deletability check still runs.
                UserRights action = UserRights.EditAccessLevelGroup.ToSecurityLevel(null, mapped.SecurityLevel);
                IRightsDetail detail = _operatorRights[action];

                if (!detail.HasPermission())
                {
                    result.Add(Failure("uniqueKey", $"Operator can not make any changes to the access level group due to its security level [{mapped.SecurityLevel}]"));
                }

                // Adds one failure per existing item the operator cannot assign, so a group
                // holding items outside the operator's rights cannot be deleted.
                result.SafeAddRange<ValidationFailure>(await EnsureGroupCanBeDeleted(mapped));

                return result;
            }
        }

        public async Task<IEnumerable<ValidationFailure>> OnEdit(Guid uniqueKey, EditAccessLevelGroup source)
        {

            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnEdit)))
            {

                List<ValidationFailure> result = new List<ValidationFailure>();

                // Uses the same lookup and rights check as OnDelete, and also ends early when the
                // group is missing.
                Group group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == (int)GroupType.AccessLevelGroup && p.UniqueKey == uniqueKey);

                if (group == null)
                {
                    result.Add(Failure("uniqueKey", $"Access level group does not exist [{uniqueKey}]"));
                    return result;
                }

                AccessLevelGroup mapped = _mapper.Map<AccessLevelGroup>(group);

                UserRights action = UserRights.EditAccessLevelGroup.ToSecurityLevel(null, mapped.SecurityLevel);
                IRightsDetail detail = _operatorRights[action];

                if (!detail.HasPermission())
                {
                    result.Add(Failure("uniqueKey", $"Operator can not make any changes to the access level group due to its security level [{mapped.SecurityLevel}]"));
                }

                // A null or empty name means the name is not being changed, so no uniqueness check
                // runs.
                if (!string.IsNullOrEmpty(source.Name))
                {

                    // The query spans groups of every GroupType and excludes only this group by
                    // GroupID, so keeping the group's current name does not fail.
                    bool exists = await _context.Groups.AnyAsync(p => p.GroupName == source.Name && p.GroupID != group.GroupID);

                    if (exists)
                    {
                        result.Add(Failure("Name", $"A group name with '{source.Name}' already exists."));
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Unlike OnDelete and OnEdit, a permission failure here is keyed to SecurityLevel and
        /// carries the group's UniqueKey in AdditionalData, so callers can tell which group it
        /// concerns.
        /// </summary>
        private async Task<IEnumerable<ValidationFailure>> EnsureGroupExists(Guid uniqueKey)
        {
            List<ValidationFailure> result = new List<ValidationFailure>();

            Group group = await _context.Groups.FirstOrDefaultAsync(p => p.GroupType == (int)GroupType.AccessLevelGroup && p.UniqueKey == uniqueKey);

            if (group == null)
            {
                result.Add(Failure("uniqueKey", $"Access level group does not exist [{uniqueKey}]"));
                return result;
            }

            AccessLevelGroup mapped = _mapper.Map<AccessLevelGroup>(group);

            UserRights action = UserRights.EditAccessLevelGroup.ToSecurityLevel(null, mapped.SecurityLevel);
            IRightsDetail detail = _operatorRights[action];

            if (!detail.HasPermission())
            {
                ValidationFailure failure = Failure("SecurityLevel", $"Operator can not make any changes to the access level group due to its security level [{mapped.SecurityLevel}]");
                failure.AdditionalData.Add("UniqueKey", uniqueKey);
                result.Add(failure);
            }
            return result;
        }

        private async Task<IEnumerable<ValidationFailure>> EnsureGroupCanBeDeleted(AccessLevelGroup group)
        {
            List<ValidationFailure> result = new List<ValidationFailure>();

            IEnumerable<AccessLevelGroupItem> items = await _itemsExecutor.GetItems(group);

            // Any CanAssign value other than true yields a failure naming the item type and key,
            // with the key also placed in AdditionalData.
            IEnumerable<AccessLevelGroupItem> cannotAssign = items.Where(p => p.CanAssign != true);

            foreach (AccessLevelGroupItem item in cannotAssign)
            {
                var failure = Failure("Items", $"Operator [{_operatorRights.Username}] cannot remove [{item.Type} - {item.UniqueKey}]");
                failure.AdditionalData.Add("UniqueKey", item.UniqueKey);
                result.Add(failure);
            }

            return result;
        }

        private async Task<IEnumerable<ValidationFailure>> EnsureItemCanBeAssigned(IEnumerable<Guid> items, bool force)
        {
            List<ValidationFailure> result = new List<ValidationFailure>();
            // With force set, an empty list is returned without querying the executor. Otherwise
            // there is one failure per key that the executor reports as unassignable.
            if (force)
            {
                return result;
            }

            IEnumerable<AccessLevelGroupItem> cannotAssign = await _itemsExecutor.CannotAssign(items);

            foreach (AccessLevelGroupItem item in cannotAssign)
            {
                var failure = Failure("Items", $"Operator [{_operatorRights.Username}] cannot assign [{item.Type} - {item.UniqueKey}]");
                failure.AdditionalData.Add("UniqueKey", item.UniqueKey);
                result.Add(failure);
            }

            return result;
        }

        /// <summary>
        /// Returns the executor's task directly, so its failures pass through unchanged.
        /// </summary>
        private Task<IEnumerable<ValidationFailure>> EnsureTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
        {
            return _itemsExecutor.ValidateTimeSchedules(items);
        }

        /// <summary>
        /// Compares names among access level groups while ignoring the group that has the given
        /// UniqueKey.
        /// </summary>
        private async Task<ValidationFailure> EnsureSameNameDoesNotExist(Guid uniqueKey, CreateAccessLevelGroup group)
        {
            bool result = await _context.Groups.AnyAsync(p => p.GroupName == group.Name && p.GroupType == (int)GroupType.AccessLevelGroup && p.UniqueKey != uniqueKey);
            if (result)
            {
                return Failure("Name", $"An access level group already exists with the same name [{group.Name}]");
            }
            return null;
        }

        /// <summary>
        /// A name clash is checked only among access level groups. For example, a group of another
        /// type with the same name does not make creation fail.
        /// </summary>
        private async Task<ValidationFailure> EnsureSameNameDoesNotExist(CreateAccessLevelGroup group)
        {
            bool result = await _context.Groups.AnyAsync(p => p.GroupName == group.Name && p.GroupType == (int)GroupType.AccessLevelGroup);
            if (result)
            {
                return Failure("Name", $"An access level group already exists with the same name [{group.Name}]");
            }
            return null;
        }

        private ValidationFailure EnsureGroupSecurityLevel(CreateAccessLevelGroup group)
        {
            // With no requested SecurityLevel there is nothing to check. Otherwise the
            // EditAccessLevelGroup right for that level must be granted.
            if (!group.SecurityLevel.HasValue)
            {
                return null;
            }

            UserRights action = UserRights.EditAccessLevelGroup.ToSecurityLevel(null, group.SecurityLevel.Value);
            IRightsDetail detail = _operatorRights[action];

            if (!detail.HasPermission())
            {
                return Failure("SecurityLevel", $"Operator can not create an access level group with the supplied security level. [{group.SecurityLevel}]");
            }

            return null;
        }
    }
}
