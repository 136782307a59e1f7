using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;
using EntityFrameworkQueryableExtensions = Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;

namespace Flex.API.Controllers;

/// <summary>
/// Every action here catches its own exceptions, logs them and returns a localized JSend error.
/// Write actions broadcast to hub clients only after the store reports success.
/// </summary>
[AutoAuthorize]
[ApiController]
[Route("api/v2")]
[Produces("application/json")]
[ValidateModel]
public class CardholderGroupController : BroadcastController<ICardholderGroupsHubClient>
{
    private readonly ICardholderGroupsStore _store;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    private readonly ISession<CardholderGroupController> _logger;

    /// <summary>
    /// The cardholder group controller.
    /// </summary>
    /// <param name="store">
    /// The store.
    /// </param>
    /// <param name="logger">
    /// The logger.
    /// </param>
    /// <param name="liquidLocalizer">
    /// The liquid localizer.
    /// </param>
    public CardholderGroupController(
        ICardholderGroupsStore store,
        ISession<CardholderGroupController> logger,
        ILiquidStringLocalizer liquidLocalizer)
    {
        _store = store;
        _logger = logger;
        // The session level is set to Message, and every action tracks itself at that same level,
        // so the method-tracking entries are logged at this threshold.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
    }

    /// <summary>
    /// Gets the number of Cardholder groups that match the given criteria.
    /// </summary>
    /// <param name="where">
    /// Filter expression.
    /// </param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/groups/count")]
    public async Task<ActionResult<int>> CountAsync([FromQuery] string where = null)
    {
        // Each action runs inside a TrackMethod scope, so entry and exit are logged around the
        // whole body, including the error path.
        using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
        {
            try
            {
                var result = await _store.CountAsync(where);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                // The exception is logged before the response is built, so the log entry exists
                // even if building the localized message fails.
                _logger.LogException(ex);
                // Every failure is answered as an internal server error, whatever the exception
                // type. The message is rendered from a Liquid template that receives the record
                // type and the exception.
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetCountInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Returns the count for the group with the given unique key.
    /// </summary>
    /// <param name="uniqueKey">
    /// The unique key of the group
    /// </param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/group/{uniqueKey:guid}/count")]
    public async Task<ActionResult<int>> CountAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
        {
            try
            {
                var result = await _store.CountAsync(uniqueKey);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // The Liquid message also gets the unique key, so the rendered text can name the
                // group that failed.
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { uniqueKey },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Gets the Cardholder group with the matching unique identifier.
    /// </summary>
    /// <param name="uniqueKey">
    /// The Cardholder group's unique identifier.
    /// </param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/group/{uniqueKey:guid}", Name = "CardholderGroup")]
    [ProducesResponseType(typeof(CardholderGroup), StatusCodes.Status200OK)]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Show, forceHttpGetMinimalAudit: true)]
    public async Task<ActionResult<Cardholder>> GetAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
        {
            try
            {
                // What CreateHttpResult does with an empty result is decided by the base
                // controller and the store, not here.
                var result = await _store.GetAsync(uniqueKey);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        exception => ex]);
            }
        }
    }

