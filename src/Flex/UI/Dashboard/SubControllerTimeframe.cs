/*
 * Builds a dashboard widget with per-timestamp Total, Online and Offline figures for the given
 * uniqueKey over a recent window of hours. BuildWidgetAsync reads the widget's saved JSON settings
 * through RetrieveSettings. Unless only settings are wanted, it then queries a table-valued SQL
 * function inside a read-uncommitted transaction scope. The loaded rows are either returned as
 * they are or, when filling is on, laid onto a fixed grid of time slots so that slots without a
 * row carry default values.
 */
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;

namespace Flex.UI.Dashboard
{
    public class SubControllerTimeframe : IDashboardBuilder
    {
        /// <summary>
        /// Database context whose SubControllerTimeframe set supplies the entity type for the raw
        /// SQL query below.
        /// </summary>
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public SubControllerTimeframe(DraravanFusionModel context, ISession<SubControllerTimeframe> logger)
        {
            _context = context;
            _logger = logger;
        }

        public string Name => nameof(SubControllerTimeframe);

        public string[] HardwareTypes => new[] { "0:SubController" };

        public bool MultiUse => false;

        /// <summary>
        /// When settingsOnly is true, only the deserialized settings come back and the database is
        /// not touched; hardwareType and parentKey are not read here.
        /// </summary>
        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
            _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
            try
            {
                var widget = new Widget(Name) { Settings = RetrieveSettings(dashboards) };

                if (settingsOnly)
                    return widget;

                var frame = DateTime.Now;
                // Window start is now minus Hours, truncated to the whole hour: at 14:37:12.500
                // with Hours 6, start is 08:00:00.000.
                var start = frame
                    .AddHours(-(widget.Settings.Hours))
                    .AddMinutes(-frame.Minute)
                    .AddSeconds(-frame.Second)
                    .AddMilliseconds(-frame.Millisecond);

                // Reads run under read-uncommitted isolation; async flow is enabled so the ambient
                // transaction follows the awaited query onto whichever thread resumes it.
                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }, TransactionScopeAsyncFlowOption.Enabled))
                {
                    // FromSqlInterpolated sends the four interpolated values to the
                    // FlexV2_SubControllerTimeframe function as DB parameters, not as SQL text;
                    // ToListAsync loads every row before the fill step.
                    var transactions = await _context.SubControllerTimeframe
                        .FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_SubControllerTimeframe]({widget.Settings.Hours}, {widget.Settings.Interval}, {start}, {uniqueKey})")
                        .ToListAsync();

                    // Fill is nullable and only an explicit false returns the raw rows; a missing
                    // or null Fill takes the gap-filling branch.
                    if (widget.Settings.Fill == false)
                        widget.Datasets = transactions;
                    else
                    {
                        // Makes (Hours + 1) * (60 / Interval) slots from start, Interval minutes
                        // apart; defaults 6 and 15 give 7 * 4 = 28 slots, 08:00 through 14:45 in
                        // the example above. Each slot copies the first row with the same date,
                        // hour and minute (seconds ignored), or the type's default when none
                        // matches. The query is deferred and runs over the in-memory list when
                        // Datasets is enumerated. Integer division means an Interval over 60 gives
                        // no slots, and zero throws DivideByZeroException.
                        widget.Datasets = Enumerable.Range(0, (widget.Settings.Hours + 1) * (60 / widget.Settings.Interval))
                                                     .Select(p => start.AddMinutes(p * widget.Settings.Interval))
                                                     .Select(p => new Flex.EntityFrameworkCore.Composites.SubControllerTimeframe
                                                     {
                                                         TimeStamp = p,
                                                         Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute)
                                                                             .Select(t => t.Total)
                                                                             .FirstOrDefault(),
                                                         Online = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute)
                                                                             .Select(t => t.Online)
                                                                             .FirstOrDefault(),
                                                         Offline = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute)
                                                                            .Select(t => t.Offline)
                                                                            .FirstOrDefault()
                                                     });
                    }

                    // Marks the scope successful; disposing it without this aborts the ambient
                    // transaction.
                    scope.Complete();
                    return widget;
                }
            }
            finally
            {
                // Runs on every exit path, including exceptions, so each EnterMethod log entry is
                // paired with a LeaveMethod.
                _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
            }
        }

        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            // Only the first dashboard row whose Widget equals Name is used; later duplicates are
            // ignored.
            var settings = dashboards.FirstOrDefault(p => p.Widget == Name);
            // Newtonsoft sets only properties present in the JSON, so omitted ones keep the
            // initializer defaults below.
            if (settings is not null && string.IsNullOrEmpty(settings.Data) == false)
                return JsonConvert.DeserializeObject<Settings>(settings.Data);

            // No matching row, or a row with null or empty Data, yields all defaults.
            return new Settings();
        }

        private class Settings
        {
            /// <summary>
            /// Null by default, which BuildWidgetAsync treats the same as true.
            /// </summary>
            public bool? Fill { get; set; }
            public bool Total { get; set; }
            /// <summary>
            /// Hours back from the current hour; the filled grid spans Hours + 1 hours.
            /// </summary>
            public int Hours { get; set; } = 6;
            /// <summary>
            /// Minutes between grid slots; passed to the SQL function and divided into 60 when
            /// filling.
            /// </summary>
            public int Interval { get; set; } = 15;
            public bool Online { get; set; } = true;
            public bool Offline { get; set; } = true;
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
            /// Either the raw query rows or the filled grid, depending on Settings.Fill.
            /// </summary>
            public IEnumerable<Flex.EntityFrameworkCore.Composites.SubControllerTimeframe> Datasets { get; set; }
        }
    }
}
