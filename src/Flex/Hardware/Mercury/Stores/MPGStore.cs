/*
 * Reads MPG records through the Entity Framework model, scoped by operator rights and filter
 * options, and hands them out as AutoMapper data objects. Every method first logs its arguments,
 * then gets options from the filtering service and applies ApplyFiltering to the MPG set before
 * any caller-supplied filter. CountAsync and LookupAsync run their query at once and wrap the
 * outcome in a StoreResult, turning SqlException, DbException and any other exception into a
 * logged, localized message. GetAll and TraceHistory return deferred queries, so the database work
 * happens when the caller enumerates them. The where and orderBy strings name data-object members
 * and are translated to entity members through the mapper configuration.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;

using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Localization;

namespace Flex.Hardware.Mercury.Stores
{
    /// <summary>
    /// Provides methods for retrieving MPG record(s).
    /// </summary>
    public class MPGStore : IMPGStore
    {
        #region Private Instance Fields

        private readonly IMapper _mapper;
        private readonly DraravanFusionModel _context;
        private readonly ISession<MPGStore> _logger;
        /// <summary>
        /// Used in every ApplyFiltering call; its ProfileName is also the argument to the trace
        /// history table function.
        /// </summary>
        private readonly IOperatorRightsStore _operatorRights;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Supplies the filter options, read asynchronously in CountAsync and LookupAsync and
        /// synchronously in the query-returning methods.
        /// </summary>
        private readonly IFiltering _filtering;

        #endregion Private Instance Fields

        #region Public Constructors

        public MPGStore(ISession<MPGStore> logger, DraravanFusionModel context, IMapper mapper, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFiltering filtering)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _operatorRights = operatorRights;
            _liquidLocalizer = liquidLocalizer;
            // Sets the session level to Message, which is the level most of the argument logging
            // below passes.
            _logger.Level = Level.Message;
            _filtering = filtering;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Asynchronously counts MPG records.
        /// </summary>
        /// <param name="where">Filter counted records.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public async Task<StoreResult<int>> CountAsync(Guid? controllerKey, string where = null)
        {
            _logger.LogGuid(nameof(controllerKey), controllerKey);
            _logger.LogString(Level.Message, nameof(where), where);

            try
            {
                // Options are fetched before the query is built, so rights filtering is applied
                // first and the caller's where clause can only narrow it further.
                var filterOptions = await _filtering.RetrieveOptionsAsync();

                var items =
                    _context.MPGs
                    .ApplyFiltering(_context, _operatorRights, filterOptions)
                    .AsNoTracking();

                // A null or empty where adds nothing; otherwise the expression is written against
                // Mercury.DataObjects.MPG and mapped onto the entity.
                if (!string.IsNullOrEmpty(where))
                    items = items.Where<Flex.EntityFrameworkCore.MPG, Mercury.DataObjects.MPG>(_mapper.ConfigurationProvider, where);

                // Null and Guid.Empty both mean no controller restriction; any other key keeps
                // only MPGs whose controller has that UniqueKey.
                if (controllerKey != null && controllerKey != Guid.Empty)
                    items = items
                        .Include(p => p.ControllerRecord)
                        .Include(p => p.MPGDetails)
                        .Where(p => p.ControllerRecord.UniqueKey == controllerKey);

                // The query runs here, so database failures from this point land in the catch
                // clauses below.
                var result = await items.CountAsync();

                return new StoreResult<int>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this clause has to come before the
                // DbException clause to be reached.
                var message = _liquidLocalizer[
                    (Localize)LocalizeHardware.FaillureOnSqlException,
                operation => (Localize)LocalizeHardware.EntityCountOperation,
                    exception => ex,
                    param => new
                    {
                        controllerKey = controllerKey
                    }];

                _logger.LogException(message, ex);

                // Database failures return Error with the localized message and no count.
                return new StoreResult<int>(StoreOperationResult.Error, message);
            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[
                    (Localize)LocalizeHardware.FaillureOnDbException,
                operation => (Localize)LocalizeHardware.EntityCountOperation,
                    exception => ex,
                    param => new
                    {
                        controllerKey = controllerKey
                    }];

                _logger.LogException(message, ex);

                return new StoreResult<int>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[
                    (Localize)LocalizeHardware.FaillureOnUnexpectedException,
                operation => (Localize)LocalizeHardware.EntityCountOperation,
                    exception => ex,
                    param => new
                    {
                        controllerKey = controllerKey
                    }];

                _logger.LogException(message, ex);

                // Failures that are not database exceptions return UnexpectedError, which lets
                // callers tell them apart from Error.
                return new StoreResult<int>(StoreOperationResult.UnexpectedError, message);
            }
        }

        /// <summary>
        /// Gets MPG records.
        /// </summary>
        /// <param name="where">Filter MPG records.</param>
        /// <param name="orderBy">Reorder MPG records.</param>
        /// <returns>
        /// A query over the persisted MPG records.
        /// </returns>
        public IQueryable<Mercury.DataObjects.MPG> GetAll(Guid? controllerKey, string where, string orderBy)
        {
            _logger.LogGuid(Level.Message, nameof(controllerKey), controllerKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            // Synchronous options call, since this method builds and returns a query without
            // awaiting anything.
            var filterOptions = _filtering.RetrieveOptions();

            var items = _context.MPGs
                .ApplyFiltering(_context, _operatorRights, filterOptions)
                .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                items = items.Where<Flex.EntityFrameworkCore.MPG, Mercury.DataObjects.MPG>(_mapper.ConfigurationProvider, where);

            if (controllerKey != null && controllerKey != Guid.Empty)
                items = items
                    .Include(p => p.ControllerRecord)
                    .Include(p => p.MPGDetails)
                    .Where(p => p.ControllerRecord.UniqueKey == controllerKey);

            // With no orderBy the rows are ordered by Description ascending; otherwise the dynamic
            // order expression is mapped like the where clause.
            items = string.IsNullOrEmpty(orderBy) ? items.OrderBy(p => p.Description) : items.OrderBy<Flex.EntityFrameworkCore.MPG, Mercury.DataObjects.MPG>(_mapper.ConfigurationProvider, orderBy);

            // Projection keeps the query deferred, so it is not executed here and there is no
            // try/catch; errors appear when the caller enumerates.
            return items.ProjectTo<Mercury.DataObjects.MPG>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Asynchronously lookup an MPG record.
        /// </summary>
        /// <param name="uniqueKey">The unique key of the requested MPG record.</param>
        /// <returns>
        /// An instance of the requested MPG record and with <c>StoreResult.SingleResult.Status</c> set
        /// according to the outcome of the lookup operation.
        /// </returns>
        public async Task<StoreResult<Mercury.DataObjects.MPG>> LookupAsync(Guid uniqueKey)
        {
            _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

            try
            {
                // Lookup uses the same rights filtering, so a record the operator may not see
                // comes back NotFound just like a missing key.
                var filterOptions = await _filtering.RetrieveOptionsAsync();

                var item = await _context.MPGs
                    .ApplyFiltering(_context, _operatorRights, filterOptions)
                    .Include(p => p.ControllerRecord)
                    .AsNoTracking()
                    .Where(p => p.UniqueKey == uniqueKey)
                    .ProjectTo<Mercury.DataObjects.MPG>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                // No match gives NotFound with a null value and a localized warning naming the
                // record type and key, rather than an error.
                if (item == null)
                {
                    //  No MPG record with a matching unique key was found.
                    var warning = _liquidLocalizer[
                        (Localize)LocalizeHardware.MatchingRecordNotFound,
                        recordType => (Localize)LocalizeHardware.MPG,
                        recordId => uniqueKey];

                    return new StoreResult<Mercury.DataObjects.MPG>(StoreOperationResult.NotFound, null, warning);
                }

                return new StoreResult<Mercury.DataObjects.MPG>(StoreOperationResult.Success, item);
            }
            catch (SqlException ex)
            {
                var message = _liquidLocalizer[
                    (Localize)LocalizeHardware.FaillureOnSqlException,
                    operation => (Localize)LocalizeHardware.RecordLookupOperation,
                    exception => ex,
                    param => new
                    {
                        uniqueKey = uniqueKey
                    }];

                _logger.LogException(message, ex);

                // Lookup failures report the key in the message parameters so the failed lookup
                // can be traced in the log.
                return new StoreResult<Mercury.DataObjects.MPG>(StoreOperationResult.Error, message);

            }
            catch (DbException ex)
            {
                var message = _liquidLocalizer[
                    (Localize)LocalizeHardware.FaillureOnDbException,
                    operation => (Localize)LocalizeHardware.RecordLookupOperation,
                    exception => ex,
                    param => new
                    {
                        uniqueKey = uniqueKey
                    }];

                _logger.LogException(message, ex);

                return new StoreResult<Mercury.DataObjects.MPG>(StoreOperationResult.Error, message);
            }
            catch (Exception ex)
            {
                var message = _liquidLocalizer[
                    (Localize)LocalizeHardware.FaillureOnUnexpectedException,
                    operation => (Localize)LocalizeHardware.RecordLookupOperation,
                    exception => ex,
                    param => new
                    {
                        uniqueKey = uniqueKey
                    }];

                _logger.LogException(message, ex);

                // As in CountAsync, non-database exceptions map to UnexpectedError.
                return new StoreResult<Mercury.DataObjects.MPG>(StoreOperationResult.UnexpectedError, message);
            }
        }

        /// <summary>
        /// Gets the trace history of an MPG.
        /// </summary>
        /// <param name="where">Filter transactions.</param>
        /// <param name="orderBy">Reorder transactions.</param>
        /// <returns>
        /// A query over the persisted TraceHistory records.
        /// </returns>
        public IQueryable<Flex.API.DataObjects.TraceHistory> TraceHistory(Guid? mpgKey, string where, string orderBy)
        {
            _logger.LogGuid(Level.Message, nameof(mpgKey), mpgKey);
            _logger.LogString(Level.Message, nameof(where), where);
            _logger.LogString(Level.Message, nameof(orderBy), orderBy);

            var filterOptions = _filtering.RetrieveOptions();

            // SingleOrDefault runs immediately against the rights-filtered set, unlike the rest of
            // this method, which stays deferred.
            var mpg = _context.MPGs
                .ApplyFiltering(_context, _operatorRights, filterOptions)
                .SingleOrDefault(p => p.UniqueKey == mpgKey);

            // If no MPG was found or its PackedAddress is null, GetValueOrDefault yields 0; the
            // address string is then built from 0, and mpgFound keeps it from being used.
            var packedAddress = PackedAddress.ToString((int)(mpg?.PackedAddress).GetValueOrDefault());
            // Captured as a plain boolean so the trace query can include it as a constant
            // condition.
            var mpgFound = mpg != null;

            // FromSqlInterpolated passes ProfileName as a SQL parameter, not as text spliced into
            // the statement.
            var items = _context.TraceHistoryTransactions
                .FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
                .Where(t => mpgFound && t.HardwareAddress == packedAddress && t.PointType == 19)
                .AsNoTracking();

            // The caller's where clause uses Flex.API.DataObjects.TraceHistory members, mapped
            // onto the composite entity.
            if (!string.IsNullOrEmpty(where))
                items = items.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, Flex.API.DataObjects.TraceHistory>(_mapper.ConfigurationProvider, where);

            // With no orderBy, trace rows come newest first by EventDateTime.
            items = !string.IsNullOrEmpty(orderBy) ?
                items.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, Flex.API.DataObjects.TraceHistory>(_mapper.ConfigurationProvider, orderBy) :
                items.OrderByDescending(p => p.EventDateTime);

            // Returned as a deferred projection; the table function is only called when the caller
            // enumerates the result.
            return items.ProjectTo<Flex.API.DataObjects.TraceHistory>(_mapper.ConfigurationProvider);
        }

        #endregion Public Methods
    }
}
