/*
 * Reads time schedule interval records through an EF Core context and maps them to data-object
 * form with AutoMapper. Count and lookup wrap their results in StoreResult and turn SQL, database
 * and other exceptions into logged, localized messages. GetAll instead returns a deferred query
 * that the caller runs. Filter and sort strings use data-object property names and are translated
 * through the mapper configuration. An optional schedule key limits results to one schedule's
 * intervals.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.DynamicLinq;
using Flex.Common.Stores;
using AutoMapper;
using System.Linq.Expressions;
using System.Data.Common;
using Flex.EntityFrameworkCore;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.Extensions.Localization;
using Flex.Localization;
using Flex.Authorization;
using Flex.Audit;
using AutoMapper.QueryableExtensions;
using Flex.Localization.Liquid;

namespace Flex.Hardware.Stores;

/// <summary>
/// <see cref="TimeScheduleIntervalStore"/> implements the data access layer for <see cref="DataObjects.TimeScheduleInterval"/>.
/// </summary>
public class TimeScheduleIntervalStore : Abstraction.ITimeScheduleIntervalStore
{
    // infrastructure service
    private readonly IMapper _mapper;
    private readonly IFlexAudit _audit;

    // store dependencies
    private readonly IMediator _mediator;
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ISession<EntityFrameworkCore.TimeScheduleInterval> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    /// <summary>
    /// Creates a new instance of <see cref="TimeScheduleIntervalStore"/>.
    /// </summary>
    public TimeScheduleIntervalStore(ISession<EntityFrameworkCore.TimeScheduleInterval> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit)
    {
        _logger = logger;
        // Sets the session level to Message, the same level that most log calls in this class pass
        // explicitly.
        _logger.Level = Level.Message;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        _audit = audit;
    }

    /// <inheritdoc />
    public async Task<StoreResult<int>> CountAsync(Guid? timeSchedule, string? where = null)
    {
        _logger.LogGuid(nameof(timeSchedule), timeSchedule);
        _logger.LogString(Level.Message, nameof(where), where);
        try
        {
            var query = _context.TimeScheduleIntervals.AsNoTracking();
            // The where text names properties of DataObjects.TimeScheduleInterval, and the mapper
            // configuration translates them into a filter on the entity query.
            if (!string.IsNullOrEmpty(where)) query = query.Where<EntityFrameworkCore.TimeScheduleInterval, DataObjects.TimeScheduleInterval>(_mapper.ConfigurationProvider, where);
            // A null key and Guid.Empty both mean no schedule filter, so passing Guid.Empty counts
            // the intervals of every schedule.
            if (timeSchedule.HasValue && timeSchedule != Guid.Empty)
            {
                // The filter follows the TimeScheduleRecord navigation and matches on the record's
                // UniqueKey, not on the interval's own key.
                query = query.Include(p => p.TimeScheduleRecord).Where(p => p.TimeScheduleRecord.UniqueKey == timeSchedule);
            }
            // The query first reaches the database here, so SQL errors surface at this await and
            // are caught below.
            var count = await query.CountAsync();
            return new StoreResult<int>(StoreOperationResult.Ok, count);
        }
        catch (SqlException exception)
        {
            // The schedule key is passed as a template parameter so the localized message can show
            // which count failed.
            var message = _liquidLocalizer[Localize.StoreLoadSqlException, operation => Localize.ActionCount, exception => exception, param => new { timeSchedule }];
            _logger.LogException(message, exception);
            return new StoreResult<int>(StoreOperationResult.SqlException, message);
        }
        catch (DbException exception)
        {
            // This catch must come after the SqlException catch, because SqlException derives from
            // DbException. Both map to the SqlException result code and differ only in the message
            // key.
            var message = _liquidLocalizer[Localize.StoreLoadDbException, operation => Localize.ActionCount, exception => exception, param => new { timeSchedule }];
            _logger.LogException(message, exception);
            return new StoreResult<int>(StoreOperationResult.SqlException, message);
        }
        catch (Exception exception)
        {
            // Any other failure, such as a bad where expression, is reported with the general
            // Exception result code.
            var message = _liquidLocalizer[Localize.StoreOperationException, operation => Localize.ActionCount, exception => exception, param => new { timeSchedule }];
            _logger.LogException(message, exception);
            return new StoreResult<int>(StoreOperationResult.Exception, message);
        }
    }

    /// <inheritdoc />
    public IQueryable<DataObjects.TimeScheduleInterval> GetAll(Guid? timeSchedule, string? where, string? orderBy)
    {
        _logger.LogGuid(Level.Message, nameof(timeSchedule), timeSchedule);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        var query = _context.TimeScheduleIntervals.AsNoTracking();

        // The schedule filter uses the same null and Guid.Empty rule as CountAsync and is applied
        // before the caller's where text.
        if (timeSchedule.HasValue && timeSchedule != Guid.Empty) query = query.Where(p => p.TimeScheduleRecord.UniqueKey == timeSchedule);
        if (!string.IsNullOrEmpty(where)) query = query.Where<EntityFrameworkCore.TimeScheduleInterval, DataObjects.TimeScheduleInterval>(_mapper.ConfigurationProvider, where);
        // With no orderBy, rows are sorted by TimeScheduleSet. Otherwise the orderBy text is
        // translated through the mapper just like the where text.
        query = string.IsNullOrEmpty(orderBy) ? query.OrderBy(p => p.TimeScheduleSet) : query.OrderBy<EntityFrameworkCore.TimeScheduleInterval, DataObjects.TimeScheduleInterval>(_mapper.ConfigurationProvider, orderBy);

        // Nothing runs here and there is no try/catch, so database errors reach the caller when it
        // enumerates the query.
        return query.ProjectTo<DataObjects.TimeScheduleInterval>(_mapper.ConfigurationProvider);
    }

    /// <inheritdoc />
    public async Task<StoreResult<DataObjects.TimeScheduleInterval>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
        try
        {
            // FirstOrDefaultAsync yields null when no row matches, and the "is not { }" pattern
            // routes that null to the NotFound branch.
            if (await _context.TimeScheduleIntervals.AsNoTracking().Include(p => p.TimeScheduleRecord).Where(p => p.UniqueKey == uniqueKey).ProjectTo<DataObjects.TimeScheduleInterval>(_mapper.ConfigurationProvider).FirstOrDefaultAsync() is not { } timeScheduleInterval)
            {
                // The not-found message carries the record type and key. It is returned without
                // being logged, unlike the exception paths.
                var message = _liquidLocalizer[Localize.ActionExecute, recordType => Localize.TimeScheduleInterval, recordId => uniqueKey];
                return new StoreResult<DataObjects.TimeScheduleInterval>(StoreOperationResult.NotFound, default, message);
            }
            return new StoreResult<DataObjects.TimeScheduleInterval>(StoreOperationResult.Ok, timeScheduleInterval);
        }
        catch (SqlException exception)
        {
            var message = _liquidLocalizer[Localize.StoreLoadSqlException, operation => Localize.ActionExecute, exception => exception, param => new { uniqueKey }];
            _logger.LogException(message, exception);
            return new StoreResult<DataObjects.TimeScheduleInterval>(StoreOperationResult.SqlException, message);
        }
        catch (DbException exception)
        {
            var message = _liquidLocalizer[Localize.StoreLoadDbException, operation => Localize.ActionExecute, exception => exception, param => new { uniqueKey }];
            _logger.LogException(message, exception);
            // A general database error is also reported with the SqlException result code, only
            // under a different message key.
            return new StoreResult<DataObjects.TimeScheduleInterval>(StoreOperationResult.SqlException, message);
        }
        catch (Exception exception)
        {
            var message = _liquidLocalizer[Localize.StoreOperationException, operation => Localize.ActionExecute, exception => exception, param => new { uniqueKey }];
            _logger.LogException(message, exception);
            return new StoreResult<DataObjects.TimeScheduleInterval>(StoreOperationResult.Exception, message);
        }
    }
}
