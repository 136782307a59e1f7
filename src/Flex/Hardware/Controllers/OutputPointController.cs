using System;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Flex.Hardware.DataObjects.Enumerations;
using Microsoft.EntityFrameworkCore;
using static Microsoft.AspNetCore.Http.StatusCodes;
using Flex.Common.Mvc;
using Flex.Localization;

namespace Flex.Hardware.Controllers
{
    /// <inheritdoc cref="BroadcastController{TClient}" />
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class OutputPointController : BroadcastController<IOutputPointHubClient>
    {
        private readonly IOutputPointStore _store;
        private readonly ISession<OutputPointController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        
        /// <inheritdoc cref="OutputPointController"/>
        public OutputPointController(IOutputPointStore store, ISession<OutputPointController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>Set the mode of a discriminated output point.</summary>
        /// <param name="uniqueKey">The output point's unique key.</param>
        /// <param name="mode">Any one of the <see cref="ControlPointMode"/> enumeration.</param>
        /// <returns><see cref="ActionResult{TValue}"/>, where TValue is <strong>true</strong>/<strong>false</strong>.</returns>
        /// <response code="200">A JSend success result with a <strong>true</strong> flag when operation was successful, <strong>false</strong> otherwise.</response>
        /// <response code="400">A JSend fail result with an error object containing reasons why model validation failed.</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        /// <response code="500">A JSend error result with status code equal to whatever was provided but the default is 500.</response>
        [HttpPost("outputpoint/{uniqueKey:guid}/mode")]
        [ProducesResponseType(typeof(bool), Status200OK)]
        [FlexAudit(AuditArea.TIM, AuditAction.UPDATE)]
        public async Task<ActionResult<bool>> ModeAsync(Guid uniqueKey, [FromBody] ControlPointMode mode)
        {
            // The tracking scope stays open across the await, so the logged duration includes the
            // store call.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The ControlPointMode value from the body goes straight to the store. The
                    // controller adds no mapping or checks of its own.
                    var result = await _store.ModeAsync(uniqueKey, mode);
                    
                    // A false result from the store becomes a normal JSend result, not an error.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged first so the failure stays in the log whatever the
                    // localised response contains.
                    _logger.LogException(ex);

                    // The record type in the message is an output point. The input point and group
                    // controllers use the same key with their own types.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordNotUpdated, recordType => Localize.OutputPoint, exception => ex]);
                }
            }
        }
    }
}
