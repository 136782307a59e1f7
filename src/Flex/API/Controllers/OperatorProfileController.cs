using System.ComponentModel.DataAnnotations;
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Mvc;
using Flex.Common.JSend.Mvc;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges.Enumerators;
using Flex.Privileges.Tree;
using Flex.SignalR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Gurock.SmartInspect;

namespace Flex.API.Controllers;

/// <summary>
/// Operator profile controller.
/// </summary>
[AutoAuthorize]
[ApiController]
[Route("api/v2")]
[Authorization.RequiresAdministratorLevel(AdminLevel.Administrator)]
[Produces("application/json")]
[ValidateModel]
public class OperatorProfileController : BroadcastController<IOperatorProfileHubClient>
{
    /// <summary>
    /// The SmartInspect logger.
    /// </summary>
    private readonly ISession<OperatorProfileController> _logger;

    /// <summary>
    /// The operator profile store.
    /// </summary>
    private readonly IOperatorProfileStore _store;

    /// <summary>
    /// The liquid string localizer.
    /// </summary>
    private readonly ILiquidStringLocalizer _liquidLocalizer;


    /// <summary>
    /// Initializes a new instance of the <see cref="OperatorProfileController"/> class.
    /// </summary>
    /// <param name="store">The reference to an operator profile store implementation.</param>
    /// <param name="logger">The <see cref="ISession{T}"/> instance.</param>
    /// <param name="liquidLocalizer">The liquid string localizer.</param>
    public OperatorProfileController(IOperatorProfileStore store, ISession<OperatorProfileController> logger, ILiquidStringLocalizer liquidLocalizer)
    {
        _store = store;
        _logger = logger;
        // This sets the level on the session object that was injected, so it applies wherever that
        // same session instance is used, not only inside this controller.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
    }

    #region Http Methods

