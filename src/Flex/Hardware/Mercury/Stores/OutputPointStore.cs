/*
 * Reads output point records and their trace history through the injected Entity Framework
 * context, and shapes results into the API data objects with the shared AutoMapper configuration.
 * Caller filter and sort strings are written against the data object properties, and the mapper
 * configuration translates them onto the entity queries before projection. The count and lookup
 * run the query at once and turn any failure into a StoreResult carrying a status and a localized
 * message. The list and trace queries are returned unexecuted, so they run, and can throw, only
 * when the caller enumerates them.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Gurock.SmartInspect;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Common;

namespace Flex.Hardware.Mercury.Stores
{
    public class OutputPointStore : IOutputPointStore
    {
        readonly IMapper _mapper;

        readonly IFlexAudit _audit;

        readonly IMediator _mediator;

        readonly DraravanFusionModel _context;

        readonly ISession<OutputPointStore> _logger;

        readonly IOperatorRightsStore _operatorRights;

        readonly ILiquidStringLocalizer _liquidLocalizer;

        public OutputPointStore(
            ISession<OutputPointStore> logger,
            DraravanFusionModel context,
            IMapper mapper,
            IMediator mediator,
            IOperatorRightsStore operatorRights,
            ILiquidStringLocalizer liquidLocalizer,
            IFlexAudit audit)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
            _liquidLocalizer = liquidLocalizer;
            // The session level is fixed here for the whole store, before any method logs its
            // parameters at Message level.
            _logger.Level = Level.Message;
            _audit = audit;
        }

        /// <summary>
        /// Counts output points after applying the optional filter string and subcontroller key; a
        /// null key or Guid.Empty counts points on all subcontrollers. The result is Success with
        /// the count, or an error status with a message and no count.
        /// </summary>
        public async Task<StoreResult<int>> CountAsync(Guid? subControllerKey, string where = null)
        {
            _logger.LogGuid(nameof(subControllerKey), subControllerKey);
            _logger.LogString(Level.Message, nameof(where), where);

            try
            {
                IQueryable<Flex.EntityFrameworkCore.OutputPoint> query = _context.OutputPoints.AsNoTracking();

                if (!string.IsNullOrEmpty(where))
                {
                    // The filter string names DataObjects.OutputPoint members, and the mapper
                    // configuration maps them onto entity columns, so callers never use entity
                    // property names.
                    query = query.Where<Flex.EntityFrameworkCore.OutputPoint, DataObjects.OutputPoint>(_mapper.ConfigurationProvider, where);
                }

                if (subControllerKey is not null && subControllerKey != Guid.Empty)
                {
                    // The subcontroller filter goes through the SubcontrollerRecord navigation and
                    // compares its UniqueKey, not the point's own key.
                    query = query.Include(p => p.ControllerRecord).Include(p => p.SubcontrollerRecord).Where(p => p.SubcontrollerRecord.UniqueKey == subControllerKey);
                }

                int count = await query.CountAsync();

                return new StoreResult<int>(StoreOperationResult.Success, count);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this handler must stay ahead of the
                // next one or SQL Server errors would fall into the general database branch.
                var loc = _liquidLocalizer[Localize.SI037_UNABLE_TO_LOAD_DATA, operation => Localize.SI043_UNABLE_TO_COUNT_DATA, exception => ex, param => new { subControllerKey }];
                _logger.LogException(loc, ex);
                return new StoreResult<int>(StoreOperationResult.DatabaseError, loc);
            }
            catch (DbException ex)
            {
                var loc = _liquidLocalizer[Localize.SI034_UNABLE_TO_SAVE_DATA, operation => Localize.SI043_UNABLE_TO_COUNT_DATA, exception => ex, param => new { subControllerKey }];
                _logger.LogException(loc, ex);
                return new StoreResult<int>(StoreOperationResult.DatabaseError, loc);
            }
            catch (Exception ex)
            {
                // Anything that is not a database exception ends here and is reported as
                // UnhandledError rather than DatabaseError.
                var loc = _liquidLocalizer[Localize.SI036_UNEXPECTED_ERROR, operation => Localize.SI043_UNABLE_TO_COUNT_DATA, exception => ex, param => new { subControllerKey }];
                _logger.LogException(loc, ex);
                return new StoreResult<int>(StoreOperationResult.UnhandledError, loc);
            }
        }

        /// <summary>
        /// Builds the deferred list query: subcontroller filter first, then the caller's filter,
        /// then sorting, then projection. There is no try/catch, so database errors surface in the
        /// caller at enumeration time.
        /// </summary>
        public IQueryable<DataObjects.OutputPoint> GetAll(Guid? subControllerKey, string where, string orderBy)
        {
            _logger.LogGuid(Level.Message, nameof(subControllerKey), subControllerKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            IQueryable<Flex.EntityFrameworkCore.OutputPoint> query = _context.OutputPoints.Include(p => p.ControllerRecord).Include(p => p.SubcontrollerRecord).AsNoTracking();

            if (subControllerKey is not null && subControllerKey != Guid.Empty)
            {
                query = query.Where(p => p.SubcontrollerRecord.UniqueKey == subControllerKey);
            }

            if (!string.IsNullOrEmpty(where))
            {
                query = query.Where<Flex.EntityFrameworkCore.OutputPoint, DataObjects.OutputPoint>(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                query = query.OrderBy<Flex.EntityFrameworkCore.OutputPoint, DataObjects.OutputPoint>(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // With no orderBy, for example null or "", rows come back sorted by Description
                // ascending, which keeps paging stable.
                query = query.OrderBy(p => p.Description);
            }

            // ProjectTo builds the SELECT from the mapping, so the caller receives data objects
            // and not tracked entities.
            return query.ProjectTo<DataObjects.OutputPoint>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Returns the first point whose UniqueKey matches, projected to the data object. When none
        /// matches, the result is RecordNotFound with null data and a message naming the record
        /// type and key.
        /// </summary>
        public async Task<StoreResult<DataObjects.OutputPoint>> LookupAsync(Guid uniqueKey)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                Flex.Hardware.Mercury.DataObjects.OutputPoint dataObject =
                    await _context.OutputPoints.Include(p => p.ControllerRecord)
                        .Include(p => p.SubcontrollerRecord)
                        .AsNoTracking()
                        .Where(p => p.UniqueKey == uniqueKey)
                        .ProjectTo<DataObjects.OutputPoint>(_mapper.ConfigurationProvider)
                        .FirstOrDefaultAsync();

                if (dataObject is null)
                {
                    var loc = _liquidLocalizer[Localize.SI044_NO_RECORD_FOUND, recordType => Localize.OutputPoint, recordId => uniqueKey];
                    return new StoreResult<DataObjects.OutputPoint>(StoreOperationResult.RecordNotFound, null, loc);
                }

                return new StoreResult<DataObjects.OutputPoint>(StoreOperationResult.Success, dataObject);
            }
            catch (SqlException ex)
            {
                var loc = _liquidLocalizer[Localize.SI037_UNABLE_TO_LOAD_DATA, operation => Localize.SI044_NO_RECORD_FOUND, exception => ex, param => new { uniqueKey }];
                _logger.LogException(loc, ex);
                return new StoreResult<DataObjects.OutputPoint>(StoreOperationResult.DatabaseError, loc);
            }
            catch (DbException ex)
            {
                var loc = _liquidLocalizer[Localize.SI034_UNABLE_TO_SAVE_DATA, operation => Localize.SI044_NO_RECORD_FOUND, exception => ex, param => new { uniqueKey }];
                _logger.LogException(loc, ex);
                return new StoreResult<DataObjects.OutputPoint>(StoreOperationResult.DatabaseError, loc);
            }
            catch (Exception ex)
            {
                var loc = _liquidLocalizer[Localize.SI036_UNEXPECTED_ERROR, operation => Localize.SI044_NO_RECORD_FOUND, exception => ex, param => new { uniqueKey }];
                _logger.LogException(loc, ex);
                return new StoreResult<DataObjects.OutputPoint>(StoreOperationResult.UnhandledError, loc);
            }
        }

        /// <summary>
        /// Returns this output point's trace rows from the database function, limited by the
        /// operator's profile and then by the caller's filter and sort. Unlike the rest of this
        /// method, the point lookup runs immediately.
        /// </summary>
        public IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? outputPointKey, string where = null, string orderBy = null)
        {
            _logger.LogGuid(Level.Message, nameof(outputPointKey), outputPointKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            // SingleOrDefault executes now and throws if more than one point shares the key.
            Flex.EntityFrameworkCore.OutputPoint outputPoint = _context.OutputPoints.SingleOrDefault(p=>p.UniqueKey == outputPointKey);

            // The point's packed address is turned into the hardware address string that trace
            // rows are matched on; a missing PackedAddress becomes zero rather than failing here.
            // If no point has the key, outputPoint is null and the query below matches no rows.
            bool pointFound = outputPoint is not null;
            string hardwareAddress = pointFound ? Flex.Common.PackedAddress.ToString(Decimal.ToInt32(outputPoint.PackedAddress.GetValueOrDefault())) : null;
            
            // FromSqlInterpolated sends the profile name as a SQL parameter rather than splicing
            // it into the text. pointFound is captured into the query, so when it is false the
            // Where matches nothing and the result is empty instead of every trace row. Rows are
            // further limited to point type 8.
            IQueryable<Flex.EntityFrameworkCore.Composites.TraceHistory> query = _context.TraceHistoryTransactions.FromSqlInterpolated(
                $"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})").Where(t => pointFound && t.HardwareAddress == hardwareAddress && t.PointType == 8 ).AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                // These filter and sort strings name Flex.API.DataObjects.TraceHistory members,
                // which are mapped onto the composite's columns.
                query = query.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, Flex.API.DataObjects.TraceHistory>(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                query = query.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, Flex.API.DataObjects.TraceHistory>(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // latest events first by default
                query = query.OrderByDescending(p => p.EventDateTime);
            }

            // Projection happens last, so filtering and sorting above still run in SQL against the
            // composite rows.
            return query.ProjectTo<Flex.API.DataObjects.TraceHistory>(_mapper.ConfigurationProvider);
        }
    }
}
