/*
 * Exposes read-only GET endpoints over audit history under api/v2, each delegating to an
 * IAuditHistoryStore lookup and wrapping the result in a JSend response. Single-record lookups
 * pass the store's result to CreateHttpResult, while list lookups get a query back from the store
 * that is either run in full or handed to CreatePagedResultsAsync with a link built from the
 * action's route name. Every action runs inside a debug-level SmartInspect method trace and a
 * catch-all that logs the exception and returns an internal server error carrying a localized
 * message filled with the request's inputs. The controller keeps no state beyond its three
 * injected dependencies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Services;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Controllers
{
	using Audit = Flex.API.DataObjects.Audit;

	/// <summary>
	/// Most GET actions below share the name GetAsync as overloads and are told apart only by their
	/// route templates, so each route must stay unique.
	/// </summary>
	[AutoAuthorize]
	[ApiController]
	[Route("api/v2")]
	[Produces("application/json")]
	[ValidateModel]
	public class AuditHistoryController : BaseController
	{
		/// <summary>
		/// Sole data source; every action reads through it and nothing here writes.
		/// </summary>
		private readonly IAuditHistoryStore _store;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly Gurock.SmartInspect.ISession<AuditHistoryController> _logger;

        public AuditHistoryController(Gurock.SmartInspect.ISession<AuditHistoryController> logger, ILiquidStringLocalizer liquidLocalizer, IAuditHistoryStore store)
		{
			_store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
		}

		/// <summary>
		/// The guid constraint means a key that does not parse as a GUID does not match this route
		/// at all, so the action never sees malformed keys.
		/// </summary>
		[HttpGet("audit/{uniqueKey:guid}", Name = "GetAudit")]
		public async Task<ActionResult<Audit>> GetAsync(Guid uniqueKey)
		{
            // Disposing the tracker at the end of the using block closes the traced method scope,
            // including when the catch branch returns.
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {
                    var result = await _store.LookupAsync(uniqueKey);
                    // How a missing record is reported is left to CreateHttpResult, which receives
                    // whatever LookupAsync returned.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The anonymous object supplies the values the localized message template can
                    // show, here just the requested key.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { uniqueKey }, exception => ex]);
                }
            }
		}

		/// <summary>
		/// page is nullable with a default of 1, so leaving it out still pages; only when binding
		/// yields null is the whole result set returned unpaged.
		/// </summary>
		[HttpGet("audits", Name = "AuditGetPaged")]
		public async Task<ActionResult<IEnumerable<Audit>>> GetAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
		{
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {
                    // where and orderBy are passed through as raw strings; how they are parsed and
                    // validated is up to the store.
                    var query = _store.LookupAudits(where, orderBy);
					if (!page.HasValue)
					{
						// The query is only executed here or inside CreatePagedResultsAsync, so
						// the store's filters run against the database rather than in memory.
						var records = await query.ToListAsync();
						return JSendOk(records);
					}

					// The route values carry where and orderBy so that page links built from this
					// URL repeat the same filter and sort; for example where=x with page=2 keeps
					// where=x in the link.
					var pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("AuditGetPaged", new { where = where, orderBy = orderBy }));
					return JSendPaged(pagedResults);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// All four inputs, including a null page, are handed to the message so the
					// failure text shows exactly what was requested.
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { page, pageSize, where, orderBy}, exception => ex]);
				}
            }
		}
        /// <summary>
        /// Same list-or-page pattern as the other list routes, filtered by a time window.
        /// </summary>
        [HttpGet("audits/period", Name = "AuditGetPeriodPaged")]
        public async Task<ActionResult<IEnumerable<Audit>>> GetAsync([FromQuery] DateTime periodStart, [FromQuery] DateTime periodEnd, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            // nameof(GetAsync) yields the same label for every GetAsync overload, so traces from
            // these routes share one method name.
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {

                    var query = _store.LookupAuditPeriod(periodStart, periodEnd);
                    if (!page.HasValue)
                    {
                        var records = await query.ToListAsync();
                        return JSendOk(records);
                    }

                    // periodStart and periodEnd go into the link so each page is drawn from the
                    // same window.
                    var pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("AuditGetPeriodPaged", new { periodStart = periodStart, periodEnd = periodEnd }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { periodStart, periodEnd, page, pageSize }, exception => ex]);
                }
            }
          }
        /// <summary>
        /// Filters by a single AuditAction value bound from the query string.
        /// </summary>
        [HttpGet("audits/action", Name = "AuditGetAuditActionsPaged")]
        public async Task<ActionResult<IEnumerable<Audit>>> GetAsync([FromQuery] AuditAction auditAction, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {

                    var query = _store.LookupAuditAction(auditAction);
                    if (!page.HasValue)
                    {
                        var records = await query.ToListAsync();
                        return JSendOk(records);
                    }

                    // Only the filter value is placed in the route values; paging parameters are
                    // left to CreatePagedResultsAsync.
                    var pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("AuditGetAuditActionsPaged", new { auditAction = auditAction }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { auditAction, page, pageSize }, exception => ex]);
                }
            }
          }

        /// <summary>
        /// Filters by a single AuditArea value, with the same paging behaviour as the other list
        /// routes.
        /// </summary>
        [HttpGet("audits/area", Name = "AuditGetAuditAreaPaged")]
        public async Task<ActionResult<IEnumerable<Audit>>> GetAsync([FromQuery] AuditArea auditArea, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {
                    var query = _store.LookupAuditArea(auditArea);
                    if (!page.HasValue)
                    {
                        var records = await query.ToListAsync();
                        return JSendOk(records);
                    }

                    var pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("AuditGetAuditAreaPaged", new { auditArea = auditArea }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { auditArea, page, pageSize }, exception => ex]);
                }
            }
          }

        /// <summary>
        /// Combines both filters; the link carries both values so later pages keep the combined
        /// filter.
        /// </summary>
        [HttpGet("audits/areaAction", Name = "AuditGetAuditAreaActionsPaged")]
        public async Task<ActionResult<IEnumerable<Audit>>> GetAsync([FromQuery] AuditArea auditArea, [FromQuery] AuditAction auditAction, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {

                    var query = _store.LookupAuditAreaAction(auditArea, auditAction);
                    if (!page.HasValue)
                    {
                        var records = await query.ToListAsync();
                        return JSendOk(records);
                    }

                    // Both area and action are placed in the route values, so each page link
                    // reproduces the combined filter.
                    var pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("AuditGetAuditAreaActionsPaged", new { auditArea = auditArea, auditAction = auditAction }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { auditArea, auditAction, page, pageSize }, exception => ex]);
                }
            }
          }


        /// <summary>
        /// Named separately from the GetAsync overloads, so its trace label is distinct.
        /// </summary>
        [HttpGet("audits/operator", Name = "AuditGetOperatorAuditsPaged")]
        public async Task<ActionResult<IEnumerable<Audit>>> OperatorAuditsAsync([FromQuery] Guid operatorId, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(OperatorAuditsAsync)))
            {
                try
                {

                    // operatorId is a non-nullable Guid, so the store always receives a value.
                    var query = _store.LookupOperator(operatorId);
                    if (!page.HasValue)
                    {
                        var records = await query.ToListAsync();
                        return JSendOk(records);
                    }

                    // operatorId is placed in the route values so each page link stays scoped to
                    // the same operator.
                    var pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, Url.Link("AuditGetOperatorAuditsPaged", new { operatorId = operatorId }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, model => new { operatorId = operatorId, page, pageSize }, exception => ex]);
                }
            }
          }

        /// <summary>
        /// This route has no Name, so Url.Link cannot target it, and its failure message uses
        /// LookupFailedMessage rather than the search message used by the list routes.
        /// </summary>
        [HttpGet("audit/{uniqueKey:guid}/details")]
		public async Task<ActionResult<IEnumerable<AuditDetail>>> AuditDetailsAsync(Guid uniqueKey)
		{
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(AuditDetailsAsync)))
            {
                try
                {
                    // The store call is awaited and returns a result directly rather than a query,
                    // so no paging applies here.
                    var result = await _store.LookupAuditDetailsAsync(uniqueKey);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LookupFailedMessage, recordType => Localize.Audit, param => new { uniqueKey }, exception => ex]);
                }
            }

		}

		/// <summary>
		/// Failures here report AuditField as the record type in the message, unlike the other
		/// actions, which report Audit.
		/// </summary>
		[HttpGet("audit/{uniqueKey:guid}/fields")]
		public async Task<ActionResult<IEnumerable<AuditField>>> AuditFieldsAsync(Guid uniqueKey)
		{
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(AuditFieldsAsync)))
            {
                try
                {
                    var result = await _store.LookupAuditFieldsAsync(uniqueKey);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LookupFailedMessage, recordType => Localize.AuditField, param => new { uniqueKey }, exception => ex]);
                }
            }

		}

        /// <summary>
        /// correlationId is an unconstrained string; the route still differs from the guid routes
        /// by its final segment, and results are always returned in full without paging.
        /// </summary>
        [HttpGet("audit/{correlationId}/correlation", Name = "GetAuditByCorrelationId")]
        public async Task<ActionResult<IEnumerable<Audit>>> GetAsync(string correlationId)
        {
            using (_logger.TrackMethod(Gurock.SmartInspect.Level.Debug, this, nameof(GetAsync)))
            {
                try
                {
                    // The correlation id is handed to the store as received, with no check here on
                    // its format.
                    var query = _store.LookupByCorrelationId(correlationId);
                    var records = await query.ToListAsync();
                    // A correlation id with no matching audits yields an empty list with an OK
                    // status rather than a not-found result.
                    return JSendOk(records);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordSearchFailedMessage, recordType => Localize.Audit, param => new { correlationId }, exception => ex]);
                }
            }
        }
    }
}
