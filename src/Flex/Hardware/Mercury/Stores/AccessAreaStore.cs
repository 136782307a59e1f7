/*
 * Answers read-only questions about access area records in the database: how many match, a
 * composable query for listing, and a single record by unique key. Each method logs its inputs,
 * starts from an untracked query on the injected context, and optionally narrows it by the owning
 * controller's key and by a text filter that is mapped through the AutoMapper configuration.
 * CountAsync and LookupAsync run the query themselves and turn any exception into a StoreResult
 * carrying a localized message. GetAll does not run anything; it returns a projected query that
 * the caller must enumerate.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;

using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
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
    /// Read-only queries over access areas, optionally narrowed to one controller.
    /// </summary>
    public class AccessAreaStore : IAccessAreaStore
    {
        private readonly IMapper _mapper;
        private readonly DraravanFusionModel _context;

        private readonly Gurock.SmartInspect.ISession<AccessAreaStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /* Constructor */

        public AccessAreaStore(
            Gurock.SmartInspect.ISession<AccessAreaStore> logger,
            DraravanFusionModel context,
            IMapper mapper,
            ILiquidStringLocalizer liquidLocalizer)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            // Forces Debug level on the injected session, so the Debug-level parameter logging
            // below is always emitted whatever level the session arrived with.
            _logger.Level = Gurock.SmartInspect.Level.Debug;
            _liquidLocalizer = liquidLocalizer;
        }

        /* Count */

        public async Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where)
        {
            _logger.LogGuid("controllerKey", controllerKey);
            _logger.LogString(
                Gurock.SmartInspect.Level.Debug,
                "where", where);

            // SqlException derives from DbException, so its catch must come before the DbException
            // catch. Otherwise SQL Server errors would take the generic database message.
            try
            {
                // AsNoTracking because results are only counted or projected, never saved.
                IQueryable<EntityFrameworkCore.AccessArea> query = _context.AccessAreas
                    .AsNoTracking();

                if (!string.IsNullOrEmpty(where))
                {
                    // The where text is written against the transfer object's members and
                    // translated through the AutoMapper configuration onto the entity, so it must
                    // use DataObjects.AccessArea names.
                    query = query.Where<EntityFrameworkCore.AccessArea, DataObjects.AccessArea>(_mapper.ConfigurationProvider, where);
                }

                // Both null and Guid.Empty mean "all controllers"; only a real key filters.
                if (controllerKey != null && controllerKey != Guid.Empty)
                    query = query.Where(p => p.ControllerRecord.UniqueKey == controllerKey);

                // This is the only database round trip in the method, so any query or connection
                // failure surfaces here and lands in the catches below. Example: a null
                // controllerKey with an empty where counts every access area row.
                int count = await query.CountAsync();

                // No matching rows is still Success with a count of 0; counting never yields
                // ObjectNotFound.
                return new StoreResult<int>(StoreOperationResult.Success, count);
            }
            catch (SqlException exception)
            {
                // Only the controller key goes into the message parameters. The where text appears
                // in the log written on entry but not in the returned error.
                var error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException,
                    operation => Localize.Count,
                    exception => exception,
                    param => new { controller = controllerKey }
                    ];
                // The full exception is kept in the log, while the result carries only the
                // localized text.
                _logger.LogException(error, exception);
                // Database failures map to AccessError, anything else to OperationFailed; callers
                // get the localized message, never the exception.
                return new StoreResult<int>(StoreOperationResult.AccessError, error);
            }
            catch (DbException exception)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseException,
                    operation => Localize.Count,
                    exception => exception,
                    param => new { controller = controllerKey }
                    ];
                _logger.LogException(error, exception);
                return new StoreResult<int>(StoreOperationResult.AccessError, error);
            }
            catch (Exception exception)
            {
                var error = _liquidLocalizer[Localize.API_Error_Exception,
                    operation => Localize.Count,
                    exception => exception,
                    param => new { controller = controllerKey }
                    ];
                _logger.LogException(error, exception);
                // OperationFailed separates non-database faults, such as a where string the mapper
                // cannot translate, from AccessError.
                return new StoreResult<int>(StoreOperationResult.OperationFailed, error);
            }
        }

        /* GetAll */

        public IQueryable<DataObjects.AccessArea> GetAll(Guid? controllerKey, string? where, string? orderBy)
        {
            _logger.LogGuid(Gurock.SmartInspect.Level.Debug, "controllerKey", controllerKey);
            _logger.LogString(Gurock.SmartInspect.Level.Debug, "where", where);
            _logger.LogString(Gurock.SmartInspect.Level.Debug, "orderBy", orderBy);

            // This method has no try block and the query is deferred, so errors surface when the
            // caller enumerates it. That must happen while the injected context is still alive.
            IQueryable<EntityFrameworkCore.AccessArea> query = _context.AccessAreas
                .AsNoTracking();
            // The Include is added only when filtering by controller. The Where reaches
            // ControllerRecord through the navigation either way, and the later ProjectTo decides
            // which columns are read.
            if (controllerKey != null && controllerKey != Guid.Empty)
                query = query.Include(p => p.ControllerRecord)
                    .Where(p => p.ControllerRecord.UniqueKey == controllerKey);
            // As with the where text, a supplied orderBy string is mapped from
            // DataObjects.AccessArea member names onto the entity.
            if (!string.IsNullOrEmpty(where))
                query = query.Where<EntityFrameworkCore.AccessArea, DataObjects.AccessArea>(_mapper.ConfigurationProvider, where);

            // Without an orderBy, results sort by Description so paging over the query stays
            // stable.
            query = string.IsNullOrEmpty(orderBy)
                ? query.OrderBy(p => p.Description)
                : query.OrderBy<EntityFrameworkCore.AccessArea, DataObjects.AccessArea>(_mapper.ConfigurationProvider, orderBy);

            // ProjectTo turns the mapping into the SELECT itself, so callers can still append Skip
            // and Take and have them run in SQL.
            return query
                .ProjectTo<DataObjects.AccessArea>(_mapper.ConfigurationProvider);
        }

        /* Lookup */

        public async Task<StoreResult<DataObjects.AccessArea>> LookupAsync(Guid uniqueKey)
        {
            // Unlike the controller filter, Guid.Empty gets no special handling here. It is looked
            // up like any other key and normally ends in ObjectNotFound.
            _logger.LogGuid(Gurock.SmartInspect.Level.Debug, "uniqueKey", uniqueKey);

            try
            {
                // The Include is ignored once ProjectTo builds the select; related controller data
                // comes from the mapping.
                var dataObject = await _context.AccessAreas
                    .Include(p => p.ControllerRecord)
                    .Where(p => p.UniqueKey == uniqueKey)
                    .ProjectTo<DataObjects.AccessArea>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                // A missing key is a normal ObjectNotFound result carrying a localized message,
                // not an exception.
                if (dataObject == null)
                {
                    var error = _liquidLocalizer[Localize.RecordNotFoundFormatter,
                        recordType => Localize.AccessArea,
                        recordId => uniqueKey
                        ];
                    // Data is explicitly null and the localized message names the record type and
                    // the key that was asked for, so callers can report it directly.
                    return new StoreResult<DataObjects.AccessArea>(StoreOperationResult.ObjectNotFound, null, error);
                }

                // On success no message is attached; the projected transfer object is the payload.
                return new StoreResult<DataObjects.AccessArea>(StoreOperationResult.Success, dataObject);
            }
            catch (SqlException exception)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException,
                    operation => Localize.Lookup,
                    exception => exception,
                    param => new { uniqueKey }
                    ];
                _logger.LogException(error, exception);
                // The status mapping matches CountAsync: both database exception types give
                // AccessError.
                return new StoreResult<DataObjects.AccessArea>(StoreOperationResult.AccessError, error);
            }
            catch (DbException exception)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseException,
                    operation => Localize.Lookup,
                    exception => exception,
                    param => new { uniqueKey }
                    ];
                _logger.LogException(error, exception);
                return new StoreResult<DataObjects.AccessArea>(StoreOperationResult.AccessError, error);
            }
            catch (Exception exception)
            {
                var error = _liquidLocalizer[Localize.API_Error_Exception,
                    operation => Localize.Lookup,
                    exception => exception,
                    param => new { uniqueKey }
                    ];
                _logger.LogException(error, exception);
                return new StoreResult<DataObjects.AccessArea>(StoreOperationResult.OperationFailed, error);
            }
        }
    }
}
