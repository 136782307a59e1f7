/*
 * ASP.NET Core API controller that serves direct commands under api/v2/hardware: a count, a lookup
 * by key, a full list and an execute action. Each action opens a SmartInspect method-tracking
 * scope, hands the work to the injected store and turns the store's result into an HTTP response
 * with CreateHttpResult. Any exception is logged and returned as a JSend internal server error
 * with a localized message. Executing also pushes an update to hub clients through the base
 * BroadcastController's NotifyAllAsync, but only when the store reports success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.API.Hubs;
using Flex.Common.JSend.Mvc;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Privileges;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Common.Mvc;

namespace Flex.Hardware.Controllers
{
    /// <summary>
    /// Every route below is relative to api/v2/hardware, and the guid route constraints mean a key
    /// that is not a GUID never reaches the actions that take one.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class DirectCommandController
        : BroadcastController<IDirectCommandHubClient>
    {
        /// <summary>
        /// The only data source for the controller; all four actions read through it or execute
        /// through it.
        /// </summary>
        private readonly IDirectCommandStore _store;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Used both to open the per-action tracking scope and to log caught exceptions.
        /// </summary>
        private readonly ISession<DirectCommandController> _logger;

        /// <summary>
        /// Constructor to initialize a new Direct Command Controller for HTTP Web Requests.
        /// </summary>
        /// <param name="store">A store for loading or saving Direct Command data.</param>
        /// <param name="logger">The smart inspect logger.</param>
        public DirectCommandController(IDirectCommandStore store,
                                       ISession<DirectCommandController> logger,
                                       ILiquidStringLocalizer liquidLocalizer)
        {
            // The constructor performs no null checks, so the actions rely on dependency injection
            // to supply all three services.
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Get a count Direct Commands.
        /// </summary>
        /// <returns>JSend Formatted response containing the # of Direct Commands.</returns>
        [HttpGet("directcommands/count")]
        public async Task<ActionResult<int>> CountAsync()
        {
            // The using block disposes the tracking scope on both the success and the error return
            // paths.
            using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
            {
                try
                {
                    // The count the store returns is passed to CreateHttpResult unchanged.
                    var result = await _store.CountAsync();
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The error message carries only the record type and the exception, because
                    // this action has no key to report.
                    return JSendInternalServerError(ex,
                        _liquidLocalizer[Localize.ExceptionRecordTypeCount, recordType => Localize.DirectCommand, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Get Direct Command by key.
        /// </summary>
        /// <param name="uniqueKey">
        /// The unique key of the Direct Command to retrieve.
        /// </param>
        /// <returns>JSend Formatted response containing the Direct Command.</returns>
        [HttpGet("directcommand/{uniqueKey:guid}", Name = "DirectCommandLookup")]
        [FlexAudit(AuditArea.DirectCommand, AuditAction.Lookup, true)]
        public async Task<ActionResult<DirectCommand>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    var result = await _store.LookupAsync(uniqueKey);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The requested key is passed as a parameter to the message so that the
                    // failing lookup can be identified from the response.
                    return JSendInternalServerError(ex,
                        _liquidLocalizer[Localize.ExceptionRecordTypeSucceeded, recordType => Localize.DirectCommand, param => new {uniqueKey}, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Get all Direct Commands.
        /// </summary>
        /// <returns>JSend Formatted response containing Direct
        /// Commands.</returns>
        [HttpGet("directcommands", Name = "DirectCommands")]
        [FlexAudit(AuditArea.DirectCommand, AuditAction.Lookup, true)]
        public async Task<ActionResult<IEnumerable<DirectCommand>>> GetAllAsync()
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAllAsync)))
            {
                try
                {
                    var result = await _store.GetAll();
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // As with the count, no key is available here, so the message names only the
                    // record type and the exception.
                    return JSendInternalServerError(ex,
                        _liquidLocalizer[Localize.ExceptionRecordTypeSucceeded, recordType => Localize.DirectCommand, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Executes the Direct Command by key.
        /// </summary>
        /// <param name="uniqueKey">The unique key of the
        /// DirectCommand.</param>
        /// <remarks>JSend Formatted response containing success or failure.</remarks>
        [HttpPost("directcommand/{uniqueKey:guid}/execute")]
        [FlexAudit(AuditArea.DirectCommand, AuditAction.Execute)]
        public async Task<ActionResult<bool>> ExecuteAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(ExecuteAsync)))
            {
                try
                {
                    // The store result is compared with StoreOperationResult.Success and also
                    // carries ReturnValue, which becomes the notification payload.
                    var result = await _store.ExecuteAsync(uniqueKey);

                    // Hub clients receive an UPDATED notification only on success. The
                    // notification is awaited before the response is built, so an exception thrown
                    // while notifying falls into the catch below. The caller then gets a 500 error
                    // even though the store has already executed the command.
                    if (result == Common.Stores.StoreOperationResult.Success)
                        await NotifyAllAsync(p => p.OnDirectCommandAsync(NotificationState.UPDATED, result.ReturnValue));

                    // The response is built from the same store result whether or not a
                    // notification was sent.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // As in the lookup, the key is included in the message so that the failed
                    // execution can be traced.
                    return JSendInternalServerError(ex,
                        _liquidLocalizer[Localize.ExceptionRecordTypeSucceeded, recordType => Localize.DirectCommand, param => new {uniqueKey}, exception => ex]);
                }
            }
        }
    }
}
