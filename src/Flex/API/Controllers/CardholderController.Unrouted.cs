/*
 * Exposes cardholder operations as async controller actions. Each one forwards its inputs to the
 * shared _store, turns the store's operation result into an HTTP response with CreateHttpResult,
 * and on any exception logs it and answers with a localized JSend internal-server-error. The two
 * precision access-level actions also broadcast an access-level notification to every hub client,
 * but only after the store reports OK. Each action opens a method tracker from _logger in a using
 * declaration, so it is disposed when the action returns, whether it succeeds or fails.
 */
using Flex.API.Hubs.Clients;
using Flex.SignalR;
using Microsoft.AspNetCore.Authorization;
using Flex.API.Hubs;

namespace Flex.API.Controllers
{
    using Common.JSend.Mvc.ActionResults;
    using DataObjects;
    using GroupRules.Models.Dtos;
    using Core;
    using MediatR;
    using Microsoft.AspNetCore.Mvc;
    using PhysicalAccess.Models.Queries;
    using Gurock.SmartInspect;
    using Flex.Common.Stores;
    using Flex.Localization;

    [ApiController]
    [Route("api/v2")]
    [ValidateModel]
    [AutoAuthorize]
    public partial class CardholderController : BroadcastController<ICardholderHubClient>
    {
        /// <summary>
        /// Applies precision access levels for the given door keys and time schedule using a single
        /// uniqueKey. The error text reports that key under the name personnelKey.
        /// </summary>
        public async Task<ActionResult<bool>> ApplyPrecisionAccessLevelsAsync(
            Guid uniqueKey,
            List<Guid> doorKeys,
            int timeScheduleId)
        {
            using var tracker = _logger.TrackMethod();
            try
            {
                var result = await _store.ApplyPrecisionAccessLevelsAsync(uniqueKey, doorKeys, timeScheduleId);

                // Clients hear of the change only when the store returns OK, and they receive the
                // result's ReturnValue. If the broadcast throws, the catch below still returns a
                // server error, even though the store call has already completed.
                if (result == StoreOperationResult.OK)
                    await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Added, result.ReturnValue));

                return CreateHttpResult(result);
            }
            catch (Exception localException)
            {
                _logger.LogException(localException);

                // The request inputs are passed as an anonymous parameters object, together with
                // the record type and the exception, to build the localized error message.
                return JSendInternalServerError(localException, _liquidLocalizer[Localize.LOG_UPDATE_ERROR, recordType => Localize.CARDHOLDER,
                    param => new { personnelKey = uniqueKey, doorKeys, timeScheduleId }, exception => localException]);
            }
        }

        /// <summary>
        /// Takes no cardholder key and calls the store's to-all variant; the notification and error
        /// handling match the single-cardholder action.
        /// </summary>
        public async Task<ActionResult<bool>> ApplyPrecisionAccessLevelsToAllAsync(
            List<Guid> doorKeys,
            int timeScheduleId)
        {
            using var tracker = _logger.TrackMethod();
            try
            {
                var result = await _store.ApplyPrecisionAccessLevelsToAllAsync(doorKeys, timeScheduleId);

                if (result == StoreOperationResult.OK)
                    await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Added, result.ReturnValue));

                return CreateHttpResult(result);
            }
            catch (Exception localException)
            {
                _logger.LogException(localException);

                return JSendInternalServerError(localException, _liquidLocalizer[Localize.LOG_UPDATE_ERROR, recordType => Localize.CARDHOLDER,
                    param => new { doorKeys, timeScheduleId }, exception => localException]);
            }
        }

        /// <summary>
        /// The where string comes straight from the query string and is passed to the store
        /// unchanged, so this action does not check it for null or empty values.
        /// </summary>
        public async Task<ActionResult<int>> CountAsync([FromQuery] string where)
        {
            using var tracker = _logger.TrackMethod();
            try
            {
                var result = await _store.CountAsync(where);

                return CreateHttpResult(result);
            }
            catch (Exception localException)
            {
                _logger.LogException(localException);

                return JSendInternalServerError(localException, _liquidLocalizer[Localize.LOG_COUNT_ERROR, recordType => Localize.CARDHOLDER,
                    exception => localException]);
            }
        }
        public async Task<IActionResult> DeactivateCardholderAsync(Guid uniqueKey, DeactivateCardholder data)
        {
            using var tracker = _logger.TrackMethod();
            try
            {
                var result = await _store.DeactivateCardholderAsync(uniqueKey, data);

                return CreateHttpResult(result);
            }
            catch (Exception localException)
            {
                _logger.LogException(localException);

                // The parameters object is empty, so neither uniqueKey nor data appears in this
                // error message.
                return JSendInternalServerError(localException, _liquidLocalizer[Localize.LOG_UPDATE_ERROR, recordType => Localize.CARDHOLDER_DEACTIVATION,
                    param => new { }, exception => localException]);
            }
        }


        public async Task<ActionResult<Cardholder>> GetCardholderAsync(Guid uniqueKey)
        {
            using var tracker = _logger.TrackMethod();
            try
            {
                var result = await _store.GetCardholderAsync(uniqueKey);

                return CreateHttpResult(result);
            }
            catch (Exception localException)
            {
                _logger.LogException(localException);

                // Unlike the other actions, this one uses Localize.LOG as the message key and
                // passes the get-by-key error text in the record-type slot.
                return JSendInternalServerError(localException, _liquidLocalizer[Localize.LOG, recordType => Localize.FLEX_CARDHOLDER_GET_BY_KEY_ERROR,
                    param => new { uniqueKey }, exception => localException]);
            }
        }
    }
}
