/*
 * Reads access-control reader records from the database context for the Mercury hardware layer,
 * with the option to narrow the results to one subcontroller. Callers can pass a text filter and a
 * sort string. These are applied through the mapper configuration, so they target the mapped
 * reader data object. CountAsync and LookupAsync run their queries right away and return a
 * StoreResult whose status tells success, not-found, database error or system error apart. GetAll
 * returns a query that has not yet run, leaving its execution to the caller.
 */
#region Project Imports

using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;

using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

#endregion

namespace Flex.Hardware.Mercury.Stores
{
    /// <summary>Class ReaderStore.</summary>
    public class ReaderStore : IReaderStore
    {
        /// <summary>Initializes a new instance of the <see cref="ReaderStore" /> class.</summary>
        /// <param name="logger">The logger.</param>
        /// <param name="context">The context.</param>
        /// <param name="mapper">The mapper.</param>
        /// <param name="mediator">The mediator.</param>
        /// <param name="operatorRights">The operator rights.</param>
        /// <param name="liquidLocalizer">The liquid localizer.</param>
        /// <param name="audit">The audit.</param>
        public ReaderStore(ISession<ReaderStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator,
            IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, Audit.IFlexAudit audit)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _mediator = mediator;
            _operatorRights = operatorRights;
            _liquidLocalizer = liquidLocalizer;
            // Sets the session's level to Debug, the same level most of the parameter logging
            // calls below use.
            _logger.Level = Level.Debug;
            _audit = audit;
        }

        /// <summary>Counts the asynchronous.</summary>
        /// <param name="subControllerKey">The subcontroller key.</param>
        /// <param name="where">The where.</param>
        /// <returns>System.Int32.</returns>
        public async Task<StoreResult<int>> CountAsync(Guid? subControllerKey, string where = null)
        {
            _logger.LogGuid(nameof(subControllerKey), subControllerKey);
            _logger.LogString(Level.Debug, nameof(where), where);

            try
            {
                // The query is read-only, so the context does not track the counted rows.
                var dataSet = _context.Readers.AsNoTracking();

                // A null or empty filter string means no text filter is applied.
                if (!string.IsNullOrEmpty(where))
                {
                    // Applies the text filter through the mapper configuration, with the entity
                    // type and the reader data object type both given as type arguments.
                    dataSet = dataSet.Where<Reader, Mercury.DataObjects.Reader>(_mapper.ConfigurationProvider, where);
                }

                // A null key and Guid.Empty are treated alike: both count readers across every
                // subcontroller.
                if (subControllerKey is not null && subControllerKey != Guid.Empty)
                {
                    dataSet = dataSet.Include(p => p.ControllerRecord)
                        .Include(p => p.SubcontrollerRecord)
                        .Where(p => p.SubcontrollerRecord.UniqueKey == subControllerKey);
                }

                // The query is executed here, as a count in the database, so only the number comes
                // back.
                var count = await dataSet.CountAsync();

                // On success the value is the count; zero means no reader matched, not an error.
                return new StoreResult<int>(StoreOperationResult.Success, count);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so it has to be caught first. SQL Server
                // errors get their own localized message but share the SQLError status with other
                // provider errors.
                var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.UnableToExecuteWithParamsSQLGeneralException, operation => LocalizationGlobalResource.ReaderCount, exception => ex, param => new { subControllerKey }];

                _logger.LogException(exceptionMessage, ex);
                // Errors are logged and returned as a failed StoreResult rather than rethrown, so
                // callers must check the status instead of relying on exceptions.
                return new StoreResult<int>(StoreOperationResult.SQLError, exceptionMessage);
            }
            catch (DbException ex)
            {
                // Database errors that are not SQL Server specific still map to SQLError, with a
                // different message template.
                var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.UnableToExecuteWithParamsGeneralExceptionDbException, operation => LocalizationGlobalResource.ReaderCount, exception => ex, param => new { subControllerKey }];

