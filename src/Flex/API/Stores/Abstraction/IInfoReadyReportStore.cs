/*
 * Declares the report queries. These are trace history for elevators, time schedules, monitor
 * point groups, input and output points, doors and everything, plus who does or does not have
 * access to a door and how a door's access levels are used. Each returns IQueryable, so callers
 * can keep composing filters and paging. The trace history queries take a count whose default is
 * InfoReadyReportStore.MaxEventCount, a constant on that class, so changing it changes every
 * default here.
 */
using System;
using System.Linq;
using System.Linq.DynamicLinq;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using Flex.API.DataObjects;
using Flex.API.Services;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Localization.Liquid;
using Flex.Liquid;

using JetBrains.Annotations;

using LinqKit;

using MediatR;

using Microsoft.EntityFrameworkCore;

using Gurock.SmartInspect;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the inforeadyreport store.
    /// </summary>
    public interface IInfoReadyReportStore
    {
        /// <summary>
        /// The key is a nullable Guid marked CanBeNull, as are where and orderBy, so passing null
        /// for each is declared acceptable.
        /// </summary>
        IQueryable<TraceHistory> ElevatorTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        /// <summary>
        /// Takes a second nullable parentKey before the filter strings, so positional callers must
        /// supply both keys.
        /// </summary>
        IQueryable<TraceHistory> TimeScheduleTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] Guid? parentKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        IQueryable<TraceHistory> MonitorPointGroupTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        IQueryable<TraceHistory> InputPointTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        IQueryable<TraceHistory> OutputPointTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        /// <summary>
        /// The int srcSystem has no default and sits before where, so every call must pass it.
        /// </summary>
        IQueryable<TraceHistory> DoorTraceHistory([CanBeNull] Guid? uniqueKey, int srcSystem, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        IQueryable<TraceHistory> TraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null, int count = InfoReadyReportStore.MaxEventCount);

        /// <summary>
        /// The door access queries take a non-nullable Guid and have no count limit, unlike the
        /// trace history queries.
        /// </summary>
        IQueryable<DoorAccess> WhoHasAccessToDoor(Guid uniqueKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null);

        IQueryable<DoorNoAccess> WhoDoesNotHaveAccessToDoor(Guid uniqueKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null);

        IQueryable<DoorAccessLevelUsage> DoorAccessLevelUsage(Guid uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null);
    }
}
