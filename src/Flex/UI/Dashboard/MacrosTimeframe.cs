/*
 * Builds the macros-over-time dashboard widget for the "0:Macro" hardware type. It reads the
 * widget's saved JSON settings and works out a start time aligned to the top of an hour. It then
 * reads total, executed, resumed and no-action counts per interval from the FlexV2_MacrosTimeframe
 * table function. BuildWidgetAsync drives the flow, RetrieveSettings supplies the Settings, and a
 * private Widget returns both. Unless Fill is explicitly false, the rows are laid onto a fixed
 * grid of interval slots so that slots without rows still appear. The read runs inside a
 * read-uncommitted TransactionScope.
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
    /// Implements IDashboardBuilder directly, so every call to BuildWidgetAsync goes to the
    /// database unless only settings are asked for.
    /// </summary>
    public class MacrosTimeframe : IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public MacrosTimeframe(DraravanFusionModel context, ISession<MacrosTimeframe> logger)
        {
            _context = context;
            _logger = logger;
        }

        public string Name => "MacrosTimeframe";

        public string[] HardwareTypes => new[] { "0:Macro" };

        public bool MultiUse => false;

        /// <summary>
        /// The query is keyed only by uniqueKey; hardwareType and parentKey are not read.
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
                // Returns a widget with settings but a null Datasets, without opening a
                // transaction.
                if (settingsOnly)
                    return result;

                // Start is now minus Hours, moved back to the start of that hour down to the
                // millisecond. For example, 22:50:30.000 with Hours 6 becomes 16:50:30.000 and
                // then 16:00:00.000.
                var currentDateTime = DateTime.Now;

                var dateTime = currentDateTime.AddHours(-result.Settings.Hours);
                dateTime = dateTime.AddMinutes(-currentDateTime.Minute);
                dateTime = dateTime.AddSeconds(-currentDateTime.Second);
                var start = dateTime.AddMilliseconds(-currentDateTime.Millisecond);
                // The scope must flow across the await, which AsyncFlowOption.Enabled allows;
                // reads inside it use read-uncommitted isolation.
                using var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadUncommitted }, TransactionScopeAsyncFlowOption.Enabled);
                // Hours, Interval, start and uniqueKey are sent as SQL parameters. The results are
                // fully loaded into a list before any grid work.
                var transactions = await _context.MacrosTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_MacrosTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey})").ToListAsync();
                // A null Fill, the default, builds the grid just as true does. The grid has (Hours
                // + 1) * (60 / Interval) slots, 28 with the defaults, running from 16:00 to 22:45
                // in the example. Each slot copies the first row matching its date, hour and
                // minute, or gets its type's default when none matches. An Interval of 0 throws
                // DivideByZeroException. The grid is lazy and re-scans the loaded list each time
                // it is enumerated.
                if (result.Settings.Fill == false)
                    result.Datasets = transactions;

                else
                    result.Datasets = Enumerable.Range(0, (result.Settings.Hours + 1) * (60 / result.Settings.Interval))
                                                .Select(p => start.AddMinutes(p * result.Settings.Interval))
                                                .Select(p => new EntityFrameworkCore.Composites.MacrosTimeframe
                                                {
                                                    TimeStamp = p,
                                                    Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(),
                                                    Executed = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Executed).FirstOrDefault(),
                                                    Resumed = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Resumed).FirstOrDefault(),
                                                    NoAction = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.NoAction).FirstOrDefault(),
                                                });

                // Completes the scope before returning, so the transaction ends as committed when
                // the using declaration disposes it.
                scope.Complete();
                return result;
            }
            finally
            {
                // Pairs with EnterMethod on every path out of the try block.
                _logger.LeaveMethod();
            }
        }

        /// <summary>
        /// Takes the first dashboard whose Widget equals Name. Non-empty Data is deserialized, and
        /// any properties absent from the JSON keep their initializer values.
        /// </summary>
        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            var model = dashboards.FirstOrDefault(p => p.Widget == Name);
            if (model is not null && string.IsNullOrEmpty(model.Data) == false)
                return JsonConvert.DeserializeObject<Settings>(model.Data);
            return new();
        }

        /// <summary>
        /// Executed, Resumed, NoAction and Total are not consulted while building; they travel back
        /// unchanged inside the widget.
        /// </summary>
        private class Settings
        {
            public int Hours { get; set; } = 6;
            public int Interval { get; set; } = 15;
            public bool Executed { get; set; } = true;
            public bool Resumed { get; set; } = true;
            public bool NoAction { get; set; } = true;
            public bool? Fill { get; set; } = null;
            public bool Total { get; set; } = false;
        }

        /// <summary>
        /// Unlike the other two widgets, Name has a setter here, so it can change after
        /// construction.
        /// </summary>
        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }

            public string Name { get; set; }
            public Settings Settings { get; set; }
            public IEnumerable<EntityFrameworkCore.Composites.MacrosTimeframe> Datasets { get; set; }
        }
    }
}