                _logger.LogException(exceptionMessage, ex);
                return new StoreResult<int>(StoreOperationResult.SQLError, exceptionMessage);
            }
            catch (Exception ex)
            {
                // Any other failure maps to SystemError, which keeps it separate from database
                // faults.
                var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.UnableToExecuteWithParamsGeneralException, operation => LocalizationGlobalResource.ReaderCount, exception => ex, param => new { subControllerKey }];

                _logger.LogException(exceptionMessage, ex);
                return new StoreResult<int>(StoreOperationResult.SystemError, exceptionMessage);
            }
        }

        /// <summary>Gets all.</summary>
        /// <param name="subControllerKey">The subcontroller key.</param>
        /// <param name="where">The where.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns>A list of readers.</returns>
        public IQueryable<Mercury.DataObjects.Reader> GetAll(Guid? subControllerKey, string where, string orderBy)
        {
            _logger.LogGuid(Level.Debug, nameof(subControllerKey), subControllerKey);
            _logger.LogString(Level.Debug, nameof(where), where);
            _logger.LogString(Level.Debug, nameof(orderBy), orderBy);

            // The base query brings in the controller and subcontroller records without tracking.
            // This method has no try/catch, so failures surface only when the caller enumerates
            // the returned query.
            var dataSet = _context.Readers.Include(p => p.ControllerRecord).Include(p=>p.SubcontrollerRecord).AsNoTracking();

            // As in CountAsync, a null key and Guid.Empty both leave the subcontroller filter off.
            if (subControllerKey is not null && subControllerKey!= Guid.Empty)
            {
                dataSet = dataSet.Where(p => p.SubcontrollerRecord.UniqueKey == subControllerKey);
            }

            // This method applies the subcontroller filter before the text filter. Both are
            // predicates, so the resulting set is the same either way.
            if (!string.IsNullOrEmpty(where))
            {
                dataSet = dataSet.Where<Reader, Mercury.DataObjects.Reader>(_mapper.ConfigurationProvider, where);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                // The sort string is interpreted through the mapper configuration, like the text
                // filter.
                dataSet = dataSet.OrderBy<Reader, Mercury.DataObjects.Reader>(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // Without a sort string, readers are ordered by Description, so the caller still
                // gets a predictable order.
                dataSet = dataSet.OrderBy(p=>p.Description);
            }

            // Projects to the data object inside the query, so only the mapped columns are
            // selected when the caller runs it.
            return dataSet.ProjectTo<Mercury.DataObjects.Reader>(_mapper.ConfigurationProvider);
        }

        /// <summary>Lookups the asynchronous.</summary>
        /// <param name="uniqueKey">The unique key.</param>
        /// <returns>A reader.</returns>
        public async Task<StoreResult<Mercury.DataObjects.Reader>> LookupAsync(Guid uniqueKey)
        {
            // The key is logged before the query runs, so it appears even when the lookup fails.
            _logger.LogGuid(Level.Debug, nameof(uniqueKey), uniqueKey);

            try
            {
                // Filters by key, then projects and takes the first match. FirstOrDefaultAsync
                // yields null when no reader has this key.
                var reader = await _context.Readers.AsNoTracking()
                    .Include(p => p.ControllerRecord)
                    .Include(p => p.SubcontrollerRecord)
                    .Where(p => p.UniqueKey == uniqueKey)
                    .ProjectTo<Mercury.DataObjects.Reader>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                switch (reader)
                {
                    // A missing reader is not an exception. It returns NotFound with a null value
                    // and a localized message naming the reader type and the key.
                    case null:
                        var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.RecordNotFoundWithParams, recordType => LocalizationGlobalResource.Reader, recordId => uniqueKey];
                        return new StoreResult<Mercury.DataObjects.Reader>(StoreOperationResult.NotFound, null, exceptionMessage);
                    default:
                        // A found reader returns Success with the projected data object as its
                        // value.
                        return new StoreResult<Mercury.DataObjects.Reader>(StoreOperationResult.Success,reader);
                }
            }
            catch (SqlException ex)
            {
                // The catch order and status mapping match CountAsync. The localized message names
                // the lookup operation and includes the key.
                var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.UnableToExecuteWithParamsSQLGeneralException, operation => LocalizationGlobalResource.ReaderLookupAsync, exception => ex, param => new { uniqueKey }];

                _logger.LogException(exceptionMessage, ex);
                return new StoreResult<Mercury.DataObjects.Reader>(StoreOperationResult.SQLError, exceptionMessage);
            }
            catch (DbException ex)
            {
                var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.UnableToExecuteWithParamsGeneralExceptionDbException, operation => LocalizationGlobalResource.ReaderLookupAsync, exception => ex, param => new { uniqueKey }];

                _logger.LogException(exceptionMessage, ex);
                // A non-SQL Server database error still maps to SQLError.
                return new StoreResult<Mercury.DataObjects.Reader>(StoreOperationResult.SQLError, exceptionMessage);
            }
            catch (Exception ex)
            {
                var exceptionMessage = _liquidLocalizer[LocalizationGlobalResource.UnableToExecuteWithParamsGeneralException, operation => LocalizationGlobalResource.ReaderLookupAsync, exception => ex, param => new { uniqueKey }];


                _logger.LogException(exceptionMessage, ex);
                // Anything else maps to SystemError, and the caller receives the localized message
                // instead of the exception.
                return new StoreResult<Mercury.DataObjects.Reader>(StoreOperationResult.SystemError, exceptionMessage);
            }
        }

        #region Private Members

        /// <summary>The mapper</summary>
        private readonly IMapper _mapper;

        /// <summary>The audit</summary>
        private readonly IFlexAudit _audit;

        /// <summary>The mediator</summary>
        private readonly IMediator _mediator;

        /// <summary>The context</summary>
        private readonly DraravanFusionModel _context;

        /// <summary>The logger</summary>
        private readonly ISession<ReaderStore> _logger;

        /// <summary>The operator rights</summary>
        private readonly IOperatorRightsStore _operatorRights;

        /// <summary>The liquid localizer</summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        #endregion
    }
}
