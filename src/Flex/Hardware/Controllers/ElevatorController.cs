using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;

using Gurock.SmartInspect;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.Controllers
{
    /// <summary>
    /// Controls system elevator.
    /// </summary>
    /// <seealso cref="IElevatorHubClient">Elevator SignalR Hub Client.</seealso>
    /// <seealso cref="BroadcastController{THubInterface}">Flex Broadcast Controller.</seealso>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class ElevatorController : BroadcastController<IElevatorHubClient>
    {
        #region Dependency Injection

        /// <summary>
        /// These dependencies are injected once per controller and never reassigned after
        /// construction.
        /// </summary>
        private readonly IElevatorStore _store;
        private readonly ISession<ElevatorController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        #endregion Dependency Injection

        /// <summary>
        /// Create an instance of the elevator controller.
        /// </summary>
        /// <param name="store">The elevator store.</param>
        /// <param name="logger">Controller logger.</param>
        /// <param name="liquidLocalizer">Localization (Liquid).</param>
        public ElevatorController(IElevatorStore store, ISession<ElevatorController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Called when a elevator door mode is to be changed, i.e. locked, unlocked or momentary unlocking.
        /// </summary>
        /// <param name="uniqueKey">The unique key of the elevator to change the door mode on.</param>
        /// <param name="mode">The desired door mode.</param>
        [HttpPost("elevator/{uniqueKey:guid}/mode")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.DeviceControl, AuditAction.Unlock)]
        public async Task<ActionResult<bool>> ModeAsync(Guid uniqueKey, [FromBody] DoorMode mode)
        {
            // The tracking scope is disposed on both the success and the exception path, because
            // the try/catch sits inside the using block.
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    // The store owns the hardware call. Its result, success or failure, is turned
                    // into the HTTP response by CreateHttpResult rather than thrown.
                    StoreResult<bool> result = await _store.ModeAsync(uniqueKey, mode);
                    return CreateHttpResult(result, null);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // Any exception from the store is caught here, so callers get a localized
                    // JSend 500 instead of an unhandled error. The message always names the
                    // elevator record type and carries the exception into the template.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareUpdateErrorRelay, recordType => Localize.GenericRecordTypeElevator, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Momentarily unlocks floor buttons on the elevator panel to the given floor numbers.
        /// </summary>
        /// <param name="uniqueKey">The unique key of the elevator which floors to unlock.</param>
        /// <param name="floors">The list of floors to unlock.</param>
        [HttpPost("elevator/{uniqueKey:guid}/momentaryunlockfloors")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.DeviceControl, AuditAction.Unlock)]
        [ConsumesJson]
        public async Task<ActionResult<bool>> MomentaryUnlockFloorsAsync(Guid uniqueKey, [FromBody] List<int> floors)
        {
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    // The floor list is passed through as given. Empty, duplicate or out-of-range
                    // floor numbers are not checked here and are left to the store.
                    StoreResult<bool> result = await _store.MomentaryUnlockFloorsAsync(uniqueKey, floors);
                    return CreateHttpResult(result, null);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // This uses the same error message as the door mode endpoint, so both failures
                    // read as an elevator relay update error.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.HardwareUpdateErrorRelay, recordType => Localize.GenericRecordTypeElevator, exception => ex]);
                }
            }
        }
    }
}
