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
using Flex.Audit.Data.Context;
using Flex.Audit.DataObjects;
using Flex.Authorization;
using Flex.Authorization.Attributes;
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
using Z.BulkOperations;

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
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    // The entry is identified by its description and category together; a missing
                    // entry comes back as a store result for CreateHttpResult to map, not as an
                    // exception.
                    var draravanEntryResult = await _draravanEntryStore.DeleteAsync(entry.Description, entry.Category);

                    return CreateHttpResult(draravanEntryResult);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // The description and category are put into the localized message so the
                    // failure log and response name the entry that could not be deleted.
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
            // Unlike the other actions, exception handling is left to JSendAjaxResultAsync; the
            // second lambda builds the localized failure message from the exception it receives.
            return JSendAjaxResultAsync(async () =>
            {
                using (_logger.TrackMethod(Level.Debug, this))
                {
                    // Clearing the cardholder's access levels and group memberships happens inside
                    // the store call; this action only maps the store result and sends no hub
                    // notification.
                    var result = await _cardholderStore.DeactivateCardholderAsync(uniqueKey, data);

                    return CreateHttpResult(result);
                }
            }, x => _liquidLocalizer[Localize.UnableToCompleteWithRecordTypeAndParam, x => Localize.Deactivate, x => new { Key = uniqueKey }, x => x]);
        }


        /// <summary>
        /// Adds the specified personnel to the specified groups.
        /// </summary>
        /// <param name="uniqueKey">The unique personnel key.</param>
        /// <param name="groupKeys">The unique group keys.</param>
        /// <param name="addDefaultAccessLevels">Adds default access levels (if any) when group is added.</param>
        /// <returns></returns>
        [HttpPost("cardholder/{uniqueKey:guid}/group/{groupKeys}", Name = "AddToGroups")]
        [FlexAudit(AuditArea.Cardholder, AuditAction.AddToGroup, true, typeof(CardholderPreprocess), nameof(CardholderPreprocess.OnCardholderGroupAsync))]
        [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnCardholderGroupAsync))]
        [Authorize(ItemType = "Cardholder", Attribute = "key", Privilege = Privilege.Edit)]
        [Authorize(PrivilegeName = "GroupMember", Type = SecurableType.SubRule, Privilege = Privilege.Edit)]
        public async Task<ActionResult<GroupMember>> AddToGroupsAsync(Guid uniqueKey, [FromRoute] Guid[] groupKeys, [FromQuery] bool addDefaultAccessLevels)
        {
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    // All group keys go to the store in one call, so any partial success or
                    // duplicate handling is decided there, not in this action.
                    StoreResult<GroupMember> result = await _groupStore.AddToGroups(uniqueKey, groupKeys, addDefaultAccessLevels);

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // The message records the add-default-access-levels flag as well as the keys,
                    // so a failure can be traced to the exact request.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.UnableToCompleteWithRecordTypeAndParam, x => Localize.AddRecord, x => new { Key = uniqueKey, Groups = groupKeys, addDefaultAccessLevels }, x => ex]);
                }
            }
        }


        /// <summary>
        /// Apply the specified access level groups to the specified cardholder key.
        /// </summary>
        /// <param name="uniqueKey">The personnel unique key.</param>
        /// <param name="accessLevelGroupKeys">The access level group unique keys.</param>
        /// <returns>A collection of cardholder objects.</returns>
        [HttpPost("cardholder/{uniqueKey:guid}/accesslevel/group/{accessLevelGroupKeys}", Name = "CardholderApplyAccessLevelGroups")]
        [FlexAudit(AuditArea.Cardholder, AuditAction.Save)]
        [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnCardholdersAccessLevelAsync))]
        public async Task<ActionResult<IEnumerable<Cardholder>>> ApplyAccessLevelGroupsAsync(Guid uniqueKey, [FromRoute] List<Guid> accessLevelGroupKeys)
        {
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    var result = await _store.ApplyAccessLevelGroupsAsync(uniqueKey, accessLevelGroupKeys);

                    // Clients are notified only on success, and before the HTTP result is built,
                    // so a failing notification throws into the catch below and the caller gets a
                    // 500 even though the access levels were already applied.
                    if (result == StoreOperationResult.Success)
                        await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Added, result.ReturnValue));

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // The failure message lists every requested access level group key because the
                    // whole set is applied in one store call.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.UnableToCompleteWithRecordTypeAndParam, x => Localize.ApplyAccessLevel, x => new { PersonnelKey = uniqueKey, AccessLevelGroupKeys = accessLevelGroupKeys }, x => ex]);
                }
            }
        }


        /// <summary>
        /// Removes the specified access levels from the specified cardholder.
        /// </summary>
        /// <param name="uniqueKey">The personnel unique key.</param>
        /// <param name="accessLevelKeys">The personnel access level unique keys.</param>
        /// <returns>The result of the operation.</returns>
        [HttpPost("cardholder/accesslevel/{accessLevelKeys}", Name = "CardholdersRemoveAccessLevels")]
        [ConsumesJson]
        [FlexAudit(AuditArea.Cardholder, AuditAction.Save)]
        [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnCardholdersAccessLevelAsync))]
        public async Task<ActionResult<bool>> RemoveAccessLevelsAsync(Guid uniqueKey, [FromRoute] List<Guid> accessLevelKeys)
        {
            using (_logger.TrackMethod(Level.Debug, this))
            {
                try
                {
                    // The personnel key is bound from the query string, because the route holds
                    // only the access level keys.
                    var result = await _store.RemoveAccessLevelsAsync(uniqueKey, accessLevelKeys);

                    // The removal is already stored when this runs; if broadcasting fails, the
                    // catch turns a completed removal into an error response, so callers cannot
                    // treat a 500 here as "nothing changed".
                    if (result == StoreOperationResult.Success)
                        await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Removed, result.ReturnValue));

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // Both the personnel key and every access level key go into the message, since
                    // the removal is attempted as one operation.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.UnableToCompleteWithRecordTypeAndParam, x => Localize.Remove, x => new { PersonnelKey = uniqueKey, AccessLevelKeys = accessLevelKeys }, x => ex]);
                }
            }
        }
    }
}
