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
    public class InputPointController : BroadcastController<IInputPointHubClient>
    {
        private readonly IInputPointStore _store;
        private readonly ISession<InputPointController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        
        /// <inheritdoc cref="InputPointController"/>
        public InputPointController(IInputPointStore store, ISession<InputPointController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>Set or clear the mask of a discriminated input point.</summary>
        /// <param name="uniqueKey">The input point's unique key.</param>
        /// <param name="mask">Set to <strong>true</strong> to set the mask, <strong>false</strong> to disable it.</param>
        /// <returns><see cref="ActionResult{TValue}"/>, where TValue is <see cref="bool"/>.</returns>
        /// <response code="200">A JSend success result with a <strong>true</strong> flag when operation was successful, <strong>false</strong> otherwise.</response>
        /// <response code="400">A JSend fail result with an error object containing reasons why model validation failed.</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        /// <response code="500">A JSend error result with status code equal to whatever was provided but the default is 500.</response>
        [HttpPost("inputpoint/{uniqueKey:guid}/mask")]
        [ProducesResponseType(typeof(bool), Status200OK)]
        [FlexAudit(AuditArea.TIM, AuditAction.UPDATE)]
        public async Task<ActionResult<bool>> MaskAsync(Guid uniqueKey, [FromBody] bool mask)
        {
            // Every call is wrapped in a tracking scope at message level, so entry and exit are
            // logged even when the store throws and the catch block returns early.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The store decides what the boolean means. This controller only forwards it
                    // and never inspects it, so a false result still goes through the same result
                    // path as true.
                    var result = await _store.MaskAsync(uniqueKey, mask);

                    // CreateHttpResult turns the store's flag into the JSend response. A false
                    // flag is not treated as an exception here.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged before the error result is built, so the full detail
                    // is kept in the log whatever the localised message shows.
                    _logger.LogException(ex);

                    // The localised message names the record type as an input point and passes the
                    // exception to the template, so the client sees a "record not updated" text
                    // rather than a bare stack.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordNotUpdated, recordType => Localize.InputPoint, exception => ex]);
                }
            }
        }
    }
}
