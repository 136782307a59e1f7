/*
 * Reads non-elevator door records and their trace history through Entity Framework Core, limited
 * to what the current operator's rights allow, and projects entity rows into data objects with
 * AutoMapper. Every query first loads filtering options and passes them to ApplyFiltering along
 * with the context and operator rights. It can then narrow by controller key and by a string
 * clause that the mapper configuration translates. CountAsync and LookupAsync run at once and wrap
 * their outcome or any failure in a StoreResult with a localized message. GetAll and TraceHistory
 * return deferred queries, so most database errors surface only when the caller enumerates them.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Localization.Liquid;
using LinqKit;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Gurock.SmartInspect;
using System.Linq.DynamicLinq;
using Door = Flex.Hardware.Mercury.DataObjects.Door;

namespace Flex.Hardware.Mercury.Stores
{
    public class DoorStore : IDoorStore
    {
        private readonly IMapper _mapper;
        private readonly IFlexAudit _audit;
        private readonly IMediator _mediator;
        /// <summary>
        /// Shared by every query here; the read queries use AsNoTracking, so the returned rows are
        /// not tracked for change detection.
        /// </summary>
        private readonly DraravanFusionModel _context;
        private readonly ISession<DoorStore> _logger;
        private readonly IOperatorRightsStore _operatorRights;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IFiltering _filtering;

        public DoorStore(ISession<DoorStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator,
          IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IFiltering filtering)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
            _liquidLocalizer = liquidLocalizer;
            // Level is set on the injected session, so the Message-level parameter logging at the
            // top of each method is written.
            _logger.Level = Level.Message;
            _audit = audit;
            _filtering = filtering;
        }

        /// <summary>
        /// A null or Guid.Empty controllerKey counts doors across all visible controllers; an empty
        /// where adds no extra condition.
        /// </summary>
        public async Task<Flex.Common.Stores.StoreResult<int>> CountAsync(Guid? controllerKey, string where = null)
        {
            _logger.LogGuid(nameof(controllerKey), controllerKey);
            _logger.LogString(Level.Message, nameof(where), where);

            try
            {
                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                var doorQuery = _context.Doors
                    .ApplyFiltering(_context, _operatorRights, filteringOptions)
                    .Where(p => !p.Elevator)
                    .AsNoTracking();

                if (!string.IsNullOrEmpty(where))
                {
                    // The generic pair means the clause is written against Door data-object
                    // members and applied to the entity query through the mapper configuration.
                    doorQuery = doorQuery.Where<Flex.EntityFrameworkCore.Door, Door>(_mapper.ConfigurationProvider, where);
                }

                if (controllerKey != null && controllerKey != Guid.Empty)
                {
                    // Matches by the controller's UniqueKey through the navigation, so a door
                    // without a ControllerRecord is excluded once a key is given.
                    doorQuery = doorQuery.Include(p => p.ControllerRecord).Where(p => p.ControllerRecord.UniqueKey == controllerKey);
                }

                var result = await doorQuery.CountAsync();

                return new StoreResult<int>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[Localize._Error_Operation_Message__LoadRecords_, operation => Localize._Error_Operation_Count,
                                               exception => ex, param => new { controllerKey }];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.StoreDependencyFailure, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize._Error_Operation_Message__Database_, operation => Localize._Error_Operation_Count,
                                               exception => ex, param => new { controllerKey }];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.StoreDependencyFailure, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize._Error_Operation_Message__General_, operation => Localize._Error_Operation_Count,
                                               exception => ex, param => new { controllerKey }];
                _logger.LogException(message, ex);
                return new StoreResult<int>(StoreOperationResult.StoreCorruptedFailure, message);
            }
        }

        /// <summary>
        /// Returns an <see cref="IQueryable{T}"/> of <see cref="Door"/> for the provided search criteria.
        /// </summary>
        /// <param name="controllerKey">Optional. The unique key of the <see cref="Controller"/> whose <see cref="Door"/>s should be returned.</param>
        /// <param name="where">Optional. An expression to apply filtering to the provided IQuerable.</param>
        /// <param name="orderBy">Optional. An expression to apply sorting to the provided IQuerable.</param>
        /// <returns>An <see cref="IQueryable{T}"/> of <see cref="Door"/> for the provided search criteria.</returns>
        public IQueryable<Door> GetAll(Guid? controllerKey, string where, string orderBy)
        {
            // Builds the query without executing it, so the logging below is the only work done at
            // call time.
            _logger.LogGuid(Level.Message, nameof(controllerKey), controllerKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            // The synchronous RetrieveOptions is used because this method returns an IQueryable
            // and is not async.
            var filteringOptions = _filtering.RetrieveOptions();
            var doorQuery = _context.Doors
                .ApplyFiltering(_context, _operatorRights, filteringOptions)
                .Include(p => p.ControllerRecord)
                .Include(p => p.InputPoints)
                .Include(p => p.OutputPoints)
                .Include(p => p.Readers)
                .AsNoTracking()
                .Where(p => !p.Elevator);

            if (controllerKey != null && controllerKey != Guid.Empty)
            {
                // As in CountAsync, a null or empty key leaves doors from every visible controller
                // in the result.
                doorQuery = doorQuery.Where(p => p.ControllerRecord.UniqueKey == controllerKey);
            }

            if (!string.IsNullOrEmpty(where))
            {
                doorQuery = doorQuery.Where<Flex.EntityFrameworkCore.Door, Door>(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                doorQuery = doorQuery.OrderBy<Flex.EntityFrameworkCore.Door, Door>(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // With no orderBy the doors come back ascending by name; the projection below
                // keeps whatever order is set here.
                doorQuery = doorQuery.OrderBy(p => p.Name);
            }

            // Projection happens in the database query, so only the columns the Door mapping needs
            // are selected when enumerated.
            return doorQuery.ProjectTo<Door>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// ObjectNotFound covers three cases alike: no door with the key, a door hidden by rights
        /// filtering, or a door flagged as an elevator.
        /// </summary>
        public async Task<StoreResult<Door>> LookupAsync(Guid uniqueKey)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                var filteringOptions = await _filtering.RetrieveOptionsAsync();
                var result = await _context.Doors.ApplyFiltering(_context, _operatorRights, filteringOptions)
                    .Include(p => p.ControllerRecord)
                    .Include(p => p.InputPoints)
                    .Include(p => p.OutputPoints)
                    .Include(p => p.Readers)
                    .AsNoTracking()
                    .Where(p => p.UniqueKey == uniqueKey && !p.Elevator)
                    .ProjectTo<Door>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();
                // FirstOrDefaultAsync yields null rather than throwing when nothing matches, which
                // this branch turns into a localized not-found result.
                if (result == null)
                {
                    var message = _liquidLocalizer[Localize._Error_RecordNotFound, recordType => Localize.Door, recordId => uniqueKey];
                    return new StoreResult<Door>(StoreOperationResult.ObjectNotFound, null, message);
                }

                return new StoreResult<Door>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // The three catch blocks pass the record-not-found text as the operation name and
                // include the looked-up key as the parameter.
                var message = _liquidLocalizer[Localize._Error_Operation_Message__LoadRecords_, operation => Localize._Error_RecordNotFound,
                                               exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);
                return new StoreResult<Door>(StoreOperationResult.StoreDependencyFailure, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[Localize._Error_Operation_Message__Database_, operation => Localize._Error_RecordNotFound,
                                               exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);
                return new StoreResult<Door>(StoreOperationResult.StoreDependencyFailure, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[Localize._Error_Operation_Message__General_, operation => Localize._Error_RecordNotFound,
                                               exception => ex, param => new { uniqueKey }];
                _logger.LogException(message, ex);
                return new StoreResult<Door>(StoreOperationResult.StoreCorruptedFailure, message);
            }
        }

        public IQueryable<TraceHistory> TraceHistory(Guid? doorKey, string where = null, string orderBy = null)
        {
            // Unlike GetAll, part of this method runs immediately: the door lookup below executes
            // when the method is called.
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            var filteringOptions = _filtering.RetrieveOptions();
            // SingleOrDefault executes now and throws InvalidOperationException if more than one
            // visible door shares the key.
            var door = _context.Doors.ApplyFiltering(_context, _operatorRights, filteringOptions).SingleOrDefault(p => p.UniqueKey == doorKey);
            var doorFound = door != null;
            // A null PackedAddress becomes 0 before conversion, and decimal.ToInt32 throws
            // OverflowException for values outside the Int32 range.
            var hardwareAddress = doorFound ? Common.PackedAddress.ToString(decimal.ToInt32(door.PackedAddress.GetValueOrDefault())) : null;

            // FromSqlInterpolated sends the operator's profile name as a SQL parameter, not as
            // spliced text, to the table-valued function.
            var results = _context.TraceHistoryTransactions
                .FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
                .Where(t => doorFound && t.HardwareAddress == hardwareAddress
                    && t.PointType == 9
                    && t.ElevatorID == 0)
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                results = results.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                results = results.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // Defaults to newest events first when the caller gives no ordering.
                results = results.OrderByDescending(p => p.EventDateTime);
            }

            // The returned query is still deferred; the where, orderBy and projection all run in
            // the database when enumerated.
            return results.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
        }
    }
}
