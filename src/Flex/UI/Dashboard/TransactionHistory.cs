/*
 * Builds a dashboard widget listing the most recent trace history entries for one piece of
 * hardware. Settings come from the matching dashboard's JSON data, defaulting to a count of five,
 * and a settings-only request returns before any data access. Otherwise the hardware type string
 * selects which report-store query to run, and only the first Count rows are fetched inside a
 * read-uncommitted transaction scope.
 */
using Flex.API.Stores.Abstraction;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace Flex.UI.Dashboard
{
    public class TransactionHistory : IDashboardBuilder
    {
        private readonly IInfoReadyReportStore _infoReadyReportStore;
        private readonly Gurock.SmartInspect.ISession _logger;

        public TransactionHistory(IInfoReadyReportStore infoReadyReportStore, Gurock.SmartInspect.ISession<TransactionHistory> logger)
        {
            _infoReadyReportStore = infoReadyReportStore;
            _logger = logger;
        }

        public string Name => "TransactionHistory";

        /// <summary>
        /// Each of these strings is routed to a specific query by the switch in BuildWidgetAsync.
        /// </summary>
        public string[] HardwareTypes => new[] { "0:Door", "13:Door", "9:Door", "0:Elevator", "0:Input", "0:Output", "0:SecuredArea", "0:MonitorPointGroup", "0:TimeSchedule", "1:Door" };

        public bool MultiUse => false;

        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
            _logger.EnterMethod(Gurock.SmartInspect.Level.Verbose, this, nameof(BuildWidgetAsync));
            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };

                if (settingsOnly)
                {
                    return result;
                }

                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }, TransactionScopeAsyncFlowOption.Enabled))
                {
                    // Arms are checked in order: exact type names first, then prefix tests. The
                    // door arms pass the number before the colon to DoorTraceHistory, with
                    // "1:Door" sharing the 0 path. Any other type falls through to the generic
                    // TraceHistory.
                    var query = hardwareType switch
                    {
                        "0:Elevator" => _infoReadyReportStore.ElevatorTraceHistory(uniqueKey),
                        "0:Input" => _infoReadyReportStore.InputPointTraceHistory(uniqueKey),
                        "0:Output" => _infoReadyReportStore.OutputPointTraceHistory(uniqueKey),
                        "0:MonitorPointGroup" or "0:SecuredArea" => _infoReadyReportStore.MonitorPointGroupTraceHistory(uniqueKey),
                        "0:TimeSchedule" => _infoReadyReportStore.TimeScheduleTraceHistory(uniqueKey, parentKey),
                        string p when p.StartsWith("9:Door") => _infoReadyReportStore.DoorTraceHistory(uniqueKey, 9),
                        string p when p.StartsWith("13:Door") => _infoReadyReportStore.DoorTraceHistory(uniqueKey, 13),
                        string p when p.StartsWith("0:Door") || p.StartsWith("1:Door") => _infoReadyReportStore.DoorTraceHistory(uniqueKey, 0),
                        _ => _infoReadyReportStore.TraceHistory(uniqueKey)
                    };

                    // Take is applied to the query before ToListAsync, so at most Count rows are
                    // read; the row order is whatever the store's query defines.
                    result.TraceHistory = await query.Take(result.Settings.Count).ToListAsync();
                    scope.Complete();
                }

                return result;
            }
            finally
            {
                _logger.LeaveMethod(Gurock.SmartInspect.Level.Verbose, this, nameof(BuildWidgetAsync));
            }
        }

        /// <summary>
        /// Picks the first dashboard whose Widget equals Name; an absent dashboard or empty Data
        /// yields a default Count of 5.
        /// </summary>
        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            var dashboard = dashboards.FirstOrDefault(p => p.Widget == Name);

            if (dashboard != null && !string.IsNullOrEmpty(dashboard.Data))
            {
                return JsonConvert.DeserializeObject<Settings>(dashboard.Data);
            }

            return new Settings();
        }

        private class Settings
        {
            public int Count { get; set; } = 5;
        }

        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public Settings Settings { get; set; }
            public IEnumerable<Flex.API.DataObjects.TraceHistory> TraceHistory { get; set; }
        }
    }
}
