/*
 * Thread-safe store of Status objects, kept unique by Index and also indexed by type, unique key,
 * controller, source system and hardware type. AddOrUpdate processes a batch in parallel. It
 * inserts statuses it has not seen and merges the extra data of known ones into the stored
 * instance. It returns only the entries that were added or whose hash changed. The getters read
 * the same indexed list.
 */
using CodexMicroORM.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Gurock.SmartInspect;
using System.Threading.Tasks;
using Flex.Relay.Interop;
using System.Collections.Immutable;
using Flex.Shared.CodexMicro.Collections;

namespace Flex.Relay.Services
{
    internal class StatusProvider : Services.Abstractions.IStatusProvider
    {
        private readonly ISession<StatusProvider> _logger;
        private readonly ConcurrentIndexedList<Status> _statuses;
        
        private readonly RWLockInfo _lock = new RWLockInfo();

        public StatusProvider(ISession<StatusProvider> logger)
        {
            _logger = logger;
            // The unique constraint on Index is what lets TryGetExistingStatus treat an Index
            // match as the same status.
            _statuses = new ConcurrentIndexedList<Status>(new string[] { "Index", "Type", "UniqueKey", "Controller", "SourceSystem", "HardwareType" });
            _statuses.AddUniqueConstraint("Index");
            _statuses.AddNeverTrackNull("UniqueKey");
            _statuses.AddNeverTrackNull("Type");
            _statuses.AddNeverTrackNull("Controller");
        }

        public IEnumerable<Status> AddOrUpdate(Status[] status)
        {
            // The current CEF service scope is captured once and applied again inside each
            // parallel callback, so work running on thread-pool threads uses the caller's scope.
            var ss = CEF.CurrentServiceScope;
            var exceptions = new ConcurrentQueue<Exception>();
            using (CEF.UseServiceScope(ss))
            {
                var changes = new ConcurrentIndexedList<Status>(new string[] { "Index" });
                changes.AddUniqueConstraint("Index");
                Parallel.ForEach(status, item =>
                {
                    // An item that throws is logged and skipped; the remaining items still run and
                    // the method still returns the changes collected.
                    try
                    {
                        using (CEF.UseServiceScope(ss))
                        {
                            var change = AddStatus(item);
                            // Only items reported as changed are collected. The collection keeps
                            // its own unique Index constraint, separate from the stored list.
                            if (change.Item1)
                                changes.AddSafe(change.Item2);
                        }
                    }
                    catch(Exception ex)
                    {
                        _logger.LogObject("AddOrUpdate", item);
                        _logger.LogException(ex);
                        exceptions.Enqueue(ex);
                    }
                });
                
                return changes.GetSnapshot();
            }
        }

        private (bool, Status) AddStatus(Status status)
        {
            if (TryGetExistingStatus(out var existing, status))
            {
                lock (existing.SyncObject)
                {
                    // The hash is taken before and after the merge under the item's lock. Merging
                    // data that leaves it unchanged yields (false, existing), so that status is
                    // not returned as a change. The stored instance, not the incoming one, is what
                    // gets returned.
                    var hash = existing.GetHash();
                    existing.Merge(status.AdditionalData());
                    return (hash != existing.GetHash(), existing);
                }
            }

            try
            {
                _statuses.AddSafe(status);
                return (true, status);
            }
            catch(CEFInvalidStateException)
            {
                //This can semi-regularly happen if one thread gets an initialization lock while the other updates it first. It can't be added twice.
                return (false, status);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return (false, status);
            }
        }
        

        public IEnumerable<Status> GetAll()
        {
            using (var reader = new ReaderLock(_lock))
                return _statuses.GetSnapshot();
        }

        public IEnumerable<Status> GetAllByType(string filter)
        {
            return _statuses.GetAllByName("Type", filter);
        }

        public IEnumerable<Status> GetAllBySourceSystem(int sourceSystem)
        {
            return _statuses.GetAllByName("SourceSystem", sourceSystem);
        }

        public IEnumerable<Status> GetAllByHardwareType(string filter)
        {
            return _statuses.GetAllByName("HardwareType", filter);
        }


        public Status GetByUniqueKey(string key)
        {
            return _statuses.GetFirstByName("UniqueKey", key);
        }

        private bool TryGetExistingStatus(out Status result, Status status)
        {
            // The lookup uses the stored Index index, so any status with the same Index counts as
            // existing, whatever its other fields hold.
            result = _statuses.GetFirstByName("Index", status.Index);
            return result != null;
        }
    }
}
