/*
 * Declares how callers read audit history, with Audit aliased to the API data object. The
 * filtering methods return IQueryable, so callers can add paging, counting or further filters
 * before the query runs. Lookups by a single Guid key are asynchronous and return
 * StoreResult-wrapped data.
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

namespace Flex.API.Stores.Abstraction
{
    using Audit = Flex.API.DataObjects.Audit;

    /// <summary>
    /// What the controllers and the other stores ask of the audithistory store.
    /// </summary>
    public interface IAuditHistoryStore
    {
        /// <summary>
        /// Takes both ends of the period; neither bound is optional.
        /// </summary>
        IQueryable<Audit> LookupAuditPeriod(DateTime periodStart, DateTime periodEnd);

        IQueryable<Audit> LookupOperator(Guid operatorId);

        /// <summary>
        /// The where and orderBy strings both default to null, so a call with no arguments is
        /// allowed.
        /// </summary>
        IQueryable<Audit> LookupAudits(string where = null, string orderBy = null);

        /// <summary>
        /// This lookup and the two that follow take the same Guid key, giving the audit record,
        /// then its details, then its fields.
        /// </summary>
        Task<StoreResult<Audit>> LookupAsync(Guid uniqueKey);

        Task<StoreResult<IEnumerable<AuditDetail>>> LookupAuditDetailsAsync(Guid uniqueKey);

        Task<StoreResult<IEnumerable<AuditField>>> LookupAuditFieldsAsync(Guid uniqueKey);

        /// <summary>
        /// Filters on area and action together; LookupAuditArea and LookupAuditAction each filter
        /// on just one of the two.
        /// </summary>
        IQueryable<Audit> LookupAuditAreaAction(AuditArea auditArea, AuditAction auditAction);

        IQueryable<Audit> LookupAuditArea(AuditArea auditArea);

        IQueryable<Audit> LookupAuditAction(AuditAction auditAction);

        /// <summary>
        /// The correlation id is a string, unlike the Guid keys the other lookups take.
        /// </summary>
        IQueryable<Audit> LookupByCorrelationId(string correlationId);
    }
}
