/*
 * A read-only store over the audit tables. Most methods build an Entity Framework Core query
 * without change tracking, filter it, order it by AuditDateTime and project each row to its API
 * data object through the AutoMapper configuration. Those IQueryable results are deferred, so the
 * SQL runs only when the caller enumerates them, and any database error reaches the caller at that
 * point. The three async lookups run at once and catch every exception, returning either the data
 * or a localized error message inside a StoreResult. The detail lookup also hides password rows
 * unless the current operator is a master admin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.Data.SqlClient;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Fluid;
using Fluid.Ast;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Flex.Audit;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.Extensions.Localization;

namespace Flex.API.Stores
{
    using Audit = Flex.API.DataObjects.Audit;

    /// <summary>
    /// Every query reads through the single context given to the constructor, so queries returned
    /// from this store can only be enumerated while that context is still alive.
    /// </summary>
    public class AuditHistoryStore : IAuditHistoryStore
    {
        private readonly IMapper _mapper;
        private readonly DraravanFusionModel _context;
        private readonly ISession<AuditHistoryStore> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Used only by LookupAuditDetailsAsync, to decide whether password-type detail rows are
        /// returned.
        /// </summary>
        private readonly IOperatorRightsStore _rightsStore;

        /// <summary>
        /// The dependencies are stored as given, with no null checks, so a missing dependency fails
        /// on first use rather than here.
        /// </summary>
        public AuditHistoryStore(ISession<AuditHistoryStore> logger, DraravanFusionModel context, IMapper mapper, 
            ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore rightsStore)
        {
            _logger = logger;
            _context = context;
            _mapper = mapper;
            _liquidLocalizer = liquidLocalizer;
            _rightsStore = rightsStore;
        }


        /// <summary>
        /// This looks up all of the audit history for the audits occurring within
        /// the given time period.
        /// </summary>
        /// <param name="periodStart">Specifies the start of the audit period.</param>
        /// <param name="periodEnd">Specifies the end of the audit period.</param>
        /// <returns>An IQueryable interface pointing an audit items.</returns>
        public IQueryable<Audit> LookupAuditPeriod(DateTime periodStart, DateTime periodEnd)
        {
            // Both bounds are logged before they are checked, so a rejected range still appears in
            // the log.
            _logger.LogDateTime(Level.Message, "periodStart", periodStart);
            _logger.LogDateTime(Level.Message, "periodEnd", periodEnd);

            // Equal bounds are rejected too: a start and end of 10:00 and 10:00 throws, while
            // 10:00 to 10:01 passes. The check runs when this method is called, not when the query
            // is enumerated.
            if (periodStart >= periodEnd)
            {
                throw new ArgumentException("Parameter periodStart must be less than periodEnd.");
            }

            // Both bounds are inclusive, so an audit stamped exactly at periodEnd is returned.
            var query = _context.FlexV2Audits
                .AsNoTracking()
                .Where(p => p.AuditDateTime >= periodStart && p.AuditDateTime <= periodEnd).OrderBy(p => p.AuditDateTime);

            // The projection is part of the query, so only the columns the Audit mapping needs are
            // selected once it runs.
            return query.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Returns all the Audits for an operator.
        /// </summary>
        public IQueryable<Audit> LookupOperator(Guid operatorId)
        {
            // Matches on OperatorId alone, so an unknown id gives an empty sequence rather than an
            // error.
            _logger.LogString(Level.Message, "operatorId", operatorId.ToString());

            var query = _context.FlexV2Audits
                .AsNoTracking()
                .Where(p => p.OperatorId == operatorId).OrderBy(p => p.AuditDateTime);

            return query.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }

        public IQueryable<Audit> LookupAudits(string where = null, string orderBy = null)
        {
            _logger.LogString(Level.Message, "where", where);
            _logger.LogString(Level.Message, "orderBy", orderBy);
            // No tracking, because every result is projected into data objects and never saved
            // back.
            var queryableAudits = _context.FlexV2Audits.AsNoTracking();

            // A null or empty filter string leaves every audit in the query.
            if (!string.IsNullOrEmpty(where))
            {
                // The filter string is handed to an extension method together with the mapper
                // configuration, the entity type and the Audit type.
                queryableAudits = queryableAudits.Where<FlexV2Audit, Audit>(_mapper.ConfigurationProvider, where);
            }

            // An ordering string replaces the default date ordering; it is not added after it.
            if (!string.IsNullOrEmpty(orderBy))
            {
                queryableAudits = queryableAudits.OrderBy<FlexV2Audit, Audit>(_mapper.ConfigurationProvider, orderBy);
            }
            else
            {
                // Without an ordering string, audits come back oldest first, as in the other query
                // methods.
                queryableAudits = queryableAudits.OrderBy(p => p.AuditDateTime);
            }

            return queryableAudits.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }


        /// <summary>
        /// Returns the audit associated with an Id.
        /// </summary>
        public async Task<StoreResult<Audit>> LookupAsync(Guid uniqueKey)
        {
            _logger.LogString(Level.Message, $"{nameof(uniqueKey)}", uniqueKey.ToString());

            try
            {
                // FirstOrDefaultAsync yields null when no audit has this key, and that null is
                // still wrapped as Success below, so callers must test the audit itself.
                var audit = await _context.FlexV2Audits
                    .AsNoTracking()
                    .Include(p => p.Children)
                    .Where(p => p.UniqueKey == uniqueKey).ProjectTo<Audit>(_mapper.ConfigurationProvider)
                    .FirstOrDefaultAsync();

                return new StoreResult<Audit>(StoreOperationResult.Success, audit);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this handler has to come before the
                // DbException one; in the other order it could never be reached.
                var errorMessage =
                _liquidLocalizer[Localize._SqlExceptionStoreError,
                operation => Localize._LookupUserInformationStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<Audit>(StoreOperationResult.FailedException, errorMessage);
            }
            catch (System.Data.Common.DbException ex)
            {
                // Provider errors other than SqlException land here and are reported with the same
                // FailedException status but a different message key.
                var errorMessage =
                _liquidLocalizer[Localize._DbExceptionStoreError,
                operation => Localize._LookupUserInformationStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<Audit>(StoreOperationResult.FailedException, errorMessage);
            }
            catch (Exception ex)
            {
                // Any non-database failure is reported as FailedUnknown, which lets callers tell
                // it apart from the database failures above.
                var errorMessage =
                _liquidLocalizer[Localize._UnknownExceptionStoreError,
                operation => Localize._LookupUserInformationStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<Audit>(StoreOperationResult.FailedUnknown, errorMessage);
            }
        }

        /// <summary>
        /// Look up the Audit History Details
        /// </summary>
        /// <param name="uniqueKey">Id of the Audit History</param>
        public async Task<StoreResult<IEnumerable<AuditDetail>>> LookupAuditDetailsAsync(Guid uniqueKey)
        {
            _logger.LogString(Level.Message, $"{nameof(uniqueKey)}", uniqueKey.ToString());

            try
            {
                // The query is only composed here; nothing is sent to the database until
                // ToListAsync further down.
                var query = _context.FlexV2AuditDetails
                    .Where(p => p.UniqueKey == uniqueKey).OrderBy(p => p.Index).ProjectTo<AuditDetail>(_mapper.ConfigurationProvider).AsNoTracking();

                // The operator's admin level is compared as an int with the Master enum value, so
                // every lower level takes the filter.
                if (_rightsStore.AdminLevel != (int)Flex.Privileges.Enumerators.AdminLevel.Master)
                {
                    // This filter acts on the projected AuditDetail and is added before
                    // ToListAsync, so it becomes part of the single query that runs; non-master
                    // operators never receive password rows.
                    query = query.Where(p => p.PropertyType != AuditPropertyTypeCode.Password);
                }

                // The list is fully loaded here, so the returned StoreResult holds no open query
                // on the context.
                var auditDetails = await query.ToListAsync();

                return new StoreResult<IEnumerable<AuditDetail>>(StoreOperationResult.Success, auditDetails);
            }
            catch (SqlException ex)
            {
                var errorMessage =
                _liquidLocalizer[Localize._SqlExceptionStoreError,
                operation => Localize._LookupAuditDetailsStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<IEnumerable<AuditDetail>>(StoreOperationResult.FailedException, errorMessage);
            }
            catch (System.Data.Common.DbException ex)
            {
                var errorMessage =
                _liquidLocalizer[Localize._DbExceptionStoreError,
                operation => Localize._LookupAuditDetailsStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<IEnumerable<AuditDetail>>(StoreOperationResult.FailedException, errorMessage);
            }
            catch (Exception ex)
            {
                var errorMessage =
                _liquidLocalizer[Localize._UnknownExceptionStoreError,
                operation => Localize._LookupAuditDetailsStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<IEnumerable<AuditDetail>>(StoreOperationResult.FailedUnknown, errorMessage);
            }
        }


        /// <summary>
        /// Look up the Audit History Fields
        /// </summary>
        /// <param name="uniqueKey">Id of the Audit History</param>
        public async Task<StoreResult<IEnumerable<AuditField>>> LookupAuditFieldsAsync(Guid uniqueKey)
        {
            _logger.LogString(Level.Message, $"{nameof(uniqueKey)}", uniqueKey.ToString());

            try
            {
                // Unlike the detail lookup, no rights check is made here, and field rows of every
                // type are returned in Index order.
                var auditDetails = await _context.FlexV2AuditFields
                    .Where(p => p.UniqueKey == uniqueKey).OrderBy(p => p.Index).ProjectTo<AuditField>(_mapper.ConfigurationProvider)
                    .AsNoTracking().ToListAsync();

                return new StoreResult<IEnumerable<AuditField>>(StoreOperationResult.Success, auditDetails);
            }
            catch (SqlException ex)
            {
                var errorMessage =
                _liquidLocalizer[Localize._SqlExceptionStoreError,
                operation => Localize._LookupAuditFieldsStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<IEnumerable<AuditField>>(StoreOperationResult.FailedException, errorMessage);
            }
            catch (System.Data.Common.DbException ex)
            {
                var errorMessage =
                _liquidLocalizer[Localize._DbExceptionStoreError,
                operation => Localize._LookupAuditFieldsStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<IEnumerable<AuditField>>(StoreOperationResult.FailedException, errorMessage);
            }
            catch (Exception ex)
            {
                var errorMessage =
                _liquidLocalizer[Localize._UnknownExceptionStoreError,
                operation => Localize._LookupAuditFieldsStoreError,
                exception => ex,
                param => new {uniqueKey = uniqueKey}];
                _logger.LogException(errorMessage, ex);

                return new StoreResult<IEnumerable<AuditField>>(StoreOperationResult.FailedUnknown, errorMessage);
            }
        }

        /// <summary>
        /// Returns  audits which match a given area and action.
        /// </summary>
        public IQueryable<Audit> LookupAuditAreaAction(AuditArea auditArea, AuditAction auditAction)
        {
            // Enums are logged and compared as their int values, because the audit table stores
            // area and action as integers.
            _logger.LogInt(Level.Message, "auditArea", (int)auditArea);
            _logger.LogInt(Level.Message, "auditAction", (int)auditAction);

            // Both area and action must match; use LookupAuditArea or LookupAuditAction to filter
            // on only one of them.
            var query = _context.FlexV2Audits
                .AsNoTracking()
                .Where(p => p.AuditArea == (int)auditArea && p.AuditAction == (int)auditAction).OrderBy(p => p.AuditDateTime);

            return query.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Returns all the Audits for a supplied audit area.
        /// </summary>
        public IQueryable<Audit> LookupAuditArea(AuditArea auditArea)
        {
            _logger.LogInt(Level.Message, "auditArea", (int)auditArea);

            var query = _context.FlexV2Audits
                .AsNoTracking()
                .Where(p => p.AuditArea == (int)auditArea).OrderBy(p => p.AuditDateTime);

            return query.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }

        /// <summary>
        /// Returns all the Audits for a supplied audit action.
        /// </summary>
        public IQueryable<Audit> LookupAuditAction(AuditAction auditAction)
        {
            _logger.LogInt(Level.Message, "auditAction", (int)auditAction);

            var query = _context.FlexV2Audits
                .AsNoTracking()
                .Where(p => p.AuditAction == (int)auditAction).OrderBy(p => p.AuditDateTime);

            return query.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }


        /// <summary>
        /// Returns the audits for a complete audit session, as defined by the correlation id.
        /// </summary>
        public IQueryable<Audit> LookupByCorrelationId(string correlationId)
        {
            _logger.LogString(Level.Message, "correlationId", correlationId);

            // All audits that share the correlation id are returned in time order, so one
            // session's steps come back in the order they were recorded.
            var query = _context.FlexV2Audits
                .AsNoTracking()
                .Where(p => p.CorrelationId == correlationId).OrderBy(p => p.AuditDateTime);

            return query.ProjectTo<Audit>(_mapper.ConfigurationProvider);
        }
    }
}
