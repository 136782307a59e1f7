using System;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.MVC;
using Microsoft.AspNetCore.Mvc;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Flex.Common.JSend.Mvc;
using Flex.Common.Stores;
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
    public class MonitorPointGroupController : BroadcastController<IMonitorPointGroupHubClient>
    {
        private readonly IMonitorPointGroupStore _store;
        private readonly ISession<MonitorPointGroupController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        
        /// <inheritdoc cref="MonitorPointGroupController"/>
        public MonitorPointGroupController(IMonitorPointGroupStore store, ISession<MonitorPointGroupController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>Set <see cref="MonitorPointGroup"/> mode</summary>
        /// <param name="uniqueKey">The monitor point group's unique key.</param>
        /// <param name="mode">One of the <see cref="ControlMPG"/> enumeration.</param>
        /// <returns><see cref="ActionResult{TValue}"/>, where TValue is <see cref="bool"/>.</returns>
        /// <response code="200">A JSend success result with a <strong>true</strong> flag when operation was successful, <strong>false</strong> otherwise.</response>
        /// <response code="400">A JSend fail result with an error object containing reasons why model validation failed.</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        /// <response code="500">A JSend error result with status code equal to whatever was provided but the default is 500.</response>
        [HttpPost("monitorpointgroup/{uniqueKey:guid}/mode")]
        [ProducesResponseType(typeof(bool), Status200OK)]
        [FlexAudit(AuditArea.TIM, AuditAction.UPDATE)]
        public async Task<ActionResult<bool>> ModeAsync(Guid uniqueKey, [FromBody] ControlMPG mode)
        {
            // The tracking scope encloses the try block, so its exit entry is written after both
            // the success return and the error return.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The mode arrives as a ControlMPG value bound from the body and is passed
                    // through unchanged. Any range check on it is left to model validation and the
                    // store.
                    var result = await _store.ModeAsync(uniqueKey, mode);

                    // The store's boolean, true or false, is returned through CreateHttpResult,
                    // and only a thrown exception leads to the error branch.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The exception is logged before the response is built, so the failure is
                    // recorded even if building the localised message fails as well.
                    _logger.LogException(ex);

                    // The record type here is the monitor point group mode, not the group itself,
                    // so the message tells the user which change was not applied.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordNotUpdated, recordType => Localize.MonitorPointGroupMode, exception => ex]);
                }
            }
        }
    }
}
