/*
 * Reads every floor group from the database context and maps each entity row to the FloorGroup
 * data object through the AutoMapper configuration. The single query runs inside a try block, and
 * its rows are wrapped in a StoreResult with status NoError. Any failure builds a localized
 * message from the liquid localizer that names the operation and the exception. That message is
 * logged with the exception and returned with an error status.
 */
using System;
using System.Linq;
using System.Data.Common;
using System.Threading.Tasks;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using Gurock.SmartInspect;

using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;

using System.Collections.Generic;
using Flex.Localization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization.Liquid;
using FloorGroup = Flex.Hardware.Mercury.DataObjects.FloorGroup;

namespace Flex.Hardware.Mercury.Stores
{
  /// <summary>
  /// Lists floor groups. Unlike ElevatorStore, it applies no operator-rights filtering.
  /// </summary>
  public class FloorGroupStore : IFloorGroupStore
  {
    private readonly ISession _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public FloorGroupStore(ISession<FloorGroupStore> logger,
      DraravanFusionModel context,
      IMapper mapper,
      ILiquidStringLocalizer liquidLocalizer)
    {
      _logger = logger;
      _context = context;
      _mapper = mapper;
      _liquidLocalizer = liquidLocalizer;
    }

    /// <summary>
    /// Returns every floor group, already materialised. Failures come back as a localized error
    /// result instead of being thrown.
    /// </summary>
    public async Task<StoreResult<IEnumerable<FloorGroup>>> GetAllAsync()
    {

      try
      {

        // ProjectTo turns the mapping into the SQL select, and ToListAsync runs it here, so
        // database errors arise inside this try rather than when the caller enumerates the result.
        var records = await _context.FloorGroups.ProjectTo<FloorGroup>(_mapper.ConfigurationProvider)
          .ToListAsync();

        return new StoreResult<IEnumerable<FloorGroup>>(StoreOperationResult.NoError, records);
      }
      catch (SqlException ex)
      {
        // SqlException derives from DbException, so this handler must come before the DbException
        // one to get its own message.
        var liquidException = _liquidLocalizer[
            Localize.FloorGroupStoreGetAll_Caught_SqlException,
            operation => Localize.FloorGroupStoreGetAll,
            exception => ex];

        // The log entry keeps the original exception alongside the localized text.
        _logger.LogException(liquidException, ex);

        return new StoreResult<IEnumerable<FloorGroup>>(StoreOperationResult.DataAccessError, liquidException);
      }
      catch (DbException ex)
      {
        var liquidException = _liquidLocalizer[
            Localize.FloorGroupStoreGetAll_Caught_DbException,
            operation => Localize.FloorGroupStoreGetAll,
            exception => ex];

        _logger.LogException(liquidException, ex);

        return new StoreResult<IEnumerable<FloorGroup>>(StoreOperationResult.DataAccessError, liquidException);
      }
      catch (Exception ex)
      {
        // Any non-database exception is reported as UnknownError rather than DataAccessError.
        var liquidException = _liquidLocalizer[
            Localize.FloorGroupStoreGetAll_Caught_Exception,
            operation => Localize.FloorGroupStoreGetAll,
            exception => ex];

        _logger.LogException(liquidException, ex);

        return new StoreResult<IEnumerable<FloorGroup>>(StoreOperationResult.UnknownError, liquidException);
      }
    }
  }

}
