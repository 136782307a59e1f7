/*
 * Exposes one GET endpoint, api/v2/hardware/tree, that asks TreeBuilderServiceExecutor to build
 * the hardware tree and returns it in a JSend body. A failure is logged and reported as a JSend
 * internal server error with the localized HardwareTreeExceptionRetrieveRecord text. It derives
 * from BaseController rather than a broadcast controller, carries no ValidateModel attribute, and
 * leaves the session's level as injected.
 */
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;

namespace Flex.Hardware.Controllers
{

    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/")]
    [Produces("application/json")]
    public class TreeController : BaseController
    {
        private readonly ISession<TreeController> _logger;
        private readonly TreeBuilderServiceExecutor _serviceExecutor;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public TreeController(ISession<TreeController> logger, TreeBuilderServiceExecutor serviceExecutor, ILiquidStringLocalizer liquidLocalizer)
        {
            _logger = logger;
            _serviceExecutor = serviceExecutor;
            _liquidLocalizer = liquidLocalizer;
        }

        [ProducesResponseType(typeof(int), 200)]
        [HttpGet("tree")]
        public async Task<IActionResult> TreeAsync()
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _serviceExecutor.BuildTreeAsync();

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // Uses the generic Record type name, not a hardware-specific one.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareTreeExceptionRetrieveRecord, recordType => Localize.Record, exception => ex]);
                }
            }
        }
    }
}
