/*
 * Serves alarm data to operators and queues operator actions on alarms. Reads project rows into
 * DataObjects.Alarm through AutoMapper and then pass through CanViewAlarm, which checks the
 * operator's per-priority rights, so an alarm the operator may not see is treated as missing or
 * dropped from a list. GetAllAsync also narrows its query by the tree filter service, which it
 * initializes first, and by an optional hardware key. Acknowledge, clear, clear-all and dismiss
 * all go through ProcessAlarmAsync, which adds a DRARAVANPendingAlarm row and turns database and
 * other failures into a StoreResult with a localized message.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;

using Flex.Hardware.DataObjects.Enumerations;

using MediatR;

using Microsoft.EntityFrameworkCore;

using Gurock.SmartInspect;

using System;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Services.Abstractions;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;

namespace Flex.Hardware.Stores;

public partial class AlarmStore : IAlarmStore
{
    /// <summary>
    /// Upper bound and default for how many alarms GetAllAsync returns; a requested count above it,
    /// or at or below zero, becomes this value.
    /// </summary>
    private const int MaxAlarmCount = 200;

    private readonly ISession<AlarmStore> _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    /// <summary>
    /// Supplies both the per-priority rights checked by CanViewAlarm and the ProfileName written
    /// into queued actions.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    /// <summary>
    /// Holds the operator's allowed hardware key sets and the explicit filtering flag; GetAllAsync
    /// calls Initialize before reading any of them.
    /// </summary>
    private readonly ITreeBuilderFilteredService _filteredService;

    public AlarmStore(ISession<AlarmStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, 
        IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, ITreeBuilderFilteredService filteredService)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        _filteredService = filteredService;
    }

    /// <summary>
    /// Shared body of the four alarm actions: loads the alarm by id, answers NotFound when it is
    /// absent or outside the operator's priority rights, then maps it to a pending action row and
    /// saves it. Unlike GetAsync it does not filter on AlarmStatus. The bool result is true only
    /// when SaveChangesAsync reports at least one written row.
    /// </summary>
    private async Task<StoreResult<bool>> ProcessAlarmAsync(int alarmId, PendingAlarm pendingAlarm, string dispatchText)
    {
        try
        {
            var alarm = await _context.Alarms
                .FirstOrDefaultAsync(p => p.AlarmID == alarmId);

            // A null priority is checked as priority 1, so such an alarm is visible only with the
            // P1 right; an alarm the operator may not see gets the same NotFound answer as a
            // missing one.
            if (alarm == null || !CanViewAlarm(alarm.AlarmPriority ?? 1))
            {
                var title = _liquidLocalizer[Localize.RecordTypeDoesNotExist,
                    recordType => Localize.Alarm, param => new { alarmId }];

                return new(StoreOperationResult.NotFound, false, title);
            }

            // The action, the dispatch text, the machine name and the operator's profile name
            // reach the mapping only through these opts.Items entries, looked up by their string
            // keys.
            var pendingAlarmDispatch = _mapper.Map<DRARAVANPendingAlarm>(alarm, opts =>
            {
                opts.Items["DispatchText"] = dispatchText;
                opts.Items["PendingAlarm"] = pendingAlarm;
                opts.Items["StationName"] = Environment.MachineName.Max(50);
                opts.Items["UserName"] = _operatorRights.ProfileName;
            });

            // Nothing is changed on the alarm itself; the action is only queued as a
            // DRARAVANPendingAlarm row.
            _context.DRARAVANPendingAlarms.Add(pendingAlarmDispatch);
            int count = await _context.SaveChangesAsync();

            return new(StoreOperationResult.Success, count > 0);
        }
        catch (Microsoft.Data.SqlClient.SqlException ex)
        {
            // SqlException is caught before the general DbException so SQL Server errors get their
            // own localized message; both end as a DbException result, and each failure is logged
            // before the message is returned.
            var message = _liquidLocalizer[Localize.SqlExceptionDuringOperation,
                operation => Localize.RecordTypeDoesNotExist, exception => ex];

            _logger.LogException(message, ex);
            return new(StoreOperationResult.DbException, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.DbExceptionDuringOperation,
                operation => Localize.RecordTypeDoesNotExist, exception => ex];

            _logger.LogException(message, ex);
            return new(StoreOperationResult.DbException, message);
        }
        catch (Exception ex)
        {
            // Any other failure, including one raised by the mapping, is logged and reported as
            // UnknownError instead of propagating to the caller.
            var message = _liquidLocalizer[Localize.UnknownErrorDuringOperation,
                operation => Localize.RecordTypeDoesNotExist, exception => ex];

            _logger.LogException(message, ex);
            return new(StoreOperationResult.UnknownError, message);
        }
    }

    /// <inheritdoc />
    public async Task<StoreResult<DataObjects.Alarm>> GetAsync(int uniqueId)
    {
        try
        {
            // Only an alarm with AlarmStatus below 32 is found; the row is projected inside the
            // query and its Priority is passed straight to CanViewAlarm.
            var alarm = await _context.Alarms
                .Where(p => p.AlarmStatus < 32 && p.AlarmID == uniqueId)
                .ProjectTo<DataObjects.Alarm>(_mapper.ConfigurationProvider)      
                .FirstOrDefaultAsync();

            // An id that is missing, has AlarmStatus 32 or above, or has a priority the operator
            // may not see returns the same NotFound result.
            if (alarm == null || !CanViewAlarm(alarm.Priority))
            {
                var title = _liquidLocalizer[Localize.RecordTypeDoesNotExist,
                    recordType => Localize.Alarm, param => new { uniqueId }];

                return new (StoreOperationResult.NotFound, title);
            }

            return new (StoreOperationResult.Success, alarm);
        }
        catch (Microsoft.Data.SqlClient.SqlException ex)
        {
            var message = _liquidLocalizer[Localize.SqlExceptionDuringOperation,
                operation => Localize.RecordTypeDoesNotExist, exception => ex];

            _logger.LogException(message, ex);
            return new(StoreOperationResult.DbException, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.DbExceptionDuringOperation,
                operation => Localize.RecordTypeDoesNotExist, exception => ex];

            _logger.LogException(message, ex);
            return new(StoreOperationResult.DbException, message);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.UnknownErrorDuringOperation,
                operation => Localize.RecordTypeDoesNotExist, exception => ex];

            _logger.LogException(message, ex);
            return new(StoreOperationResult.UnknownError, message);
        }
    }

    /// <inheritdoc />
    public async Task<IEnumerable<DataObjects.Alarm>> GetAllAsync(Guid? uniqueKey, int count = MaxAlarmCount)
    {
        // Logs the arguments as received, before count is clamped.
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
        _logger.LogInt(Level.Message, nameof(count), count);

        // Clamps count: 500 becomes 200, 0 or -5 becomes 200, and 50 stays 50.
        count = count > MaxAlarmCount
            ? MaxAlarmCount
            : count <= 0
                ? MaxAlarmCount : count;

        // Must run before ExplicitFilteringEnabled and the key sets below are read.
        await _filteredService.Initialize();

        IQueryable<FlexV2Alarm> alarmQuery;

        // Alarm queries will parse a particular HdwUniqueKey, integrate it into
        // the filtering allowing the operator's workstation filters to apply
        // '_and_' the search to be applied.  Any operator that does not have
        // the matching permission to the AlarmProperty, will only recieve alarms
        // from device they are allowed to view (as noirmal).
        if (_filteredService.ExplicitFilteringEnabled)
        {
            // The key narrows the list only if it is non-empty and found in one of the seven
            // allowed sets; a key outside them falls through to the general filtered list rather
            // than returning nothing.
            if (uniqueKey.HasValue
                && uniqueKey != Guid.Empty
                && (_filteredService.Doors.Contains(uniqueKey.Value)
                    || _filteredService.Inputs.Contains(uniqueKey.Value)
                    || _filteredService.Outputs.Contains(uniqueKey.Value)
                    || _filteredService.Readers.Contains(uniqueKey.Value)
                    || _filteredService.MonitorPointGroups.Contains(uniqueKey.Value)
                    || _filteredService.SubControllers.Contains(uniqueKey.Value)
                    || _filteredService.Controllers.Contains(uniqueKey.Value)))
            {
                // All four queries share this order: priority ascending, newest SSPDateTime first
                // within a priority, then site, controller, subcontroller, point number, point
                // type and event type to break ties.
                alarmQuery = _context.FlexV2Alarms
                 .Where(p => p.AlarmStatus < 32 && p.HdwUniqueKey == uniqueKey)
                 .OrderBy(p => p.AlarmPriority)
                 .ThenByDescending(p => p.SSPDateTime)
                 .ThenBy(p => p.Site)
                 .ThenBy(p => p.Controller)
                 .ThenBy(p => p.Subcontroller)
                 .ThenBy(p => p.RDRPTNumber)
                 .ThenBy(p => p.PointType)
                 .ThenBy(p => p.EventTypeIndex)
                 .AsNoTracking();
            }
            else
            {
                // Keeps alarms with an empty hardware key plus those whose key is in any allowed
                // set, so alarms with an empty key stay visible under filtering.
                alarmQuery = _context.FlexV2Alarms
                 .Where(p => p.AlarmStatus < 32
                            && (p.HdwUniqueKey == Guid.Empty 
                                || _filteredService.Doors.Contains(p.HdwUniqueKey!.Value)
                                || _filteredService.Inputs.Contains(p.HdwUniqueKey!.Value)
                                || _filteredService.Outputs.Contains(p.HdwUniqueKey!.Value)
                                || _filteredService.Readers.Contains(p.HdwUniqueKey!.Value)
                                || _filteredService.MonitorPointGroups.Contains(p.HdwUniqueKey!.Value)
                                || _filteredService.SubControllers.Contains(p.HdwUniqueKey!.Value)
                                || _filteredService.Controllers.Contains(p.HdwUniqueKey!.Value)))
                 .OrderBy(p => p.AlarmPriority)
                 .ThenByDescending(p => p.SSPDateTime)
                 .ThenBy(p => p.Site)
                 .ThenBy(p => p.Controller)
                 .ThenBy(p => p.Subcontroller)
                 .ThenBy(p => p.RDRPTNumber)
                 .ThenBy(p => p.PointType)
                 .ThenBy(p => p.EventTypeIndex)
                 .AsNoTracking();
            }
        }
        else
        {
            // Without explicit filtering any non-empty key narrows the list to that hardware, with
            // no check against the allowed sets.
            if (uniqueKey.HasValue && uniqueKey != Guid.Empty)
            {
                alarmQuery = _context.FlexV2Alarms
                .Where(p => p.AlarmStatus < 32 && p.HdwUniqueKey == uniqueKey)
                .OrderBy(p => p.AlarmPriority)
                .ThenByDescending(p => p.SSPDateTime)
                .ThenBy(p => p.Site)
                .ThenBy(p => p.Controller)
                .ThenBy(p => p.Subcontroller)
                .ThenBy(p => p.RDRPTNumber)
                .ThenBy(p => p.PointType)
                .ThenBy(p => p.EventTypeIndex)
                .AsNoTracking();
            }
            else
            {
                // With no key, every alarm with AlarmStatus below 32 is read.
                alarmQuery = _context.FlexV2Alarms
                    .Where(p => p.AlarmStatus < 32)
                    .OrderBy(p => p.AlarmPriority)
                    .ThenByDescending(p => p.SSPDateTime)
                    .ThenBy(p => p.Site)
                    .ThenBy(p => p.Controller)
                    .ThenBy(p => p.Subcontroller)
                    .ThenBy(p => p.RDRPTNumber)
                    .ThenBy(p => p.PointType)
                    .ThenBy(p => p.EventTypeIndex)
                    .AsNoTracking();
            }
        }

        // The whole filtered, ordered result is loaded and CanViewAlarm then runs on the loaded
        // list. Take is applied after that rights check, so up to count visible alarms come back:
        // with 300 rows, 250 of them visible and count 200, the first 200 visible ones in sort
        // order are returned. The Where and Take are deferred, so the rights check runs when the
        // caller enumerates the result.
        var alarms = await alarmQuery
            .ProjectTo<DataObjects.Alarm>(_mapper.ConfigurationProvider)
            .ToListAsync();

        // Also, we need to handle the situation where the alarm is an unauthorized alarm
        // -- it has permissions to read a specific alarm type - and what was 
        // dispatched (possibly over MQTT or original Legacy firmware) is 
        // outside their scope of authorized priorities.
        return alarms
            .Where(p => CanViewAlarm(p.Priority))
            .Take(count);
    }

    /// <inheritdoc />
    public async Task<StoreResult<bool>> AcknowledgeAsync(int alarmId, string dispatchText)
    {
        // Each action method differs only in the PendingAlarm value it passes; all share the
        // lookup, rights check and error handling of ProcessAlarmAsync.
        return await ProcessAlarmAsync(alarmId, PendingAlarm.Acknowledge, dispatchText);
    }

    /// <inheritdoc />
    public async Task<StoreResult<bool>> ClearAllAsync(int alarmId, string dispatchText)
    {
        return await ProcessAlarmAsync(alarmId, PendingAlarm.ClearAll, dispatchText);
    }

    /// <inheritdoc />
    public async Task<StoreResult<bool>> ClearAsync(int alarmId, string dispatchText)
    {
        return await ProcessAlarmAsync(alarmId, PendingAlarm.Clear, dispatchText);
    }

    /// <inheritdoc />
    public async Task<StoreResult<bool>> DismissAsync(int alarmId, string dispatchText)
    {
        return await ProcessAlarmAsync(alarmId, PendingAlarm.Dismiss, dispatchText);
    }

    private bool CanViewAlarm(int priority)
    {
        // Priorities 1 through 15 each map to their own right; any other value, such as 0 or 16,
        // always returns false, so that alarm is hidden.
        return priority switch
        {
            1 => _operatorRights[UserRights.GeneralAlarmsP1].HasPermission(),
            2 => _operatorRights[UserRights.GeneralAlarmsP2].HasPermission(),
            3 => _operatorRights[UserRights.GeneralAlarmsP3].HasPermission(),
            4 => _operatorRights[UserRights.GeneralAlarmsP4].HasPermission(),
            5 => _operatorRights[UserRights.GeneralAlarmsP5].HasPermission(),
            6 => _operatorRights[UserRights.GeneralAlarmsP6].HasPermission(),
            7 => _operatorRights[UserRights.GeneralAlarmsP7].HasPermission(),
            8 => _operatorRights[UserRights.GeneralAlarmsP8].HasPermission(),
            9 => _operatorRights[UserRights.GeneralAlarmsP9].HasPermission(),
            10 => _operatorRights[UserRights.GeneralAlarmsP10].HasPermission(),
            11 => _operatorRights[UserRights.GeneralAlarmsP11].HasPermission(),
            12 => _operatorRights[UserRights.GeneralAlarmsP12].HasPermission(),
            13 => _operatorRights[UserRights.GeneralAlarmsP13].HasPermission(),
            14 => _operatorRights[UserRights.GeneralAlarmsP14].HasPermission(),
            15 => _operatorRights[UserRights.GeneralAlarmsP15].HasPermission(),
            _ => false
        };
    }
}
