/*
 * Builds the direct-commands dashboard widget, which shows the commands a dashboard is configured
 * to list. The saved JSON holds a list of command keys, which BuildWidget reads through
 * RetrieveSettings. Unless only settings are requested, it then loads every command from the
 * command store and keeps those whose key appears in that list.
 */
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Flex.Hardware;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Stores.Abstraction;

using Gurock.SmartInspect;

using Microsoft.Extensions.Caching.Memory;

using Newtonsoft.Json;

using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;

namespace Flex.UI.Dashboard
{
    public class DirectCommands : CachedDashboardBuilder
    {
        private readonly IDirectCommandStore _commandStore;
        private readonly ISession _logger;
        public override string Name { get; } = @"DirectCommands";
        public DirectCommands(IDirectCommandStore commandStore, ISession<DirectCommands> logger, IMemoryCache memoryCache, IOperatorRightsStore rightsStore) : base(logger, memoryCache, rightsStore)
        {
          _commandStore = commandStore;
          _logger = logger;
        }
        /// <summary>
        /// A one-element array holding null, not an empty array.
        /// </summary>
        public override string[] HardwareTypes => new string[] { null };
        public override bool MultiUse => false;
        protected override async Task<IDashboardWidget> BuildWidget(IEnumerable<FlexV2Dashboard> dashboards, string hardwareType, Guid uniqueKey, Guid parentKey, bool settingsOnly)
        {
          _logger.EnterMethod(Level.Verbose, this, nameof(BuildWidget));
          try
          {
            Widget result = new Widget(Name) { Settings = RetrieveSettings(dashboards) };
            if (settingsOnly)
            {
              return result;
            }
            var results = await _commandStore.GetAll();
            // Output follows the store's order, not the saved list's order. A key listed twice
            // still yields its command once, and an empty list yields no commands. The filter is
            // lazy and runs each time Commands is enumerated.
            result.Commands = results.ReturnValue.Where(p => result.Settings.Commands.Contains(p.UniqueKey));
            return result;
          }
          finally
          {
            _logger.LeaveMethod(Level.Verbose, this, nameof(BuildWidget));
          }
        }
        /// <summary>
        /// Uses the first entry stored under this widget's name. With no entry or empty Data, it
        /// returns defaults with an empty Commands list.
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
        public class Settings
        {
          public List<Guid> Commands { get; set; } = new List<Guid>();
        }
        public class Widget : IDashboardWidget
        {
          public Widget(string name) => Name = name;
          public string Name { get; set; }
          public Settings Settings { get; set; }
          public IEnumerable<DirectCommand> Commands { get; set; }
        }
    }
}
