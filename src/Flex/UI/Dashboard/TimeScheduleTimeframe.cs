/*
 * Builds a dashboard widget that charts a time schedule's activity over recent hours, bucketed
 * into fixed-minute slots. Widget settings come from the matching dashboard's JSON data, with
 * defaults when absent, and a settings-only request returns before any database work. Otherwise it
 * finds the controller and schedule by their keys, encodes them into a packed address, and calls a
 * SQL table-valued function for the window. By default the returned rows are spread over a
 * complete slot grid so empty slots still appear; with Fill set to false the raw rows are
 * returned.
 */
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
    public class TimeScheduleTimeframe : IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly Gurock.SmartInspect.ISession _logger;

        public TimeScheduleTimeframe(DraravanFusionModel context, Gurock.SmartInspect.ISession<TimeScheduleTimeframe> logger)
        {
            _context = context;
            _logger = logger;
        }

        public string Name => "TimeScheduleTimeframe";

        public string[] HardwareTypes => new[] { "0:TimeSchedule" };

        public bool MultiUse => false;

        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
            _logger.EnterMethod(Gurock.SmartInspect.Level.Verbose, this, nameof(BuildWidgetAsync));
            try
            {
                // Settings are resolved before the settingsOnly check, so callers that only need
                // settings still receive them.
                var result = new Widget(Name)
                {
                    Settings = RetrieveSettings(dashboards)
                };

                if (settingsOnly)
                {
                    return result;
                }

                // Read-uncommitted keeps these reads from waiting on writers, and async flow lets
                // the ambient transaction follow the awaits below.
                using (var scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }, TransactionScopeAsyncFlowOption.Enabled))
                {
                    // Controllers join TimeSchedules on QtyTimezones = TimeScheduleSet, so a
                    // schedule matches only when it belongs to the set of the controller
                    // identified by parentKey.
                    var timeSchedule = await (from q in _context.Controllers.Join(_context.TimeSchedules, q => q.QtyTimezones, t => t.TimeScheduleSet, (q, t) => new { q, t }).Where(q => q.q.UniqueKey == parentKey && q.t.UniqueKey == uniqueKey)
                                              select new { q.q.Site, Controller = q.q.Controller1, TimeSchedule = q.t.TimeSchedule1 }).FirstOrDefaultAsync();

                    // With no matching controller and schedule, the widget is returned with
                    // Datasets unset and the scope is never completed.
                    if (timeSchedule != null)
                    {
                        // Start is truncated to the top of the hour, Hours back: at 14:37:22.5
                        // with Hours = 6, start is 08:00:00.000.
                        DateTime now = DateTime.Now, start = now.AddHours(-result.Settings.Hours).AddMinutes(-now.Minute).AddSeconds(-now.Second).AddMilliseconds(-now.Millisecond);
                        var tsAddress = Common.PackedAddress.Encode(Common.HardwareType.TimeSchedule, timeSchedule.Site, timeSchedule.Controller, timeSchedule.TimeSchedule);
                        // Interpolated values go to the function as SQL parameters, not spliced
                        // text.
                        var transactions = await _context.TimeScheduleTimeframes.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_TimeScheduleTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {tsAddress})").ToListAsync();

                        // Null Fill counts as true, so filling happens unless the setting is
                        // explicitly false.
                        if (!result.Settings.Fill.HasValue || result.Settings.Fill.Value != false)
                        {
                            // The grid has (Hours + 1) * (60 / Interval) slots, e.g. 7 * 4 = 28
                            // for the defaults, running 08:00, 08:15 … 14:45. Each slot takes the
                            // first row with the same date, hour and minute (seconds ignored), or
                            // the default value when none matches. The projection is deferred and
                            // runs when Datasets is enumerated.
                            result.Datasets = Enumerable.Range(0, (result.Settings.Hours + 1) * (60 / result.Settings.Interval)).Select(p => start.AddMinutes(p * result.Settings.Interval))
                                        .Select(p => new EntityFrameworkCore.Composites.TimeScheduleTimeframe
                                        {
                                            TimeStamp = p,
                                            Total = (from t in transactions
                                                     where t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute
                                                     select t.Total).FirstOrDefault(),
                                            Active = (from t in transactions
                                                      where t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute
                                                      select t.Active).FirstOrDefault(),
                                            Inactive = (from t in transactions
                                                        where t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute
                                                        select t.Inactive).FirstOrDefault(),
                                        });
                        }
                        else
                        {
                            // Unfilled mode returns only the rows the function produced, so slots
                            // without data are absent.
                            result.Datasets = transactions;
                        }

                        scope.Complete();
                    }

                    return result;
                }
            }
            finally
            {
                _logger.LeaveMethod(Gurock.SmartInspect.Level.Verbose, this, nameof(BuildWidgetAsync));
            }
        }

        /// <summary>
        /// Uses the first dashboard whose Widget equals this builder's Name; JSON omitting a
        /// property keeps that property's initializer default.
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

        /// <summary>
        /// Active, Inactive and Total are not read here; they travel with the widget's settings to
        /// the consumer.
        /// </summary>
        private class Settings
        {
            public bool? Fill { get; set; }
            public int Hours { get; set; } = 6;
            public int Interval { get; set; } = 15;
            public bool Active { get; set; } = true;
            public bool Inactive { get; set; } = true;
            public bool Total { get; set; } = false;
        }

        private class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }

            public IEnumerable<EntityFrameworkCore.Composites.TimeScheduleTimeframe> Datasets { get; set; }
            public string Name { get; set; }
            public Settings Settings { get; set; }
        }
    }
}
