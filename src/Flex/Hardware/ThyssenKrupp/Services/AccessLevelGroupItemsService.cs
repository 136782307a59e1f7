/*
 * Manages which elevator kiosks belong to access level groups, using the TKE kiosk, call floor,
 * floor group and kiosk access level tables in the EF Core context. The read methods join kiosks
 * to call floors or to kiosk access level rows and project them into access level group items.
 * Each item gets a dotted address built from kiosk numbers and carries the floor group key and
 * description in AdditionalData. The two delete paths open an audit context and begin a database
 * transaction, batch delete kiosk access level rows, then pass kiosk keys to the Mercury service
 * before commit and audit save. Validation checks that each kiosk item being added names a floor
 * group that exists, and private nested types expose AdditionalData entries as typed properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.License;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Hardware.ThyssenKrupp.Commands;
using Flex.Mqtt;
using Flex.Privileges.Enumerators;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using MQTTnet;
using MQTTnet.Extensions.ManagedClient;
using Newtonsoft.Json.Linq;
using AccessLevelGroupItemsServiceMercury = Flex.Hardware.Mercury.Services.AccessLevelGroupItemsService;

namespace Flex.Hardware.ThyssenKrupp.Services;

/// <summary>
/// ThyssenKrupp implementation of the access level group item service. Every query goes to the TKE
/// tables of the shared context, and each delete path also hands kiosk keys to the Mercury service.
/// </summary>
public class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    /// <summary>
    /// Supplies the TKE tables, and its Database property is used to open the transactions in both
    /// delete paths.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IFiltering _filtering;
    private readonly ISession _logger;
    private readonly IFlexAudit _audit;
    /// <summary>
    /// Called with kiosk keys after the local batch delete and before the transaction commits, in
    /// both Delete and DeleteItems.
    /// </summary>
    private readonly AccessLevelGroupItemsServiceMercury _mercuryService;
    /// <summary>
    /// Used only by UpdateFloorGroup, to queue a command message on the "oo.tke.cmds" topic.
    /// </summary>
    private readonly IManagedMqttClient _client;

    public AccessLevelGroupItemsService(ISession<AccessLevelGroupItemsService> logger, DraravanFusionModel context, IOperatorRightsStore operatorRights, IFiltering filtering, IFlexAudit audit, AccessLevelGroupItemsServiceMercury mercuryService, IManagedMqttClient client)
    {
        _logger = logger;
        _context = context;
        _operatorRights = operatorRights;
        _filtering = filtering;
        _audit = audit;
        _mercuryService = mercuryService;
        _client = client;
    }

    public int Order => Globals.SourceSystem;

    /// <summary>
    /// Returns true only when the license has a "Thyssenkrupp" entry whose AsBool is true. A
    /// missing entry fails the property pattern and gives false, while a null license throws.
    /// </summary>
    public bool LicenseCheck(DRARAVANFusion license)
    {
        if (license is null)
        {
            throw new ArgumentNullException(nameof(license));
        }

        return license["Thyssenkrupp"] is {AsBool: true};
    }

    /// <summary>
    /// Builds one item per kiosk and call floor pair, then keeps only pairs whose kiosk key is in
    /// items. A kiosk with three call floor rows therefore appears three times, and a kiosk with no
    /// call floor rows does not appear (inner join).
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
    {
        using (_logger.TrackMethod(Level.Debug, this))
        {
            // All floor group keys are loaded up front so that a call floor's FloorKey can be
            // tested for membership. A key not found in this list is reported as Guid.Empty in
            // FloorGroupKey.
            var floorGroups = await _context.TKEFloorGroups.Select(x => x.UniqueKey).ToArrayAsync();
            var values = await _context.TKEKiosks.Join(
                                                       _context.TKEKioskCallFloors,
                                                       x => x.UniqueKey,
                                                       x => x.KioskKey,
                                                       (kiosk, floor) => new AccessLevelGroupItem
                                                       {
                                                           UniqueKey = kiosk.UniqueKey,
                                                           Address = $"{kiosk.GroupNo}.{kiosk.FloorNo}.{kiosk.KioskNo}.{kiosk.Location}",
                                                           Description = kiosk.Description,
                                                           AdditionalData = new()
                                                           {
                                                               {"FloorGroupKey", floorGroups.Contains(floor.FloorKey) ? floor.FloorKey : Guid.Empty},
                                                               {"FloorGroupDescription", floor.Floor.Description ?? ""}
                                                           }
                                                       }).Where(p => items.Contains(p.UniqueKey))
                             .ToArrayAsync();
            _logger.LogArray(Level.Debug,"Items", values);
            return values;
        }
    }

    /// <summary>
    /// Returns an empty list unless the group's SecurityLevels is exactly SecurityLevel.All.
    /// Otherwise it lists the kiosks linked to this group through kiosk access level rows, capped
    /// at Globals.MaxRecords.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        using (_logger.TrackMethod(Level.Debug, this))
        {
            _logger.LogSerialized("accessLevelGroup", accessLevelGroup);

            // no one has access beyond a defined DE DED
            if (accessLevelGroup.SecurityLevels != SecurityLevel.All)
            {
                _logger.LogMessage("Limiting DED's beyond defined values");
                return Array.Empty<AccessLevelGroupItem>();
            }

            var accessLevelGroupKey = accessLevelGroup.UniqueKey;
            var floorGroups = await _context.TKEFloorGroups.Select(x => x.UniqueKey).ToArrayAsync();
            var groups = from level in _context.TKEKioskAccessLevels.Where(p => p.AccessLevelKey == accessLevelGroupKey)
                join kiosk in _context.TKEKiosks on level.KioskKey equals kiosk.UniqueKey
                select new AccessLevelGroupItem
                {
                    UniqueKey = kiosk.UniqueKey,
                    Address = $"{kiosk.GroupNo}.{kiosk.FloorNo}.{kiosk.KioskNo}.{kiosk.Location}",
                    Description = kiosk.Description,
                    AdditionalData = new()
                    {
                        {"FloorGroupKey", floorGroups.Contains(level.FloorGroupKey) ? level.FloorGroupKey : Guid.Empty},
                        {"FloorGroupDescription", level.FloorGroup!.Description ?? string.Empty}
                    }
                };
            var values = await groups.Take(Globals.MaxRecords).ToArrayAsync();
            _logger.LogArray(Level.Debug,"Items", values);
            return values;
        }
    }

    /// <summary>
    /// Lists every kiosk and call floor pair as an assignable item, taking FloorKey directly
    /// without checking the floor group table. Take runs before OrderBy, so the cap applies to the
    /// unsorted join and only the capped rows are then sorted by address.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupAvailableItem>> AvailableItems()
    {
        using (_logger.TrackMethod(Level.Debug, this))
        {
           var values = await _context.TKEKiosks.Join(
                                                       _context.TKEKioskCallFloors,
                                                       x => x.UniqueKey,
                                                       x => x.KioskKey,
                                                       (kiosk, floor) => new ElevatorAccessLevelGroupAvailableItem
                                                       {
                                                           Address = $"{kiosk.GroupNo}.{kiosk.FloorNo}.{kiosk.KioskNo}.{kiosk.Location}",
                                                           UniqueKey = kiosk.UniqueKey,
                                                           FloorGroupKey = floor.FloorKey
                                                       }
                                                   ).Take(Globals.MaxRecords)
                                  .OrderBy(p => p.Address)
                                  .ToArrayAsync();
            _logger.LogArray(Level.Debug,"Items", values);
            return values;
        }
    }

    /// <summary>
    /// Removes every kiosk from the given group and returns descriptions of the removed entries. In
    /// those returned items, FloorGroupKey and FloorGroupDescription are filled from the kiosk's
    /// own key and description.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(API.DataObjects.AccessLevelGroup accessLevelGroup)
    {
        using (_logger.TrackMethod(Level.Debug, this))
        {
            using (var audit = _audit.CreateNewContext("Delete Access LevelItems From Access Level Group", Flex.Audit.AccessLevelGroups.RemoveBatchItemFeature, Globals.AccessLevelGroupsKioskItemCacheFeature)
                                     .AddParameter("UniqueKey", accessLevelGroup.UniqueKey)
                                     .AddParameter("Description", accessLevelGroup.Description)
                                     .Create())
            {
                // The batch delete and the Mercury delete both run before CommitAsync. If either
                // throws, the commit and the audit save are not reached.
                var transaction = await _context.Database.BeginTransactionAsync();

                var accessLevelGroupKey = accessLevelGroup.UniqueKey;

                var items = from item in _context.TKEKioskAccessLevels.Where(p => p.AccessLevelKey == accessLevelGroupKey)
                    join kiosk in _context.TKEKiosks on item.KioskKey equals kiosk.UniqueKey
                    select new 
                    { 
                        Key = item.UniqueKey,
                        kiosk.UniqueKey, 
                        kiosk.Description,
                        Address = $"{kiosk.GroupNo}.{kiosk.FloorNo}.{kiosk.KioskNo}.{kiosk.Location}",
                        item.KioskGroup!.Name,
                        Data = new Dictionary<string, JToken>
                        {
                            {"FloorGroupKey", kiosk.UniqueKey}, 
                            {"FloorGroupDescription", kiosk.Description!}, 
                            {"AccessLevelGroupId", item.KioskGroup.KioskGroupID},
                            {"AccessLevelGroupName", item.KioskGroup.Name}
                        }
                    };
                // The rows are read into memory before the delete, because afterwards they no
                // longer exist to describe the removed items.
                var _items = await items.ToArrayAsync();
                var removedItems = _items.Select(p => new ElevatorAccessLevelGroupItem(){UniqueKey = p.UniqueKey, Description = p.Description, Address = p.Address, FloorGroupKey = p.UniqueKey, FloorGroupDescription = p.Description});
                _logger.LogArray("removedItems", removedItems);

                // Deletes by the access level row keys captured above, not by kiosk key, so only
                // this group's rows are removed.
                await _context.TKEKioskAccessLevels.Where(p => _items.Select(p => p.Key).Contains(p.UniqueKey)).BatchDeleteAsync();

                // get related controllers
                var kioskKeys = _items.Select(p => p.UniqueKey).ToArray();
                await _mercuryService.Delete(kioskKeys);

                await transaction.CommitAsync();
                await audit.SaveChangesAsync();

                return removedItems;
            }
        }
    }

    /// <summary>
    /// Removes the given kiosks from one group. If none of them has a row in that group, no audit
    /// or transaction is opened and the group's current item list is returned instead. Otherwise
    /// the result lists the remaining memberships of those kiosks in other groups.
    /// </summary>
    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(API.DataObjects.AccessLevelGroup accessLevelGroup, IEnumerable<Guid> items)
    {
        using (_logger.TrackMethod(Level.Debug, this))
        {
            var accessLevelGroupKey = accessLevelGroup.UniqueKey;
            // Finds only rows that match both a requested kiosk key and this group, so keys from
            // other groups are left untouched.
            var _kiosks = await _context.TKEKioskAccessLevels.Where(p => items.Contains(p.KioskKey) && p.AccessLevelKey == accessLevelGroupKey)
                                        .Select(p => new {Key = p.UniqueKey})
                                        .ToArrayAsync();
            if (!_kiosks.Any())
            {
                _logger.LogMessage("Empty List - No Rows Exist");
                return await GetItems(accessLevelGroup);
            }
            
            using (var audit = _audit.CreateNewContext("Delete Access Level Items", Flex.Audit.AccessLevelGroups.RemoveTemporaryCardfeature, Globals.AccessLevelGroupsKioskItemCacheFeature)
                                     .AddParameter("UniqueKey", accessLevelGroup.UniqueKey)
                                     .AddParameter("items", items)
                                     .Create())
            {
                var transaction = await _context.Database.BeginTransactionAsync();

                await _context.TKEKioskAccessLevels.Where(p => _kiosks.Select(p => p.Key).Contains(p.UniqueKey)).BatchDeleteAsync();

                // get related controllers
                var kioskKeys = items.ToArray();
                // Runs after the delete, so it sees only rows of other groups. IsDed is false,
                // which gives addresses such as GroupNo 1, FloorNo 2, KioskNo 3, Site 5,
                // Controller 6, Door 7 as "1.2.3 (5.6.D7)".
                var allKiosks = from level in _context.TKEKioskAccessLevels.Where(p => kioskKeys.Contains(p.KioskKey)).Where(p => p.AccessLevelKey != accessLevelGroupKey)
                    join kiosk in _context.TKEKiosks on level.KioskKey equals kiosk.UniqueKey
                    select new MapItem(kiosk.GroupNo,
                                       kiosk.FloorNo,
                                       kiosk.KioskNo,
                                       kiosk.Location,
                                       kiosk.SiteNo,
                                       kiosk.ControllerNo,
                                       kiosk.DoorNo,
                                       null,
                                       level.KioskKey,
                                       level.FloorGroup!.UniqueKey,
                                       false,
                                       null,
                                       level.FloorGroup.UniqueKey,
                                       level.FloorGroup.Description,
                                       SecurityLevel.All,
                                       kiosk.Description);
                var _allKiosks = await allKiosks.ToArrayAsync();

                // Receives the requested keys unfiltered, not just the keys of rows that were
                // deleted.
                await _mercuryService.Delete(items);
                await transaction.CommitAsync();
                await audit.SaveChangesAsync();

                return _allKiosks.Select(p => new ElevatorAccessLevelGroupItem(){UniqueKey = p.UniqueKey, Description = p.Description, Address = p.Address, FloorGroupKey = p.FloorGroupKey, FloorGroupDescription = p.FloorGroupDescription}).ToArray();
            }
        }
    }

    /// <summary>
    /// Checks kiosk items being added for a floor group. It returns no failures when items is empty
    /// or none of the keys is a kiosk, and items that are not kiosks are skipped. A kiosk item with
    /// no FloorGroupKey fails with "requires a floor group". One whose key matches no floor group
    /// fails and carries the offending value.
    /// </summary>
    public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        using (_logger.TrackMethod(Level.Verbose, this))
        {
            Guid[] doorKeys = items.Select(p => p.UniqueKey).ToArray();
            if (!doorKeys.Any())
            {
                return Array.Empty<ValidationFailure>();
            }

            var supportedItems = await _context.TKEKiosks.Where(p => doorKeys.Contains(p.UniqueKey)).ToArrayAsync();
            _logger.LogEnumerable(Level.Debug, "Supported Items", supportedItems);
            if (!supportedItems.Any())
            {
                return Array.Empty<ValidationFailure>();
            }

            var floorGroups = await _context.TKEFloorGroups.Select(p => p.UniqueKey).ToArrayAsync();
            var ret = new List<ValidationFailure>();
            foreach (var item in items.Where(p => supportedItems.Any(s => s.UniqueKey == p.UniqueKey)))
            {
                if (item.AdditionalData.TryGetValue("FloorGroupKey", out var value))
                {
                    // The explicit JToken-to-Guid cast throws on a value that cannot convert,
                    // rather than adding a failure.
                    if (floorGroups.All(p => p != (Guid)value))
                    {
                        // nameof does not evaluate its argument, so AsItem is never called here
                        // and the property name is just "FloorGroupKey".
                        var failure = new ValidationFailure(nameof(item.AdditionalData.AsItem<ElevatorAccessLevelGroupItem>().FloorGroupKey),
                                                            $"Selected floor group is not available to '{Globals.KioskType}'");
                        failure.AdditionalData.Add(nameof(item.AdditionalData.AsItem<ElevatorAccessLevelGroupItem>().FloorGroupKey), value);
                        failure.AdditionalData.Add("UniqueKey", item.UniqueKey);
                        ret.Add(failure);
                    }
                }
                else
                {
                    var failure = new ValidationFailure(nameof(item.AdditionalData.AsItem<ElevatorAccessLevelGroupItem>().FloorGroupKey),
                                                        $"{Globals.KioskType} requires a floor group specified");
                    failure.AdditionalData.Add("UniqueKey", item.UniqueKey);
                    ret.Add(failure);
                }
            }

            return ret;
        }
    }

    /// <summary>
    /// Queues an UpdateFloorGroup command with Tag and Station set to 0 and the audit's correlation
    /// id, then saves the audit. The accessLevelKey is only logged. Any exception is logged and
    /// rethrown, so the audit is not saved when queueing fails.
    /// </summary>
    private async Task UpdateFloorGroup(IFlexAudit audit, Guid accessLevelKey)
    {
        using (_logger.TrackMethod(Level.Verbose, this))
        {
            _logger.LogGuid(Level.Debug, nameof(accessLevelKey), accessLevelKey);
            try
            {
                UpdateFloorGroup message = new()
                {
                    Tag = 0,
                    Station = 0,
                    CorrelationId = audit.CorrelationId
                };
                // EnqueueAsync hands the message to the managed client's queue for publishing.
                await _client.EnqueueAsync(p => p.SendQueueMessage("oo.tke.cmds", message));
                await audit.SaveChangesAsync();
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                throw;
            }
        }
    }

    /// <summary>
    /// Holds the kiosk and floor group data read in DeleteItems, plus derived address forms.
    /// CanAssign defaults to true.
    /// </summary>
    private record MapItem(int GroupNo, int FloorNo, int KioskNo, int Location, int? Site, int? Controller, int? Door, decimal? PackedAddress, Guid UniqueKey, Guid ParentKey, bool IsDed, int? FloorGroupId,
                           Guid? FloorGroupKey, string? FloorGroupDescription, SecurityLevel SecurityLevel, string? Description)
    {
        /// <summary>
        /// A DED item shows only group, floor and kiosk, for example "1.2.3". Other items append
        /// site, controller and door, for example "1.2.3 (5.6.D7)".
        /// </summary>
        public string Address => IsDed ? $"{GroupNo}.{FloorNo}.{KioskNo}" : $"{GroupNo}.{FloorNo}.{KioskNo} ({Site}.{Controller}.D{Door})";

        public bool CanAssign { get; set; } = true;

        /// <summary>
        /// Packs one byte per field: GroupNo 1, FloorNo 2, KioskNo 3, Location 4 gives 0x01020304,
        /// or 16909060. There is no masking, so fields stay distinct only while each value is
        /// between 0 and 255.
        /// </summary>
        public static implicit operator int(MapItem value)
        {
            return value.GroupNo << 24 | value.FloorNo << 16 | value.KioskNo << 8 | value.Location;
        }
    }

    /// <summary>
    /// Maps FloorGroupKey and FloorGroupDescription to AdditionalData entries of the same name. A
    /// getter returns null when its entry is absent, and a setter overwrites the entry with
    /// whatever value it is given.
    /// </summary>
    private class ElevatorAccessLevelGroupItem : AccessLevelGroupItem
    {
        public JToken? FloorGroupKey
        {
            get
            {
                var ret = AdditionalData.TryGetValue("FloorGroupKey", out var value);
                return ret ? value : null;
            }
            set => AdditionalData["FloorGroupKey"] = value!;
        }

        public JToken? FloorGroupDescription
        {
            get
            {
                var ret = AdditionalData.TryGetValue("FloorGroupDescription", out var value);
                return ret ? value : null;
            }
            set => AdditionalData["FloorGroupDescription"] = value!;
        }
    }

    /// <summary>
    /// Exposes only the FloorGroupKey entry of AdditionalData, with the same read-null-when-absent
    /// behaviour, for items listed by AvailableItems.
    /// </summary>
    private class ElevatorAccessLevelGroupAvailableItem : AccessLevelGroupAvailableItem
    {
        public JToken? FloorGroupKey
        {
            get
            {
                var ret = AdditionalData.TryGetValue("FloorGroupKey", out var value);
                return ret ? value : null;
            }
            set => AdditionalData["FloorGroupKey"] = value!;
        }
    }
}
