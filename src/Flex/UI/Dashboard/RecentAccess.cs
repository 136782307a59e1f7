/*
 * Builds a widget that lists the most recent access events for secured areas, covering granted
 * access, denials or both. BuildWidget reads the settings and turns the Granted and Deny flags
 * into event filters. It maps the hardware type string to a source system and gets a query from
 * the event store inside a read-uncommitted transaction scope. The query is narrowed to the single
 * hardware key given, or to the hardware chosen in settings, then ordered by Transaction
 * descending and cut to Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.Enumerations;
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Stores.Abstraction;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System.Transactions;

namespace Flex.UI.Dashboard
{
    public class RecentAccess : CachedDashboardBuilder
    {
        /// <summary>
        /// Defaults show both event kinds, five events and no hardware restriction.
        /// </summary>
        private class Settings
        {
            public bool Granted { get; set; } = true;
            public bool Deny { get; set; } = true;
            public int Count { get; set; } = 5;
            /// <summary>
            /// Consulted only when uniqueKey is Guid.Empty; an empty list leaves the query
            /// unfiltered by hardware.
            /// </summary>
            public List<HardwareTreeItem> Hardware { get; set; } = new();
        }
        
        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }
            public string Name { get; }
            public Settings Settings { get; set; }
            public List<Event> Events { get; set; }
        }
        
        private readonly IEventStore _eventStore;
        private readonly ISession _logger;
        
        /// <summary>
        /// The logger, memory cache and rights store are handed to the CachedDashboardBuilder base;
        /// only the event store and logger are kept here.
        /// </summary>
        public RecentAccess(IEventStore eventStore, ISession<RecentAccess> logger, IMemoryCache memoryCache, IOperatorRightsStore operatorRights) : base(logger, memoryCache, operatorRights)
        {
            _eventStore = eventStore;
            _logger = logger;
        }

        public override string Name => "RecentAccess";

        /// <summary>
        /// The cast puts the numeric value of SourceSystem.Network before ":SecuredArea". That is
        /// the prefix GetEventSourceSystemFromHardwareType maps back to Network.
        /// </summary>
        public override string[] HardwareTypes => new[] { $"{(int)SourceSystem.Network}:SecuredArea" };

        public override bool MultiUse => true;

        protected override async Task<IDashboardWidget> BuildWidget(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly = false)
        {
            _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidget));
            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };
                
                // A settings-only request returns with Events left null and makes no store call.
                if (settingsOnly)
                    return result;

                // Deny adds EventFilter.Event and Granted adds EventFilter.AccessGrantedtoPerson.
                // With both flags false, the array passed to the store is empty.
                var filterList = new List<EventFilter>();
                if (result.Settings.Deny)
                    filterList.Add(EventFilter.Event);
                if (result.Settings.Granted)
                    filterList.Add(EventFilter.AccessGrantedtoPerson);

                using var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted
                }, TransactionScopeAsyncFlowOption.Enabled);

                // The source system comes from the hardware type prefix, and any type other than
                // the door and secured-area prefixes yields Unknown.
                var sourceSystem = GetEventSourceSystemFromHardwareType(hardwareType);
                // The store's own row limit (its largest, 200) applies before the hardware filter
                // below is added here; Count is taken after that filter.
                var query = _eventStore.Get(0,0,filterList.ToArray(), null, null, int.MaxValue, sourceSystem);

                // Guid.Empty means no specific hardware was passed, so the settings list decides;
                // a real key replaces that list entirely.
                if (uniqueKey == Guid.Empty)
                {
                    // Copying the keys into an array gives the Where expression a plain collection
                    // to call Contains on.
                    var keys = result.Settings.Hardware.Select(p => p.UniqueKey).ToArray();
                    if (result.Settings.Hardware.Any())
                        query = query.Where(p => keys.Contains(p.HardwareUniqueKey));
                }
                else
                    query = query.Where(p => p.HardwareUniqueKey == uniqueKey);

                // Highest Transaction values come first, so with Count 5 the five events with the
                // largest Transaction are kept. ToListAsync executes the composed query once.
                result.Events = await query.OrderByDescending(p => p.Transaction).Take(result.Settings.Count).ToListAsync();
                
                scope.Complete();
                return result;
            }
            finally
            {
                _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidget));
            }
        }

        /// <summary>
        /// Arms are checked in order and the first matching prefix wins: "13:Door" gives
        /// OSDPDevice, and a null input falls to the discard arm. Both the input and the result are
        /// logged.
        /// </summary>
        private SourceSystem GetEventSourceSystemFromHardwareType(string hardwareType)
        {
            _logger.LogString("GetEventSourceSystemFromhardwareType: hardwareType", hardwareType);
            var result = hardwareType switch
            {
                not null when hardwareType.StartsWith("9:Door") => SourceSystem.Network,
                not null when hardwareType.StartsWith("13:Door") => SourceSystem.OSDPDevice,
                not null when hardwareType.StartsWith($"{(int)SourceSystem.Network}:SecuredArea") => SourceSystem.Network,
                _ => SourceSystem.Unknown,
            };
            _logger.LogString(nameof(SourceSystem), result.ToString());
            
            return result;
        }

        /// <summary>
        /// Uses the first dashboard row named for this widget; with no such row, or blank Data, the
        /// defaults apply.
        /// </summary>
        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            var dashboard = dashboards.FirstOrDefault(p => p.Widget == Name);

            return dashboard != null && !string.IsNullOrEmpty(dashboard.Data) 
                ? JsonConvert.DeserializeObject<Settings>(dashboard.Data) 
                : new Settings();
        }
    }
}
