/*
 * Nested helper types for the service: a computed address for items to delete, a record of site,
 * controller, access level and source system, and Mercury-specific item subclasses that read and
 * write floor-group values in the inherited AdditionalData store of JSON tokens.
 */
using LinqKit;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges.Enumerators;
using System.Linq.Expressions;
using Flex.Hardware.DataObjects;
using Newtonsoft.Json.Linq;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    private partial record ItemsToDelete
    {
        /// <summary>
        /// A null IsElevator counts as a door; e.g. site 1, controller 2, id 5 gives "1.2.D5", or
        /// "1.2.E5" for an elevator.
        /// </summary>
        public string Address => IsElevator != true ? $"{SiteId}.{ControllerId}.D{DoorId}" : $"{SiteId}.{ControllerId}.E{DoorId}";
    }

    private record DownloadItem(
        int Site,
        int Controller,
        int AccessLevelId,
        int SourceSystem);

    private class MercuryAccessLevelGroupItem : AccessLevelGroupItem
    {
        public JToken? FloorGroupKey
        {
            // A missing key yields null rather than throwing; the setter adds the entry or
            // replaces an existing one under the same key.
            get => AdditionalData.TryGetValue("FloorGroupKey", out var token) ? token : null;
            set => AdditionalData["FloorGroupKey"] = value;
        }
        public JToken? FloorGroupDescription
        {
            get => AdditionalData.TryGetValue("FloorGroupDescription", out var token) ? token : null;
            set => AdditionalData["FloorGroupDescription"] = value;
        }
    }
    private class MercuryAccessLevelGroupAvailableItem : AccessLevelGroupAvailableItem
    {
        public JToken? FloorGroupKey
        {
            // Uses the same "FloorGroupKey" key as the group item class above.
            get => AdditionalData.TryGetValue("FloorGroupKey", out var token) ? token : null;
            set => AdditionalData["FloorGroupKey"] = value;
        }
    }
}
