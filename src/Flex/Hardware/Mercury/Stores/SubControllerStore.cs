/*
 * Reads subcontroller records for callers in three ways: a count, a query the caller can extend or
 * run, and a lookup of one record. Each path starts from the Subcontrollers set narrowed by
 * ApplyFiltering, using the options from IFiltering and the operator rights store. Then it may
 * narrow by the owning controller's key and by a where string, which is applied together with the
 * mapper's configuration. The two async methods catch failures and turn them into StoreResult
 * values with a localized message. GetAll returns a query that has not run yet, so any errors
 * reach whoever enumerates it.
 */
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using System.Linq.DynamicLinq;
using Gurock.SmartInspect;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.Data.SqlClient;
using Flex.Common.Stores;
using Flex.Localization.Liquid;
using Flex.Localization;
using Flex.Audit;
using Flex.Authorization;
using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Mercury.Stores;

/// <summary>
/// Subcontroller store
/// </summary>
public class SubControllerStore : ISubControllerStore
{
  private readonly ISession<SubControllerStore> _logger;
  private readonly DraravanFusionModel _context;
  private readonly IMapper _mapper;
  private readonly ILiquidStringLocalizer _liquidLocalizer;
  private readonly IFlexAudit _audit;
  /// <summary>
  /// Goes to ApplyFiltering with the filtering options, so every query here has the same operator
  /// based restriction.
  /// </summary>
  private readonly IOperatorRightsStore _operatorRights;
  private readonly IFiltering _filtering;

  /// <summary>
  /// Initializes store dependencies
  /// </summary>
  /// <param name="logger"></param>
  /// <param name="context"></param>
  /// <param name="mapper"></param>
  /// <param name="liquidLocalizer"></param>
  /// <param name="audit"></param>
  /// <param name="operatorRights"></param>
  /// <param name="filtering"></param>
  public SubControllerStore(ISession<SubControllerStore> logger,
                         DraravanFusionModel context,
                         IMapper mapper,
                         ILiquidStringLocalizer liquidLocalizer,
                         IFlexAudit audit,
                         IOperatorRightsStore operatorRights,
                         IFiltering filtering)
  {
    _logger = logger;
    _context = context;
    _mapper = mapper;
    // Sets this session's level to Message, the level at which the parameter logging below is
    // written.
    _logger.Level = Level.Message;
    _liquidLocalizer = liquidLocalizer;
    _audit = audit;
    _operatorRights = operatorRights;
    _filtering = filtering;
  }

  /// <summary>
  /// Retrieves number of sub controllers that matches the where clause
  /// </summary>
  /// <param name="controllerKey">The unique key of the controller to retrieve the sub controllers for</param>
  /// <param name="where">The where clause</param>
  /// <returns>A StoreResult contained the cound of sub controllers</returns>
  public async Task<StoreResult<int>> CountAsync(Guid? controllerKey, string? where = null)
  {
    _logger.LogGuid(nameof(controllerKey), controllerKey);
    _logger.LogString(Level.Message, nameof(where), where);
    try
    {
      // Options are fetched on every call, so a change to the filtering settings takes effect on
      // the next count.
      var options = await _filtering.RetrieveOptionsAsync();

      var query = _context.Subcontrollers
                          .ApplyFiltering(_context, _operatorRights, options)
                          .AsNoTracking();

      // A null or empty string adds no condition, so CountAsync(null) counts every subcontroller
      // that survives the filtering.
      if (!string.IsNullOrEmpty(where))
      {
        query = query.Where<Subcontroller, SubController>(_mapper.ConfigurationProvider, where);
      }

      // Guid.Empty is treated the same as null, so both count across all visible controllers
      // rather than matching no controller.
      if (controllerKey != null && controllerKey != Guid.Empty)
      {
        query = query.Where(p => p.ControllerRecord.UniqueKey == controllerKey);
      }

      // The count runs in the database, so no records are loaded into memory.
      var count = await query.CountAsync();

      return new StoreResult<int>(StoreOperationResult.Success, count);
    }
    catch (SqlException ex)
    {

      // SqlException derives from DbException, so this catch must come before the DbException one
      // or it would never be reached.
      var message = _liquidLocalizer[Localize.Database_Database_operation_failed,
                                     operation => Localize.Counting_Records,
                                     exception => ex,
                                     param => new { controller = controllerKey }];

      _logger.LogException(message, ex);
      return new StoreResult<int>(StoreOperationResult.Exception, message);
    }
    catch (DbException ex)
    {

      var message = _liquidLocalizer[Localize.Database_General_database_exception,
                                     operation => Localize.Counting_Records,
                                     exception => ex,
                                     param => new { controller = controllerKey }];

      _logger.LogException(message, ex);
      return new StoreResult<int>(StoreOperationResult.Exception, message);
    }
    catch (Exception ex)
    {
      var message = _liquidLocalizer[Localize.General_Exception,
                                     operation => Localize.Counting_Records,
                                     exception => ex,
                                     param => new { controller = controllerKey }];

      _logger.LogException(message, ex);
      return new StoreResult<int>(StoreOperationResult.Error, message);
    }
  }

