/*
 * Declares the access level group operations as async calls, and each one returns a StoreResult
 * wrapping its value. Reads and writes of whole groups sit beside item operations keyed by a group
 * key. Two calls, Create and AddItems, carry a force flag for the items being added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Stores.Abstraction
{
    /// <summary>
    /// The access level groups, their items (through the vendors' item services) and the groups of a
    /// credential.
    /// </summary>
    public interface IAccessLevelGroupStore
    {
        Task<StoreResult<IEnumerable<AccessLevelGroup>>> GetAllAsync();

        Task<StoreResult<AccessLevelGroup>> GetAsync(Guid uniqueKey);

        /// <summary>
        /// Has the same name as the parameterless GetAllAsync but is narrowed to the groups held by
        /// one credential.
        /// </summary>
        Task<StoreResult<IEnumerable<AccessLevelGroup>>> GetAllAsync(Guid credentialKey);

        /// <summary>
        /// Takes the credential and the list of group keys to drop from it.
        /// </summary>
        Task<StoreResult<bool>> RemoveAccessLevelGroupsAsync(Guid credentialKey, List<Guid> groupKeys);

        Task<StoreResult<IEnumerable<AccessLevelGroupAvailableItem>>> GetAvailableItems();

        Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> GetItems(Guid groupKey);

        Task<StoreResult<AccessLevelGroup>> Delete(Guid groupKey);

        Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> AddItems(Guid groupKey, IEnumerable<AccessLevelGroupAddItem> items, bool force);

        Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> EditItems(Guid groupKey, IEnumerable<AccessLevelGroupAddItem> items);

        Task<StoreResult<IEnumerable<AccessLevelGroupItem>>> DeleteItems(Guid groupKey, IEnumerable<Guid> items);

        Task<StoreResult<AccessLevelGroup>> Create(CreateAccessLevelGroup level, bool force = false);

        Task<StoreResult<AccessLevelGroup>> Edit(Guid uniqueKey, EditAccessLevelGroup group);
    }
}
