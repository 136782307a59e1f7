/*
 * Builds the input-point-over-time dashboard widget for the "0:Input" hardware type. It reads the
 * widget's saved JSON settings and works out a start time aligned to the top of an hour. It then
 * reads total, armed, disarmed and fault counts per interval from the
 * FlexV2_InputPointTypeTimeframe table function. BuildWidgetAsync drives the flow,
 * RetrieveSettings supplies the Settings, and a private Widget returns both. Unless Fill is
 * explicitly false, the rows are laid onto a fixed grid of interval slots so that empty slots
 * still appear. The read runs inside a read-uncommitted TransactionScope.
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
    /// <summary>
    /// Implements IDashboardBuilder directly, so BuildWidgetAsync is the public entry point and no
    /// caching layer is involved here.
    /// </summary>
    public class InputPointTimeframe : IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public InputPointTimeframe(DraravanFusionModel context, ISession<InputPointTimeframe> logger)
        {
            _context = context;
            _logger = logger;
        }

        public string Name => "InputPointTimeframe";

        public string[] HardwareTypes => new[] { "0:Input" };

        public bool MultiUse => false;

        /// <summary>
        /// Only uniqueKey from the identifying arguments reaches the query; hardwareType and
        /// parentKey are not read.
        /// </summary>
        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
            _logger.EnterMethod();
            try
            {
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };
                // Settings-only requests return before any date work or database call, leaving
                // Datasets null.
                if (settingsOnly)
                    return result;

                // Start is now minus Hours, moved back to the start of that hour down to the
                // millisecond. For example, 09:12:05.250 with Hours 6 becomes 03:12:05.250 and
                // then 03:00:00.000.
                var currentDateTime = DateTime.Now;

                var dateTime = currentDateTime.AddHours(-result.Settings.Hours);
                dateTime = dateTime.AddMinutes(-currentDateTime.Minute);
                dateTime = dateTime.AddSeconds(-currentDateTime.Second);
                var start = dateTime.AddMilliseconds(-currentDateTime.Millisecond);
                // AsyncFlowOption.Enabled keeps the ambient read-uncommitted transaction attached
                // across the await that follows.
                using var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadUncommitted }, TransactionScopeAsyncFlowOption.Enabled);
                // The interpolated values become SQL parameters. This query has no AsNoTracking,
                // so the returned rows are tracked by the context.
                var transactions = await _context.InputPointTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_InputPointTypeTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey})").ToListAsync();
                // Only an explicit false for the nullable Fill returns the raw rows; null and true
                // build the grid. Here the grid has (Hours + 1) * (60 / Interval) slots, which is
                // 7 * 4 = 28 with the defaults, so from start 03:00 the last slot is 09:45. Each
                // slot copies the first row with the same date, hour and minute, or gets its
                // type's default when none matches. An Interval of 0 throws DivideByZeroException
                // when the grid is built.
                if (result.Settings.Fill == false)
                    result.Datasets = transactions;

                else
                    result.Datasets = Enumerable.Range(0, (result.Settings.Hours + 1) * (60 / result.Settings.Interval))
                                                .Select(p => start.AddMinutes(p * result.Settings.Interval))
                                                .Select(p => new EntityFrameworkCore.Composites.InputPointTimeframe
                                                {
                                                    TimeStamp = p,
                                                    Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(),
                                                    Armed = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Armed).FirstOrDefault(),
                                                    Disarmed = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Disarmed).FirstOrDefault(),
                                                    Faults = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Faults).FirstOrDefault(),
                                                });

                // Without this call, disposing the scope would end the transaction as not
                // completed.
                scope.Complete();
                return result;
            }
            finally
            {
                // Closes the logging entry on every exit, including exceptions and the early
                // return.
                _logger.LeaveMethod();
            }
        }

        /// <summary>
        /// Uses the first dashboard whose Widget equals Name. Non-empty JSON overrides only the
        /// properties it contains; otherwise all defaults apply.
        /// </summary>
        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            var model = dashboards.FirstOrDefault(p => p.Widget == Name);
            if (model is not null && string.IsNullOrEmpty(model.Data) == false)
                return JsonConvert.DeserializeObject<Settings>(model.Data);
            return new();
        }

        /// <summary>
        /// Armed, Disarmed, Faults and Total do not change the query or the grid; they are only
        /// returned inside the widget.
        /// </summary>
        private class Settings
        {
            public int Hours { get; set; } = 6;
            public int Interval { get; set; } = 15;
            public bool Armed { get; set; } = true;
            public bool Disarmed { get; set; } = true;
            public bool Faults { get; set; } = true;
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
            public IEnumerable<EntityFrameworkCore.Composites.InputPointTimeframe> Datasets { get; set; }
        }
    }
}
