/*
 * Lists all floor groups by running one query through the injected database context, with the
 * AutoMapper configuration turning the FloorGroup mapping into the select. The context, mapper,
 * localizer and logger are all supplied through the constructor and kept for the store's lifetime.
 * Each failure path follows the same steps: build a localized message, log it with the exception,
 * and return it inside the StoreResult.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Flex.EntityFrameworkCore;
using Flex.Hardware.ThyssenKrupp.DataObjects;
using Flex.Hardware.ThyssenKrupp.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Localization;
using Microsoft.EntityFrameworkCore;
using static Flex.Common.Stores.StoreOperationResult;
using AutoMapper;
using static Flex.Localization.Localize;
using LogLevel = Gurock.SmartInspect.Level;
using Flex.Common.Stores;
using FloorGroup = Flex.Hardware.ThyssenKrupp.DataObjects.FloorGroup;

namespace Flex.Hardware.ThyssenKrupp.Stores
{
    public class FloorGroupStore : IFloorGroupStore
    {
        /// <summary>
        /// The constructor receives ISession&lt;FloorGroupStore&gt;, so it must be assignable to
        /// this non-generic ISession field for the code to compile.
        /// </summary>
        private readonly ISession _logger;
        /// <summary>
        /// The store never disposes this context, so its lifetime stays with whoever injected it.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Only its ConfigurationProvider is used, and it supplies the map that ProjectTo turns
        /// into SQL.
        /// </summary>
        private readonly IMapper _mapper;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public FloorGroupStore(ISession<FloorGroupStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Returns every floor group projected to FloorGroup, unsorted, with no placeholder entry.
        /// Failures never throw: SQL errors and other database errors give DatabaseError, anything
        /// else ApplicationError, each with a localized message that is also logged.
        /// </summary>
        public async Task<StoreResult<IEnumerable<FloorGroup>>> GetAllAsync()
        {
            try
            {
                // ProjectTo turns the mapping into the SQL select, so only the mapped columns are
                // read and no entities are tracked.
                var result = await _context.TKEFloorGroups.ProjectTo<FloorGroup>(_mapper.ConfigurationProvider).ToListAsync();
                // The materialized list is returned as an IEnumerable, so callers get loaded rows
                // rather than a deferred query; an empty table gives Success with an empty list.
                var returnValue = result;
                return new StoreResult<IEnumerable<FloorGroup>>(Success, returnValue);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this catch has to come before the
                // DbException one, or the compiler rejects the order.
                var message = _liquidLocalizer[SqlGeneralError, operation => Retrieve, exception => ex];
                // The caller receives only the message text, so the exception object itself is
                // available only in this log entry.
                this._logger.LogException(message, ex);
                return new StoreResult<IEnumerable<FloorGroup>>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                // Both database branches return DatabaseError and differ only in the resource key
                // used for the message.
                var message = _liquidLocalizer[GenericDatabaseError, operation => Retrieve, exception => ex];
                this._logger.LogException(message, ex);
                return new StoreResult<IEnumerable<FloorGroup>>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[GenericError, operation => Retrieve, exception => ex];
                this._logger.LogException(message, ex);
                return new StoreResult<IEnumerable<FloorGroup>>(ApplicationError, message);
            }
        }
    }
}
