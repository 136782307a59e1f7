/*
 * Serves two read-only GET endpoints under api/v2 that return host-based macros, either all of
 * them or only those of one type. Each action passes the request to the injected store and turns
 * the store's response into an HTTP result. Each action runs inside a logger method-tracking
 * scope. Any exception is logged and answered with a JSend internal server error whose message
 * comes from a localized template.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Gurock.SmartInspect;
using Flex.Audit;
using Flex.Common.MVC;
using Flex.Common.JSend.Mvc;

using Flex.API.DataObjects;
using Flex.API.DataObjects.Enumerations;
using Flex.API.Stores.Abstraction;

using Localize = Flex.Localization.Localize;
using Flex.Localization.Liquid;


namespace Flex.API.Controllers
{    
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class HostBasedMacroController : BaseController
    {
        private readonly IHostBasedMacroStore _store;        
        private readonly ISession<HostBasedMacroController> _logger;        
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public HostBasedMacroController(IHostBasedMacroStore store, ISession<HostBasedMacroController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Sets the session's log level to Message, the same level both actions pass to
            // TrackMethod.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        [HttpGet("hostbasedmacros", Name = "HostBasedMacros")]
        [FlexAudit(AuditArea.NotificationTemplate, AuditAction.GetById)]
        public async Task<ActionResult<HostBasedMacro>> GetAllAsync()
        {
            // The return statements sit inside this using block, so the tracking scope is closed
            // on both the success and the error path.
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAllAsync)))
            {
                try
                {                    
                    var httpResponse = await _store.GetAll();
                    return CreateHttpResult(httpResponse);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.APIStoreUnhandledException, recordType => Localize.HostBasedMacro, exception => ex]);
                }
            }
        }

        /// <summary>
        /// A route segment that can't be converted to HostBasedMacroType leaves the model state
        /// invalid, so with ApiController the action body is not reached.
        /// </summary>
        [HttpGet("hostbasedmacros/{type}", Name = "HostBasedMacrosByType")]
        [FlexAudit(AuditArea.NotificationTemplate, AuditAction.GetById)]
        public async Task<ActionResult<HostBasedMacro>> GetByTypeAsync(HostBasedMacroType type)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetByTypeAsync)))
            {
                try
                {
                    var httpResponse = await _store.ByType(type);
                    return CreateHttpResult(httpResponse);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // The anonymous object passes the requested type to the template, so the error
                    // message shows which filter was being looked up.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.APIStoreUnhandledException, recordType => Localize.HostBasedMacro, param => new { type }, exception => ex]);
                }
            }
        }
    }
}
