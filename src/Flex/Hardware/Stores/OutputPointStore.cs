using System;
using Flex.Common.Stores;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Flex.EntityFrameworkCore;
using CodexMicroORM.Core;
using MediatR;
using Gurock.SmartInspect;
using Microsoft.Extensions.Localization;
using Flex.Localization;
using Flex.Hardware.Messages;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Localization.Liquid;
using Flex.Authorization;
using Flex.Audit;

namespace Flex.Hardware.Stores;

/// <summary>
/// <see cref="OutputPointStore"/> implements the data access layer for <see cref="DataObjects.OutputPoint"/>.
/// </summary>
public class OutputPointStore : Abstraction.IOutputPointStore
{
    // store dependencies
    private readonly ISession<OutputPointStore> _logger;
    private readonly IMediator _mediator;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    // infrastructure services
    private readonly IFlexAudit _audit;
    private readonly IOperatorRightsStore _operatorRights;

    /// <summary>
    /// Creates a new instance of <see cref="OutputPointStore"/>.
    /// </summary>
    /// <param name="logger">an instance of <see cref="ISession"/>.</param>
    /// <param name="mediator">an instance of <see cref="IMediator"/>.</param>
    /// <param name="liquidLocalizer">an instance of <see cref="ILiquidStringLocalizer"/>.</param>
    /// <param name="audit">an instance of <see cref="IFlexAudit"/>.</param>
    /// <param name="operatorRights">an instance of <see cref="IOperatorRightsStore"/>.</param>
    public OutputPointStore(ISession<OutputPointStore> logger, IMediator mediator, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit, IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _mediator = mediator;
        _liquidLocalizer = liquidLocalizer;
        _audit = audit;
        _operatorRights = operatorRights;
    }

    /// <inheritdoc />
    public async Task<StoreResult<bool>> ModeAsync(Guid outputPointKey, ControlPointMode mode)
    {
        // Parameters are logged before the try block, so they are recorded even when publishing
        // fails.
        _logger.LogGuid(Level.Message, nameof(outputPointKey), outputPointKey);
        _logger.LogValue(Level.Message, nameof(mode), mode);

        // Every exception is converted into an Exception result here. Callers must check the
        // result status rather than catch anything.
        try
        {
            // Publish runs every registered handler for the message and only completes after all
            // of them have. The Ok result therefore means those handlers ran without throwing.
            await _mediator.Publish(new OutputPointMode { OutputPointKey = outputPointKey, Mode = mode });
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
