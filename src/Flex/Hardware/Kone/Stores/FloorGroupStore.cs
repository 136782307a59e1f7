/*
 * Lists every KONE floor group from the database, mapped to the FloorGroup data object by an
 * AutoMapper projection, and reports failures as a StoreResult instead of throwing. The catch
 * blocks run from most to least specific. A SqlException or any other DbException gives
 * DatabaseAccessError, and anything else gives UnknownError. Each failure also carries a localized
 * message that is logged.
 */
using Flex.EntityFrameworkCore;
using Flex.Hardware.Kone.DataObjects;
using Flex.Hardware.Kone.Stores.Abstraction;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Common.Stores;
using Flex.Localization;
using FloorGroup = Flex.Hardware.Kone.DataObjects.FloorGroup;

namespace Flex.Hardware.Kone.Stores
{
    public class FloorGroupStore : IFloorGroupStore
    {
        private readonly ISession _logger;

        private readonly DraravanFusionModel _context;

        /// <summary>
        /// Its ConfigurationProvider supplies the projection that ProjectTo turns into the database
        /// select.
        /// </summary>
        private readonly IMapper _mapper;

        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public FloorGroupStore(
            ISession<FloorGroupStore> logger,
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
        /// Errors while reading are logged and returned as a localized message with a result code
        /// rather than thrown.
        /// </summary>
        public async Task<StoreResult<IEnumerable<FloorGroup>>> GetAllAsync()
        {
            try
            {
                // The rows come back in whatever order the database returns them. An empty table
                // yields an empty list with Success.
                var floorGroups = await _context.KoneFloorGroups
                    .ProjectTo<FloorGroup>(_mapper.ConfigurationProvider)
                    .ToListAsync();

                return new(StoreOperationResult.Success, floorGroups);
            }
            catch(SqlException ex)
            {
                // SqlException derives from DbException, so this catch must stay above the
                // DbException one to be reached.
                var localizedString = _liquidLocalizer[Localize.ExceptionOccurredWhileAttemptingToReadFromDraravanFusionDatabase, operation => Localize.GetFloorGroups, exception => ex];

                // The localized text is logged with the exception, so the log and the returned
                // message match.
                _logger.LogException(localizedString, ex);

                return new(StoreOperationResult.DatabaseAccessError, localizedString);
            }
            catch (DbException ex)
            {
                // Other provider errors get a different message key but the same
                // DatabaseAccessError code.
                var localizedString = _liquidLocalizer[Localize.ExceptionOccurredWhileAttemptingToAccessDraravanFusionDB, operation => Localize.GetFloorGroups, exception => ex];

                _logger.LogException(localizedString, ex);

                return new(StoreOperationResult.DatabaseAccessError, localizedString);
            }
            catch (Exception ex)
            {
                // Any failure that is not a database exception ends here with UnknownError.
                var localizedString = _liquidLocalizer[Localize.ExceptionOccurredWhileAttemptingToRead, operation => Localize.GetFloorGroups, exception => ex];

                _logger.LogException(localizedString, ex);

                return new(StoreOperationResult.UnknownError, localizedString);
            }
        }
    }
}
