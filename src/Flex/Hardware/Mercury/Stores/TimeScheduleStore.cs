/*
 * Sends control commands to time schedules and reads schedule data through an Entity Framework
 * context and AutoMapper. GetAll and TraceHistory return deferred queries: an optional dynamic
 * filter string and sort string are applied through the mapper configuration, then rows are
 * projected to API data objects. CountAsync and LookupAsync run at once and wrap results or
 * failures in StoreResult with localized messages, picking a result code by exception type.
 * ControlAsync resolves site, controller and schedule numbers from the two keys, fills in audit
 * details and queues a pending hardware control row, which it saves through the same context.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System.Linq.DynamicLinq;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects.Enumerations;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using System.Linq.Expressions;
using Humanizer;

namespace Flex.Hardware.Mercury.Stores;

public class TimeScheduleStore : ITimeScheduleStore
{
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly DraravanFusionModel _context;
    private readonly ISession<TimeScheduleStore> _logger;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IFlexAudit _audit;

    public TimeScheduleStore(ISession<TimeScheduleStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        _audit = audit;

        _logger.Level = Level.Profiler;
    }
    public async Task ControlAsync(Guid timeSchedule, Guid parentKey, TimeScheduleControl command)
    {
        _logger.LogGuid(Level.Profiler, nameof(timeSchedule), timeSchedule);
        _logger.LogGuid(Level.Profiler, nameof(parentKey), parentKey);
        _logger.LogValue(Level.Profiler, nameof(command), command);

        // Controllers pair with schedules whose TimeScheduleSet equals the controller's
        // QtyTimezones; both keys must then match, so a schedule outside that controller's set
        // gives no row.
        var ids = await _context.Controllers
            .Join(_context.TimeSchedules,
                q => q.QtyTimezones,
                t => t.TimeScheduleSet,
                (q, t) => new { q, t })
            .Where(x => x.q.UniqueKey == parentKey && x.t.UniqueKey == timeSchedule)
            .Select(x => new { Site = x.q.Site, Controller = x.q.Controller1, TimeSchedule = x.t.TimeSchedule1 })
            .FirstOrDefaultAsync();

        // A missing pair ends the call quietly: no audit data is set, no row is queued and no
        // exception reaches the caller.
        if (ids is null)
        {
            _logger.LogMessage("Unable to locate controller and time schedule");
            return;
        }

        try
        {
            _audit.Area = AuditArea.Hardware;
            _audit.Action = AuditAction.Control;
            _audit.AddHardwareItem("0:TimeSchedule", timeSchedule);
            _audit.AddActionDescription($"Command [{command.Humanize()}]");

            // The trailing 0 fills the last slot of the encoding; the result is stored as an int
            // in DRARAVANVariable9 below, and Convert.ToInt32 throws OverflowException for a value
            // outside int range.
            var packedAddress = PackedAddress.Encode(HardwareType.TimeSchedule, ids.Site, ids.Controller, ids.TimeSchedule, 0);

            // For site 1, controller 2, schedule 4 this gives "Time Schedule 1.2.TS4 set to Mode
            // …", with the command's enum name after "Mode".
            var auditText = $"Time Schedule {ids.Site}.{ids.Controller}.TS{ids.TimeSchedule} set to Mode {command} by {_operatorRights.Username} : Flex";

            // Only a Pending request row is added here; variables 1 to 3 carry the controller
            // number, the schedule number and the command's numeric value.
            _context.Add(new DRARAVANHardwareControl
            {
                AuditText = auditText,
                DateRequested = DateTime.Now,
                DateSent = DateTime.Now,
                DRARAVANCommand = (int)Flex.API.Enumerations.CommandCode.TzCommand,
                DRARAVANSite = ids.Site,
                DNASSP = ids.Controller,
                RequestedBy = _operatorRights.Username,
                VariableQty = 0,
                DRARAVANStatus = (int)HardwareStatus.Pending,
                DRARAVANVariable1 = ids.Controller,
                DRARAVANVariable2 = ids.TimeSchedule,
                DRARAVANVariable3 = Convert.ToInt32(command),
                DRARAVANVariable4 = 0,
                DRARAVANVariable5 = 0,
                DRARAVANVariable6 = 0,
                DRARAVANVariable7 = 0,
                DRARAVANVariable8 = -1,
                DRARAVANVariable9 = Convert.ToInt32(packedAddress),
                DRARAVANStringData = string.Empty
            });

            // SaveChangesAsync writes every change tracked by this context, not just the row added
            // above.
            if (_context.HasChanges())
            {
                await _context.SaveChangesAsync();
            }
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
            // Unlike the other methods, ControlAsync logs and rethrows instead of returning a
            // StoreResult, so callers must handle its failures.
            throw;
        }
    }
    public async Task<StoreResult<int>> CountAsync(string? where = null)
    {
        _logger.LogString(Level.Profiler, nameof(where), where);

        try
        {
            // AsNoTracking suits a count, since no entities are kept for later updates.
            IQueryable<TimeSchedule> query = _context.TimeSchedules.AsNoTracking();
            if (!string.IsNullOrEmpty(where))
            {
                // The filter string names members of the data object; the mapper configuration
                // translates them to entity members so the filter runs in SQL.
                query = query.Where<TimeSchedule, Hardware.DataObjects.TimeSchedule>(_mapper.ConfigurationProvider, where);
            }

            var count = await query.CountAsync();

            return new StoreResult<int>(StoreOperationResult.Success, count);
        }
        catch(SqlException ex)
        {
            var message = _liquidLocalizer[Localize.Operation_Failed, operation => Localize.Read, exception => ex];

            _logger.LogException(message, ex);

            // Failure results carry only the message, with no count value.
            return new StoreResult<int>(StoreOperationResult.RepositoryException, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.Operation_Failed_Due_To_Internal_Error, operation => Localize.Read, exception => ex];

            _logger.LogException(message, ex);

            return new StoreResult<int>(StoreOperationResult.RepositoryException, message);

        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.Operation_Failed_Due_To_Exception, operation => Localize.Read, exception => ex];
            _logger.LogException(message, ex);

            return new StoreResult<int>(StoreOperationResult.DataAccessLayerError, message);
        }
    }
    /// <summary>
    /// Nothing runs here; the caller enumerates the query, so database errors surface then, outside
    /// any try/catch in this store.
    /// </summary>
    public IQueryable<Hardware.DataObjects.TimeSchedule> GetAll(string where, string orderBy)
    {
        _logger.LogString(Level.Profiler, nameof(where), where);
        _logger.LogString(Level.Profiler, nameof(orderBy), orderBy);

        IQueryable<TimeSchedule> query = _context.TimeSchedules.Select(p => p);

        if (!string.IsNullOrEmpty(where))
        {
            query = query.Where<TimeSchedule, Hardware.DataObjects.TimeSchedule>(_mapper.ConfigurationProvider, where);
        }

        // Without a sort string, schedules come back ordered by Description.
        query = string.IsNullOrEmpty(orderBy)
            ? query.OrderBy(p => p.Description)
            : query.OrderBy<TimeSchedule, Hardware.DataObjects.TimeSchedule>(_mapper.ConfigurationProvider, orderBy);

        return query.ProjectTo<Hardware.DataObjects.TimeSchedule>(_mapper.ConfigurationProvider);
    }
    public async Task<StoreResult<Hardware.DataObjects.TimeSchedule>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Profiler, nameof(uniqueKey), uniqueKey);

        try
        {
            // Projecting before FirstOrDefaultAsync lets the query select only the columns the
            // mapping needs.
            var result = await _context.TimeSchedules
                                                .Where(p => p.UniqueKey == uniqueKey)
                                                .ProjectTo<Hardware.DataObjects.TimeSchedule>(_mapper.ConfigurationProvider)
                                                .FirstOrDefaultAsync();
            if (result is null)
            {
                var message = _liquidLocalizer[Localize.Record_Not_Found, recordType => Localize.TimeSchedule, recordId => uniqueKey];

                // Not-found is a normal result with a null value, not an exception.
                return new StoreResult<Hardware.DataObjects.TimeSchedule>(StoreOperationResult.NotFound, null, message);
            }

            return new StoreResult<Hardware.DataObjects.TimeSchedule>(StoreOperationResult.Success, result);
        }
        catch (SqlException ex)
        {
            var message = _liquidLocalizer[Localize.Operation_Failed, operation => Localize.Record_Not_Found, exception => ex, param => new { uniqueKey }];

            _logger.LogException(message, ex);

            return new StoreResult<Hardware.DataObjects.TimeSchedule>(StoreOperationResult.RepositoryException, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.Operation_Failed_Due_To_Internal_Error, operation => Localize.Record_Not_Found, exception => ex, param => new { uniqueKey }];

            _logger.LogException(message, ex);

            return new StoreResult<Hardware.DataObjects.TimeSchedule>(StoreOperationResult.RepositoryException, message);

        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.Operation_Failed_Due_To_Exception, operation => Localize.Record_Not_Found, exception => ex, param => new { uniqueKey }];
            _logger.LogException(message, ex);

            return new StoreResult<Hardware.DataObjects.TimeSchedule>(StoreOperationResult.DataAccessLayerError, message);
        }
    }
    /// <summary>
    /// The schedule is looked up at once, but the trace rows stay a deferred query for the caller
    /// to run.
    /// </summary>
    public IQueryable<TraceHistory> TraceHistory(Guid? timeScheduleKey, string? where = null, string? orderBy = null)
    {
        _logger.LogGuid(Level.Profiler, nameof(timeScheduleKey), timeScheduleKey);
        _logger.LogString(Level.Profiler, nameof(where), where);
        _logger.LogString(Level.Profiler, nameof(orderBy), orderBy);

        // SingleOrDefault runs right away and throws if more than one schedule shares the key.
        var timeSchedule = _context.TimeSchedules.SingleOrDefault(p => p.UniqueKey == timeScheduleKey);
        // The key must match a stored schedule; with no match, timeSchedule is null and the
        // query returns no rows. The suffix such as ".TS4" is matched
        // against the end of each trimmed hardware address.
        var hardwareAddress = $".TS{timeSchedule?.TimeSchedule1}";
        // This flag is captured in the filter below so that with no schedule the query yields
        // nothing, instead of matching every address that ends in the bare ".TS" suffix.
        var scheduleFound = timeSchedule is not null;
        

        // The interpolated profile name is sent to the table-valued function as a SQL parameter,
        // and rows are kept only for point type 15 and the schedule's address suffix.
        IQueryable<Flex.EntityFrameworkCore.Composites.TraceHistory> query = _context.TraceHistoryTransactions
                                                                                .FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
                                                                                .Where(t => scheduleFound && t.PointType == 15 && t.HardwareAddress.Trim().EndsWith(hardwareAddress))
                                                                                .AsNoTracking();

        if (!string.IsNullOrEmpty(where))
        {
            // Like the schedule filters, this string is written in terms of the TraceHistory data
            // object and mapped onto the composite entity.
            query = query.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, where);
        }

        // Without a sort string, the newest events come first.
        query = string.IsNullOrEmpty(orderBy)
            ? query.OrderByDescending(p => p.EventDateTime)
            : query.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, orderBy);

        return query.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
    }
}
