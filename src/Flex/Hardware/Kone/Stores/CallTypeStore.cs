/*
 * Reads every call type from the database, sorted by description and mapped to CallType objects,
 * then puts a placeholder entry at the front. The outcome comes back in a StoreResult, either
 * success with the list or an error code with a localized message. That message is also logged.
 * Callers get no exceptions.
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

namespace Flex.Hardware.Kone.Stores
{
    public class CallTypeStore : ICallTypeStore
    {
        private readonly ISession _logger;

        private readonly DraravanFusionModel _context;

        private readonly IMapper _mapper;

        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public CallTypeStore(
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

        public async Task<StoreResult<IEnumerable<CallType>>> GetAllAsync()
        {
            try
            {
                // ProjectTo builds the mapping into the query, so sorting and projection are done
                // by the database before ToListAsync produces the list.
                var callTypes = await _context.KoneCallTypes
                    .OrderBy(p => p.Description)
                    .ProjectTo<CallType>(_mapper.ConfigurationProvider)
                    .ToListAsync();

                // The entry goes in at index 0 after sorting, so "None" with an empty key is
                // always first, whatever the stored descriptions are.
                callTypes.Insert(0, new CallType { Description = "None", UniqueKey = Guid.Empty });

                return new(StoreOperationResult.Success, callTypes);
            }
            catch(SqlException ex)
            {
                // SqlException derives from DbException, so it has to be caught first. It gets a
                // read-specific message, and other DbExceptions get a general access message.
                var localizedString = _liquidLocalizer[Localize.ExceptionOccurredWhileAttemptingToReadFromDraravanFusionDatabase, operation => Localize.GetFloorGroups, exception => ex];

                _logger.LogException(localizedString, ex);

                return new(StoreOperationResult.DatabaseAccessError, localizedString);
            }
            catch (DbException ex)
            {
                var localizedString = _liquidLocalizer[Localize.ExceptionOccurredWhileAttemptingToAccessDraravanFusionDB, operation => Localize.GetFloorGroups, exception => ex];

                _logger.LogException(localizedString, ex);

                return new(StoreOperationResult.DatabaseAccessError, localizedString);
            }
            catch (Exception ex)
            {
                // Any other failure is reported as UnknownError instead of DatabaseAccessError.
                var localizedString = _liquidLocalizer[Localize.ExceptionOccurredWhileAttemptingToRead, operation => Localize.GetFloorGroups, exception => ex];

                _logger.LogException(localizedString, ex);

                return new(StoreOperationResult.UnknownError, localizedString);
            }
        }
    }
}
