/*
 * Turns door commands into MediatR notifications. Each public method logs its inputs, publishes
 * one message describing the command, and wraps the outcome in a StoreResult so that exceptions
 * never escape to the caller. A call reports Success as soon as Publish returns, which means only
 * that the notification handlers ran without throwing, not that the door has changed state. On any
 * exception the method builds localized error text, logs it with the exception and returns an
 * Error result carrying that same text. The methods keep no mutable state between calls, so they
 * can be called in any order.
 */
using System;
using System.Threading.Tasks;
using Flex.API.Enumerations;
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
    /// <summary>
    /// Implements the <see cref="IDoorStore"/>.
    /// </summary>
    public class DoorStore : IDoorStore
    {
        private readonly IFlexAudit _audit;
        private readonly ISession<DoorStore> _logger;
        private readonly IMediator _mediator;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IOperatorRightsStore _operatorRights;

        /// <summary>
        /// Creates an instance of the <see cref="DoorStore"/>.
        /// </summary>
        public DoorStore(ISession<DoorStore> logger, IMediator mediator, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IOperatorRightsStore operatorRights)
        {
            _audit = audit;
            _logger = logger;
            _mediator = mediator;
            _liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
        }

        #region IDoorStore

        /// <summary>
        /// Publishes a DoorMask for the given alarm with the mask flag passed through unchanged;
        /// only the key and alarm are logged, not the mask value.
        /// </summary>
        public async Task<Common.Stores.StoreResult<bool>> MaskAsync(Guid doorKey, DoorAlarm alarm, bool mask)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            _logger.LogValue(Level.Message, nameof(alarm), alarm);

            try
            {
                // Awaiting Publish lets a handler exception reach the catch below, so it becomes
                // an Error result instead of a faulted task.
                await _mediator.Publish(new DoorMask
                {
                    DoorKey = doorKey,
                    Alarm = alarm,
                    Mask = mask
                });

                return new Common.Stores.StoreResult<bool>(Common.Stores.StoreOperationResult.Success, true);
            }
            catch (Exception ex)
            {
                // The liquid indexer renders the localized template with the exception bound as a
                // value, and the same string is both logged and returned, so the caller and the
                // log show identical text.
                var errorMessage = _liquidLocalizer[Localize.OperationCouldNotBeCompleted, operation => Localize.ModeHasBeenSet, exception => ex].Value;
                _logger.LogException(errorMessage, ex);

                return new Common.Stores.StoreResult<bool>(Common.Stores.StoreOperationResult.Error, errorMessage);
            }
        }

        /// <summary>
        /// The duration defaults to 0 when omitted and is forwarded unchanged with the command
        /// code; only the key and mode are logged.
        /// </summary>
        public async Task<Common.Stores.StoreResult<bool>> ModeAsync(Guid doorKey, CommandCode commandCode, string mode, int duration = 0)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);
            _logger.LogValue(Level.Message, nameof(mode), mode);

            try
            {
                await _mediator.Publish(new Messages.DoorMode
                {
                    DoorKey = doorKey,
                    Mode = mode,
                    CommandCode = commandCode,
                    Duration = duration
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

        /// <summary>
        /// Publishes a message that carries only the door key, with no mode or duration attached.
        /// </summary>
        public async Task<Common.Stores.StoreResult<bool>> MomentaryUnlockAsync(Guid doorKey)
        {
            _logger.LogGuid(Level.Message, nameof(doorKey), doorKey);

            try
            {
                await _mediator.Publish(new MomentaryUnlockDoor
                {
                    DoorKey = doorKey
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
