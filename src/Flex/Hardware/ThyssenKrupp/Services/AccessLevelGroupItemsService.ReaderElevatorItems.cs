/*
 * Builds the elevator access items for an access level group from its ThyssenKrupp readers, and
 * pushes configuration through the relay module when some readers have no kept elevator floors. A
 * reader's floors become items unless their Sentinel elevator number is zero or above the panel's
 * limit, and readers on Sentinel3 or Sentinel4 panels also record an image-source restriction.
 * Readers left without items cause generated global and directive configs, plus the collected
 * restrictions, to be sent as pass-through string requests; the replies are checked and logged,
 * but the returned items do not depend on them. The items are then filtered against _restrictions,
 * the extracted filters are stored in Filters, and the result is mapped to AccessLevelGroupItem.
 */
using Flex.API.DataObjects;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Z.EntityFramework.Extensions;

namespace Flex.Hardware.ThyssenKrupp.Services;

public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
{
    /// <summary>
    /// Holds an item before filtering: ACFElevatorNumber takes the floor record's Number, while
    /// ElevatorNumber is the Sentinel elevator number.
    /// </summary>
    private struct ElevatorAccessLevelGroupItem
    {
        public int ACFElevatorNumber { get; set; }
        public int ElevatorNumber { get; set; }
        public int FloorNumber { get; set; }
    }

    public async Task<IEnumerable<AccessLevelGroupItem>> GetAccessLevelGroupItems(AccessLevelGroup accessLevelGroup)
    {
        using var _ = _logger.TrackMethod(Level.Message, this);
        var items = new List<ElevatorAccessLevelGroupItem>();
        // The readers are loaded untracked with their floors and panel, and ToList runs the query
        // once, so both loops and the later Where read the same list.
        var readerItems = _context.TKEReaders
            .Include(x => x.Floors)
            .Include(x => x.Panel)
            .Where(x => accessLevelGroup.ReaderUniqueKeys.Contains(x.UniqueKey))
            .AsNoTracking()
            .ToList();
        var foundReaders = new List<Guid>();
        var serviceDeskRestrictionsByPanelNumber = new Dictionary<int, Dictionary<int, ServiceDeskImagePhotosRestrictions>>();
        foreach (var readerItem in readerItems)
        {
            // Elevator limit for this reader, with 72 as the default.
            int maximumAllowedElevators = 72;
            string? stateImageInfo = readerItem.Panel.AriesConfig?.StateImageInfo;
            // Only a Sentinel4 panel with stored image-info JSON overrides the default; a null
            // deserialization result keeps 72.
            if (stateImageInfo != null && readerItem.Panel.Type == DraravanPanelType.Sentinel4)
            {
                var imageInfo = JsonConvert.DeserializeObject<ImageInfoSentinel4Panel>(stateImageInfo);
                if (imageInfo != null)
                {
                    maximumAllowedElevators = imageInfo.MaxNbOfElevators;

                    // This image group name takes precedence over MaxNbOfElevators.
                    if (imageInfo.ApsImageGroupName == "SEN4_12x6_ELEVATOR_WALL_MODULE")
                        maximumAllowedElevators = 24;
                }
            }

            foreach (var floor in readerItem.Floors)
            {
                // With a limit of 24, elevator numbers 0 and 25 are skipped, while 1 through 24
                // become items.
                if (floor.SentinelElevatorNumber == 0 || floor.SentinelElevatorNumber > maximumAllowedElevators)
                    continue;

                // The reader key is added once for each kept floor, so foundReaders can repeat a
                // key; the later Except treats the keys as a set.
                foundReaders.Add(readerItem.UniqueKey);
                items.Add(new ElevatorAccessLevelGroupItem
                {
                    ACFElevatorNumber = floor.Number,
                    ElevatorNumber = floor.SentinelElevatorNumber,
                    FloorNumber = floor.FloorNumber
                });
            }

            if (readerItem.Panel.Type == DraravanPanelType.Sentinel3 || readerItem.Panel.Type == DraravanPanelType.Sentinel4)
            {
                // The restrictions are keyed by the panel's Sentinel number and then by the reader
                // number, so a repeated pair overwrites the earlier entry.
                if (!serviceDeskRestrictionsByPanelNumber.ContainsKey(readerItem.Panel.SentinelNumber))
                    serviceDeskRestrictionsByPanelNumber[readerItem.Panel.SentinelNumber] = new Dictionary<int, ServiceDeskImagePhotosRestrictions>();

                serviceDeskRestrictionsByPanelNumber[readerItem.Panel.SentinelNumber][readerItem.SentinelReaderNumber] =
                    new(readerItem.Panel.SentinelNumber, readerItem.SentinelReaderNumber,
                        readerItem.CardholderDetailsImageSource, readerItem.CardholderDetailsImageFilePath);
            }
        }

        // Group keys that have no kept floor, including keys that matched no reader row, joined
        // with loaded readers that have no floors at all.
        var noElevatorReaders = accessLevelGroup.ReaderUniqueKeys
            .Except(foundReaders)
            .Select(x => x)
            .Union(readerItems.Where(x => !x.Floors.Any())
                              .Select(x => x.UniqueKey))
            .ToList();

        if (noElevatorReaders.Any())
        {
            _logger.LogMessage($"{noElevatorReaders.Count} ThyssenKrupp readers found did not have elevator configurations.");
            // Config items are built from the group keys with no kept floor and added to the list,
            // and the generated global and directive config strings come back through the out
            // parameters.
            items.AddRange(CreateTkeAPSConfigItems(accessLevelGroup.ReaderUniqueKeys.Except(foundReaders).Select(x => x),
                out var tkeGlobalConfig,
                out var tkeDirectiveConfig));

            var restrictionItems = CreateTkeAPSConfigRestrictionEntries(serviceDeskRestrictionsByPanelNumber);
            var failedImagesToServiceDesk = new List<Client>();
            // When the global config is null or empty, nothing is sent, including the restriction
            // entries.
            if (!string.IsNullOrEmpty(tkeGlobalConfig))
            {
                var globalConfigRequest = new GenericPassThroughRequest { Data = tkeGlobalConfig, DataType = GenericDataType.String };
                var imageConfigRequest = new GenericPassThroughRequest { Data = tkeDirectiveConfig, DataType = GenericDataType.String };

                bool hasSuccessfulSdReply = false;
                // The restriction entries are sent first; a non-null reply only sets
                // hasSuccessfulSdReply for the log check below.
                if ((restrictionItems != null) && (restrictionItems.Any()))
                {
                    GenericPassThroughReply? sdRestrictionReply = await _relayModule.CommunicateAsync(new GenericPassThroughRequest { Data = restrictionItems, DataType = GenericDataType.String }, SessionKeyHandling.RemoveCurrent, false);

                    if (sdRestrictionReply == null)
                        _logger.LogMessage($"No response received from the ServiceDesk.exe application when set restrictions for image source.");
                    else
                    {
                        hasSuccessfulSdReply = true;
                    }
                }

                // The reply to the global config is not inspected; only the directive config reply
                // is checked.
                await _relayModule.CommunicateAsync(globalConfigRequest);

                GenericPassThroughReply? imageConfigReply = await _relayModule.CommunicateAsync(imageConfigRequest);

                if (imageConfigReply == null)
                    _logger.LogMessage($"No response received from the ACFShell.exe application when set directive config");
                else
                {
                    _logger.LogMessage($"Retrieved reply from the ACFShell.exe application when set directive config");
                    bool didClientSucceed = CheckImageConfigReplyRecord(imageConfigReply);

                    // The Clients count is compared with the failure lists so that a log line is
                    // written only when every client failed.
                    int numberOfClients = _context.Clients.Count();
                    var failedClients = new List<Client>();
                                        
                    if (!hasSuccessfulSdReply && failedImagesToServiceDesk.Count == numberOfClients)
                        _logger.LogMessage("Both ACFShell.exe and ServiceDesk.exe failed to receive ImageConfig update even though changes were detected.");
                    else if (!didClientSucceed && failedClients.Count == numberOfClients)
                        _logger.LogMessage("The ACFShell.exe failed to receive ImageConfig update even though changes were detected.");
                }

                _logger.LogMessage($"Pushed changes for ACF Directive Config to ACFShell.exe.");
            }
        }

        IFilteringMethods filteringMethods = new FilteringMethods();
        Task<List<ElevatorAccessLevelGroupItem>> taskItems;
        Task<FilteringOptions> taskOptions;
        Task<FilteredItem[]> taskFilters;

        // Grid filtering against _restrictions runs first, so the filters below are extracted from
        // the already filtered items.
        taskItems = items.FilterGridDataAsync(filteringMethods, _restrictions);
        await taskItems;
        items = (await taskItems).ToList();

        taskOptions = _restrictions.GetEffectiveFilteringOptionsAsync<ElevatorAccessLevelGroupItem>();
        await taskOptions;

        // Filters is replaced on each call, built from the filtered items with the effective
        // IncludeFilters option.
        taskFilters = filteringMethods.ExtractFilters(items, (await taskOptions).IncludeFilters);
        await taskFilters;
        this.Filters = new(await taskFilters);

        // RelayNumber repeats the Sentinel elevator number, and the result is a deferred Select
        // over the filtered list.
        return items.Select(x => new AccessLevelGroupItem
        {
            ElevatorNumber = x.ElevatorNumber,
            RelayNumber = x.ElevatorNumber,
            AccessFloorNumber = x.FloorNumber,
            ACFElevatorNumber = x.ACFElevatorNumber
        });
    }
}
