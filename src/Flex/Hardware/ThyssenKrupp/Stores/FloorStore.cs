/*
 * Reads all rows of the TKEFloors set from the database context, sorted by FloorName and projected
 * to Floor objects through the AutoMapper configuration, and returns them in a StoreResult with a
 * placeholder entry at the front. Failures are returned, not thrown: SQL errors, other database
 * errors and any remaining exceptions each become a localized message that is logged with the
 * exception and returned as an error result.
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
using Floor = Flex.Hardware.ThyssenKrupp.DataObjects.Floor;

namespace Flex.Hardware.ThyssenKrupp.Stores
{
    public class FloorStore : IFloorStore
    {
        private readonly ISession _logger;
        private readonly DraravanFusionModel _context;
        private readonly IMapper _mapper;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public FloorStore(ISession<FloorStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _liquidLocalizer = liquidLocalizer;
        }

        public async Task<StoreResult<IEnumerable<Floor>>> GetAllAsync()
        {
            try
            {
                // The ordering and the projection are part of the query, so the list is complete
                // and sorted before the placeholder is inserted below.
                var result = await _context.TKEFloors.OrderBy(p => p.FloorName).ProjectTo<Floor>(_mapper.ConfigurationProvider).ToListAsync();
                // The "None" entry goes first even when the table is empty, so a successful result
                // always has at least one entry; its Guid.Empty key is the value that
                // UpdateCredentialProfileDetails treats as clearing the default floor.
                result.Insert(0, new Floor() { UniqueKey = Guid.Empty, Name = "None" });
                var returnValue = result;
                return new StoreResult<IEnumerable<Floor>>(Success, returnValue);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so it has to be caught first to get the
                // SQL-specific message; the DbException handler then takes other database errors.
                var message = _liquidLocalizer[SqlGeneralError, operation => Retrieve, exception => ex];
                this._logger.LogException(message, ex);
                return new StoreResult<IEnumerable<Floor>>(StoreOperationResult.DatabaseError, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[GenericDatabaseError, operation => Retrieve, exception => ex];
                this._logger.LogException(message, ex);
                return new StoreResult<IEnumerable<Floor>>(StoreOperationResult.DatabaseError, message);
            }
            catch (Exception ex)
            {
                // Any other failure is reported as ApplicationError rather than DatabaseError.
                var message = _liquidLocalizer[GenericError, operation => Retrieve, exception => ex];
                this._logger.LogException(message, ex);
                return new StoreResult<IEnumerable<Floor>>(ApplicationError, message);
            }
        }
    }
}
