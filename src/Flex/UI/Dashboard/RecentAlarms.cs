/*
 * Builds a widget that lists the latest alarms for a secured area. BuildWidget reads JSON settings
 * through RetrieveSettings. Unless only settings are wanted, it passes the unique key and the
 * configured Count to the alarm store's GetAllAsync inside a read-uncommitted transaction scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Stores.Abstraction;
using Gurock.SmartInspect;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;

using System.Transactions;
using Alarm = Flex.Hardware.DataObjects.Alarm;

namespace Flex.UI.Dashboard
{
    public class RecentAlarms : CachedDashboardBuilder
    {
        /// <summary>
        /// Count defaults to 5. Hardware is returned with the widget's Settings, but the store call
        /// below receives only uniqueKey and Count.
        /// </summary>
        private class Settings
        {
            public int Count { get; set; } = 5;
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
            /// <summary>
            /// Remains null when only settings are requested.
            /// </summary>
            public IEnumerable<Alarm> Alarms { get; set; }
        }
        
        private readonly IAlarmStore _alarmStore;
        private readonly ISession _logger;
        
        public RecentAlarms(IAlarmStore alarmStore, ISession<RecentAlarms> logger, IMemoryCache memoryCache, IOperatorRightsStore rightsStore) : base(logger, memoryCache, rightsStore)
        {
            _alarmStore = alarmStore;
            _logger = logger;
        }

        public override string Name => "RecentAlarms";

        public override string[] HardwareTypes => new[] { "0:SecuredArea" };

        public override bool MultiUse => true;

        /// <summary>
        /// Only uniqueKey and the settings reach the store; hardwareType and parentKey are not
        /// read.
        /// </summary>
        protected override async Task<IDashboardWidget> BuildWidget(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly = false)
        {
            _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidget));
            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };
                
                if (settingsOnly)
                    return result;

                // Async flow keeps the ambient transaction with the awaited store call; if
                // Complete is skipped by an exception, disposal leaves it uncommitted.
                using var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted
                }, TransactionScopeAsyncFlowOption.Enabled);

                // Count from settings is handed straight to the store as its limit argument.
                result.Alarms = await _alarmStore.GetAllAsync(uniqueKey, result.Settings.Count);
                
                scope.Complete();
                return result;
            }
            finally
            {
                _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidget));
            }
        }
        
        /// <summary>
        /// Picks the first row whose Widget equals "RecentAlarms"; null or empty Data gives the
        /// default settings.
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
