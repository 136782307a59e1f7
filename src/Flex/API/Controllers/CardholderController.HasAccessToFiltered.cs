/*
 * Provides the cardholder endpoints for deleting a cardholder, reading a cardholder, reading its
 * current and deleted credentials, and listing the areas it has access to. Each action opens a
 * tracking scope on _logger and calls the shared _store. It turns the store result into a response
 * through CreateHttpResult, and on any exception it logs the error and returns a localized
 * internal server error. A delete that succeeds is also broadcast to connected hub clients. The
 * access listing runs a caller-supplied filter through IsSelfContainedExpression before joining it
 * to a fixed condition on the cardholder key.
 */
#pragma warning disable CS0472
using Flex.API.Converters;
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.Authorization;
using Flex.Common.Json;
using Flex.Common.Mvc;
using Flex.Common.Mvc.Pagination;
using Flex.Common.Stores;
using Flex.Liquid;
using Flex.Localization;
using Flex.Privileges.Handlers;
using Flex.Queries;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Flex.API.Controllers
{
    public partial class CardholderController : BroadcastController<ICardholderHubClient>
    {
        /// <summary>
        /// Delete an existing cardholder
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        [HttpDelete("cardholder/{uniqueKey}")]
        [ProducesResponseType(typeof(Cardholder), (int)HttpStatusCode.OK)]
        [ProducesErrorResponseType(typeof(ErrorResponse))]
        public async Task<ActionResult<Cardholder>> DeleteAsync(Guid uniqueKey)
        {
            // The tracker is disposed when the method returns, so the tracked span covers both the
            // store call and the catch path.
            using var tracker = _logger.TrackMethod(Level.Message, this, nameof(DeleteAsync));
            try
            {
                var result = await _store.DeleteAsync(uniqueKey);

                // Clients are notified only when the store reports success, so a failed or missing
                // delete broadcasts nothing; the store's return value is what they receive.
                if (result == StoreOperationResult.Success)
                    await NotifyAllAsync(p => p.OnCardholderAsync(NotificationState.Deleted, result.ReturnValue));

                // The store result, including a failure status, is mapped to the HTTP response
                // here.
                return CreateHttpResult(result, null);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // The localized message names the record type and carries the requested key and
                // the exception.
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ErrorWhile1, recordType => Localize.Cardholder, param => new { uniqueKey }, exception => ex]);
            }
        }

        /// <summary>
        /// Get an existing cardholder's input device credentials
        /// </summary>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey}/credential")]
        [ProducesResponseType(typeof(IEnumerable<Credential>), (int)HttpStatusCode.OK)]
        [ProducesErrorResponseType(typeof(ErrorResponse))]
        public async Task<ActionResult<IEnumerable<Credential>>> GetCredentialsAsync(Guid uniqueKey)
        {
            using var tracker = _logger.TrackMethod(Level.Message, this, nameof(GetCredentialsAsync));
            try
            {
                // The store looks up credentials by the cardholder key; not-found and error cases
                // come back in the result rather than as exceptions.
                var result = await _store.CredentialsAsync(uniqueKey);

                return CreateHttpResult(result, null);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ErrorWhile1, recordType => Localize.Credential, param => new { uniqueKey }, exception => ex]);
            }
        }
        /// <summary>
        /// Get an existing cardholder's deleted input device credentials
        /// </summary>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey}/credential/deleted")]
        [ProducesResponseType(typeof(IEnumerable<Credential>), (int)HttpStatusCode.OK)]
        [ProducesErrorResponseType(typeof(ErrorResponse))]
        public async Task<ActionResult<IEnumerable<Credential>>> GetDeletedCredentialsAsync(Guid uniqueKey)
        {
            using var tracker = _logger.TrackMethod(Level.Message, this, nameof(GetDeletedCredentialsAsync));
            try
            {
                // Same shape as GetCredentialsAsync, but reads the credentials the store keeps as
                // deleted.
                var result = await _store.DeletedCredentialsAsync(uniqueKey);

                return CreateHttpResult(result, null);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ErrorWhile1, recordType => Localize.Credential, param => new { uniqueKey }, exception => ex]);
            }
        }
        /// <summary>
        /// Get an existing cardholder
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey}")]
        [ProducesResponseType(typeof(Cardholder), (int)HttpStatusCode.OK)]
        [ProducesErrorResponseType(typeof(ErrorResponse))]
        public async Task<ActionResult<Cardholder>> GetAsync(Guid uniqueKey)
        {
            using var tracker = _logger.TrackMethod(Level.Message, this, nameof(GetAsync));
            try
            {
                var result = await _store.LookupAsync(uniqueKey);

                return CreateHttpResult(result, null);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ErrorWhile1, recordType => Localize.Cardholder, param => new { uniqueKey }, exception => ex]);
            }
        }
        /// <summary>
        /// Get areas that a cardholder has access to
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <param name="where"></param>
        /// <param name="orderBy"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey}/hasAccessTo")]
        [ProducesResponseType(typeof(IEnumerable<HasAccessTo>), (int)HttpStatusCode.OK)]
        [ProducesErrorResponseType(typeof(ErrorResponse))]
        public async Task<ActionResult<IEnumerable<HasAccessTo>>> GetHasAccessTo(Guid uniqueKey, string where, string orderBy, int? page = null, int pageSize = 10)
        {
            // Starts as an empty list so the unpaged branch has a value even before the store
            // call.
            IEnumerable<HasAccessTo> hasAccessTo = new List<HasAccessTo>();
            PagedResults<HasAccessTo> hasAccessToPage = null;
            // A zero or negative page size falls back to 10, e.g. pageSize=0 becomes 10.
            if (pageSize <= 0)
                pageSize = 10;
            // Paging applies only when page is supplied, so page=3 with pageSize=0 gives Page 3,
            // PageSize 10; with no page the whole list is returned and pageSize has no effect.
            PagingInfo pagingInfo = page != null ? new() { PageSize = pageSize, Page = (int)page } : null;
            if (!string.IsNullOrEmpty(where))
            {
                // The filter is wrapped in parentheses and ANDed with the key condition. An input
                // such as "a) OrElse (b" would close that wrapper early and let the OrElse term
                // match other cardholders' rows, so unbalanced input is refused.
                if (!IsSelfContainedExpression(where))
                    return BadRequest();
                where = $@"({where}) AndAlso Cardholder.UniqueKey = @0";
            }
            else
                where = "Cardholder.UniqueKey = @0";
            // Results are sorted by area name unless the caller gives an order.
            if (string.IsNullOrEmpty(orderBy))
                orderBy = "Area.Name";
            using var tracker = _logger.TrackMethod(Level.Message, this, nameof(GetHasAccessTo));
            try
            {
                // The key is passed as parameter @0 instead of being written into the filter text.
                if (pagingInfo == null)
                    hasAccessTo = await _store.HasAccessToAsync(where, new object[] { uniqueKey }, orderBy);
                else
                {
                    hasAccessToPage = await _store.HasAccessToAsync(
                        where,
                        new object[] { uniqueKey },
                        orderBy,
                        pagingInfo);
                }

                // Both branches go through the same StoreResult wrapper, so the response shape
                // differs only in whether paging data is present.
                return CreateHttpResult(new StoreResult<IEnumerable<HasAccessTo>>
                {
                    ReturnValue = pagingInfo == null ? hasAccessTo : hasAccessToPage
                }, null);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ErrorWhile1, recordType => Localize.Cardholder, param => new { uniqueKey }, exception => ex]);
            }
        }

        private static bool IsSelfContainedExpression(string expression)
        {
            // Counts the parentheses that are open outside quoted text.
            var depth = 0;
            char? quote = null;
            for (var i = 0; i < expression.Length; i++)
            {
                var c = expression[i];
                // Inside a quote, a backslash skips the next character, so an escaped quote does
                // not end the string and brackets inside quotes are ignored.
                if (quote != null)
                {
                    if (c == '\\')
                        i++;
                    else if (c == quote)
                        quote = null;
                }
                else if (c == '"' || c == '\'')
                    quote = c;
                else if (c == '(')
                    depth++;
                else if (c == ')' && --depth < 0)
                    return false;
            }
            // Input ending with an open parenthesis or an open quote is refused, e.g. "(a" leaves
            // depth 1 and "'a" leaves quote set.
            return depth == 0 && quote == null;
        }
    }
}
