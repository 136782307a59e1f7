/*
 * Keeps the in-memory set of hardware statuses, one entry per Index (UniqueKey followed by
 * ParentKey), and answers lookups by type, source system, hardware type and key. An incoming
 * status is either added as a new entry or merged into the stored entry's extension data. Each
 * AddOrUpdate returns only entries that are new or whose hash changed, and callers use that to
 * decide what to broadcast. Stored entries are shared objects, so merges lock on each entry's
 * SyncObject. The CodexMicroORM service scope active at the call is re-entered around the list
 * work.
 */
using CodexMicroORM.Core;
using Flex.Hardware.Interop;
using Flex.Shared.CodexMicro.Collections;
using Gurock.SmartInspect;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Services
{
    public class StatusProvider : IStatusProvider
    {
        private readonly ISession<StatusProvider> _logger;
        private readonly ConcurrentIndexedList<Status> _statuses;
        private readonly RWLockInfo _lock = new();

        public StatusProvider(ISession<StatusProvider> logger)
        {
            _logger = logger;
            // These index names match the cases that Status.GetValue answers.
            _statuses = new ConcurrentIndexedList<Status>(new[] { "Index", "Type", "UniqueKey", "ParentKey", "SourceSystem", "HardwareType" });
            // Index is kept unique; AddStatus handles an add that loses a race for the same Index.
            _statuses.AddUniqueConstraint("Index");
            _statuses.AddNeverTrackNull("UniqueKey");
            _statuses.AddNeverTrackNull("Type");
            _statuses.AddNeverTrackNull("ParentKey");
        }

        public IEnumerable<Status> AddOrUpdate(Status status)
        {
            // The caller's current scope is captured and applied again around the list work below.
            var ss = CEF.CurrentServiceScope;
            using (CEF.UseServiceScope(ss))
            {
                // A fresh list per call, unique by Index, collects what this call changed.
                var changes = new ConcurrentIndexedList<Status>(new[] { "Index" });
                changes.AddUniqueConstraint("Index");

                try
                {
                    using (CEF.UseServiceScope(ss))
                    {
                        var (added, item) = AddStatus(status);

                        if (added)
                            changes.AddSafe(item);
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged with its status and swallowed, so the call returns an
                    // empty result instead of throwing.
                    _logger.LogObject("AddOrUpdate", status);
                    _logger.LogException(e);
                }

                // Holds at most one entry: the new or changed status.
                return changes.GetSnapshot();
            }
        }

        /// <summary>
        /// Handles a batch in parallel. The scope is captured once and entered again inside every
        /// worker, because workers may run on other threads. A failing item is logged and skipped
        /// while the rest still go through, and the result holds every entry that was added or
        /// changed.
        /// </summary>
        public IEnumerable<Status> AddOrUpdate(Status[] status)
        {
            var ss = CEF.CurrentServiceScope;
            var exceptions = new ConcurrentQueue<Exception>();

            ConcurrentIndexedList<Status> changes;
            using (CEF.UseServiceScope(ss))
            {
                changes = new ConcurrentIndexedList<Status>(new[] { "Index" });
                changes.AddUniqueConstraint("Index");

                Parallel.ForEach(status, (item) =>
                {
                    try
                    {
                        using (CEF.UseServiceScope(ss))
                        {
                            var (added, entity) = AddStatus(item);

                            if (added)
                                changes.AddSafe(entity);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.LogObject("AddOrUpdate", item);
                        _logger.LogException(e);
                        exceptions.Enqueue(e);
                    }
                });
            }

            return changes.GetSnapshot();
        }

        /// <summary>
        /// Returns whether the store changed, along with the stored entry. For a known Index only
        /// the incoming extension data is merged, and hashes taken before and after under the
        /// entry's lock show whether it changed. For example, a merge that leaves every key=value
        /// pair as it was gives equal hashes and returns (false, existing). An unknown Index stores
        /// the given object itself and reports it as added.
        /// </summary>
        private (bool added, Status item) AddStatus(Status status)
        {
            if (TryGetExisting(out var result))
                lock (result.SyncObject)
                {
                    var hash = result.GetHash();
                    result.Merge(status.AdditionalData());
                    return (hash != result.GetHash(), result);
                }

            try
            {
                // If another caller stored the same Index first, the data is merged into that entry.
                // Any other failed add reports no change, so nothing is broadcast for it.
                _statuses.AddSafe(status);
                return (true, status);
            }
            catch (CEFInvalidStateException)
            {
                if (TryGetExisting(out var winner))
                    lock (winner.SyncObject)
                    {
                        var hash = winner.GetHash();
                        winner.Merge(status.AdditionalData());
                        return (hash != winner.GetHash(), winner);
                    }

                return (false, status);
            }
            catch (Exception e)
            {
                // The failure is logged here and not passed on to the AddOrUpdate callers.
                _logger.LogException(e);
                return (false, status);
            }

            // Looks up by the incoming status's Index, so the same UniqueKey under a different
            // ParentKey is a separate entry.
            bool TryGetExisting(out Status existing)
            {
                existing = _statuses.GetFirstByName("Index", status.Index);

                return existing != null;
            }
        }

        public IEnumerable<Status> GetAll()
        {
            // GetAll is the only member that takes _lock, and only as a reader; the filtered
            // lookups below read the list without it.
            using (new ReaderLock(_lock))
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

        /// <summary>
        /// With no parentKey, returns the first entry with that UniqueKey, or nothing if any such
        /// entry has Type "0:TimeSchedule". With key K and parent P, returns the entry keyed P,
        /// then the entry whose Index is K followed by P; when that child is absent, it falls back
        /// to an entry with UniqueKey K.
        /// </summary>
        public IEnumerable<Status> GetByUniqueKey(Guid uniqueKey, Guid? parentKey)
        {
            var result = new List<Status>();

            if (!parentKey.HasValue)
            {
                var statuses = _statuses.GetAllByName("UniqueKey", uniqueKey);
                if (statuses.Any())
                {
                    if (!statuses.Any(p => p.Type == "0:TimeSchedule"))
                        result.SafeAdd(statuses.FirstOrDefault());
                }
            }
            else
            {
                result.SafeAdd(_statuses.GetFirstByName("UniqueKey", parentKey));
                var child = _statuses.GetFirstByName("Index", $"{uniqueKey}{parentKey}");
                if (child == null)
                    result.SafeAdd(_statuses.GetFirstByName("UniqueKey", uniqueKey));
                else
                    result.Add(child);
            }

            return result;
        }
    }
}
