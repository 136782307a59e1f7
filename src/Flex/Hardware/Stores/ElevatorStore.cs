/*
 * Sends elevator commands as MediatR notifications, following a log-inputs, publish-one-message,
 * return-StoreResult pattern. Success means only that Publish returned without throwing. Any
 * exception is caught, turned into a localized message, logged with the exception and returned as
 * an Error result, and no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Authorization;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.Messages;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;

namespace Flex.Hardware.Stores
{
    public class ElevatorStore : IElevatorStore
    {
        private readonly ISession<ElevatorStore> _logger;
        private readonly IMediator _mediator;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IFlexAudit _audit;
        private readonly IOperatorRightsStore _operatorRights;

        public ElevatorStore(ISession<ElevatorStore> logger, IMediator mediator, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IOperatorRightsStore operatorRights)
        {
            _logger = logger;
            _mediator = mediator;
            _liquidLocalizer = liquidLocalizer;
            _audit = audit;
            _operatorRights = operatorRights;
        }

        #region IElevatorStore

        /// <summary>
        /// The enumeration is fully qualified because the Messages namespace, which is also
        /// imported here, declares its own DoorMode type, and the bare name would be ambiguous.
        /// </summary>
        public async Task<Common.Stores.StoreResult<bool>> ModeAsync(Guid elevatorKey, DataObjects.Enumerations.DoorMode mode)
        {
            _logger.LogGuid(Level.Message, nameof(elevatorKey), elevatorKey);
            _logger.LogValue(Level.Message, nameof(mode), mode);

            try
            {
                await _mediator.Publish(new ElevatorMode
                {
                    ElevatorKey = elevatorKey,
                    Mode = mode
                });

                return new Common.Stores.StoreResult<bool>(Common.Stores.StoreOperationResult.Success, true);
            }
            catch (Exception ex)
            {
                // Returning the localized text instead of rethrowing keeps every failure inside
                // the StoreResult, so callers check the operation result rather than catching
                // exceptions.
                var errorMessage = _liquidLocalizer[Localize.OperationCouldNotBeCompleted, operation => Localize.ModeHasBeenSet, exception => ex].Value;
                _logger.LogException(errorMessage, ex);

                return new Common.Stores.StoreResult<bool>(Common.Stores.StoreOperationResult.Error, errorMessage);
            }
        }

        /// <summary>
        /// The floor list is logged as a collection and assigned to the message as the same
        /// reference, without copying; the store does not check it for null, empty or duplicate
        /// entries.
        /// </summary>
        public async Task<Common.Stores.StoreResult<bool>> MomentaryUnlockFloorsAsync(Guid elevatorKey, List<int> floors)
        {
            _logger.LogGuid(Level.Message, nameof(elevatorKey), elevatorKey);
            _logger.LogCollection(Level.Message, nameof(floors), floors);

            try
            {
                await _mediator.Publish(new MomentaryUnlockFloors
                {
                    ElevatorKey = elevatorKey,
                    Floors = floors
                });

                return new Common.Stores.StoreResult<bool>(Common.Stores.StoreOperationResult.Success, true);
            }
            catch (Exception ex)
            {
                var errorMessage = _liquidLocalizer[Localize.OperationCouldNotBeCompleted, operation => Localize.ModeHasBeenSet, exception => ex].Value;
                _logger.LogException(errorMessage, ex);

                return new Common.Stores.StoreResult<bool>(Common.Stores.StoreOperationResult.Error, errorMessage);
            }
        }

        #endregion
    }
}
