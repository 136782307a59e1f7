/*
 * Exposes tenants under api/v2, with a count that accepts an optional filter string and a listing
 * of the tenants. Both actions hand the work to the tenant store and turn its StoreResult into an
 * HTTP response through CreateHttpResult. Any exception is logged through the SmartInspect session
 * and answered with a JSend internal-server-error whose localized text names tenants as the record
 * type. Only the listing carries an audit attribute.
 */
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flex.API.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class TenantController : BaseController
    {
        private readonly ITenantStore _store;
        private readonly ISession<TenantController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public TenantController(ITenantStore store, ISession<TenantController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // The logging level is reset to Message each time the controller is constructed.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }
        #region Count

        /// <summary>
        /// Returns count of the tenants
        /// </summary>
        /// <param name="where">filter for count</param>
        [HttpGet, Route("tenants/count")]
        public async Task<ActionResult<int>> CountAsync([FromQuery]string where = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
            {
                try
                {
                    // The where text is passed to the store exactly as received from the query,
                    // including null when it is omitted.
                    var result = await _store.CountAsync(where);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // Counting uses its own localized message key, which differs from the one
                    // GetAsync uses.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ExceptionCountAction, recordType => Localize.Tenants, exception => ex]);
                }
            }
        }
        #endregion

        #region GET

        /// <summary>
        /// Retrieve all available tenants
        /// </summary>
        [HttpGet, Route("tenants")]
        [FlexAudit(AuditArea.Tenant, AuditAction.View, true)]
        public async Task<ActionResult<IEnumerable<Tenant>>> GetAsync()
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {                
                try
                {
                    // No paging or filter arguments are passed, so the response holds whatever
                    // GetAllAsync returns.
                    var result = await _store.GetAllAsync();
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ExceptionDuringAction, recordType => Localize.Tenants, exception => ex]);
                }
            }
        }
        #endregion

    }
}