    /// <summary>
    /// Gets the count of operator profiles.
    /// </summary>
    /// <param name="where">A filter to select which records to count.</param>
    /// <returns>The count of operator profiles in the database.</returns>
    [HttpGet("operatorprofiles/count")]
    public async Task<ActionResult<int>> CountAsync([FromQuery] string where = null)
    {
        // TrackMethod's result is disposed when the method returns, on both the success path and
        // the error path, so the method's exit is always logged.
        using var m = _logger.TrackMethod(Level.Message, this, nameof(CountAsync));

        try
        {
            var result = await this._store.CountAsync(where);
            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            // Every action follows the same pattern: log the full exception, then return a
            // localized JSend server error. The message is filled in with the record type and,
            // where there are any, the request's key values to help diagnosis.
            _logger.LogException(ex);
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_failed, recordType => Localize.Word_OperatorProfile, exception => ex]);
        }
    }

    /// <summary>
    /// Gets the number of members associated with the profile.
    /// </summary>
    /// <param name="profileName">Name of the profile.</param>
    /// <returns>The member count.</returns>
    [HttpGet("operatorprofile/{profileName}/membercount")]
    public async Task<ActionResult<int>> MemberCountAsync(string profileName)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(MemberCountAsync));

        try
        {
            var result = await this._store.MemberCountAsync(profileName);
            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // The lookup key is put into the localized message so the error says which profile
            // failed.
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_failed, recordType => Localize.Word_OperatorProfile, param => new { uniqueKey = profileName }, exception => ex]);
        }
    }

    /// <summary>
    /// Returns a default set of operator rights.
    /// </summary>
    /// <returns>A default set of operator rights.</returns>
    [HttpGet("operatorprofile/defaultrights")]
    public ActionResult<IEnumerable<OperatorRight>> DefaultRights()
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(DefaultRights));

        try
        {
            // Default rights and the rights tree are produced by the store without awaiting
            // anything, so these two actions run synchronously.
            var result = _store.DefaultRights();
            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_OperatorProfile, exception => ex]);
        }
    }


    /// <summary>
    /// Deletes the operator profile assocaited with the name as provided from the data repository.
    /// </summary>
    /// <param name="profileName">Name of the profile.</param>
    /// <returns>A HTTP value indicating success or failure.</returns>
    [HttpDelete("operatorprofile/{profileName}")]
    public async Task<ActionResult<OperatorProfile>> DeleteAsync(string profileName)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(DeleteAsync));

        try
        {
            var result = await _store.DeleteAsync(profileName);

            // Clients are told only about successful deletes. The record sent with the notice is
            // the one the store returned, not one looked up here.
            if (result == StoreOperationResult.Success)
            {
                await NotifyAllAsync(p => p.OnOperatorProfileAsync(NotificationState.Deleted, result.ReturnValue));
            }

            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_OperatorProfile, param => new { uniqueKey = profileName }, exception => ex]);
        }
    }

    /// <summary>
    /// Gets the operator profiles from the data repository subject to the query options specified.
    /// </summary>
    /// <param name="page">The page of records to retrieve. Should be null if paging not required.</param>
    /// <param name="pageSize">The number of records to retrieve per "page". Disregarded if not paging.</param>
    /// <param name="where">A filter by which to select records.</param>
    /// <param name="orderBy">The sort order by which to order records. If paging, a sort order is required.</param>
    /// <param name="excludeRights">whether or not to exclude the associated <see cref="OperatorRight"/> records from the result set. Default is false.</param>
    /// <returns>The collection of selected <see cref="OperatorProfile"/> records subject to the query options provided.</returns>
    [HttpGet("operatorprofiles", Name = "operatorProfileGetPaged")]
    [FlexAudit(AuditArea.Operators, AuditAction.Read, true)]

    public async Task<ActionResult<IEnumerable<OperatorProfile>>> GetAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10,
                                                                              [FromQuery] string where = null, [FromQuery] string orderBy = null, [FromQuery] bool excludeRights = false)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(GetAsync));

        try
        {
            var queryable = _store.GetAll(@where, orderBy, excludeRights);

            // Here page defaults to 1, so the full unpaged list is returned only when the client
            // explicitly sends an empty page value. This differs from MembersAsync, where leaving
            // page out already returns everything.
            if (page == null)
            {
                var list = await queryable.ToListAsync();
                return JSendOk(list);
            }

            // Paging needs a concrete page number, so reaching this line means page was supplied.
            // The link carries only the filter and sort order; CreatePagedResultsAsync is given
            // the page and page size separately to build each page's link.
            var paged = await CreatePagedResultsAsync(queryable, page.Value, pageSize,
                Url.Link("operatorProfileGetPaged", new { @where, orderBy }));

            return JSendPaged(paged);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // The query options are included so a failed page request can be traced to its exact
            // filter, sort order and page values.
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_OperatorProfile, param => new { page, pageSize, where, orderBy }, exception => ex]);
        }
    }


    /// <summary>
    /// Gets the operator profile associated with the name as provided from the data repository.
    /// </summary>
    /// <param name="profileName">Name of the profile.</param>
    /// <returns>The <see cref="OperatorProfile"/> record with a primary key (<c>Name</c>) equal to the value specified.</returns>
    [HttpGet("operatorprofile/{profileName}", Name = "operatorProfileGet")]
    [FlexAudit(AuditArea.Operators, AuditAction.Read, true)]
    public async Task<ActionResult<OperatorProfile>> GetAsync(string profileName)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(GetAsync));

        try
        {
            var result = await _store.LookupAsync(profileName);
            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_OperatorProfile, param => new { uniqueKey = profileName }, exception => ex]);
        }
    }

    /// <summary>
    /// Gets the operators associated with the profile from the data repository subject to the query options specified.
    /// </summary>
    /// <param name="profileName">The unique key by which to retrieve the records.</param>
    /// <param name="page">The page of records to retrieve. Should be null if paging not required.</param>
    /// <param name="pageSize">The number of records to retrieve per "page". Disregarded if not paging.</param>
    /// <param name="where">A filter by which to select records.</param>
    /// <param name="orderBy">The sort order by which to order records. If paging, a sort order is required.</param>
    /// <returns>The collection of selected <see cref="Operator"/> records subject to the query options provided.</returns>
    [HttpGet("operatorprofile/{profileName}/members", Name = "operatorProfileMembersGet")]
    [FlexAudit(AuditArea.Operators, AuditAction.Read, true)]
    public async Task<ActionResult<IEnumerable<Operator>>> MembersAsync(string profileName, [FromQuery] int? page = null, [FromQuery] int pageSize = 10,
                                                                        [FromQuery] string where = null, [FromQuery] string orderBy = null)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(MembersAsync));

        try
        {
            var queryable = _store.LookupMembers(profileName, @where, orderBy);

            // Here page defaults to null, so members come back unpaged unless a page is asked for.
            // The page size of 10 applies only once a page is given.
            if (page == null)
            {
                var list = await queryable.ToListAsync();
                return JSendOk(list);
            }

            // The profile name is part of the route, so it has to go into the link values with the
            // filter and sort order, or the generated page links could not resolve this route.
            var paged = await CreatePagedResultsAsync(queryable, page.Value, pageSize,
                Url.Link("operatorProfileMembersGet", new { profileName, @where, orderBy }));

            return JSendPaged(paged);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // This error names the operator record type rather than the profile, because the
            // records being fetched are the profile's members.
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_Operator, param => new { uniqueKey = profileName, page, pageSize, where, orderBy }, exception => ex]);
        }
    }

    /// <summary>
    /// Persists a new <see cref="OperatorProfile"/> record to the data repository.
    /// </summary>
    /// <param name="operatorProfile">The <see cref="OperatorProfile"/> record to be added to the data repository.</param>
    /// <returns>A HTTP value indicating success or failure.</returns>
    [HttpPost("operatorprofile", Name = "operatorProfilePost")]
    [FlexAudit(AuditArea.OperatorSecurity, AuditAction.Add)]
    [ConsumesJson]
    public async Task<ActionResult<OperatorProfile>> PostAsync([FromBody, Required] OperatorProfile operatorProfile)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(PostAsync));

        try
        {
            var result = await _store.InsertAsync(operatorProfile);

            // Any result other than success is returned at once, so no link is built and clients
            // are not told about a record that was never added.
            if (result != StoreOperationResult.Success)
                return CreateHttpResult(result);

            // The link is built from the stored record's name, not from the request body, so any
            // name the store sets on insert is what the link shows.
            var link = Url.Link("operatorProfileGet", new { profileName = result.ReturnValue.Name });

            // Clients are told only after the insert has succeeded. If the notification throws,
            // the catch below returns a server error even though the record has already been
            // stored.
            await NotifyAllAsync(p => p.OnOperatorProfileAsync(NotificationState.Added, result.ReturnValue));
            return CreateHttpResult(result, link);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // The whole submitted profile is passed to the message, so all of its fields can end
            // up in the error text.
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_OperatorProfile, param => new { operatorProfile }, exception => ex]);
        }
    }

    /// <summary>
    /// Updates an existing <see cref="OperatorProfile"/> record within the data repository.
    /// </summary>
    /// <param name="profileName">Name of the profile.</param>
    /// <param name="operatorProfile">The <see cref="OperatorProfile"/> record to be updated within the data repository.</param>
    /// <returns>A HTTP value indicating success or failure.</returns>
    [HttpPut("operatorprofile/{profileName}")]
    [FlexAudit(AuditArea.OperatorSecurity, AuditAction.Edit)]
    [ConsumesJson]
    public async Task<ActionResult<OperatorProfile>> PutAsync(string profileName, [FromBody, Required] OperatorProfile operatorProfile)
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(PutAsync));

        try
        {
            // The route name and the body are both passed to the store, so the store decides how a
            // difference between the route name and the body's name is handled.
            var result = await _store.UpdateAsync(profileName, operatorProfile);

            // As with delete, clients hear of an edit only on success, and they get the record
            // from the store, which may differ from the request body.
            if (result == StoreOperationResult.Success)
            {
                await NotifyAllAsync(p => p.OnOperatorProfileAsync(NotificationState.Edited, result.ReturnValue));
            }

            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.Word_OperatorProfile,  param => new { uniqueKey = profileName, operatorProfile }, exception => ex]);
        }
    }


    /// <summary>
    /// Gets a tree representation of the <see cref="OperatorRight">rights</see> available within the system, indicating those which are currently available.
    /// </summary>
    /// <returns>
    /// A tree representation of the <see cref="OperatorRight">rights</see> available
    /// within the system, indicating those which are currently available.
    /// </returns>
    [HttpGet("operatorprofile/tree")]
    [FlexAudit(AuditArea.OperatorSecurity, AuditAction.Read, true)]

    public ActionResult<TreeData> RightsTree()
    {
        using var m = _logger.TrackMethod(Level.Message, this, nameof(RightsTree));

        try
        {
            var result = _store.RightsTree();
            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // The rights tree is reported as a privilege set instead of an operator profile, since
            // it is not built from a single profile record.
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.Exception_Recordtype_by_param_failed, recordType => Localize.PrivilegeSet_Set, exception => ex]);
        }
    }

    #endregion HTTP Methods
}
