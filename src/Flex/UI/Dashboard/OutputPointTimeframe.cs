/*
 * Builds a dashboard widget that charts Total, Activated and Deactivated counts for one output
 * over recent hours in fixed-minute slots. Settings come from the matching dashboard row's JSON.
 * Unless only settings are requested, BuildWidgetAsync queries a SQL table-valued function in a
 * read-uncommitted transaction scope. It then returns the rows directly when Fill is false, or
 * maps them onto an evenly spaced grid of timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System.Transactions;

namespace Flex.UI.Dashboard
{
    public class OutputPointTimeframe : IDashboardBuilder
    {
        /// <summary>
        /// Newtonsoft fills only the properties present in the JSON, so absent ones keep these
        /// defaults: 6 hours, 15-minute interval.
        /// </summary>
        private class Settings
        {
            public int Hours { get; set; } = 6;
            public int Interval { get; set; } = 15;
            /// <summary>
            /// Left nullable so a missing value behaves like true; only false returns unfilled
            /// rows.
            /// </summary>
            public bool? Fill { get; set; }
            /// <summary>
            /// Returned to the caller with the widget; nothing in this class reads these three
            /// flags.
            /// </summary>
            public bool Activated { get; set; } = true;
            public bool Deactivated { get; set; } = true;
            public bool Total { get; set; }
        }

        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }
            public string Name { get; set; }
            
            public Settings Settings { get; set; }

            /// <summary>
            /// Either the loaded rows or a deferred LINQ projection over them, depending on Fill.
            /// </summary>
            public IEnumerable<EntityFrameworkCore.Composites.OutputPointTimeframe> Datasets { get; set; }
        }
        
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public OutputPointTimeframe(DraravanFusionModel context, ISession<OutputPointTimeframe> logger)
        {
            _context = context;
            _logger = logger;
        }
        public string Name => "OutputPointTimeframe";
        public string[] HardwareTypes => new[] { "0:Output" };
        public bool MultiUse => false;
        
        /// <summary>
        /// The output is identified by uniqueKey alone; hardwareType and parentKey play no part in
        /// this builder.
        /// </summary>
        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly = false)
        {
            _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };
                
                // Returns before any database work, so Datasets stays null.
                if (settingsOnly)
                    return result;
                
                var now = DateTime.Now;
                // Truncates to the hour Hours back: now 09:20:05.250 with Hours 6 gives start
                // 03:00:00.000.
                var start = now.AddHours(-result.Settings.Hours).AddMinutes(-now.Minute).AddSeconds(-now.Second).AddMilliseconds(-now.Millisecond);

                // Enabling async flow keeps the transaction attached across the await below;
                // Complete is called on each successful path before returning.
                using var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions
                {
                    IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted
                }, TransactionScopeAsyncFlowOption.Enabled);
                // Interpolated values become SQL parameters. ToListAsync materializes the rows so
                // that the grid below does not query again.
                var transactions = await _context.OutputPointTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_OutputPointTypeTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey})").ToListAsync();

                if(result.Settings.Fill == false)
                {
                    result.Datasets = transactions;
                    scope.Complete();
                    return result;
                }
                
                // With Hours 6 and Interval 15 there are (6 + 1) * (60 / 15) = 28 timestamps, 15
                // minutes apart starting at start. A row fills a slot when date, hour and minute
                // match; slots without one get the field type's default.
                result.Datasets = Enumerable.Range(0, (result.Settings.Hours + 1) * (60 / result.Settings.Interval))
                    .Select(p => start.AddMinutes(p * result.Settings.Interval))
                    .Select(p => new EntityFrameworkCore.Composites.OutputPointTimeframe { TimeStamp = p, Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(), Activated = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Activated).FirstOrDefault(), Deactivated = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Deactivated).FirstOrDefault() });
                scope.Complete();
                return result;
            }
            finally
            {
                _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
            }
        }
        
        /// <summary>
        /// The first row with a matching Widget name wins; a missing row or blank Data yields new
        /// Settings().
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
