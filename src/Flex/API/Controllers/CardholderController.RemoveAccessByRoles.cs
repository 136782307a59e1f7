/*
 * Removes access levels or access-group memberships from cardholders through HTTP DELETE
 * endpoints. Each endpoint opens a method-tracking scope, passes the keys to a store, and turns
 * the store result into an HTTP response with CreateHttpResult. The three access-level endpoints
 * use _store. When it reports Ok, they broadcast a Deleted access-level notification with the
 * result's return value to all hub clients before responding. The group endpoint uses _groupStore
 * and sends no notification. Exceptions are logged and answered with a localized JSend internal
 * server error.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using FluentValidation;

using Flex.API.DataObjects;
using Flex.API.Stores;
using Flex.API.Stores.v2;
using Flex.API.Utilities;
using Flex.API.Utilities.v2;
using FlexDAL = Flex.EntityFrameworkCore;

using Flex.Common;
using Flex.Common.Extensions;
using Flex.Common.JSend.Mvc;
using Flex.Common.Mvc;
using StorageStoreResult = Flex.Common.Stores.StoreResult<Flex.API.DataObjects.Storage>;
using StorageStoreListResult = Flex.Common.Stores.StoreResult<Flex.API.DataObjects.StorageWithCardholders>;
using DynamicResult = Flex.Common.Stores.DynamicResult;
using EnumExtensions = Flex.Common.Extensions.EnumExtensions;
using Flex.Common.SmartInspect.Extensions;
using Flex.Common.Stores;

using Flex.Localization;
using Flex.Liquid.Interfaces;
using Flex.Localization.Liquid;
using Flex.MapperProfiles;
using Flex.SignalR;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using Gurock.SmartInspect;
using Flex.Common.Mvc.Filters;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;

namespace Flex.API.Controllers
{
    public partial class CardholderController : BroadcastController<ICardholderHubClient>
    {
        #region Endpoints

        /// <summary>
        /// The route key picks the cardholder, and the body lists only the access level keys to
        /// remove.
        /// </summary>
        [HttpDelete("cardholders/{uniqueKey}/accessLevels")]
        [Authorize(Roles = Constants.Roles.AccessAdmin + "," + Constants.Roles.Cardholder + "," + Constants.Roles.Operator + "," + Constants.Roles.Viewer)]
        public async Task<ActionResult<bool>> RemoveAccessLevelsAsync(
            [FromRoute]Guid uniqueKey,
            [FromBody]List<Guid> accessLevelKeys)
        {
            // The using declaration keeps the tracking scope open until the method returns, so it
            // also covers the broadcast and the error path.
            using var _m = _logger.TrackMethod(
                level: Level.Message,
                context: this
            );

            try {
                var result = await _store.RemoveAccessLevelsAsync(uniqueKey, accessLevelKeys);
                // Clients hear only of removals the store reports as Ok. An exception thrown by
                // the broadcast is caught below and yields an error response even though the store
                // call has already run.
                if (result == StoreOperationResult.Ok)
                    await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));

                return this.CreateHttpResult(result);
            } catch (Exception ex) {
                _logger.LogException(ex);
                // The message parameters carry the cardholder key as personnelKey plus the
                // requested access level keys, so the error text can name what failed.
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.ErrorWhileProcessing, recordType => Localize.AccessLevel,
                                                param => new { personnelKey = uniqueKey, accessLevelKeys },
                                                exception => ex]
                );
            }
        }

        /// <summary>
        /// Clears access levels from every cardholder at once. Only AccessAdmin and Operator may
        /// call it, while the per-cardholder endpoints also admit Cardholder and Viewer.
        /// </summary>
        [HttpDelete("cardholders/allAccessLevels")]
        [Authorize(Roles = Constants.Roles.AccessAdmin + "," + Constants.Roles.Operator)]
        public async Task<ActionResult<bool>> RemoveAllAccessFromAllAsync()
        {
            using var _m = _logger.TrackMethod(
                level: Level.Message,
                context: this
            );

            try {
                var result = await _store.RemoveAllAccessFromAllAsync();
                if (result == StoreOperationResult.Ok)
                    await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));

                return this.CreateHttpResult(result);
            } catch (Exception ex) {
                _logger.LogException(ex);
                // No parameter object is passed because this call targets no single cardholder.
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.ErrorWhileProcessing, recordType => Localize.AccessLevel,
                                                exception => ex]
                );
            }
        }

        [HttpDelete("cardholders/{uniqueKey}/allAccessLevels")]
        [Authorize(Roles = Constants.Roles.AccessAdmin + "," + Constants.Roles.Cardholder + "," + Constants.Roles.Operator + "," + Constants.Roles.Viewer)]
        public async Task<ActionResult<bool>> RemoveAllAccessLevelsAsync([FromRoute]Guid uniqueKey)
        {
            using var _m = _logger.TrackMethod(
                level: Level.Message,
                context: this
            );

            try {
                var result = await _store.RemoveAllAccessLevelsAsync(uniqueKey);
                // The same Ok gate applies as in the list removal, and the payload is whatever the
                // store returned for this cardholder.
                if (result == StoreOperationResult.Ok)
                    await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));

                return this.CreateHttpResult(result);
            } catch (Exception ex) {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.ErrorWhileProcessing, recordType => Localize.AccessLevel,
                                                param => new { personnelKey = uniqueKey },
                                                exception => ex]
                );
            }
        }

        /// <summary>
        /// The group keys come from the body, and removeDefaultAccessLevels is false when the
        /// caller omits it and is handed unchanged to the group store.
        /// </summary>
        [HttpDelete("cardholders/{uniqueKey}/accessGroups")]
        [Authorize(Roles = Constants.Roles.AccessAdmin + "," + Constants.Roles.Cardholder + "," + Constants.Roles.Operator + "," + Constants.Roles.Viewer)]
        public async Task<ActionResult<GroupMember>> RemoveFromGroupsAsync(
            [FromRoute]Guid uniqueKey,
            [FromBody]Guid[] groupKeys,
            bool removeDefaultAccessLevels = false)
        {
            using var _m = _logger.TrackMethod(
                level: Level.Message,
                context: this
            );

            try {
                // Unlike the access-level endpoints, success here triggers no hub notification,
                // and the store result alone decides the response.
                var result = await _groupStore.RemoveFromGroups(uniqueKey, groupKeys, removeDefaultAccessLevels);
                return this.CreateHttpResult(result);
            } catch (Exception ex) {
                _logger.LogException(ex);
                // Uses the removing message rather than the processing one, with the cardholder
                // key and group keys as its parameters.
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.ErrorWhileRemoving, recordType => Localize.CardholderAccessGroupToken,
                                                param => new { uniqueKey, groupKeys },
                                                exception => ex]
                );
            }
        }
        #endregion
    }
}
