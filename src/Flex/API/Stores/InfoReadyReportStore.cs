/*
 * Builds read-only, operator-scoped report queries over trace history events and door access data.
 * Each returned query starts from a SQL table-valued function called with the current operator's
 * profile name. An optional dynamic where string and order-by string are layered on top, then a
 * default sort when no order is given, then an AutoMapper projection into API data objects. The
 * trace history methods differ mainly in the fixed predicate they hand to the shared helper
 * TraceHistoryFiltered, which also caps the row count. Results come back as unexecuted IQueryable
 * values, so filtering, sorting and the row limit run in the database when the caller enumerates
 * them.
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

namespace Flex.API.Stores
{
    public class InfoReadyReportStore : IInfoReadyReportStore
    {
        /// <summary>
        /// Upper bound on rows returned by any trace history query, and the default count when a
        /// caller gives none.
        /// </summary>
        internal const int MaxEventCount = 200;

        private readonly IMapper _mapper;
        private readonly IFlexAudit _audit;
        private readonly IMediator _mediator;
        private readonly DraravanFusionModel _context;
        private readonly ISession<InfoReadyReportStore> _logger;
        private readonly IOperatorRightsStore _operatorRights;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ILiquidTemplateRender _liquid;
        private readonly ISettingsService _settings;

        public InfoReadyReportStore(ISession<InfoReadyReportStore> logger, DraravanFusionModel context,
            IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, ILiquidTemplateRender liquid, ISettingsService settings)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
            _liquidLocalizer = liquidLocalizer;
            // Sets the session to Level.Message, the level passed by all of the parameter-logging
            // calls in this class.
            _logger.Level = Level.Message;
            _audit = audit;
            _liquid = liquid;
            _settings = settings;
        }

        /// <summary>
        /// Shared core of every trace history method: callers pass a fixed predicate for their
        /// hardware kind, and this method adds the caller's where and order strings, sorting and
        /// the row limit. Nothing runs against the database here; the query executes only when the
        /// result is enumerated.
        /// </summary>
        private IQueryable<TraceHistory> TraceHistoryFiltered(System.Linq.Expressions.Expression<Func<Flex.EntityFrameworkCore.Composites.TraceHistory, bool>> filter, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            _logger.LogString(Level.Message, "where", where);
            _logger.LogString(Level.Message, "orderBy", orderBy);

            // Clamps the requested count: 500 becomes 200, 0 or -5 becomes 20, and 50 stays 50.
            count = count > MaxEventCount ? MaxEventCount : (count <= 0 ? 20 : count);

            // FromSqlInterpolated sends the profile name as a SQL parameter, not as spliced text.
            // The fixed filter is composed on the function's output. AsNoTracking keeps the
            // context from tracking the rows read.
            var result = _context.TraceHistoryTransactions.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
                .Where(filter)
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                // The where string is applied after the fixed filter, so it can narrow the rows
                // but cannot widen them past the hardware kind.
                result = result.Where(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                result = result.OrderBy(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // Newest events come first by default, so Take below keeps the most recent count
                // events.
                result = result.OrderByDescending(p => p.EventDateTime);
            }

            // Take runs before ProjectTo, so the limit applies to the source rows in SQL.
            return result.Take(count).ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
        }
       
        /// <summary>
        /// Select history transactions
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <param name="where"></param>
        /// <param name="orderBy"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IQueryable<TraceHistory> ElevatorTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            // With no key, returns every elevator reader event whose ElevatorID is above zero.
            // With a key, returns only that hardware's elevator reader events.
            return uniqueKey switch
            {
                null => TraceHistoryFiltered(p => p.PointType == (int)HardwareType.ElevatorReader && p.ElevatorID > 0, where, orderBy, count),
                _ => TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.ElevatorReader && p.ElevatorID > 0, where, orderBy, count),
            };
        }

        /// <summary>
        /// Has three outcomes. With both keys, it matches events by packed address. With only
        /// uniqueKey, it matches by hardware key. With no uniqueKey, it returns all time schedule
        /// events, and parentKey is ignored.
        /// </summary>
        public IQueryable<TraceHistory> TimeScheduleTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] Guid? parentKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            if (uniqueKey != null)
            {
                if (parentKey != null)
                {
                    // Finds the controller named by parentKey and the time schedule named by
                    // uniqueKey, joining on the controller's QtyTimezones equal to the schedule's
                    // TimeScheduleSet. FirstOrDefault runs this lookup at once, before the
                    // returned query is built.
                    var resultOf = (from q in _context.Controllers
                                    join t in _context.TimeSchedules
                                        on q.QtyTimezones equals t.TimeScheduleSet
                                    where q.UniqueKey == parentKey && t.UniqueKey == uniqueKey
                                    select new
                                    {
                                        q.Site,
                                        Controller = q.Controller1,
                                        TimeSchedule = t.TimeSchedule1
                                    })
                                   .FirstOrDefault();
                    // If the pair is not found, the method falls back to matching on the
                    // schedule's hardware key alone, the same as when no parentKey is given.
                    if (resultOf == null)
                    {
                        _logger.LogMessage("Unable to locate controller and time schedule");
                        return TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.TimeSchedule, where, orderBy, count);
                    }

                    // Encodes the type, site, controller number and schedule number into the
                    // single packed value that trace rows store, so events are matched by address
                    // instead of unique key.
                    var packedAddress = PackedAddress.Encode(
                        HardwareType.TimeSchedule,
                        resultOf.Site,
                        resultOf.Controller,
                        resultOf.TimeSchedule);

                    return TraceHistoryFiltered(p => p.PackedAddress == packedAddress && p.PointType == (int)HardwareType.TimeSchedule, where, orderBy, count);
                }
                return TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.TimeSchedule, where, orderBy, count);
            }

            return TraceHistoryFiltered(p => p.PointType == (int)HardwareType.TimeSchedule, where, orderBy, count);
        }

        /// <summary>
        /// Same null-or-key pattern as the input and output point methods below, filtered to
        /// monitor point groups.
        /// </summary>
        public IQueryable<TraceHistory> MonitorPointGroupTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            return uniqueKey switch
            {
                null => TraceHistoryFiltered(p => p.PointType == (int)HardwareType.MonitorPointGroup, where, orderBy, count),
                _ => TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.MonitorPointGroup, where, orderBy, count),
            };
        }

        /// <summary>
        /// With no key, returns all input point events. With a key, returns only that point's
        /// events.
        /// </summary>
        public IQueryable<TraceHistory> InputPointTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            return uniqueKey switch
            {
                null => TraceHistoryFiltered(p => p.PointType == (int)HardwareType.InputPoint, where, orderBy, count),
                _ => TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.InputPoint, where, orderBy, count),
            };
        }

        /// <summary>
        /// With no key, returns all output point events. With a key, returns only that point's
        /// events.
        /// </summary>
        public IQueryable<TraceHistory> OutputPointTraceHistory([CanBeNull] Guid? uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            return uniqueKey switch
            {
                null => TraceHistoryFiltered(p => p.PointType == (int)HardwareType.OutputPoint, where, orderBy, count),
                _ => TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.OutputPoint, where, orderBy, count),
            };
        }

        /// <summary>
        /// srcSystem chooses how the door is found. HID and Isonas doors are first resolved to a
        /// text hardware address. Any other value falls through to plain key matching on door
        /// events.
        /// </summary>
        public IQueryable<TraceHistory> DoorTraceHistory([CanBeNull] Guid? uniqueKey, int srcSystem,
            [CanBeNull] string @where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);
            _logger.LogInt(Level.Message, "srcSystem", srcSystem);
            _logger.LogString(Level.Message, "where", where);
            _logger.LogString(Level.Message, "orderBy",orderBy);

            string hardwareAddress = string.Empty;

            switch (srcSystem)
            {
                case (int)HardwareType.HidReader:
                    // The key is compared as text against DeviceReference. A null uniqueKey turns
                    // into an empty string through Nullable's ToString.
                    var hidDoor = _context.EngageDoors.FirstOrDefault(p => p.DeviceReference == uniqueKey.ToString());
                    if(hidDoor != null)
                    {
                        // Builds the HID address from site, gateway and door: site 3, gateway 7
                        // and door 12 give "3.G7.D12".
                        hardwareAddress = $"{hidDoor.Site}.G{hidDoor.GatewayID}.D{hidDoor.DoorId}";
                    }
                    break;
                case (int)HardwareType.IsonasController:
                    {
                        var isDoor = _context.IsonasControllers.FirstOrDefault(p => p.UniqueKey == uniqueKey);
                        if (isDoor != null)
                        {
                            // Builds the Isonas address from site and controller ID: site 3 and ID
                            // 5 give "3.IS.D5".
                            hardwareAddress = $"{isDoor.Site}.IS.D{isDoor.ID}";
                        }
                        break;
                    }
                // Door events are kept only when ElevatorID is zero, which keeps apart the rows
                // that ElevatorTraceHistory selects with ElevatorID above zero.
                default:
                    return uniqueKey switch
                    {
                        null => TraceHistoryFiltered(p => p.PointType == (int)HardwareType.Door && p.ElevatorID == 0, where, orderBy, count),
                        _ => TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey && p.PointType == (int)HardwareType.Door && p.ElevatorID == 0, where, orderBy, count),
                    };
            }

            // Reached only for the HID and Isonas cases. It matches on address and source system,
            // not on hardware key or point type.
            return TraceHistoryFiltered(p => p.HardwareAddress == hardwareAddress && p.SrcSystem == srcSystem, where, orderBy, count);
        }

        /// <summary>
        /// The broadest query. With no key, the predicate is always true and only the where string,
        /// order and row cap limit the rows. With a key, it returns that hardware's events of every
        /// point type.
        /// </summary>
        public IQueryable<TraceHistory> TraceHistory([CanBeNull] Guid? uniqueKey,
            [CanBeNull] string @where = null, [CanBeNull] string orderBy = null, int count = MaxEventCount)
        {
            _logger.LogString(Level.Message, "where", where);
           
            _logger.LogString(Level.Message, "orderBy", orderBy);

            return uniqueKey switch
            {
                null => TraceHistoryFiltered(p => true, where, orderBy, count),
                _ => TraceHistoryFiltered(p => p.HardwareUniqueKey == uniqueKey, where, orderBy, count),
            };
        }

        /// <summary>
        /// Lists the people the function returns for the door key under the operator's profile.
        /// Unlike the trace history queries, no Take is applied, so the row count is not capped
        /// here.
        /// </summary>
        public IQueryable<DoorAccess> WhoHasAccessToDoor(Guid uniqueKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            var result = _context.WhoHasAccessToDoor.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_WhoHasAccessToDoor]({uniqueKey}, {_operatorRights.ProfileName})")
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                result = result.Where(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                result = result.OrderBy(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // Sorts by last name when the caller gives no order.
                result = result.OrderBy(p => p.LastName);
            }

            return result.ProjectTo<DoorAccess>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Mirrors WhoHasAccessToDoor over the function for people without access, with the same
        /// default sort by last name and no row cap.
        /// </summary>
        public IQueryable<DoorNoAccess> WhoDoesNotHaveAccessToDoor(Guid uniqueKey, [CanBeNull] string @where = null, [CanBeNull] string orderBy = null)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            var result = _context.WhoDoesNotHaveAccessToDoor.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_WhoDoesNotHaveAccessToDoor]({uniqueKey}, {_operatorRights.ProfileName})")
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                result = result.Where(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                result = result.OrderBy(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                result = result.OrderBy(p => p.LastName);
            }

            return result.ProjectTo<DoorNoAccess>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Reports access level usage for the door through its own table-valued function, filtered
        /// and sorted the same way as the two methods above.
        /// </summary>
        public IQueryable<DoorAccessLevelUsage> DoorAccessLevelUsage(Guid uniqueKey, [CanBeNull] string where = null, [CanBeNull] string orderBy = null)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            var result = _context.DoorAccessLevelUsage.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_DoorAccessLevelUsage]({uniqueKey}, {_operatorRights.ProfileName})")
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                result = result.Where(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                result = result.OrderBy(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // The default order puts the most recent Activation value first.
                result = result.OrderByDescending(p => p.Activation);
            }

            return result.ProjectTo<DoorAccessLevelUsage>(_mapper.ConfigurationProvider);
        }
    }
}