  /// <summary>
  /// Retrieves all sub controllers
  /// </summary>
  /// <param name="controllerKey">The unique key of the controller to retrieve the sub controllers for</param>
  /// <param name="where">The where clause</param>
  /// <param name="orderBy">The orderBy clause</param>
  /// <returns>An IQueryable of SubController</returns>
  public IQueryable<SubController> GetAll(Guid? controllerKey, string? where, string? orderBy)
  {
    _logger.LogGuid(Level.Message, nameof(controllerKey), controllerKey);
    _logger.LogString(Level.Message, nameof(where), where);
    _logger.LogString(Level.Message, nameof(orderBy), orderBy);

    // Uses the synchronous form because this method builds and returns a query and is not awaited.
    var options = _filtering.RetrieveOptions();

    var query = _context.Subcontrollers
                        .ApplyFiltering(_context, _operatorRights, options)
                        .Include(p => p.InputPoints)
                        .Include(p => p.OutputPoints)
                        .Include(p => p.Readers)
                        .AsNoTracking();

    if (controllerKey != null && controllerKey != Guid.Empty)
    {
      // The controller record is included only when a controller key is given, the one case where
      // its UniqueKey is compared.
      query = query.Include(p => p.ControllerRecord).Where(p => p.ControllerRecord.UniqueKey == controllerKey);
    }

    if (!string.IsNullOrEmpty(where))
    {
      query = query.Where<Subcontroller, SubController>(_mapper.ConfigurationProvider, where);
    }

    // With no orderBy string, the results fall back to ordering by Description, so callers still
    // get a defined order.
    if (!string.IsNullOrEmpty(orderBy))
    {
      query = query.OrderBy<Subcontroller, SubController>(_mapper.ConfigurationProvider, orderBy);
    }
    else
    {
      query = query.OrderBy(p => p.Description);
    }

    // The projection maps entities to SubController when the query is enumerated. No database work
    // or error handling happens inside this method.
    return query.ProjectTo<SubController>(_mapper.ConfigurationProvider);

  }

  /// <summary>
  /// Retrieves a single Sub Controller
  /// </summary>
  /// <param name="uniqueKey">The unique key of the Sub Controller record to retrieve</param>
  /// <returns>A StoreResult containing the Sub Controller record</returns>
  public async Task<StoreResult<SubController?>> LookupAsync(Guid uniqueKey)
  {
    _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
    try
    {
      var options = await _filtering.RetrieveOptionsAsync();

      // The key comparison runs after ApplyFiltering, so a record the current filtering excludes
      // returns null, just like a key that does not exist.
      var subController = await _context.Subcontrollers
                                    .ApplyFiltering(_context, _operatorRights, options)
                                    .Include(p => p.ControllerRecord)
                                    .Include(p => p.InputPoints)
                                    .Include(p => p.OutputPoints)
                                    .Include(p => p.Readers)
                                    .Where(p => p.UniqueKey == uniqueKey)
                                    .ProjectTo<SubController>(_mapper.ConfigurationProvider)
                                    .FirstOrDefaultAsync();


      // A missing record is not treated as a failure. The caller gets NoChange, a null value and a
      // localized message naming the record type and key.
      if (subController == null)
      {
        var message = _liquidLocalizer[Localize.RecordNotFoundFormatter,
                                       recordType => Localize.Sub_Controller,
                                       recordId => uniqueKey];

        return new StoreResult<SubController?>(StoreOperationResult.NoChange, null, message);
      }

      return new StoreResult<SubController?>(StoreOperationResult.Success, subController);
    }
    catch (SqlException ex)
    {
      // Same order as in CountAsync: the SqlException catch comes before DbException, and the
      // message carries the requested key for the log.
      var message = _liquidLocalizer[Localize.Database_Database_operation_failed,
                                             operation => Localize.Retrieving_Record,
                                             exception => ex,
                                             param => new { uniqueKey }];
      _logger.LogException(message, ex);
      return new StoreResult<SubController?>(StoreOperationResult.Exception, message);
    }
    catch (DbException ex)
    {
      var message = _liquidLocalizer[Localize.Database_General_database_exception,
                                             operation => Localize.Retrieving_Record,
                                             exception => ex,
                                             param => new { uniqueKey }];
      _logger.LogException(message, ex);
      return new StoreResult<SubController?>(StoreOperationResult.Exception, message);
    }
    catch (Exception ex)
    {
      // Non-database failures, including mapping errors raised during projection, end here and
      // return the Error status.
      var message = _liquidLocalizer[Localize.General_Exception,
                                             operation => Localize.Retrieving_Record,
                                             exception => ex,
                                             param => new { uniqueKey }];

      _logger.LogException(message, ex);
      return new StoreResult<SubController?>(StoreOperationResult.Error, message);
    }
  }

}
