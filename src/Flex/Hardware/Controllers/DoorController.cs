/*
 * Exposes door hardware commands as HTTP POST endpoints: masking the forced and held alarms,
 * setting a door mode, setting an override mode with a duration, and a momentary unlock. Each
 * action passes the route key and request body to the injected door store and turns the store's
 * result into a response through CreateHttpResult. If any exception is thrown, the action logs it
 * and returns a JSend internal server error whose localized message names the door record type and
 * the exception. Each action runs inside a method-tracking scope from the logger, and the three
 * injected dependencies are the only state the actions share.
 */
using Flex.API.Enumerations;
using Flex.Audit;
using Flex.Common;
using Flex.Common.JSend.Mvc;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Flex.Common.Mvc;

namespace Flex.Hardware.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action, and the route prefix joins each action's
    /// template, so the forced mask endpoint is api/v2/hardware/door/{uniqueKey}/mask/forced.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class DoorController : BroadcastController<IDoorHubClient>
    {
        /// <summary>
        /// Every action sends its command through this store, and no action keeps any hardware
        /// state of its own.
        /// </summary>
        private readonly IDoorStore _store;

        private readonly ISession<DoorController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public DoorController(IDoorStore store, ISession<DoorController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// The guid constraint means a request whose key is not a GUID does not match this route.
        /// The bool body is passed to the store unchanged as the mask flag.
        /// </summary>
        [HttpPost("door/{uniqueKey:guid}/mask/forced")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Command)]
        public async Task<ActionResult<bool>> MaskForceAsync(Guid uniqueKey, [FromBody] bool mask)
        {
            // The tracking scope encloses the whole try/catch, so both the success path and the
            // error path are logged inside it.
            using (_logger.TrackMethod(Level.Message, this, nameof(MaskForceAsync)))
            {
                try
                {
                    // This is the same store call as in MaskHeldAsync; only the DoorAlarm value
                    // differs.
                    var result = await _store.MaskAsync(uniqueKey, DoorAlarm.Forced, mask);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The localized template gets Door for recordType and the caught exception for
                    // exception, and the exception is also passed to the JSend error helper.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareCommandFailedException, recordType => Localize.Door, exception => ex]);
                }
            }
        }

        [HttpPost("door/{uniqueKey:guid}/mask/held")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Command)]
        public async Task<ActionResult<bool>> MaskHeldAsync(Guid uniqueKey, [FromBody] bool mask)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(MaskHeldAsync)))
            {
                try
                {
                    // This call is identical to the forced variant except that it passes
                    // DoorAlarm.Held.
                    var result = await _store.MaskAsync(uniqueKey, DoorAlarm.Held, mask);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareCommandFailedException, recordType => Localize.Door, exception => ex]);
                }
            }
        }

        [HttpPost("door/{uniqueKey:guid}/mode")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Command)]
        public async Task<ActionResult<bool>> ModeAsync(Guid uniqueKey, [FromBody] string mode)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(ModeAsync)))
            {
                try
                {
                    // The raw mode string from the body goes to the store as it is. The last
                    // argument is 0, whereas OverrideModeAsync passes a caller-supplied duration
                    // there.
                    var result = await _store.ModeAsync(uniqueKey, CommandCode.DoorMode, mode, 0);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareCommandFailedException, recordType => Localize.Door, exception => ex]);
                }
            }
        }

        [HttpPost("door/{uniqueKey:guid}/overridemode")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Command)]
        [ConsumesJson]
        public async Task<ActionResult<bool>> OverrideModeAsync(Guid uniqueKey, [FromBody] OverrideModeOptions options)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(OverrideModeAsync)))
            {
                try
                {
                    // The enum is converted to its lower-cased member name, so both mode endpoints
                    // hand ModeAsync a string.
                    var mode = options.DoorMode.ToString().ToLower();

                    // This reuses ModeAsync, with the DoorOverrideMode command code in place of
                    // DoorMode and options.Duration as the last argument.
                    var result = await _store.ModeAsync(uniqueKey, CommandCode.DoorOverrideMode, mode, options.Duration);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareCommandFailedException, recordType => Localize.Door, exception => ex]);
                }
            }
        }

        /// <summary>
        /// This action has no request body; the route key is its only input.
        /// </summary>
        [HttpPost]
        [Route("door/{uniqueKey:guid}/momentaryunlock")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Command)]
        public async Task<ActionResult<bool>> MomentaryUnlockAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(MomentaryUnlockAsync)))
            {
                try
                {
                    var result = await _store.MomentaryUnlockAsync(uniqueKey);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareCommandFailedException, recordType => Localize.Door, exception => ex]);
                }
            }
        }
    }
}
