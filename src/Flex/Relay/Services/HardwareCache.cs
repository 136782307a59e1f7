/*
 * In-memory, indexed copy of hardware rows from the database, kept in a ConcurrentIndexedList of
 * Hardware items. The constructor loads every row synchronously, and Refresh later clears and
 * reloads the list. The lookups read the list by named keys: Type, UniqueKey, or the composite
 * Index made of UniqueKey followed by ParentKey. Hardware.GetValue maps those key names to
 * property values for the list. Because it is registered as a singleton, the load happens once
 * when the cache is first resolved.
 */
using Flex.EntityFrameworkCore;
using Flex.Relay.Services.Abstractions;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Z.EntityFramework.Plus;
using CodexMicroORM.Core.Collections;
using CodexMicroORM.Core;
using System.Collections.Immutable;
using Flex.Shared.CodexMicro.Collections;

namespace Flex.Relay.Services
{
    internal class HardwareCache : Services.Abstractions.IHardwareCache
    {
        private readonly ISession _logger;
        private readonly ConcurrentIndexedList<Hardware> _hardware;
        private readonly IDbContextFactory<DraravanFusionModel> _contextFactory;
        private readonly RWLockInfo _lock = new RWLockInfo();

        public HardwareCache(ISession<HardwareCache> logger, IDbContextFactory<DraravanFusionModel> contextFactory)
        {
            _logger = logger;
            _contextFactory = contextFactory;
            // Lookups by name go through these indexes. Null values of UniqueKey, Type, ParentKey
            // and Description are not tracked, so items without them cannot be found through those
            // indexes.
            _hardware = new ConcurrentIndexedList<Hardware>(new string[] { "Address", "Type", "UniqueKey", "ParentKey", "ParentType" });
            _hardware.AddUniqueConstraint("Index");
            _hardware.AddNeverTrackNull("UniqueKey");
            _hardware.AddNeverTrackNull("Type");
            _hardware.AddNeverTrackNull("ParentKey");
            _hardware.AddNeverTrackNull("Description");

            // Blocks the constructor until the first load finishes, so the cache is filled before
            // any lookup; a database failure here makes construction throw.
            Refresh().GetAwaiter().GetResult();
        }

        public IEnumerable<IHardware> GetAll()
        {
            using (var reader = new ReaderLock(_lock))
                return _hardware.GetSnapshot();
        }

        public IEnumerable<IHardware> GetAllByType(string filter)
        {
            return _hardware.GetAllByName("Type", filter);
        }

        public IEnumerable<IHardware> GetAllByHardwareType(string filter)
        {
            return _hardware.GetAllByName("Type", filter);
        }

        public IHardware GetByUniqueKey(Guid key)
        {
            return _hardware.GetFirstByName("UniqueKey", key);
        }

        public IHardware GetByUniqueKey(Guid uniqueKey, Guid parentKey)
        {
            // Builds the key the same way as Hardware.Index, so it matches items where both keys
            // are set; for example, unique key A and parent key B give the text of A directly
            // followed by the text of B.
            return _hardware.GetFirstByName("Index", $"{uniqueKey}{parentKey}");
        }

        public IHardware GetByIndex(string index)
        {
            return _hardware.GetFirstByName("Index", index);
        }

        public async Task Refresh()
        {
            // The list is emptied before the query runs, so readers that call during a Refresh can
            // see an empty or partly filled cache.
            _hardware.Clear();
            await using (var context = await _contextFactory.CreateDbContextAsync())
            {
                // Results are read straight from the database, so every call to Refresh picks up
                // the current rows.
                foreach (var t in await context.FlexHardware().Select(p => new Hardware() { Address = p.Address
                                                                                        , Description = p.Description
                                                                                        , ParentKey = p.ParentKey
                                                                                        , ParentType = p.ParentType
                                                                                        , Type = p.Type
                                                                                        , UniqueKey = p.UniqueKey}).ToListAsync())
                    _hardware.AddSafe(t);
            }
        }

        public class Hardware : IHardware, ICEFIndexedListItem
        {
            public string Index
            {
                get
                {
                    // The two keys are joined with no separator. A null ParentKey adds nothing, so
                    // an item with only UniqueKey A has the text of A as its index.
                    return $"{UniqueKey}{ParentKey}";
                }
            }

            public string Address { get; set; }
            public Guid? UniqueKey { get; set; }
            public string Type {get; set; }
            public string Description { get; set; }
            public Guid? ParentKey { get; set; }
            public string ParentType { get; set; }

            public object GetValue(string propName, bool unwrap)
            {
                // Each indexed or constrained name must appear here, because any other name throws
                // NotSupportedException.
                return propName switch
                {
                    "Index" => Index,
                    "Address" => Address,
                    "UniqueKey" => UniqueKey,
                    "Type" => Type,
                    "Description" => Description,
                    "ParentKey" => ParentKey,
                    "ParentType" => ParentType,
                    _ => throw new NotSupportedException("Unsupported property name."),
                };
            }
        }
    }
}
