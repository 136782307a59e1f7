/*
 * Builds the access-area timeframe widget. Settings come from the matching dashboard's JSON.
 * Unless only settings are wanted, rows come from the FlexV2_AccessAreaTimeframe SQL function,
 * read inside a read-uncommitted transaction scope. When Fill is unset or true, those rows are
 * laid onto a fixed grid of time slots; otherwise they are returned as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Flex.UI.Dashboard
{
    public class AccessAreaTimeframe: IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public AccessAreaTimeframe(DraravanFusionModel context, ISession<AccessAreaTimeframe> logger)
        {
            _context = context;
            _logger = logger;
        }

        public string Name => nameof(AccessAreaTimeframe);
        public string[] HardwareTypes => new[] { "0:AccessArea" };
        public bool MultiUse => false;

        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards,
            string hardwareType,
            Guid uniqueKey,
            Guid parentKey,
            bool settingsOnly)
        {
            _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidgetAsync));

            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };

                // With settingsOnly the widget carries its settings and leaves Datasets null.
                if (settingsOnly)
                    return result;

                var now = DateTime.Now;

                // The window starts Hours back and is then moved to the top of that hour. At
                // 14:37:12.500 with the default 6 hours, start becomes 08:00:00.000.
                var start = now.AddHours(-result.Settings.Hours);
                start = start.AddMinutes(-now.Minute);
                start = start.AddSeconds(-now.Second);
                start = start.AddMilliseconds(-now.Millisecond);
                

                // Async flow keeps the awaited query inside this scope. If anything throws, the
                // scope is disposed without Complete.
                using var scope = new TransactionScope(TransactionScopeOption.Required,
                    new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted },
                    TransactionScopeAsyncFlowOption.Enabled);

                // Interpolated values are sent as SQL parameters, not spliced into the query text.
                var transactions = await _context.AccessAreaTimeframe.FromSqlInterpolated($@"SELECT * FROM [dbo].[FlexV2_AccessAreaTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey})").ToListAsync();

                // A null Fill, which is the default, fills just as true does.
                if (result.Settings.Fill != false)
                {
                    // Slot count is (Hours + 1) * (60 / Interval) using integer division, so the
                    // defaults give 7 * 4 = 28 slots, 15 minutes apart from start, and an Interval
                    // of 0 throws DivideByZeroException. Each slot takes the first row matching
                    // its date, hour and minute, ignoring seconds, or default values when no row
                    // matches. The sequence is deferred and runs against the in-memory list when
                    // Datasets is enumerated.
                    result.Datasets = Enumerable.Range(0, (result.Settings.Hours + 1) * (60 / result.Settings.Interval))
                        .Select(p => start.AddMinutes(p * result.Settings.Interval))
                        .Select(p => new EntityFrameworkCore.Composites.AccessAreaTimeframe
                        {
                            TimeStamp = p,
                            Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(),
                            Active = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Active).FirstOrDefault(),
                            Inactive = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Inactive).FirstOrDefault()
                        });
                }
                else
                {
                    result.Datasets = transactions;
                }

                scope.Complete();

                return result;
            }
            finally
            {
                // Runs on every exit, including the settingsOnly return and exceptions, so each
                // EnterMethod is paired with a LeaveMethod.
                _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
            }
        }

        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            // The first dashboard whose Widget equals this builder's Name supplies the settings,
            // and JSON keys absent from its Data keep the defaults below.
            var dashboard = dashboards.FirstOrDefault(p =>
                p.Widget == Name);

            if (dashboard != null && !string.IsNullOrEmpty(dashboard.Data))
                return JsonConvert.DeserializeObject<Settings>(dashboard.Data);

            return new Settings();
        }

        /// <summary>
        /// Hours and Interval size the window and the slot spacing. Active, Inactive and Total are
        /// not read here and travel with the widget inside Settings.
        /// </summary>
        class Settings
        {
            public int Hours { get; set; } = 6;
            public int Interval { get; set; } = 15;
            public bool? Fill { get; set; }
            public bool Active { get; set; } = true;
            public bool Inactive { get; set; } = true;
            public bool Total { get; set; } = false;
        }

        class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }
            
            public string Name { get; set; }
            public Settings Settings { get; set; }
            public IEnumerable<EntityFrameworkCore.Composites.AccessAreaTimeframe> Datasets { get; set; }
        }
    }
}
