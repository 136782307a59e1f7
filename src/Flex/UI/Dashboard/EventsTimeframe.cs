/*
 * Builds the events-over-time dashboard widget. It reads the widget's saved JSON settings and
 * works out a start time aligned to the top of an hour. It then calls the
 * FlexV2_TransactionTimeframe table function, which returns total, granted, denied and alarm
 * counts per interval. BuildWidget drives the flow, RetrieveSettings supplies the Settings, and a
 * private Widget carries both the settings and the datasets back to the caller. Unless Fill is
 * explicitly false, the rows are laid onto a fixed grid of interval slots, so slots with no rows
 * still appear. The query runs inside a read-uncommitted TransactionScope, and the operator's
 * profile name from the rights store is passed to it.
 */
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace Flex.UI.Dashboard
{
    public class EventsTimeframe : CachedDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        /// <summary>
        /// Kept here as well as in the base class because its ProfileName is the fifth argument of
        /// the SQL function call.
        /// </summary>
        private readonly IOperatorRightsStore _rightsStore;

        /// <summary>
        /// The logger, cache and rights store also go to the CachedDashboardBuilder base; the
        /// database context is used only by this class.
        /// </summary>
        public EventsTimeframe(DraravanFusionModel context, ISession<EventsTimeframe> logger, IMemoryCache memoryCache, IOperatorRightsStore rightsStore) : base(logger, memoryCache, rightsStore)
        {
            _context = context;
            _logger = logger;
            _rightsStore = rightsStore;
        }


        public override string Name => "EventsTimeframe";

        /// <summary>
        /// A one-element array whose only entry is null, rather than an empty array.
        /// </summary>
        public override string[] HardwareTypes => new string[] { null };

        public override bool MultiUse => false;


        /// <summary>
        /// The base class supplies the cache handling, and this override only reads settings and
        /// data. The hardwareType and parentKey arguments are not read here; uniqueKey goes
        /// straight into the query.
        /// </summary>
        protected async override Task<IDashboardWidget> BuildWidget(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey,  bool settingsOnly)
        {
            _logger.EnterMethod();
            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };
                // Settings-only requests skip the database entirely and return a widget whose
                // Datasets is still null.
                if (settingsOnly)
                    return result;
    

                // Start is now minus Hours, moved back to the start of that hour down to the
                // millisecond. For example, 14:37:22.500 with Hours 6 becomes 08:37:22.500, then
                // 08:00:22.500, then 08:00:00.500, and finally 08:00:00.000.
                var currentDateTime = DateTime.Now;

                var dateTime = currentDateTime.AddHours(-result.Settings.Hours);
                dateTime = dateTime.AddMinutes(-currentDateTime.Minute);
                dateTime = dateTime.AddSeconds(-currentDateTime.Second);
                var start = dateTime.AddMilliseconds(-currentDateTime.Millisecond);
                // AsyncFlowOption.Enabled lets the ambient transaction follow the await below. If
                // an exception leaves before Complete, disposing the scope ends it without
                // committing.
                using var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadUncommitted }, TransactionScopeAsyncFlowOption.Enabled); 
                    // FromSqlInterpolated sends each interpolated value as a SQL parameter, not as
                    // text. AsNoTracking keeps the returned rows out of the context's change
                    // tracker, and ToListAsync loads them all before the grid is built.
                    var transactions = await _context.TransactionTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_TransactionTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey}, {_rightsStore.ProfileName})").AsNoTracking().ToListAsync();

                    // Fill is bool?, so only an explicit false returns the raw rows; null and true
                    // both build the grid. The grid has (Hours + 1) * (60 / Interval) + 1 slots
                    // spaced Interval minutes apart from start; the defaults 6 and 15 give 7 * 4 +
                    // 1 = 29 slots, from 08:00 to 15:00. A slot takes the first row with the same
                    // date, hour and minute (seconds are ignored); when no row matches, each field
                    // gets its type's default. Integer division means an Interval of 0 throws
                    // DivideByZeroException. The sequence is lazy: it re-scans the loaded list
                    // each time it is enumerated but never touches the database again.
                    if (result.Settings.Fill == false)
                        result.Datasets = transactions;

                    else
                        result.Datasets = Enumerable.Range(0, (result.Settings.Hours + 1) * (60 / result.Settings.Interval) + 1)
                                                    .Select(p => start.AddMinutes(p * result.Settings.Interval))
                                                        .Select(p => new TransactionTimeframe
                                                        {
                                                            TimeStamp = p,
                                                            Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(),
                                                            Granted = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Granted).FirstOrDefault(),
                                                            Denied = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Denied).FirstOrDefault(),
                                                            Alarms = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Alarms).FirstOrDefault(),
                                                        });

                    // Marks the read as successful so that disposing the scope at the end of the
                    // method commits instead of rolling back.
                    scope.Complete();
                    return result;
            }
            finally
            {
                // Runs on every exit path, including the early settings-only return and
                // exceptions, so each EnterMethod is paired.
                _logger.LeaveMethod();
            }
        }


        /// <summary>
        /// Uses the first dashboard row whose Widget equals Name. Non-empty Data is deserialized
        /// with Newtonsoft, so any properties missing from the JSON keep the defaults below. With
        /// no matching row, or empty Data, a fresh default Settings is returned.
        /// </summary>
        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            var model = dashboards.FirstOrDefault(p => p.Widget == Name);
            if (model is not null && string.IsNullOrEmpty(model.Data) == false)
                return JsonConvert.DeserializeObject<Settings>(model.Data);
            return new();
        }

        /// <summary>
        /// Only Hours, Interval and Fill shape the query and grid; Granted, Denied, Alarms and
        /// Total are returned to the caller unchanged inside the widget.
        /// </summary>
        private class Settings
        {
            public int Hours { get; set; } = 6;
            public int Interval { get; set; } = 15;
            public bool Granted { get; set; } = true;
            public bool Denied { get; set; } = true;
            public bool Alarms { get; set; } = true;
            public bool? Fill { get; set; } = null;
            public bool Total { get; set; } = false;
        }

        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public Settings Settings { get; set; }
            public IEnumerable<TransactionTimeframe> Datasets { get; set; }
        }
    }
}