    /// <summary>   
    /// Gets the personnel groups.
    /// </summary>
    [HttpGet("cardholder/groups")]
    [ProducesResponseType(typeof(Cardholder[]), StatusCodes.Status200OK)]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Show, forceHttpGetMinimalAudit: true)]
    public async Task<ActionResult<IEnumerable<Cardholder>>> GetAsync()
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
        {
            try
            {
                var result = await _store.GetAllAsync();
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Returns the effective access levels that have been granted to a default access level group.
    /// </summary>
    /// <param name="uniqueKey">The unique key of the default access level group.</param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/group/{uniqueKey:guid}/defaultaccesslevels")]
    [FlexAudit(AuditArea.DefaultCardholderAccessLevelGroup, AuditAction.Show, forceHttpGetMinimalAudit: true)]
    public async Task<ActionResult<IEnumerable<CredentialAccessLevel>>> DefaultAccessLevelsAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(DefaultAccessLevelsAsync)))
        {
            try
            {
                // Records are looked up by the key of the default access level group. Failures are
                // reported under the AccessLevels record type rather than CardholderGroup.
                var results = await _store.DefaultAccessLevelsAsync(uniqueKey);
                return CreateHttpResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.AccessLevels,
                        param => new { uniqueKey },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Returns the access level groups that have been granted to a default access level group.
    /// </summary>
    /// <param name="uniqueKey">The unique key of the default access level group.</param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/group/{uniqueKey:guid}/defaultaccesslevelgroups")]
    [FlexAudit(AuditArea.DefaultCardholderAccessLevelGroup, AuditAction.Show, forceHttpGetMinimalAudit: true)]
    public async Task<ActionResult<IEnumerable<AccessLevelGroup>>> DefaultAccessLevelGroupsAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(DefaultAccessLevelGroupsAsync)))
        {
            try
            {
                var results = await _store.DefaultAccessLevelGroupsAsync(uniqueKey);
                return CreateHttpResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.AccessLevelGroup,
                        param => new { uniqueKey },
                        exception => ex]);
            }
        }
    }

    /// <summary>   
    /// Adds access level groups that are assigned to all members of the Personnel Group.
    /// </summary>
    [HttpPost("cardholder/group/{uniqueKey:guid}/defaultaccesslevelgroups")]
    [FlexAudit(AuditArea.DefaultCardholderAccessLevelGroup, AuditAction.Create, forceHttpGetMinimalAudit: true)]
    [ConsumesJson]
    public async Task<ActionResult<IEnumerable<Guid>>> AddDefaultAccessLevelGroupsAsync(
        Guid uniqueKey,
        [FromBody] Guid[] accessLevelGroupIds)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(AddDefaultAccessLevelGroupsAsync)))
        {
            try
            {
                // Group keys arrive in the request body. Adding is audited as a Create in the
                // default access level group area, while the matching delete below has no audit
                // attribute.
                var results = await _store.AddToDefaultAccessLevelGroupsAsync(uniqueKey, accessLevelGroupIds);
                return CreateHttpResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.AccessLevelGroup,
                        param => new { uniqueKey },
                        exception => ex]);
            }
        }
    }

    /// <summary>   
    /// Deletes a collection of access level groups that have been assigned to all members of the Personnel Group.
    /// </summary>
    [HttpDelete("cardholder/group/{uniqueKey:guid}/defaultaccesslevelgroups")]
    [ConsumesJson]
    public async Task<ActionResult<IEnumerable<int>>> DeleteDefaultAccessLevelGroupsAsync(
        Guid uniqueKey,
        [FromBody] Guid[] accessLevelGroupIds)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(DeleteDefaultAccessLevelGroupsAsync)))
        {
            try
            {
                // Failures are reported with the same get-record message template as the add
                // action.
                var results = await _store.DeleteFromDefaultAccessLevelGroupsAsync(uniqueKey, accessLevelGroupIds);
                return CreateHttpResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.AccessLevelGroup,
                        param => new { uniqueKey = uniqueKey },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Gets the Personnel records for all the <see cref="Personnel"/> records in 
    /// the <see cref="PersonnelGroup"/>'s <see cref="PersonnelGroup.Members"/> collection.
    /// </summary>
    /// <param name="uniqueKey">The unique identifier for the <see cref="PersonnelGroup"/>.</param>
    /// <param name="page">The page number.</param>
    /// <param name="pageSize">The page size.</param>
    /// <param name="where">Filter to be applied.</param>
    /// <param name="orderBy">Sort expression.</param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/group/{uniqueKey:guid}/members", Name = "CardholderGroupMembersGet")]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Show, forceHttpGetMinimalAudit: true)]
    public async Task<ActionResult<IEnumerable<GroupMember>>> MembersAsync(
        Guid uniqueKey,
        [FromQuery] int? page = null,
        [FromQuery] int pageSize = 10,
        [FromQuery] string where = null,
        [FromQuery] string orderBy = null)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(MembersAsync)))
        {
            try
            {
                // Filtering and ordering are passed to the store as strings and applied there. The
                // query is not run until it is listed or paged below, so errors in those
                // expressions are raised inside the try and logged.
                var queryable = _store.Members(uniqueKey, where, orderBy);
                // A missing page returns every member of the filtered query as one unpaged list
                // and ignores pageSize. Any page value, including zero or a negative number, goes
                // to the paged branch instead.
                if (!page.HasValue)
                {
                    // Calls the EF Core ToListAsync through the alias declared in the using
                    // directives rather than as an extension method, which keeps the call tied to
                    // EF Core's implementation.
                    var results = await EntityFrameworkQueryableExtensions.ToListAsync(queryable);
                    return JSendOk(results);
                }
                else
                {
                    // The base link reuses this action's route name, "CardholderGroupMembersGet",
                    // along with the same uniqueKey, where and orderBy values, so any page links
                    // built from it keep the caller's filter and sort. Page and pageSize are left
                    // out of this base link.
                    var results = await CreatePagedResultsAsync(
                        queryable,
                        page.Value,
                        pageSize,
                        Url.Link("CardholderGroupMembersGet", new { uniqueKey, where, orderBy }));
                    return JSendPaged(results);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordsInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { uniqueKey, page, pageSize, where, orderBy },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Adds Members to the Cardholder group.
    /// </summary>
    /// <param name="uniqueKey">The Cardholder group's unique idenifier.</param>
    /// <param name="personnelIds">The unique ids for Personnel records which need
    /// to be linked to the Cardholder group in order to become its members.</param>
    /// <param name="addDefaultAccessLevels">
    ///     A flag indicating whether access levels from the default access level 
    ///     groups should also be added for the new members.
    /// </param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpPost("cardholder/group/{uniqueKey:guid}/members")]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Create)]
    [ConsumesJson]
    public async Task<ActionResult<IEnumerable<GroupMember>>> AddMembersAsync(
        Guid uniqueKey,
        [FromBody] Guid[] personnelIds,
        [FromQuery] bool addDefaultAccessLevels = true)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(AddMembersAsync)))
        {
            try
            {
                // The addDefaultAccessLevels flag defaults to true when the query string leaves it
                // out, so new members get the default access levels unless the caller opts out.
                var result = await _store.AddMembersAsync(uniqueKey, personnelIds, addDefaultAccessLevels);

                // Members are broadcast as Added only on success, and the broadcast runs before
                // the HTTP result is built. An exception thrown by NotifyAllAsync is caught below
                // and turns the response into an internal server error, even though the store has
                // already added the members.
                if (result == StoreOperationResult.Success)
                {
                    await NotifyAllAsync(p => p
                        .OnCardholderMemberAsync(NotificationState.Added, result.ReturnValue));
                }

                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordsInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { uniqueKey, personnelIds, addDefaultAccessLevels },
                        exception => ex]);
            }
        }
    }

    /// <summary>   
    /// Removes members from the Cardholder Group.
    /// </summary>
    /// <param name="uniqueKey">The Cardholder Group's unique idenifier.</param>
    /// <param name="personnelIds">The unique ids for Personnel records which need to removed from the Cardholder Group.</param>
    /// <param name="removeDefaultAccessLevels">
    /// A flag indicating whether access levels from the default access level groups 
    /// should also be removed from the removed members
    /// </param>
    [HttpDelete("cardholder/group/{uniqueKey:guid}/members")]
    [ConsumesJson]
    public async Task<ActionResult<IEnumerable<GroupMember>>> RemoveMembersAsync(
        Guid uniqueKey,
        [FromBody] Guid[] personnelIds,
        bool removeDefaultAccessLevels)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(RemoveMembersAsync)))
        {
            try
            {
                // removeDefaultAccessLevels has no default value and no source attribute, so it is
                // bound by the framework's default rules for simple types.
                var result = await _store.RemoveMembersAsync(uniqueKey, personnelIds, removeDefaultAccessLevels);
                // Same ordering as AddMembersAsync: the Deleted broadcast is awaited before the
                // response, so a failing notification reports an error to the caller although the
                // members were already removed.
                if (result == StoreOperationResult.Success)
                {
                    await NotifyAllAsync(p => p
                        .OnCardholderMemberAsync(NotificationState.Deleted, result.ReturnValue));
                }

                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordsInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { uniqueKey, personnelIds },
                        exception => ex]);
            }
        }
    }


    /// <summary>
    /// Applies access levels to the personnel group and updates assigned personnel if allowed by the "People follow Group" setting.
    /// </summary>
    /// <param name="uniqueKey">The personnel group's unique identifier.</param>
    /// <param name="accessLevelKeys">The unique identifiers of the access levels to apply to the personnel group.</param>
    [HttpPut("cardholder/group/{uniqueKey:guid}/accesslevels", Name = "ApplyAccessLevelsToPersonnelGroup")]
    [FlexAudit(AuditArea.DefaultCardholderAccessLevelGroup, AuditAction.Create)]
    [Preprocess(Rule = typeof(PersonnelGroupPreprocess), Method = nameof(PersonnelGroupPreprocess.OnApplyAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyAccessLevelsAsync(
        Guid uniqueKey,
        [FromBody][Required] List<Guid> accessLevelKeys)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(ApplyAccessLevelsAsync)))
        {
            try
            {
                var result = await _store.ApplyAccessLevelsAsync(uniqueKey, accessLevelKeys);

                // Listeners receive the store's ReturnValue as an Added access-level change only
                // when the store succeeds. As in the other write actions, a notification failure
                // after a successful store call surfaces as a server error.
                if (result == StoreOperationResult.Success)
                {
                    await NotifyAllAsync(p => p
                        .OnCardholderGroupAccessLevelAsync(NotificationState.Added, result.ReturnValue));
                }

                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { groupKey = uniqueKey, accessLevelKeys },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Applies precision access levels to the personnel group and updates assigned personnel if allowed by the "People follow Group" setting.
    /// </summary>
    /// <param name="uniqueKey">The access level group's unique identifier.</param>
    /// <param name="doorKeys">The unique identifiers of the doors in the precision access levels.</param>
    /// <param name="timeScheduleId">The time schedule identifier</param>
    [HttpPut("cardholder/group/{uniqueKey:guid}/accesslevels/precision", Name = "ApplyPrecisionAccessLevelsToPersonnelGroup")]
    [FlexAudit(AuditArea.DefaultCardholderAccessLevelGroup, AuditAction.Create)]
    [Preprocess(Rule = typeof(PersonnelGroupPreprocess), Method = nameof(PersonnelGroupPreprocess.OnApplyPrecisionAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyPrecisionAccessLevelsAsync(
        Guid uniqueKey,
        [FromBody][Required] List<Guid> doorKeys,
        int timeScheduleId)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(ApplyPrecisionAccessLevelsAsync)))
        {
            try
            {
                // timeScheduleId is passed straight to the store and is not range-checked here.
                // Any checks run in the store or in the preprocess rule attached to this action.
                var result = await _store.ApplyPrecisionAccessLevelsAsync(uniqueKey, doorKeys, timeScheduleId);

                if (result == StoreOperationResult.Success)
                {
                    await NotifyAllAsync(p => p
                        .OnCardholderGroupAccessLevelAsync(NotificationState.Added, result.ReturnValue));
                }

                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { groupKey = uniqueKey, doors = doorKeys, timeScheduleId = timeScheduleId },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Removes the access levels assigned directly to the personnel group.  This will remove the
    /// access from any personnel that has the access exclusively through this group.
    /// </summary>
    /// <param name="uniqueKey">The personnel group's unique identifier.</param>
    [HttpDelete("cardholder/group/{uniqueKey:guid}/removeallaccesslevels", Name = "RemoveAllAccessLevelsFromPersonnelGroup")]
    [Preprocess(Rule = typeof(PersonnelGroupPreprocess), Method = nameof(PersonnelGroupPreprocess.OnRemoveAllAccess))]
    public async Task<ActionResult<bool>> RemoveAllAccessLevelsAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(RemoveAllAccessLevelsAsync)))
        {
            try
            {
                // This action takes no body, and every access level directly on the group is
                // removed in a single store call.
                var results = await _store.RemoveAllAccessLevelsAsync(uniqueKey);

                // This action compares results.Result with Success, while the other write actions
                // compare the whole store result with StoreOperationResult.Success. Either way,
                // listeners are told only after the store reports success, so nothing is broadcast
                // for a removal that did not happen.
                if (results.Result == StoreOperationResult.Success)
                {
                    await NotifyAllAsync(p => p.OnCardholderGroupAccessLevelAsync(NotificationState.Deleted, results.ReturnValue));
                }

                return CreateHttpResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { groupKey = uniqueKey },
                        exception => ex]);
            }
        }
    }


    /// <summary>
    /// Applies access level groups to the peronnel group and updates assigned personnel if allowed by the "People follow Group" setting.
    /// </summary>
    /// <param name="uniqueKey">The personnel group's unique identifier.</param>
    /// <param name="accessLevelGroupKeys">The unique identifiers of the access level groups to apply to the personnel group.</param>
    [HttpPut("cardholder/group/{uniqueKey:guid}/accesslevels/groups", Name = "ApplyAccessLevelsGroupsToPersonnelGroup")]
    [FlexAudit(AuditArea.DefaultCardholderAccessLevelGroup, AuditAction.Create)]
    [Preprocess(Rule = typeof(PersonnelGroupPreprocess), Method = nameof(PersonnelGroupPreprocess.OnApplyAccessLevelGroups))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyAccessLevelGroupsAsync(
        Guid uniqueKey,
        [FromBody][Required] List<Guid> accessLevelGroupKeys)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(ApplyAccessLevelGroupsAsync)))
        {
            try
            {
                // Keys are required by the Required attribute on the body, so model validation
                // rejects a missing list before this call. An empty list still reaches the store.
                var result = await _store.ApplyAccessLevelGroupsAsync(uniqueKey, accessLevelGroupKeys);

                if (result == StoreOperationResult.Success)
                {
                    await NotifyAllAsync(p => p
                        .OnCardholderGroupAccessLevelAsync(NotificationState.Added, result.ReturnValue));
                }

                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { groupKey = uniqueKey, accessLevelGroupKeys },
                        exception => ex]);
            }
        }
    }

    /// <summary>   
    /// Creates a Cardholder group.
    /// </summary>
    /// <param name="cardholderGroup">Cardholder group to create.</param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpPost("cardholder/group", Name = "CardholderGroupPost")]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Create, typeof(AuditTypePair<Group, CardholderGroup>))]
    [ConsumesJson]
    public async Task<ActionResult<CardholderGroup>> PostAsync(
        [FromBody][Required] CardholderGroup cardholderGroup)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(PostAsync)))
        {
            try
            {
                // The audit attribute pairs Group with CardholderGroup, so the audit trail records
                // both types.
                var result = await _store.InsertAsync(cardholderGroup);
                if (result != StoreOperationResult.Success)
                {
                    return CreateHttpResult(result);
                }

                // Builds the location from the route named "CardholderGroup", which is the
                // single-group GET in this controller. Renaming that route or its uniqueKey
                // parameter would break the link handed back after a successful insert.
                var location = Url.Link("CardholderGroup", new { uniqueKey = result.ReturnValue.UniqueKey });
                return CreateHttpResult(result, location);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { personnelGroup = cardholderGroup },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Updates an existing Cardholder group with the matching identifier.
    /// </summary>
    /// <param name="uniqueKey">The unique key of the group to update.</param>
    /// <param name="cardholderGroup">The updated Cardholder group data.</param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpPut("cardholder/group/{uniqueKey:guid}", Name = "CardholderGroupUpdate")]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Update, typeof(AuditTypePair<Group, CardholderGroup>))]
    [ConsumesJson]
    public async Task<ActionResult<CardholderGroup>> PutAsync(
        Guid uniqueKey,
        [FromBody][Required] CardholderGroup cardholderGroup)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(PutAsync)))
        {
            try
            {
                // The uniqueKey in the route and any key carried in the body are both handed to
                // the store. The store decides what happens when they differ.
                var result = await _store.UpdateAsync(uniqueKey, cardholderGroup);

                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { uniqueKey, personnelGroup = cardholderGroup },
                        exception => ex]);
            }
        }
    }

    /// <summary>
    /// Gets the default access level groups of the groups the cardholder is a member of.
    /// </summary>
    /// <param name="uniqueKey">
    /// The cardholder's unique identifier.
    /// </param>
    /// <returns>
    /// A <see cref="Task"/> representing the asynchronous operation.
    /// </returns>
    [HttpGet("cardholder/{uniqueKey:guid}/memberOfDefaultAccessLevelGroups", Name = "DefaultAccessLevelGroupsMemberOf")]
    [ProducesResponseType(typeof(Dictionary<Guid, IEnumerable<AccessLevelGroup>>), StatusCodes.Status200OK)]
    [FlexAudit(AuditArea.CardholderGroup, AuditAction.Show, forceHttpGetMinimalAudit: true)]
    public async Task<ActionResult<Cardholder>> GetDefaultAccessLevelGroupsMemberOf(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, nameof(GetDefaultAccessLevelGroupsMemberOf)))
        {
            try
            {
                // The route is under the cardholder rather than the group, so uniqueKey is the
                // cardholder's key. The response type attribute declares a dictionary from Guid to
                // access level groups.
                var result = await _store.DefaultAccessLevelGroupsMemberOfAsync(uniqueKey);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    message: _liquidLocalizer[
                        Localize.JSendGetRecordInternalServerErrorMessage,
                        recordType => Localize.CardholderGroup,
                        param => new { uniqueKey },
                        exception => ex]);
            }
        }
    }
}
