/*
 * Read-only store for doors flagged as elevators, projected to Elevator data objects through the
 * AutoMapper configuration. Every query starts from the door set narrowed by ApplyFiltering, using
 * the operator rights and the current filtering options, so callers only see doors those rules
 * allow. CountAsync and LookupAsync run the query themselves and turn any exception into a
 * StoreResult with a localized message. GetAll and TraceHistory instead return deferred queries,
 * so database errors surface in the caller when it enumerates them.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Threading.Tasks;

using LinqKit;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using MediatR;

using Gurock.SmartInspect;

using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using System.Linq.DynamicLinq;

using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Common;
using Flex.Common.Stores;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;

using TraceHistoryTransaction = Flex.EntityFrameworkCore.Composites.TraceHistory;
using Door = Flex.EntityFrameworkCore.Door;

namespace Flex.Hardware.Mercury.Stores
{
  public class ElevatorStore : IElevatorStore
  {
    private readonly IMapper _mapper;
    private readonly IFlexAudit _audit;
    private readonly IMediator _mediator;
    /// <summary>
    /// Shared by every method, so all queries run against the same context instance.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly ISession<ElevatorStore> _logger;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    private readonly IFiltering _filtering;

    public ElevatorStore(ISession<ElevatorStore> logger,
      DraravanFusionModel context,
      IMapper mapper,
      IMediator mediator,
      IOperatorRightsStore operatorRights,
      ILiquidStringLocalizer liquidLocalizer,
      IFlexAudit audit,
      IFiltering filtering)
    {
      _logger = logger;
      _context = context;
      _mapper = mapper;
      _mediator = mediator;
      _operatorRights = operatorRights;
      _liquidLocalizer = liquidLocalizer;
      _logger.Level = Level.Message;
      _audit = audit;
      _filtering = filtering;
    }

    /// <summary>
    /// A null or Guid.Empty controllerKey counts elevators on every controller; otherwise only
    /// those whose controller record has that key are counted.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where = default)
    {
      _logger.LogGuid(nameof(controllerKey), controllerKey);
      _logger.LogString(Level.Message, nameof(where), where);

      try
      {
        var options = await _filtering.RetrieveOptionsAsync();

        // Filtering comes first, so the count never includes doors the operator cannot see.
        var query = _context.Doors.ApplyFiltering(_context, _operatorRights, options)
          .Where(p => p.Elevator)
          .AsNoTracking();

        if (!String.IsNullOrEmpty(where))
        {
          // The where text uses Elevator member names and is translated through the mapping into a
          // predicate on Door.
          query = query.Where<Door, Elevator>(_mapper.ConfigurationProvider, where);
        }

        if (controllerKey is not null &&
            controllerKey != Guid.Empty)
        {
          query = query.Include(p => p.ControllerRecord)
            .Where(p => p.ControllerRecord.UniqueKey == controllerKey);
        }

        var result = await query.CountAsync();

        return new StoreResult<int>(StoreOperationResult.NoError, result);
      }
      catch (SqlException ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.ElevatorStoreCount_Caught_SqlException,
            operation => Localize.ElevatorStoreCount,
            exception => ex,
            param => new { controllerKey }];

        _logger.LogException(liquidException, ex);

        return new StoreResult<int>(StoreOperationResult.DataAccessError, liquidException);
      }
      catch (DbException ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.ElevatorStoreCount_Caught_DbException,
            operation => Localize.ElevatorStoreCount,
            exception => ex,
            param => new { controllerKey }];

        _logger.LogException(liquidException, ex);

        return new StoreResult<int>(StoreOperationResult.DataAccessError, liquidException);
      }
      catch (Exception ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.ElevatorStoreCount_Caught_Exception,
            operation => Localize.ElevatorStoreCount,
            exception => ex,
            param => new { controllerKey }];

        _logger.LogException(liquidException, ex);

        return new StoreResult<int>(StoreOperationResult.UnknownError, liquidException);
      }
    }

    /// <summary>
    /// Builds but does not execute the query. With no try/catch, failures appear when the caller
    /// enumerates the result.
    /// </summary>
    public IQueryable<Elevator> GetAll(Guid? controllerKey, string where, string orderBy)
    {
      _logger.LogGuid(Level.Message, nameof(controllerKey), controllerKey);
      _logger.LogString(Level.Message, nameof(where), where);
      _logger.LogString(Level.Message, nameof(orderBy), orderBy);

      // Uses the synchronous options call because this method returns a query rather than a task.
      var options = _filtering.RetrieveOptions();

      var query = _context.Doors.ApplyFiltering(_context, _operatorRights, options)
                  .Include(p => p.ControllerRecord)
                  .Include(p => p.InputPoints)
                  .Include(p => p.OutputPoints)
                  .Include(p => p.Readers)
                  .AsNoTracking()
                  .Where(p => p.Elevator);

      if (controllerKey is not null &&
          controllerKey != Guid.Empty)
      {
        // The controller filter is applied before the caller's where text, so both restrictions
        // always hold together.
        query = query.Where(p => p.ControllerRecord.UniqueKey == controllerKey);
      }

      if (!String.IsNullOrEmpty(where))
      {
        query = query.Where<Door, Elevator>(_mapper.ConfigurationProvider, where);
      }

      if (!String.IsNullOrEmpty(orderBy))
      {
        // Like where, orderBy names Elevator members and is mapped onto Door columns.
        query = query.OrderBy<Door, Elevator>(_mapper.ConfigurationProvider, orderBy);
      }
      else
      {
        // Without an explicit order the result is sorted by door name, giving paging a stable
        // default.
        query = query.OrderBy(p => p.Name);
      }

      return query.ProjectTo<Elevator>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// Matches on both key and the elevator flag, so a non-elevator door with this key, or one
    /// hidden by filtering, reports as not found.
    /// </summary>
    public async Task<StoreResult<Elevator>> LookupAsync(Guid uniqueKey)
    {
      _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

      try
      {
        var options = await _filtering.RetrieveOptionsAsync();

        var result = await _context.Doors.ApplyFiltering(_context, _operatorRights, options)
          .Include(p => p.ControllerRecord)
          .Include(p => p.InputPoints)
          .Include(p => p.OutputPoints)
          .Include(p => p.Readers)
          .AsNoTracking()
          .Where(p => p.UniqueKey == uniqueKey &&
                      p.Elevator)
          .ProjectTo<Elevator>(_mapper.ConfigurationProvider)
          .FirstOrDefaultAsync();

        if (result is null)
        {
          var liquidException = _liquidLocalizer[
            Localize.DataObjectNotFound,
            recordType => Localize.Elevator,
            recordId => uniqueKey];

          // Not found is a normal outcome here: it returns a null value with a localized message
          // and is not logged as an exception.
          return new StoreResult<Elevator>(StoreOperationResult.RecordNotFound, null, liquidException);
        }

        return new StoreResult<Elevator>(StoreOperationResult.NoError, result);
      }
      catch (SqlException ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.ElevatorStoreLookup_Caught_SqlException,
            operation => Localize.ElevatorStoreLookup,
            exception => ex,
            param => new { uniqueKey }];

        _logger.LogException(liquidException, ex);

        return new StoreResult<Elevator>(StoreOperationResult.DataAccessError, liquidException);
      }
      catch (DbException ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.ElevatorStoreLookup_Caught_DbException,
            operation => Localize.ElevatorStoreLookup,
            exception => ex,
            param => new { uniqueKey }];

        _logger.LogException(liquidException, ex);

        return new StoreResult<Elevator>(StoreOperationResult.DataAccessError, liquidException);
      }
      catch (Exception ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.ElevatorStoreLookup_Caught_Exception,
            operation => Localize.ElevatorStoreLookup,
            exception => ex,
            param => new { uniqueKey }];

        _logger.LogException(liquidException, ex);

        return new StoreResult<Elevator>(StoreOperationResult.UnknownError, liquidException);
      }
    }

    #region Elevator Trace History
    /// <summary>
    /// Returns trace events for one elevator as a deferred query, newest first unless orderBy is
    /// given.
    /// </summary>
    public IQueryable<TraceHistory> TraceHistory(Guid? elevatorKey, string where = default, string orderBy = default)
    {
      _logger.LogGuid(Level.Message, nameof(elevatorKey), elevatorKey);
      _logger.LogString(Level.Message, nameof(where), where);
      _logger.LogString(Level.Message, nameof(orderBy), orderBy);

      var options = _filtering.RetrieveOptions();

      // SingleOrDefault throws if more than one visible door shares the key, and gives null if
      // none is visible. With no visible record the returned query yields no rows.
      var record = _context.Doors.ApplyFiltering(_context, _operatorRights, options)
        .SingleOrDefault(p => p.UniqueKey == elevatorKey);

      // A missing PackedAddress becomes 0 before formatting. Decimal.ToInt32 truncates any
      // fraction and throws OverflowException outside the int range.
      var hardwareAddress = record is null ? null : PackedAddress.ToString(Decimal.ToInt32(record.PackedAddress.GetValueOrDefault()));
      
      // The table-valued function takes the operator profile name; FromSqlInterpolated sends it as
      // a SQL parameter rather than splicing it into the text.
      var query = _context.TraceHistoryTransactions.FromSqlInterpolated(
        $"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
        .Where(t => t.HardwareAddress == hardwareAddress && t.PointType == 9 && t.ElevatorID > 0)
        .AsNoTracking();

      if (record is null)
      {
        // Needed because hardwareAddress is null here, and the equality test could otherwise match
        // rows whose address is also null. With this predicate an unknown or hidden key always
        // yields an empty result.
        query = query.Where(t => false);
      }

      if (!String.IsNullOrEmpty(where))
      {
        // The where text names TraceHistory members and is mapped onto the transaction columns.
        query = query.Where<TraceHistoryTransaction, TraceHistory>(_mapper.ConfigurationProvider, where);
      }

      // Without orderBy, events are sorted by EventDateTime descending.
      query = !String.IsNullOrEmpty(orderBy) ? query.OrderBy<TraceHistoryTransaction, TraceHistory>(_mapper.ConfigurationProvider, orderBy) : query.OrderByDescending(p => p.EventDateTime);

      // The projection runs in SQL, so the mapping decides which transaction columns are read.
      return query.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
    }

    #endregion
  }

}
