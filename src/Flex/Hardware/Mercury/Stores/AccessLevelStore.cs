/*
 * Looks up one access level by unique key in AccessLevelDescriptions. The controller record is
 * included, only AccessLevelType 0 is kept, and the row is projected to the AccessLevel data
 * object through the AutoMapper configuration. A match is returned as Success. No match gives
 * ObjectNotFound with a localized message. SQL and other database exceptions are logged and
 * reported as AccessError. Any other exception is logged and reported as OperationFailed.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using LinqKit;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;
using System.Linq.DynamicLinq;

namespace Flex.Hardware.Mercury.Stores
{
    /// <summary>
    /// Access level reads, restricted to entries whose AccessLevelType is zero.
    /// </summary>
    public class AccessLevelStore : IAccessLevelStore
    {
        private readonly IMapper _mapper;
        private readonly DraravanFusionModel _context;
        private readonly Gurock.SmartInspect.ISession<AccessLevelStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IOperatorRightsStore _operatorRights;

        public AccessLevelStore(
            Gurock.SmartInspect.ISession<AccessLevelStore> logger,
            DraravanFusionModel context,
            IMapper mapper,
            ILiquidStringLocalizer liquidLocalizer,
            IOperatorRightsStore operatorRights)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            // Debug level is forced on the injected session, so the key that LookupAsync logs is
            // written.
            _logger.Level = Gurock.SmartInspect.Level.Debug;
            _liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
        }

        /// <summary>
        /// Exceptions from the query and projection are caught and returned as a failed StoreResult
        /// carrying a localized message.
        /// </summary>
        public async Task<StoreResult<DataObjects.AccessLevel>> LookupAsync(Guid uniqueKey)
        {
            _logger.LogGuid(
                Gurock.SmartInspect.Level.Debug,
                "uniqueKey", uniqueKey);

            try
            {
                // Rows with another AccessLevelType share this table; the type check makes such a
                // key report ObjectNotFound here even though the row exists.
                var dataObject = await _context.AccessLevelDescriptions
                    .Include(p => p.ControllerRecord)
                    .Where(p => p.UniqueKey == uniqueKey
                        && p.AccessLevelType == 0)
                    .ProjectTo<DataObjects.AccessLevel>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                // FirstOrDefaultAsync yields null when no row passes both the key and type checks,
                // and that is the only path to ObjectNotFound.
                if (dataObject == null)
                {
                    // The message comes from the RecordNotFoundFormatter template, with the access
                    // level record type and the key filled in.
                    var error = _liquidLocalizer[Localize.RecordNotFoundFormatter,
                        recordType => Localize.AccessLevel,
                        recordId => uniqueKey
                        ];
                    // This passes the error without the explicit null data argument used in
                    // AccessAreaStore, so which StoreResult overload applies depends on its
                    // constructors.
                    return new StoreResult<DataObjects.AccessLevel>(StoreOperationResult.ObjectNotFound, error);
                }

                return new StoreResult<DataObjects.AccessLevel>(StoreOperationResult.Success, dataObject);
            }
            catch (SqlException exception)
            {
                // SqlException derives from DbException, so this clause must come before the
                // DbException one; reversing them would not compile.
                string error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException,
                    operation => Localize.Lookup,
                    exception => exception,
                    param => new { uniqueKey }
                    ];

                // The exception object goes to the log, while the caller receives only the
                // localized message text.
                _logger.LogException(error, exception);
                // SQL Server failures and other database failures both report AccessError; only
                // the localized template differs.
                return new StoreResult<DataObjects.AccessLevel>(StoreOperationResult.AccessError, error);
            }
            catch (DbException exception)
            {
                string error = _liquidLocalizer[Localize.API_Error_DatabaseException,
                    operation => Localize.Lookup,
                    exception => exception,
                    param => new { uniqueKey }
                    ];

                _logger.LogException(error, exception);
                return new StoreResult<DataObjects.AccessLevel>(StoreOperationResult.AccessError, error);
            }
            catch (Exception exception)
            {
                // Any exception that is not a database exception ends up here and is reported as
                // OperationFailed, not AccessError, so callers can tell database faults from other
                // failures.
                string error = _liquidLocalizer[Localize.API_Error_Exception,
                    operation => Localize.Lookup,
                    exception => exception,
                    param => new { uniqueKey }
                    ];

                _logger.LogException(error, exception);
                return new StoreResult<DataObjects.AccessLevel>(StoreOperationResult.OperationFailed, error);
            }
        }
    }
}
