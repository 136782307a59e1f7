/*
 * Reads, counts and deletes Mercury controller records and lists their access levels, members and
 * trace history through the EF Core context. Every method except DeleteAsync passes the controller
 * set through ApplyFiltering with the current filtering options and operator rights, so an
 * operator only reaches hardware they are permitted to see. DeleteAsync checks the key against the
 * allowed items instead. The async methods catch SQL, database and general exceptions and return
 * them as StoreResult values carrying a localized message instead of throwing. The IQueryable
 * methods only compose queries: an optional dynamic where text, a default or dynamic order and an
 * AutoMapper projection, which run when the caller enumerates them.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Controller = Flex.Hardware.Mercury.DataObjects.Controller;
using TraceHistory = Flex.API.DataObjects.TraceHistory;
using AccessLevel = Flex.Hardware.Mercury.DataObjects.AccessLevel;

namespace Flex.Hardware.Mercury.Stores;

public class ControllerStore : IControllerStore
{
    private readonly ISession<ControllerStore> _logger;
    /// <summary>
    /// Shared by every method; the IQueryable methods return queries bound to this context, so they
    /// must be enumerated while it is still alive.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IFlexAudit _audit;
    private readonly IFiltering _filtering;
    /// <summary>
    /// Supplies both the rights used by ApplyFiltering and the ProfileName passed to the trace
    /// history SQL function.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;

    public ControllerStore(ISession<ControllerStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IFiltering filtering)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        // Sets the session level to Message, the same level the methods pass to their LogGuid and
        // LogString calls.
        _logger.Level = Level.Message;
        _audit = audit;
        _filtering = filtering;
    }

    /// <summary>
    /// Counts the controllers visible after filtering, optionally narrowed by a where text and a
    /// site key. A null or Guid.Empty driver applies no site filter.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(Guid? driver, string? where = null)
    {
        _logger.LogGuid("driver", driver);
        _logger.LogString(Level.Message, "where", where);

        try
        {
            var filteringOptions = await _filtering.RetrieveOptionsAsync();

            var query = _context.Controllers
                .ApplyFiltering(_context, _operatorRights, filteringOptions)
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                // The where text is written against the Controller data object's property names
                // and translated to entity members through the mapping configuration.
                query = query.Where<Flex.EntityFrameworkCore.Controller, Controller>(_mapper.ConfigurationProvider, where);
            }

            // Only the Where on SiteRecord.UniqueKey changes the count; a driver names a site
            // here, so only controllers of that site are counted.
            if (driver is not null && driver != Guid.Empty)
            {
                query = query.Include(p => p.SiteRecord)
                    .Include(p => p.TimeSchedulesSet)
                    .Where(p => p.SiteRecord.UniqueKey == driver);
            }

            var result = await query.CountAsync();

            return new StoreResult<int>(StoreOperationResult.Success, result);
        }
        catch (SqlException exception)
        {
            // SqlException derives from DbException, so this clause must come before the
            // DbException one to get the SQL-specific message. Both give DataException, while any
            // other exception gives Exception.
            var message = _liquidLocalizer[Localize.DataRepository_SqlException_op_record,
                operation => Localize.Read,
                exception => exception,
                param => new { driver }];

            _logger.LogException(message, exception);

            return new StoreResult<int>(StoreOperationResult.DataException, message);
        }
        catch (DbException exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_DbException_op_record,
                operation => Localize.Read,
                exception => exception,
                param => new { driver }];

            _logger.LogException(message, exception);

            return new StoreResult<int>(StoreOperationResult.DataException, message);
        }
        catch (Exception exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_Exception_op_record,
                operation => Localize.Read,
                exception => exception,
                param => new { driver }];

            _logger.LogException(message, exception);

            return new StoreResult<int>(StoreOperationResult.Exception, message);
        }
    }

    /// <summary>
    /// Deletes one controller and returns the deleted record as mapped before removal. A permission
    /// failure returns NotFound, while a key with no row returns RecordNotFound.
    /// </summary>
    public async Task<StoreResult<Controller>> DeleteAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);

        try
        {
            var filteringOptions = await _filtering.RetrieveOptionsAsync();

            // The permission check runs only when operator filtering, or tenant filtering with
            // tenants enabled, is on; otherwise any existing key can be deleted.
            if (filteringOptions.Operator || (filteringOptions.TenantsEnabled && filteringOptions.TenantsFiltering))
            {
                var allowedItems = await _filtering.AllowedItemsAsync(null);
                // All is true on an empty sequence, so an empty allowed list refuses every key.
                var notAllowed = allowedItems.All(p => p.UniqueKey != uniqueKey);

                if (notAllowed)
                {
                    _logger.LogWarning("Operator doesn't have permission to hardware due to filtering");

                    return new StoreResult<Controller>(StoreOperationResult.NotFound,
                      _liquidLocalizer[Localize.Operator_Hardware_Filtering_NotFound,
                        recordType => Localize.Controller,
                        recordId => uniqueKey]);
                }
            }

            // The related records are loaded so that the Controller mapped after the save still
            // carries channel, site and time schedule data.
            var existing = await _context.Controllers
                .Include(p => p.ChannelRecord)
                .Include(p => p.SiteRecord)
                .Include(p => p.TimeSchedulesSet).SingleOrDefaultAsync(p => p.UniqueKey == uniqueKey);

            if (existing == null)
                return new StoreResult<Controller>(StoreOperationResult.RecordNotFound,
                    _liquidLocalizer[Localize.Operator_Hardware_Filtering_NotFound,
                        recordType => Localize.Controller,
                        recordId => uniqueKey]);

            _context.Remove(existing);

            await _context.SaveChangesAsync();

            // The entity instance loaded before SaveChangesAsync is mapped, so the returned data
            // reflects the row as it was just before it was removed.
            var result = _mapper.Map<Controller>(existing);

            return new StoreResult<Controller>(StoreOperationResult.Success, result);
        }
        catch (SqlException exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_SqlException_op_record,
                operation => Localize.Delete,
                exception => exception,
                param => new { uniqueKey }];

            _logger.LogException(message, exception);

            return new StoreResult<Controller>(StoreOperationResult.DataException, message);
        }
        catch (DbException exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_DbException_op_record,
                operation => Localize.Delete,
                exception => exception,
                param => new { uniqueKey }];

            _logger.LogException(message, exception);

            return new StoreResult<Controller>(StoreOperationResult.DataException, message);
        }
        catch (Exception exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_Exception_op_record,
                operation => Localize.Delete,
                exception => exception,
                param => new { uniqueKey }];

            _logger.LogException(message, exception);

            return new StoreResult<Controller>(StoreOperationResult.Exception, message);
        }
    }

    /// <summary>
    /// Uses the synchronous RetrieveOptions because the method returns an unexecuted query rather
    /// than awaiting one.
    /// </summary>
    public IQueryable<MinimalController> GetAll(Guid? driver, string? where, string orderBy)
    {
        _logger.LogGuid(Level.Message, "driver", driver);
        _logger.LogString(Level.Message, "where", where);
        _logger.LogString(Level.Message, "orderBy", orderBy);

        var filteringOptions = _filtering.RetrieveOptions();

        var query = _context.Controllers
            .ApplyFiltering(_context, _operatorRights, filteringOptions)
            .AsNoTracking();

        if (driver is not null && driver != Guid.Empty)
        {
            query = query.Where(p => p.SiteRecord.UniqueKey == driver);
        }

        if (!string.IsNullOrEmpty(where))
        {
            query = query.Where<Flex.EntityFrameworkCore.Controller, MinimalController>(_mapper.ConfigurationProvider, where);
        }

        // With no orderBy text the list is sorted by Controller1; a given text is translated
        // through the MinimalController mapping like the where text.
        query = string.IsNullOrEmpty(orderBy) ? query.OrderBy(p => p.Controller1) : query.OrderBy<Flex.EntityFrameworkCore.Controller, MinimalController>(_mapper.ConfigurationProvider, orderBy);

        return query.ProjectTo<MinimalController>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// Loads one visible controller with its child collections. A key that does not exist and a key
    /// hidden by filtering both end up as RecordNotFound.
    /// </summary>
    public async Task<StoreResult<Controller>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);

        try
        {
            var filteringOptions = await _filtering.RetrieveOptionsAsync();

            // AsSplitQuery sends one SQL query per included collection, so the many collection
            // includes do not multiply into one large joined result set.
            var result = await _context.Controllers
                .ApplyFiltering(_context, _operatorRights, filteringOptions)
                .Include(p => p.ChannelRecord)
                .Include(p => p.SiteRecord)
                .Include(p => p.TimeSchedulesSet).ThenInclude(p => p.TimeSchedules)
                .Include(p => p.Doors)
                .Include(p => p.Subcontrollers)
                .Include(p => p.Readers)
                .Include(p => p.InputPoints)
                .Include(p => p.OutputPoints)
                .Include(p => p.MPGs)
                .AsSplitQuery()
                .AsNoTracking()
                .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

            // FirstOrDefaultAsync gives null for a missing or filtered-out controller, and
            // AutoMapper maps a null source to null, so the one check below covers both.
            var mapped = _mapper.Map<Controller>(result);

            if (mapped == null)
                return new StoreResult<Controller>(StoreOperationResult.RecordNotFound, null,
                    _liquidLocalizer[Localize.Operator_Hardware_Filtering_NotFound, recordType => Localize.Controller, recordId => uniqueKey]);

            return new StoreResult<Controller>(StoreOperationResult.Success, mapped);
        }
        catch (SqlException exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_SqlException_op_record,
                operation => Localize.Operator_Hardware_Filtering_NotFound,
                exception => exception,
                param => new { uniqueKey }];

            _logger.LogException(message, exception);

            return new StoreResult<Controller>(StoreOperationResult.DataException, message);
        }
        catch (DbException exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_DbException_op_record,
                operation => Localize.Operator_Hardware_Filtering_NotFound,
                exception => exception,
                param => new { uniqueKey }];

            _logger.LogException(message, exception);

            return new StoreResult<Controller>(StoreOperationResult.DataException, message);
        }
        catch (Exception exception)
        {
            var message = _liquidLocalizer[Localize.DataRepository_Exception_op_record,
                operation => Localize.Operator_Hardware_Filtering_NotFound,
                exception => exception,
                param => new { uniqueKey }];

            _logger.LogException(message, exception);

            return new StoreResult<Controller>(StoreOperationResult.Exception, message);
        }
    }

    public IQueryable<TraceHistory> MonitorPointGroupsTraceHistory(Guid? controllerKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, "controllerKey", controllerKey);
        _logger.LogString(Level.Message, "where", where);
        _logger.LogString(Level.Message, "orderBy", orderBy);

        var filteringOptions = _filtering.RetrieveOptions();

        // SingleOrDefault runs immediately, before the returned query is built, and throws if more
        // than one visible controller has the key.
        var controller = _context.Controllers
            .ApplyFiltering(_context, _operatorRights, filteringOptions)
            .SingleOrDefault(p => p.UniqueKey == controllerKey);

        // The controller is looked up through the same operator/tenant filtering as the listings.
        // When the key matches no visible controller, SingleOrDefault yields null and the query
        // below returns no rows.
        var found = controller != null;
        // For a controller with Site 3 and Controller1 12 the prefix is "3.12.MPG". A null
        // controller gives "..MPG", which found already excludes.
        var hardwareAddress = $"{controller?.Site}.{controller?.Controller1}.MPG";

        // FromSqlInterpolated sends ProfileName as a SQL parameter, and the LINQ below is composed
        // on top of the function's result. Stored addresses are trimmed before the prefix test.
        var query = _context.TraceHistoryTransactions.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
            .Where(t => found && t.PointType == 19 && t.HardwareAddress.Trim().StartsWith(hardwareAddress))
            .AsNoTracking();

        if (!string.IsNullOrEmpty(where))
        {
            query = query.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, where);
        }

        // Without an orderBy text the newest events come first.
        query = !string.IsNullOrEmpty(orderBy) ? query.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, orderBy) :
            query.OrderByDescending(p => p.EventDateTime);

        return query.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
    }

    public IQueryable<TraceHistory> TimeScheduleTraceHistory(Guid? controllerKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, "controllerKey", controllerKey);
        _logger.LogString(Level.Message, "where", where);
        _logger.LogString(Level.Message, "orderBy", orderBy);

        var filteringOptions = _filtering.RetrieveOptions();

        // The lookup runs immediately under the same operator filtering, so a hidden or unknown
        // controller yields no trace rows.
        var controller = _context.Controllers
            .ApplyFiltering(_context, _operatorRights, filteringOptions)
            .SingleOrDefault(p => p.UniqueKey == controllerKey);

        // The time-schedule prefix has the form "<Site>.<Controller>.TS". A null controller gives
        // no rows just as in the monitor point group method.
        var found = controller != null;
        // For Site 3 and Controller1 12 the prefix is "3.12.TS"; the query matches point type 15
        // instead of 19.
        var hardwareAddress = $"{controller?.Site}.{controller?.Controller1}.TS";

        var query = _context.TraceHistoryTransactions.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
            .Where(t => found && t.PointType == 15 && t.HardwareAddress.Trim().StartsWith(hardwareAddress))
            .AsNoTracking();

        if (!string.IsNullOrEmpty(where))
        {
            query = query.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, where);
        }

        query = !string.IsNullOrEmpty(orderBy) ? query.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, orderBy) :
            query.OrderByDescending(p => p.EventDateTime);

        return query.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// Lists access level descriptions, either across all visible controllers or for one controller
    /// when a non-empty key is given.
    /// </summary>
    public IQueryable<AccessLevel> GetAccessLevels(Guid? uniqueKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);
        _logger.LogString(Level.Message, "where", where);
        _logger.LogString(Level.Message, "orderBy", orderBy);

        var filteringOptions = _filtering.RetrieveOptions();

        var controllers = _context.Controllers
            .ApplyFiltering(_context, _operatorRights, filteringOptions);

        // Descriptions with no controller are kept. Others are kept only if their controller is
        // among the filtered controllers, which are composed into the same SQL as a subquery.
        var result = _context.AccessLevelDescriptions
            .Where(p => p.ControllerRecord == null || controllers.Any(c => c.UniqueKey == p.ControllerRecord.UniqueKey))
            .AsNoTracking();

        // With a key, only descriptions of that controller with AccessLevelType 0 remain; this
        // also drops the descriptions that have no controller.
        if (uniqueKey is not null && uniqueKey != Guid.Empty)
        {
            result = result.Include(p => p.ControllerRecord)
                .Where(p => p.ControllerRecord.UniqueKey == uniqueKey && p.AccessLevelType == 0);
        }

        if (!string.IsNullOrEmpty(where))
        {
            result = result.Where<AccessLevelDescription, AccessLevel>(_mapper.ConfigurationProvider, where);
        }

        // The default order is by Description; an orderBy text is translated through the
        // AccessLevel mapping.
        result = string.IsNullOrEmpty(orderBy) ? result.OrderBy(p => p.Description) : result.OrderBy<AccessLevelDescription, AccessLevel>(_mapper.ConfigurationProvider, orderBy);

        return result.ProjectTo<AccessLevel>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// The doors and elevators of the controller's access levels: a door with its time schedule (of the
    /// controller's set), an elevator with its floor group, both kept in the level's TimeSchedule. The
    /// where and orderBy texts are written against AccessLevelMember.
    /// </summary>
    public IQueryable<AccessLevelMember> LookupAccessLevelsMembers(Guid uniqueKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);
        _logger.LogString(Level.Message, "where", where);
        _logger.LogString(Level.Message, "orderBy", orderBy);

        var filteringOptions = _filtering.RetrieveOptions();

        // At most one controller, and none if the key is hidden by filtering, in which case the
        // joins yield no members.
        var controllers = _context.Controllers
            .ApplyFiltering(_context, _operatorRights, filteringOptions)
            .Where(p => p.UniqueKey == uniqueKey);

        // The anonymous join keys must have matching member names and types, which is why
        // Controller1 is renamed SSP to match the description's column.
        var query =
            from controller in controllers
            join description in _context.AccessLevelDescriptions on new { controller.Site, SSP = controller.Controller1 } equals new { description.Site, description.SSP }
            join level in _context.AccessLevels on description.AccessLevelID equals level.AccessLevelID
            join door in _context.Doors on new { description.Site, description.SSP, level.DoorID } equals new { door.Site, door.SSP, door.DoorID }
            select new AccessLevelMember
            {
                // TimeScheduleKey looks up the schedule of the controller's set, chosen by
                // QtyTimezones, whose number equals the level's TimeSchedule. FirstOrDefault gives
                // null when none matches.
                ControllerKey = controller.UniqueKey,
                DoorKey = door.UniqueKey,
                Elevator = level.Elevator,
                Description = description.Description,
                FloorGroup = level.Elevator ? level.TimeSchedule : null,
                TimeScheduleKey = level.Elevator ? null : _context.TimeSchedules
                    .Where(t => t.TimeScheduleSet == controller.QtyTimezones && t.TimeSchedule1 == level.TimeSchedule)
                    .Select(t => (Guid?)t.UniqueKey).FirstOrDefault()
            };

        // The query is already projected to AccessLevelMember, so the where text is applied
        // directly as dynamic LINQ, not translated through the mapper as in the other methods.
        if (!string.IsNullOrEmpty(where))
        {
            query = query.Where(where);
        }

        // The default order adds DoorKey after Description so members sharing a description keep a
        // fixed order.
        return string.IsNullOrEmpty(orderBy) ? query.OrderBy(p => p.Description).ThenBy(p => p.DoorKey) : query.OrderBy(orderBy);
    }
}
