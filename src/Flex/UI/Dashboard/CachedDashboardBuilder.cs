/*
 * Base for dashboard builders that keep each built widget in memory for a short time. Subclasses
 * supply Name, HardwareTypes, MultiUse and BuildWidget. The public BuildWidgetAsync looks up a key
 * made from those values, the operator profile and the call's arguments. It calls BuildWidget only
 * on a miss and stores the result using Options.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Gurock.SmartInspect;
using Microsoft.Extensions.Primitives;

namespace Flex.UI.Dashboard
{
    public abstract class CachedDashboardBuilder : IDashboardBuilder
    {
        private readonly ISession _logger;
        private readonly IMemoryCache _memoryCache;
        /// <summary>
        /// Exposed to subclasses. Its ProfileName also keeps cache entries separate for each
        /// operator profile.
        /// </summary>
        protected readonly IOperatorRightsStore RightsStore;
        
        public abstract string Name { get; }
        public abstract string[] HardwareTypes { get; }
        public abstract bool MultiUse { get; }
        protected abstract Task<IDashboardWidget> BuildWidget(IEnumerable<FlexV2Dashboard> dashboards,
            string hardwareType,
            Guid uniqueKey,
            Guid parentKey,
            bool settingsOnly);
        
        /// <summary>
        /// With absolute expiration, the entry expires 5 seconds after it is stored, regardless of reads.
        /// </summary>
        protected virtual MemoryCacheEntryOptions Options { get; } = new MemoryCacheEntryOptions()
            .SetAbsoluteExpiration(TimeSpan.FromSeconds(5));
        
        protected CachedDashboardBuilder(ISession logger,
            IMemoryCache memoryCache,
            IOperatorRightsStore rightsStore)
        {
            _logger = logger;
            _memoryCache = memoryCache;
            RightsStore = rightsStore;
        }

        /// <summary>
        /// The key holds only Name, HardwareTypes, MultiUse and profile. uniqueKey, hardwareType
        /// and settingsOnly are appended per call, so calls that differ in those use separate entries.
        /// </summary>
        private string CachedId => $"{Name}:{HardwareTypes}:{MultiUse}:{RightsStore.ProfileName}";
        
        public async Task<IDashboardWidget> BuildWidgetAsync(IEnumerable<FlexV2Dashboard> dashboards,
            string hardwareType,
            Guid uniqueKey,
            Guid parentKey,
            bool settingsOnly)
        {
            // dashboards and parentKey are not part of the key, so calls that differ only in them
            // get the same cached widget until it expires.
            var cachedId = $"{CachedId}:{hardwareType}:{uniqueKey}:{settingsOnly}";
            if (_memoryCache.TryGetValue<IDashboardWidget>(cachedId, out var cache))
            {
                _logger.LogString(Level.Message, "Returning cached widget.", cachedId);
                return cache;
            }

            // Two calls that miss at the same time each build and store a widget, and the later
            // Set replaces the earlier entry.
            var widget = await BuildWidget(dashboards, hardwareType, uniqueKey, parentKey, settingsOnly);
            
            // Set returns the stored widget, so this caller gets the same instance a later cache
            // hit would return.
            return _memoryCache.Set(cachedId, widget, Options);
        }
    }
}
