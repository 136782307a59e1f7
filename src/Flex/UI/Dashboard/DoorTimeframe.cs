/*
 * Builds the door timeframe dashboard widget for doors and elevators, with Total, Forced, Held,
 * Closed, Granted and Denied counts per time slot. Saved JSON settings give a look-back window in
 * hours and a slot width in minutes. A table-valued function returns the rows for one device,
 * starting from a time aligned to the hour. Settings are always resolved first. No query runs when
 * only settings are wanted or no device key is given. Unless Fill is explicitly false, rows are
 * laid onto a fixed slot grid, and empty slots keep default counts.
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
    public class DoorTimeframe : IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;
        public DoorTimeframe(DraravanFusionModel context, ISession<DoorTimeframe> logger)
        {
          _context = context;
          _logger = logger;
        }
        public string Name => @"DoorTimeframe";
        public string[] HardwareTypes => new[] { 
            "0:Door", 
            "1:Door",
            "0:Elevator", 
            "1:Elevator" 
        };
        public bool MultiUse => false;
        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
          _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidgetAsync));
          try
          {
            Widget result = new Widget(Name) { Settings = RetrieveSettings(dashboards) };
            // Besides settings-only requests, Guid.Empty also returns just the settings, so the
            // function is only called for a specific device.
            if (settingsOnly || uniqueKey == Guid.Empty)
            {
              return result;
            }
            // Start is the top of the hour, Hours back in local time: at 09:05:30 with Hours 2 the
            // steps give 07:00:00.000.
            DateTime now = DateTime.Now;
            DateTime temp = now.AddHours(-result.Settings.Hours);
            temp = temp.AddMinutes(-now.Minute);
            temp = temp.AddSeconds(-now.Second);
            DateTime start = temp.AddMilliseconds(-now.Millisecond);
            var options = new TransactionOptions
            {
              IsolationLevel = IsolationLevel.ReadUncommitted
            };
            // Read-uncommitted isolation in a scope that flows across the await; the query does
            // not wait on uncommitted writes and may read them.
            using (var scope = new TransactionScope(TransactionScopeOption.Required, options, TransactionScopeAsyncFlowOption.Enabled))
            {
              // Hours, interval, start and device key are sent as SQL parameters.
              List<Flex.EntityFrameworkCore.Composites.DoorTimeframe> transactions = await _context.DoorTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_DoorTimeframe]({result.Settings.Hours}, {result.Settings.Interval}, {start}, {uniqueKey})").ToListAsync();
              // Only an explicit false returns raw rows; a null Fill is filled like true.
              if (result.Settings.Fill == false)
              {
                result.Datasets = transactions;
              }
              else
              {
                // Slot count is (Hours + 1) * (60 / Interval) using integer division: Hours 2 and
                // Interval 30 give 3 * 2 = 6 slots, from 07:00 to 09:30. Each slot takes every
                // counter from the first row whose date, hour and minute match, ignoring seconds,
                // or the default when none does. The projection is lazy and is recomputed on each
                // enumeration.
                result.Datasets = Enumerable.Range(0, ((result.Settings.Hours + 1) * (60 / result.Settings.Interval))).Select(p => start.AddMinutes(p * result.Settings.Interval)).Select(p => {
                  return new Flex.EntityFrameworkCore.Composites.DoorTimeframe()
                  {
                    TimeStamp = p,
                    Total = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Total).FirstOrDefault(),
                    Forced = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Forced).FirstOrDefault(),
                    Held = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Held).FirstOrDefault(),
                    Closed = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Closed).FirstOrDefault(),
                    Granted = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Granted).FirstOrDefault(),
                    Denied = transactions.Where(t => t.TimeStamp.Date == p.Date && t.TimeStamp.Hour == p.Hour && t.TimeStamp.Minute == p.Minute).Select(t => t.Denied).FirstOrDefault()
                  };
                });
              }
              // Completing the scope makes its disposal commit rather than roll back.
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
        /// Uses the first entry under this widget's name. No entry or empty Data gives defaults,
        /// and omitted JSON properties keep their initializer values.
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
        /// <summary>
        /// Fill is nullable so that a missing value can be told apart from false. Hours defaults to
        /// 6 and Interval to 15 minutes.
        /// </summary>
        private class Settings
        {
          public bool? Fill { get; set; }
          public bool Total { get; set; }
          public int Hours { get; set; } = 6;
          public int Interval { get; set; } = 15;
          public bool Forced { get; set; } = true;
          public bool Held { get; set; } = true;
          public bool Closed { get; set; } = true;
          public bool Granted { get; set; } = true;
          public bool Denied { get; set; } = true;
        }
        private class Widget : IDashboardWidget
        {
          public Widget(string name) => Name = name;
          public string Name { get; set; }
          public Settings Settings { get; set; }
          public IEnumerable<Flex.EntityFrameworkCore.Composites.DoorTimeframe> Datasets { get; set; }
        }
    }
}
