/*
 * Exposes four POST actions for Engage hardware, each a one-line call into the store wrapped by
 * Execute. Execute opens a tracking scope and turns the store's StoreResult<bool> into an HTTP
 * result. On any exception it logs the error and returns a JSend 500 with a localized message. The
 * door download passes the body text to the store unchanged, so checking which download was asked
 * for is left to the store.
 */
using System;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Hardware.Engage.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.Engage.Controllers
{
    /// <summary>
    /// The Engage doors' downloads and their gateways' firmware and site status, as the store sends
    /// them on the "engage-system" queue.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/engage")]
    [Produces("application/json")]
    [ValidateModel]
    public class EngageController : BaseController
    {
        private readonly IEngageStore _store;
        private readonly ISession<EngageController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public EngageController(IEngageStore store, ISession<EngageController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Downloads to the door what the body names: "all", "doorSettings", "credentials" or "timeSchedules".
        /// </summary>
        [HttpPost("door/{uniqueKey:guid}/download")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public Task<ActionResult<bool>> Download(Guid uniqueKey, [FromBody] string download) =>
            Execute(() => _store.Download(uniqueKey, download));

        /// <summary>
        /// Passes gateway true and lock false, so only the gateway's firmware is upgraded; the next
        /// action swaps the two flags.
        /// </summary>
        [HttpPost("gateway/{uniqueKey:guid}/updategatewayfirmware")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public Task<ActionResult<bool>> UpdateGatewayFirmware(Guid uniqueKey) =>
            Execute(() => _store.UpgradeFirmware(uniqueKey, true, false));

        [HttpPost("gateway/{uniqueKey:guid}/updatelockfirmware")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public Task<ActionResult<bool>> UpdateLockFirmware(Guid uniqueKey) =>
            Execute(() => _store.UpgradeFirmware(uniqueKey, false, true));

        [HttpPost("gateway/{uniqueKey:guid}/refreshsitestatus")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public Task<ActionResult<bool>> RefreshSiteStatus(Guid uniqueKey) =>
            Execute(() => _store.RefreshSiteStatus(uniqueKey));

        /// <summary>
        /// Taking a delegate instead of a Task means the store call starts inside the try, so an
        /// exception thrown before a Task exists is still caught and logged.
        /// </summary>
        private async Task<ActionResult<bool>> Execute(Func<Task<Common.Stores.StoreResult<bool>>> request)
        {
            // The using declaration ends the tracking scope when the method returns, on both the
            // success and the error path.
            using var method = _logger.TrackMethod(Level.Message, this);
            try
            {
                return CreateHttpResult(await request());
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // Every action shares this message with a generic record type, so the error text
                // does not say which command failed.
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }
    }
}
