using System;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using MediatR;
using Flex.Hardware.Messages;
using Gurock.SmartInspect;
using Microsoft.Extensions.Localization;
using Flex.Localization;
using Flex.Audit;
using CodexMicroORM.Core;
using Flex.Localization.Liquid;
using Flex.Authorization;

namespace Flex.Hardware.Stores;

/// <summary>
/// <see cref="InputPointStore"/> implements the data access layer for <see cref="DataObjects.InputPoint"/>.
/// </summary>
public class InputPointStore : Abstraction.IInputPointStore
{
    // infrastructure services
    private readonly IFlexAudit _audit;

    // store dependencies
    private readonly IOperatorRightsStore _operatorRights;
    private readonly IMediator _mediator;
    private readonly ISession<InputPointStore> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    /// <summary>
    /// Creates a new instance of <see cref="InputPointStore"/>.
    /// </summary>
    /// <param name="logger">an instance of <see cref="ISession"/>.</param>
    /// <param name="mediator">an instance of <see cref="IMediator"/>.</param>
    /// <param name="liquidLocalizer">an instance of <see cref="ILiquidStringLocalizer"/>.</param>
    /// <param name="audit">an instance of <see cref="IFlexAudit"/>.</param>
    /// <param name="operatorRights">an instance of <see cref="IOperatorRightsStore"/>.</param>
    public InputPointStore(ISession<InputPointStore> logger, IMediator mediator, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IOperatorRightsStore operatorRights)
    {
        _audit = audit;
        _operatorRights = operatorRights;
        _logger = logger;
        _mediator = mediator;
        _liquidLocalizer = liquidLocalizer;
    }

    /// <inheritdoc />
    public async Task<StoreResult<bool>> MaskAsync(Guid inputPointKey, bool mask)
    {
        // Parameters are logged before the try block, so they are recorded even when publishing
        // fails.
        _logger.LogGuid(Level.Message, nameof(inputPointKey), inputPointKey);
        _logger.LogValue(Level.Message, nameof(mask), mask);
        // Any exception thrown while publishing is caught here and returned as a result, so
        // callers never see it thrown.
        try
        {
            // Publish runs every registered handler for the message and only completes after all
            // of them have. The Ok result therefore means those handlers ran without throwing.
            await _mediator.Publish(new InputPointMask { InputPointKey = inputPointKey, Mask = mask });
            return new StoreResult<bool>(StoreOperationResult.Ok, true);
        }
        catch (Exception exception)
        {
            // The message is built from localized resources and the exception itself, and it is
            // both logged and returned to the caller.
            var message = _liquidLocalizer[Localize.StoreOperationException, operation => Localize.ActionExecute, exception => exception];
            _logger.LogException(message, exception);
            return new StoreResult<bool>(StoreOperationResult.Exception, message);
        }
    }
}
