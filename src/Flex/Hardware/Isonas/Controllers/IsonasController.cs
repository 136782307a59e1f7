using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.Isonas.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Authorization;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.AspNetCore.Mvc.Controllers;

using Gurock.SmartInspect;

namespace Flex.Hardware.Isonas.Controllers
{
    /// <summary>
    /// Controller for ST3 and OD2 Isonas hardware
    /// </summary>
    /// <inheritdoc/>
    [AutoAuthorizeAttribute]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class IsonasController : BaseController
    {
        /// <summary>
        /// Every action delegates to this store; the controller only adds logging, auditing and the
        /// HTTP result mapping.
        /// </summary>
        private readonly IIsonasStore _store;
        private readonly ISession<IsonasController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <inheritdoc/>
        public IsonasController(IIsonasStore store, ISession<IsonasController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // The level is set on the injected session itself, so every TrackMethod at
            // Level.Message below is recorded regardless of the session's prior level.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Upgrades the controller firmware for the given reader (by DoorUniqueKey). Controller will go offline for a few minutes while upgrading and then come back online.
        /// </summary>
        /// <param name="uniqueKey">The unique id of the door to upgrade</param>
        /// <returns>a true or false</returns>
        [HttpPost($"hardware/isonas/door/{{{nameof(uniqueKey)}:guid}}/updatefirmware")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public async Task<ActionResult<bool>> UpgradeFirmware(Guid uniqueKey)
        {
            // The tracking scope is disposed when the method returns, including after the catch
            // block builds its error result, so entry and exit are always paired in the log.
            using var method = _logger.TrackMethod(Level.Message, this, nameof(UpgradeFirmware));
            try
            {
                // The route constraint ":guid" means a malformed key never reaches this call; the
                // request falls through to no matching route instead.
                var response = await _store.UpgradeFirmware(uniqueKey);
                return CreateHttpResult(response);
            }
            catch (Exception ex)
            {
                // Exceptions are logged here and converted to a JSend 500 response, so nothing
                // propagates to the framework's own error handling.
                _logger.LogException(ex);
                // Every action reuses the "retrieving record" message even for updates; changing
                // the localization key here changes the error text for all six endpoints.
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }

        /// <summary>
        /// Decommission or recommission a door.
        /// </summary>
        /// <param name="uniqueKey">The unique id of the door to decommission or recommission</param>
        /// <param name="decommission">Set to true to decommission the isonas door.</param>
        /// <returns>a true or false</returns>
        [HttpPost($"hardware/isonas/door/{{{nameof(uniqueKey)}:guid}}/decommission")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public async Task<ActionResult<bool>> Decommission(Guid uniqueKey, [FromBody] bool decommission)
        {
            using var method = _logger.TrackMethod(Level.Message, this, nameof(Decommission));
            try
            {
                // The flag comes from the JSON body as a bare boolean: true decommissions, false
                // recommissions. A missing or non-boolean body fails model validation before this
                // line is reached.
                var response = await _store.DecommissionDoor(uniqueKey, decommission);
                return CreateHttpResult(response);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }

        /// <summary>
        /// Restarts the controller for the specified door by DoorUniqueKey.
        /// </summary>
        /// <param name="uniqueKey">The unique id of the door to remote reboot</param>
        /// <returns>a true or false</returns>
        [HttpPost($"hardware/isonas/door/{{{nameof(uniqueKey)}:guid}}/reboot")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public async Task<ActionResult<bool>> Reboot(Guid uniqueKey)
        {
            using var method = _logger.TrackMethod(Level.Message, this, nameof(Reboot));
            try
            {
                var response = await _store.Reboot(uniqueKey);
                return CreateHttpResult(response);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }
        /// <summary>
        /// Confirms that the controller is online and available
        /// </summary>
        /// <param name="uniqueKey">The unique id of the door to confirm</param>
        /// <returns>a true or false</returns>
        [HttpPost($"hardware/isonas/door/{{{nameof(uniqueKey)}:guid}}/confirm")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public async Task<ActionResult<bool>> Confirm(Guid uniqueKey)
        {
            using var method = _logger.TrackMethod(Level.Message, this, nameof(Confirm));
            try
            {
                var response = await _store.Confirm(uniqueKey);
                return CreateHttpResult(response);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }

        /// <summary>
        /// Requests an audit from the controller
        /// </summary>
        /// <param name="uniqueKey">The unique id of the door to retrieve the audit from</param>
        /// <returns>a true or false</returns>
        [HttpPost($"hardware/isonas/door/{{{nameof(uniqueKey)}:guid}}/audit")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public async Task<ActionResult<bool>> Audit(Guid uniqueKey)
        {
            using var method = _logger.TrackMethod(Level.Message, this, nameof(Audit));
            try
            {
                var response = await _store.Audit(uniqueKey);
                return CreateHttpResult(response);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }


        /// <summary>
        /// Sends the online status to the server.
        /// </summary>
        /// <returns>a true or false</returns>
        [HttpPost("hardware/isonas/status")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.HardwareControllers, AuditAction.Update)]
        public ActionResult<bool> SendOnlineStatus()
        {
            using var method = _logger.TrackMethod(Level.Message, this, nameof(SendOnlineStatus));
            try
            {
                // Unlike the other actions this store call is synchronous, so the action is not
                // async and the exception handler sees failures directly rather than through an
                // awaited task.
                var response = _store.SendOnlineStatus();
                return CreateHttpResult(response);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.Error_InternalServerErrorWhileRetrievingRecord, recordType => Localize.RecordType, exception => ex]);
            }
        }
    }
}
