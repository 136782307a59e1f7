/*
 * Serves read-only GET endpoints that return data linked to one cardholder, picked by its
 * uniqueKey. The two list endpoints get a query from the store, filtered by where and sorted by
 * orderBy, and return either all of it or one page of it. The membership and photo endpoints await
 * a finished result from the store and hand it to CreateHttpResult. Every action logs any
 * exception and returns an internal server error whose localized message includes the request's
 * own parameters.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Flex.API.DataObjects;
using Flex.API.Hubs.Clients;
using Flex.Common.JSend.Mvc;
using Gurock.SmartInspect;
using Flex.Localization;
using Flex.SignalR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

#nullable enable

namespace Flex.API.Controllers {

    public partial class CardholderController : BroadcastController<ICardholderHubClient> {

        #region Methods

        /// <summary>
        /// Returns the resources the cardholder has access to. It is unpaged when page is absent
        /// and paged otherwise.
        /// </summary>
        [HttpGet]
        [Route("cardholder/resource", Name = "CardholderHasAccessTo")]
        public async Task<ActionResult<IEnumerable<HasAccessTo>>> InfoReadyHasAccessToAsync(Guid uniqueKey, int? page, int pageSize, string? where, string? orderBy) {
            // Because this is a using declaration, the tracking scope stays open until the method
            // returns, including the error path.
            using var track = _logger.TrackMethod(Level.Message, this, nameof(InfoReadyHasAccessToAsync));
            try {
                var query = _store.HasAccessTo(uniqueKey, where, orderBy);
                // With no page, every matching row comes back in one response and pageSize is
                // ignored.
                if (page is null)
                    return JSendOk(await query.ToListAsync());
                // The name must match this action's Route Name, or Url.Link finds no route. The
                // link carries only where and orderBy, so the same filter and sort reach the
                // paging step, while page and pageSize are passed to it separately.
                var link = Url.Link("CardholderHasAccessTo", new { where, orderBy })!;
                return JSendPaged(await CreatePagedResultsAsync(query, page.Value, pageSize, link));
            } catch (Exception ex) {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.RetrieveFailed, recordType => Localize.Cardholder, param => new { page, pageSize, where, orderBy }, exception => ex]);
            }
        }

        /// <summary>
        /// Works like the resource endpoint. Only the store query and the route name differ.
        /// </summary>
        [HttpGet]
        [Route("cardholder/trace", Name = "CardholderTraceHistory")]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey, int? page, int pageSize, string? where, string? orderBy) {
            using var track = _logger.TrackMethod(Level.Message, this, nameof(InfoReadyTraceHistoryAsync));
            try {
                var query = _store.TraceHistory(uniqueKey, where, orderBy);
                if (page is null)
                    return JSendOk(await query.ToListAsync());
                var link = Url.Link("CardholderTraceHistory", new { where, orderBy })!;
                return JSendPaged(await CreatePagedResultsAsync(query, page.Value, pageSize, link));
            } catch (Exception ex) {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.RetrieveFailed, recordType => Localize.Cardholder, param => new { page, pageSize, where, orderBy }, exception => ex]);
            }
        }

        /// <summary>
        /// Takes no paging, filter or ordering; the store returns the cardholder's groups directly.
        /// </summary>
        [HttpGet]
        [Route("cardholder")]
        public async Task<ActionResult<IEnumerable<CardholderGroup>>> MemberOfAsync(Guid uniqueKey) {
            using var track = _logger.TrackMethod(Level.Message, this, nameof(MemberOfAsync));
            try {
                var result = await _store.MemberOfAsync(uniqueKey);
                return CreateHttpResult(result);
            } catch (Exception ex) {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.RetrieveFailed, recordType => Localize.CardholderGroup, param => new { uniqueKey }, exception => ex]);
            }
        }

        [HttpGet]
        [Route("cardholder/photo")]
        public async Task<ActionResult<IEnumerable<Photo>>> PhotosAsync(Guid uniqueKey) {
            using var track = _logger.TrackMethod(Level.Message, this, nameof(PhotosAsync));
            try {
                // The controller's URL helper is handed to the store together with the key.
                var result = await _store.PhotosAsync(uniqueKey, Url);
                return CreateHttpResult(result);
            } catch (Exception ex) {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.RetrieveFailed, recordType => Localize.Photo, param => new { uniqueKey }, exception => ex]);
            }
        }

        #endregion
    }
}
