/*
 * Builds the audit-event widget for one piece of hardware. Settings come from the matching
 * dashboard's JSON. The newest audits tied to the hardware's key are then read inside a
 * read-uncommitted transaction scope, mapped to API audit objects and limited to DefaultCount
 * entries. With settingsOnly the query is skipped and Datasets stays null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Transactions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Audit;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Flex.UI.Dashboard
{
    public class AuditEvent : IDashboardBuilder
    {
        private readonly DraravanFusionModel _context;
        private readonly IMapper _mapper;

        public AuditEvent(DraravanFusionModel context, IMapper mapper)
        {
            _context = context;
            _mapper = mapper;
        }
        public string Name => nameof(AuditEvent);
        public string[] HardwareTypes => new[]
        {
            "0:Door", "1:Door", "9:Door", "13:Door", "0:Elevator", "1:Elevator", "0:Controller", "1:Controller", "0:Input", "1:Input", "0:Output", "1:Output", "0:SubController", "1:SubController", "0:MonitorPointGroup", "1:MonitorPointGroup"
        };
        public bool MultiUse => true;

        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards,
            string hardwareType,
            Guid uniqueKey,
            Guid parentKey,
            bool settingsOnly)
        {
            var result = new Widget(Name)
            {
                Settings = RetrieveSettings(dashboards)
            };

            if (settingsOnly)
                return result;

            // Async flow keeps the awaited ToListAsync inside this scope, and the scope is
            // completed only once the list has loaded.
            using var scope = new TransactionScope(TransactionScopeOption.Required,
                new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted },
                TransactionScopeAsyncFlowOption.Enabled);

            // Audits are joined to their details and filtered on a HardwareKey detail whose value
            // is the key's default Guid text. Entries with AuditAction Retrieve (16) are excluded.
            var query = _context.FlexV2AuditDetails.AsNoTracking().Join(_context.FlexV2Audits.AsNoTracking(), AD => AD.UniqueKey, A => A.UniqueKey,
                    (AD, A) => new
                    {
                        AD,
                        A
                    }).Where(h => h.A.AuditAction != (int)AuditAction.Retrieve && h.AD.Name == ("HardwareKey") && h.AD.Value == uniqueKey.ToString())
                .OrderByDescending(h => h.A.AuditDateTime)
                .ThenByDescending(h => h.AD.Index)
                .Select(h => h.A);
            
            // Newest audits come first, with ties broken by the higher detail Index. ProjectTo
            // does the mapping inside the database query, and Take applies DefaultCount after it,
            // so the default of 5 returns at most five audits. Nothing runs until ToListAsync.
            result.Datasets = await query
                .ProjectTo<API.DataObjects.Audit>(_mapper.ConfigurationProvider)
                .Take(result.Settings.DefaultCount)
                .ToListAsync();

            scope.Complete();

            return result;
        }

        private Settings RetrieveSettings(IEnumerable<FlexV2Dashboard> dashboards)
        {
            // Settings come from the first dashboard whose Widget matches Name. Missing or empty
            // Data falls back to the defaults.
            var dashboard = dashboards.FirstOrDefault(p =>
                p.Widget == Name);

            if (dashboard != null && !string.IsNullOrEmpty(dashboard.Data))
                return JsonConvert.DeserializeObject<Settings>(dashboard.Data);

            return new Settings();
        }

        class Settings
        {
            /// <summary>
            /// Upper bound on the number of returned audits, 5 unless the dashboard JSON sets it.
            /// </summary>
            public int DefaultCount { get; set; } = 5;
        }

        class Widget : IDashboardWidget
        {
            public Widget(string name)
            {
                Name = name;
            }
            
            public string Name { get; set; }
            public Settings Settings { get; set; }
            /// <summary>
            /// Holds the mapped audits, already materialized as a list.
            /// </summary>
            public IEnumerable<API.DataObjects.Audit> Datasets { get; set; }
        }
    }
}
