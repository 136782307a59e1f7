/*
 * Exposes the settings store over HTTP under api/v2/settings, with reads of the global settings
 * (station null) or of one station's settings, and a post that updates them. Every store call is
 * made with the user id taken from the operator-rights store. Reads can be narrowed to chosen
 * fields through an expando projection, and they fall back to the full object when none of the
 * requested fields exist. Successful updates are broadcast to the settings hub clients. Each
 * action logs its exceptions and answers with a JSend internal-server-error carrying a localized
 * message built from its arguments.
 */
using Flex.API.DataObjects.Settings;
using Flex.API.Helpers.Settings;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.JSend.Mvc;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Threading.Tasks;

namespace Flex.API.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/settings")]
    [Produces("application/json")]
    [ValidateModel]
    public class SettingController : BroadcastController<ISettingsHubClient>
    {
        /// <summary>
        /// Per-controller logging session; the constructor forces its level to Message on every
        /// construction.
        /// </summary>
        private readonly ISession<SettingController> _logger;
        private readonly ISettingStore _store;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        /// <summary>
        /// Supplies the user id that is passed to every store call, so settings are resolved for
        /// that user.
        /// </summary>
        private readonly IOperatorRightsStore _operatorRights;

        public SettingController(ISession<SettingController> logger, ISettingStore store, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
        {
            _logger = logger;
            _logger.Level = Level.Message;
            _store = store;
            _liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
        }

        #region Global

        /// <summary>
        /// Get Global settings
        /// </summary>
        /// <param name="customSelect">value that defines selected fields to return. If it is empty - all fields will be returned.</param>
        [HttpGet("global")]
        [FlexAudit(AuditArea.Settings, AuditAction.View, true)]
        public async Task<ActionResult<Settings>> GlobalSettingsAsync([FromQuery] params string[] customSelect)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GlobalSettingsAsync)))
            {
                try
                {
                    // Passing null as the station asks the store for the global settings rather
                    // than a station's.
                    var result = await _store.SettingsAsync(null, _operatorRights.UserId);
                    // When no customSelect values are given in the query, the array is empty and
                    // the whole settings object is returned.
                    if (customSelect.Length > 0)
                    {
                        // Projects only the requested fields; for example,
                        // customSelect=a&customSelect=b asks for just those members. A null result
                        // is treated as "no such fields".
                        var expando = result.ReturnValue.ToExpandoObject(customSelect);
                        if (expando is not null)
                        {
                            return CreateHttpResult(new StoreResult<ExpandoObject>(StoreOperationResult.OK, expando));
                        }
                        else
                        {
                            // Unknown fields are not an error. The request falls through to the
                            // full settings response below.
                            _logger.LogWarning($"User requested fields: '{string.Join(", ", customSelect)}'. No such fields. Returning all settings.");
                        }
                    }
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The localized template receives the requested fields and the exception.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ExceptionDuringAction, recordType => Localize.SettingObject, param => new { customSelect }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Updates all specified settings
        /// </summary>
        /// <param name="settings">settings to update</param>
        /// <param name="station">if settings don't belong to any station in particular send empty value</param>
        /// <returns>updated settings</returns>
        [HttpPost]
        [FlexAudit(AuditArea.Global, AuditAction.Update, new Type[] { }, SaveAuditFieldsOnDeletes = false)]
        [ConsumesJson]
        public async Task<ActionResult<Settings>> PostAsync([FromBody, Required]Settings settings, string station = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(PostAsync)))
            {
                try
                {
                    // The pre-update snapshot is kept so that the re-read result can be prepared
                    // for serialization against it.
                    var existing = await _store.SettingsAsync(station, _operatorRights.UserId);
                    // The update's status decides below whether clients are notified and which
                    // status the response carries.
                    var updateResult = await _store.UpdateSettingsAsync(settings, station, _operatorRights.UserId);
                    // The settings are re-read after the update, even when it failed, so the
                    // response shows what the store now holds.
                    var result = await _store.SettingsAsync(station, _operatorRights.UserId);
                    // PrepareFlexJsonSerialize is given the pre-update values before the same
                    // object is broadcast and returned, so the read, update, read order must be
                    // kept.
                    result.ReturnValue.PrepareFlexJsonSerialize(existing.ReturnValue);
                    if (updateResult == StoreOperationResult.OK)
                    {
                        // Clients are told only when the update succeeded; a failed update
                        // returns its own status without a broadcast.
                        await NotifyAllAsync(p => p.OnSettingsAsync(NotificationState.Edited, result.ReturnValue));
                    }
                    else
                    {
                        // A failed update keeps the store's status and message but still returns
                        // the freshly read settings.
                        return CreateHttpResult(new StoreResult<Settings>(updateResult.Result, result.ReturnValue, updateResult.Message));
                    }
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // Both the posted settings and the station go into the localized error
                    // message.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ExceptionDuringAction, recordType => Localize.SettingObject, param => new { settings, station }, exception => ex]);
                }
            }
        }

        #endregion

        #region Station

        /// <summary>
        /// Get Station settings
        /// </summary>
        /// <param name="stationId">name of the station</param>
        /// <param name="customSelect">value that defines selected fields to return. If it is empty - all fields will be returned.</param>
        [HttpGet("station/{stationId}")]
        [FlexAudit(AuditArea.Settings, AuditAction.View, true)]
        public async Task<ActionResult<Settings>> StationSettingsAsync(string stationId, [FromQuery] params string[] customSelect)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(StationSettingsAsync)))
            {
                try
                {
                    // Follows the same flow as GlobalSettingsAsync, but the store is asked for the
                    // station named in the route.
                    var result = await _store.SettingsAsync(stationId, _operatorRights.UserId);
                    if (customSelect.Length > 0)
                    {
                        var expando = result.ReturnValue.ToExpandoObject(customSelect);
                        if (expando is not null)
                        {
                            // A successful projection is always reported as OK, whatever status
                            // the store returned for the read.
                            return CreateHttpResult(new StoreResult<ExpandoObject>(StoreOperationResult.OK, expando));
                        }
                        else
                        {
                            _logger.LogWarning($"User requested fields: '{string.Join(", ", customSelect)}'. No such fields. Returning all settings.");
                        }
                    }
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The route value is reported to the localizer under the name station.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ExceptionDuringAction, recordType => Localize.SettingObject, param => new { customSelect, station = stationId }, exception => ex]);
                }
            }
        }

        #endregion
    }
}
