/*
 * Serves access level group items for KONE destination operating panels (DOPs), wrapping a Mercury
 * item service for the door side and adding the KONE floor group for each panel. Reads find the
 * group's link row for this source system, take its level key, and join the KONE level rows to
 * DOPs and floor groups. Delete runs the Mercury delete first, then stages removal of the KONE
 * rows on the shared database context. Floor group changes go out as a command on the managed MQTT
 * client, and the audit is saved after that command is queued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Mqtt;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using Newtonsoft.Json.Linq;
using Flex.Hardware.Kone;
using Flex.Privileges.Enumerators;
using Audit = Flex.Audit;

namespace Flex.Hardware.Kone.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IFiltering _filtering;
    private readonly Gurock.SmartInspect.ISession _logger;
    private readonly Audit.IFlexAudit _audit;
    /// <summary>
    /// Door-side work for CannotAssign and Delete goes to this Mercury service, and its results are
    /// re-wrapped as elevator items.
    /// </summary>
    private readonly Flex.Hardware.Mercury.Services.AccessLevelGroupItemsService _mercuryService;
    private readonly MQTTnet.Extensions.ManagedClient.IManagedMqttClient _client;

    public AccessLevelGroupItemsService(Gurock.SmartInspect.ISession<AccessLevelGroupItemsService> logger, DraravanFusionModel context, IOperatorRightsStore operatorRights, IFiltering filtering, Audit.IFlexAudit audit, Mercury.Services.AccessLevelGroupItemsService mercuryService, MQTTnet.Extensions.ManagedClient.IManagedMqttClient client)
    {
        _logger = logger;
        _context = context;
        _operatorRights = operatorRights;
        _filtering = filtering;
        _audit = audit;
        _mercuryService = mercuryService;
        _client = client;
    }

    /// <summary>
    /// Sorts this service by its source system number.
    /// </summary>
    public int Order => Globals.SourceSystem;

    /// <summary>
    /// Throws on a null license; a missing KoneDops feature yields false, not an error.
    /// </summary>
    public bool LicenseCheck(Common.License.DRARAVANFusion license)
    {
        if (license is null)
            throw new ArgumentNullException(nameof(license));
        var feature = ((Common.License.License)license)["KoneDops"];
        return feature is not null && feature.AsBool;
    }

    /// <summary>
    /// The Mercury results are copied with an empty floor group, so these items always carry
    /// FloorGroupKey null and FloorGroupDescription "".
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
    {
        var mercuryCannotAssign = await _mercuryService.CannotAssign(items);
        return mercuryCannotAssign.Select(p => new ElevatorAccessLevelGroupItem()
        {
            Description = p.Description,
            UniqueKey = p.UniqueKey,
            CanAssign = p.CanAssign,
            FloorGroupKey = null,
            FloorGroupDescription = "",
            SecurityLevel = p.SecurityLevel,
        });
    }

    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        // The group's DOPs are the KONE level rows of its link (source system 12), joined to their
        // DOP by the packed DOP id that AddItems writes, and to their floor group if it exists.
        var level = (await _context.AccessLevelGroups.AsNoTracking()
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem))?.SSPAccessLevel;
        // The join rebuilds each DOP's packed id as 1<<24 | GroupId<<16 | FloorId<<8 | Id; for
        // group 2, floor 5, DOP 3 that is 16777216+131072+1280+3 = 16909571. The floor group join
        // is a left join, so panels without one are still returned.
        var query =
            from item in _context.KoneLevelFloorGroups
            join dop in _context.KoneDOPs on item.DOPId equals 16777216 | (dop.GroupId * 65536) | (dop.FloorId * 256) | dop.Id
            join floorGroup in _context.KoneFloorGroups on item.FloorGroupId equals
                floorGroup.Id into floorGroups
            from floorGroup in floorGroups.DefaultIfEmpty()
            where item.LevelKey == level
            orderby dop.Description
            select new { dop.GroupId, dop.FloorId, dop.Id, dop.Description, dop.UniqueKey, FloorGroupKey = (Guid?)floorGroup.UniqueKey, FloorGroupDescription = floorGroup.Name };

        // The (Guid?) cast in the query keeps a missing floor group as null; a missing name
        // becomes "". Address is group.floor.id, for example "2.5.3".
        return (await query.ToArrayAsync()).Select(p => new ElevatorAccessLevelGroupItem()
        {
            Address = $"{p.GroupId}.{p.FloorId}.{p.Id}",
            Type = Globals.KioskType,
            Description = p.Description,
            UniqueKey = p.UniqueKey,
            FloorGroupKey = p.FloorGroupKey,
            FloorGroupDescription = p.FloorGroupDescription ?? ""
        }).ToArray();
    }

    /// <summary>
    /// Runs the Mercury delete first; its returned items are the method's result.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        var deleted = await _mercuryService.Delete(accessLevelGroup);

        var level = (await _context.AccessLevelGroups.AsNoTracking()
            .FirstOrDefaultAsync(p => p.GroupID == accessLevelGroup.GroupId && p.SrcSystem == Globals.SourceSystem))?.SSPAccessLevel;
        var query =
             from p in _context.KoneLevelFloorGroups
             where p.LevelKey == level
             select p;

        // RemoveRange only marks these KONE level rows as deleted in the context; nothing in this
        // method saves them.
        _context.KoneLevelFloorGroups.RemoveRange(query);
        return deleted.Select(p =>
        {
            return new ElevatorAccessLevelGroupItem()
            {
                UniqueKey = p.UniqueKey,
                Description = p.Description,
                FloorGroupDescription = null,
                FloorGroupKey = null,
                SecurityLevel = p.SecurityLevel,
                CanAssign = p.CanAssign,
                KeyValues = p.KeyValues
            };
        }).ToArray();
    }

    /// <summary>
    /// Editing is not offered here; every call throws NotSupportedException.
    /// </summary>
    public Task<IEnumerable<AccessLevelGroupItem>> EditItems(Flex.API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<AccessLevelGroupAddItem> items)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Only items whose key matches a KONE DOP are checked; an empty input, or one with no DOP
    /// matches, returns no failures. Each matching item needs a FloorGroupKey that names an
    /// existing KONE floor group, otherwise it gets one failure carrying its UniqueKey.
    /// </summary>
    public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        using var method = _logger.TrackMethod(Level.Verbose, this, nameof(ValidateTimeSchedules));
        var doorKeys = items.Select(p => p.UniqueKey).ToArray();
        if (!doorKeys.Any())
            return Array.Empty<ValidationFailure>();
        var supportedItems = await _context.KoneDOPs.Where(p => doorKeys.Contains(p.UniqueKey)).ToArrayAsync();
        _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);
        if (!supportedItems.Any())
            return Array.Empty<ValidationFailure>();
        var floorGroups = await _context.KoneFloorGroups.Select(p => p.UniqueKey).ToArrayAsync();

        var result = new List<ValidationFailure>();
        foreach (var item in items.Where(p => supportedItems.Any(s => s.UniqueKey == p.UniqueKey)))
        {
            if (item.AdditionalData.TryGetValue("FloorGroupKey", out var floorGroupKey))
            {
                // Compares against every floor group key loaded above, so a key with no match
                // fails with the floor group and item keys attached.
                if (floorGroups.All(p => p != (Guid)floorGroupKey))
                {
                    var failure = new ValidationFailure("FloorGroupKey", $"Selected floor group is not available to '{Globals.KioskType}'");
                    failure.AdditionalData.Add("FloorGroupKey", floorGroupKey);
                    failure.AdditionalData.Add("UniqueKey", item.UniqueKey);
                    result.Add(failure);
                }
            }
            else
            {
                var failure = new ValidationFailure("FloorGroupKey", $"{Globals.KioskType} requires a floor group specified");
                failure.AdditionalData.Add("UniqueKey", item.UniqueKey);
                result.Add(failure);
            }
        }
        return result;
    }

    /// <summary>
    /// accessLevelKey is only logged; the command itself carries just the audit's correlation id,
    /// with Tag and Station set to 0.
    /// </summary>
    private async Task UpdateFloorGroup(Audit.IFlexAudit audit, Guid accessLevelKey)
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this, nameof(UpdateFloorGroup));
        _logger.LogGuid(Level.Debug, nameof(accessLevelKey), accessLevelKey);
        try
        {
            var message = new Commands.UpdateFloorGroup()
            {
                Tag = 0,
                Station = 0,
                CorrelationId = audit.CorrelationId
            };
            // The command is queued before the audit is saved, so if queueing throws, the audit
            // changes are not saved.
            await _client.EnqueueAsync(p => p.SendQueueMessage("oo.kone.cmds", message));
            await audit.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            // Logs and rethrows, leaving the caller to handle the failure.
            _logger.LogException(ex);
            throw;
        }
    }

    /// <summary>
    /// Both extra properties live in AdditionalData, so they travel with the base item's data. A
    /// getter returns null when its key is absent, and assigning null stores the key with a null
    /// value.
    /// </summary>
    private class ElevatorAccessLevelGroupItem : AccessLevelGroupItem
    {
        public JToken? FloorGroupKey
        {
            get => AdditionalData.TryGetValue("FloorGroupKey", out var result) ? result : null;
            set => AdditionalData["FloorGroupKey"] = value;
        }
        public JToken? FloorGroupDescription
        {
            get => AdditionalData.TryGetValue("FloorGroupDescription", out var result) ? result : null;
            set => AdditionalData["FloorGroupDescription"] = value;
        }
    }

    /// <summary>
    /// Holds only the floor group key, kept in AdditionalData like the item class above.
    /// </summary>
    private class ElevatorAccessLevelGroupAvailableItem : AccessLevelGroupAvailableItem
    {
        public JToken? FloorGroupKey
        {
            get => AdditionalData.TryGetValue("FloorGroupKey", out var result) ? result : null;
            set => AdditionalData["FloorGroupKey"] = value;
        }
    }

    /// <summary>
    /// Converting to int packs GroupNo, FloorNo and KioskNo into the same layout as the DOP ids
    /// that GetItems joins on.
    /// </summary>
    private record MapItem(int GroupNo, int FloorNo, int KioskNo, int? Site, int? Controller, int? Door, decimal? PackedAddress, Guid UniqueKey, Guid ParentKey, int? FloorGroupId, Guid? FloorGroupKey, string? FloorGroupDescription, SecurityLevel SecurityLevel, string Description)
    {
        public bool CanAssign { get; set; } = true;

        public static implicit operator int(MapItem value)
        {
            // Each field gets 8 bits under a 0x01 top byte; for 2, 5, 3 this gives 0x01020503.
            // FloorNo or KioskNo values above 255 would run into the next field.
            return (0x01 << 24) | (value.GroupNo << 16) | (value.FloorNo << 8) | value.KioskNo;
        }

        /// <summary>
        /// With group 2, floor 5, kiosk 3, site 1, controller 4 and door 7 this reads "2.5.3
        /// (1.4.D7)"; null parts print as empty text.
        /// </summary>
        public string Address => $"{GroupNo}.{FloorNo}.{KioskNo} ({Site}.{Controller}.D{Door})";
    }


    private partial record ItemsToDelete(int GroupNo,
         int FloorNo,
         int KioskNo,
         Guid UniqueKey,
         int KioskId,
         string Description,
         int? Site,
         int? Controller,
         int? Door,
         Guid? DoorKey,
         decimal? PackedAddress,
         SecurityLevel SecurityLevel)
    {
        /// <summary>
        /// Starts true for every new instance and can be changed after creation.
        /// </summary>
        public bool CanAssign { get; set; } = true;

        /// <summary>
        /// Same layout as MapItem.Address, with null site, controller or door printed as empty
        /// text.
        /// </summary>
        public string Address => $"{GroupNo}.{FloorNo}.{KioskNo} ({Site}.{Controller}.D{Door})";
    }
}
