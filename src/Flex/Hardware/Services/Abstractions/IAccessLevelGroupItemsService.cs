/*
 * Contract for a provider of access level group items. It gates itself on a license check, lists a
 * group's items and the available ones, adds, edits and deletes items or all of a group's items,
 * and validates time schedules. An integer Order is exposed alongside.
 */
using Flex.API.DataObjects;
using Flex.API.Stores;
using Flex.Common.Stores;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Z.EntityFramework.Plus;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.License;
using Microsoft.Extensions.DependencyInjection;
using static Flex.Common.Stores.StoreResult;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Services.Abstractions
{
    public interface IAccessLevelGroupItemsService
    {
        int Order { get; }

        bool LicenseCheck(DRARAVANFusion license);

        /// <summary>
        /// Takes bare item keys with no group, and answers with the items among them that cannot be
        /// assigned.
        /// </summary>
        Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items);

        Task<IEnumerable<AccessLevelGroupItem>> GetItems(AccessLevelGroup accessLevelGroup);

        Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems();

        /// <summary>
        /// Only adding accepts the force flag; editing and deleting have no such override.
        /// </summary>
        Task<IEnumerable<AccessLevelGroupItem>> AddItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items, bool force);

        Task<IEnumerable<AccessLevelGroupItem>> Delete(AccessLevelGroup accessLevelGroup);

        Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(AccessLevelGroup accessLevelGroup, IEnumerable<Guid> items);

        Task<IEnumerable<AccessLevelGroupItem>> EditItems(AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items);

        /// <summary>
        /// Problems come back as a sequence of ValidationFailure values rather than as a single
        /// result.
        /// </summary>
        Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items);
    }
}
