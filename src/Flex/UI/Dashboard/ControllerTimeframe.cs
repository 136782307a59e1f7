/*
 * Builds the controller timeframe dashboard widget. Saved JSON settings give a look-back window in
 * hours and a slot width in minutes, and a database table-valued function returns counts for one
 * controller, starting from a time aligned to the hour. Settings are always resolved first, so a
 * settings-only request gets them without any query. Unless Fill is explicitly false, the returned
 * rows are laid onto a fixed grid of time slots, so slots with no row carry default counts.
 */
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore.Composites;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Transactions;

namespace Flex.UI.Dashboard
{
    public class ControllerTimeframe : IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;
        public ControllerTimeframe(DraravanFusionModel context, ISession<ControllerTimeframe> logger)
        {
          _context = context;
          _logger = logger;
        }
        public string Name => @"ControllerTimeframe";
        public string[] HardwareTypes => new[] { "0:Controller", "1:Controller" };
        public bool MultiUse => false;
        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
          _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
          try
          {
            // Settings are resolved before the settingsOnly check so the caller always receives
            // them; Datasets stays null on that path.
            Widget result = new Widget(Name) { Settings = RetrieveSettings(dashboards) };
            if (settingsOnly)
            {
              return result;
            }
            // Start is the top of the hour, Hours back in local time: at 14:37:12.500 with Hours 6
            // the steps give 08:00:00.000.
            DateTime now = DateTime.Now;
            DateTime temp = now.AddHours(-result.Settings.Hours);
            temp = temp.AddMinutes(-now.Minute);
            temp = temp.AddSeconds(-now.Second);
            DateTime start = temp.AddMilliseconds(-now.Millisecond);
            // Read-uncommitted isolation in an ambient scope that flows across the await, so the
            // query does not wait on rows other transactions are still writing and may see them
            // uncommitted.
            var options = new TransactionOptions
            {
              IsolationLevel = IsolationLevel.ReadUncommitted
            };
            using (var scope = new TransactionScope(TransactionScopeOption.Required, options, TransactionScopeAsyncFlowOption.Enabled))
            {
              // The interpolated values are sent as SQL parameters, not spliced into the text.
              List<Flex.EntityFrameworkCore.Composites.ControllerTimeframe> transactions = await _context.ControllerTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_ControllerTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey})").ToListAsync();
              // Only an explicit false returns raw rows; a missing Fill (null) is treated like
              // true.
              if (result.Settings.Fill == false)
              {
                result.Datasets = transactions;
              }
              else
              {
                // Slot count is (Hours + 1) * (60 / Interval) using integer division: Hours 6 and
                // Interval 15 give 7 * 4 = 28 slots, from 08:00 to 14:45. Each slot takes the
                // first row matching its date, hour and minute (seconds ignored), or default
                // values when none matches. The projection is lazy and runs again each time
                // Datasets is enumerated.
                result.Datasets = Enumerable.Range(0, ((result.Settings.Hours + 1) * (60 / result.Settings.Interval))).Select(p => start.AddMinutes(p * result.Settings.Interval)).Select(p => {
                  return new Flex.EntityFrameworkCore.Composites.ControllerTimeframe()
                  {
                    TimeStamp = p,
                    Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(),
                    Online = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Online).FirstOrDefault(),
                    Offline = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Offline).FirstOrDefault()
                  };
                });
              }
              // Marks the scope complete so disposing it commits instead of rolling back.
              scope.Complete();

              return result;
            }
          }
          finally
          {
            _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
          }
        }
        /// <summary>
        /// Uses the first entry stored under this widget's name. No entry or empty Data yields
        /// defaults, and JSON that omits a property keeps its initializer value.
        /// </summary>
        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
          FlexV2Dashboard store = dashboards.FirstOrDefault(p => p.Widget == this.Name);
          if (store != null && !String.IsNullOrEmpty(store.Data))
          {
            return JsonConvert.DeserializeObject<Settings>(store.Data);
          }
          return new Settings();
        }
        private class Settings
        {
          public bool? Fill { get; set; }
          public bool Total { get; set; }
          public int Hours { get; set; } = 6;
          public int Interval { get; set; } = 15;
          public bool Online { get; set; } = true;
          public bool Offline { get; set; } = true;
        }
        private class Widget : IDashboardWidget
        {
          public Widget(string name) => Name = name;
          public string Name { get; set; }
          public Settings Settings { get; set; }
          public IEnumerable<Flex.EntityFrameworkCore.Composites.ControllerTimeframe> Datasets { get; set; }
        }
    }
}
