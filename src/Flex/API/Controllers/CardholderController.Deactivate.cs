/*
 * Exposes two JSON endpoints on the cardholder controller. One deletes a stored entry, identified
 * by its description and category, through the entry store. The other deactivates the cardholder
 * named in the route through the cardholder store. Each wraps its work in a debug tracking scope
 * and turns the store's result into an HTTP response with CreateHttpResult. A failure in either
 * becomes a localized JSend error that names the action and the record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Flurl;
using Flurl.Http;
using Flex.API.DataObjects;
using Flex.API.DataObjects.MapperProfiles;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Extensions;
using Flex.API.Hubs.Clients;
using Flex.API.Stores;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.JSend.Mvc;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Flex.SignalR;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Gurock.SmartInspect;

namespace Flex.API.Controllers
{
    /// <summary>
    /// Provides the ability to maintain authenticatable cardholders.
    /// </summary>
    public partial class CardholderController : BroadcastController<ICardholderHubClient>
    {

        /// <summary>
        /// Deletes an existing saved DRARAVAN entry.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns>The deleted DRARAVAN entry</returns>
        [HttpDelete("cardholder/category")]
        [ConsumesJson]
        public async Task<ActionResult<DraravanEntry>> DeleteAsync([FromBody] EntryBody entry)
        {
            // The using block ends the tracking scope on both the normal return and the return
            // from the catch block.
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    // The entry is found by its description and category together, so both body
                    // fields must be filled for the lookup to match.
                    var draravanEntryResult = await _draravanEntryStore.DeleteAsync(entry.Description, entry.Category);

                    return CreateHttpResult(draravanEntryResult);
                }
                catch (Exception ex)
                {
                    // Any exception is caught here, not only failures in the store, and it is
                    // logged before the response is built.
                    _logger.LogException(ex);

                    // The message names the delete action, the description and category pair, and
                    // the exception.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.UnableToCompleteWithRecordTypeAndParam, x => Localize.Delete, x => new { entry.Description, entry.Category }, x => ex]);
                }
            }
        }



        /// <summary>
        /// Deactivate a cardholder and remove all cardholder accesslevels and group member records.
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        [HttpPost("cardholder/{uniqueKey:guid}/deactivate", Name = "CardholderDeactivate")]
        [FlexAudit(AuditArea.Cardholder, AuditAction.CardholderDeactivate)]
        [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnDeactivateCardholderAsync))]
        [ConsumesJson]
        public Task<IActionResult> DeactivateCardholderAsync(Guid uniqueKey, [FromBody][Required] DeactivateCardholder data)
        {
            // There is no local try/catch here; JSendAjaxResultAsync gets the work and a separate
            // lambda that builds the failure message.
            return JSendAjaxResultAsync(async () =>
            {
                using (_logger.TrackMethod(Level.Debug, this))
                {
                    // The route's guid constraint means only a well-formed key reaches this call.
                    var result = await _store.DeactivateCardholderAsync(uniqueKey, data);

                    return CreateHttpResult(result);
                }
            }, x => _liquidLocalizer[Localize.UnableToCompleteWithRecordTypeAndParam, x => Localize.Deactivate, x => new { Key = uniqueKey }, x => x]);
        }
    }
}
