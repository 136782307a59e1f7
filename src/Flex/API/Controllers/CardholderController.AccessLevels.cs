/*
 * Exposes the cardholder endpoints for trace history, access levels, precision access, access
 * level groups, use limits and the title, department, site and location lookups, plus an endpoint
 * that inserts a category entry. Each action opens a debug tracking scope on _logger and makes one
 * call to a store: _store for cardholder data, _draravanEntryStore for lookup entries.
 * CreateHttpResult turns store results into responses, and JSendPaged wraps paged queries built by
 * CreatePagedResultsAsync. In actions with a try block, an exception is logged and returned as a
 * JSend internal server error carrying a localized message. The Preprocess and FlexAudit
 * attributes tie each route to a CardholderPreprocess method and an audit area and action.
 */
using Flex.API.DataObjects;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;


namespace Flex.API.Controllers;

/// <summary>
/// Access levels, use limits and the lookup lists of the cardholders; the class attributes,
/// fields and constructor are in CardholderController.cs.
/// </summary>
public partial class CardholderController : BroadcastController<ICardholderHubClient>
{

    /// <summary>
    /// Reads the trace history of one cardholder, with optional where and orderBy query text passed
    /// on to the store. The route Name is reused below to build page links, so it must stay in step
    /// with the Url.Link call.
    /// </summary>
    [HttpGet("cardholder/{uniqueKey:guid}/infoready/tracehistory", Name = "CardholderTraceHistory")]
    [FlexAudit(AuditArea.TraceHistory, AuditAction.Read)]
    public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
    {
        // The tracking scope wraps the whole action, including the catch, so error paths are also
        // inside the debug trace.
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // The store returns a query rather than rows, so no data is read until it is
                // listed or paged below.
                var query = _store.TraceHistory(uniqueKey,where,orderBy);

                // A request with an explicit empty page value binds page to null. That returns
                // every matching row in one response, with no paging and no link. When page is
                // omitted, its default of 1 applies and the first page is paged.
                if(page == null)
                {
                    List<TraceHistory> results = await query.ToListAsync();
                    return JSendOk(results);
                }
                else 
                {
                    // The link carries only where and orderBy as route values, so a page URL
                    // repeats the same filter and sort. Example: page=2, pageSize=10, where=X
                    // gives a link with where=X, and CreatePagedResultsAsync adds the paging to
                    // it.
                    string pageUrl = Url.Link("CardholderTraceHistory", new { where, orderBy });

                    // page.Value cannot throw here because the null case returned above.
                    PagedResults<TraceHistory> pagedResults = await CreatePagedResultsAsync(query, page.Value, pageSize, pageUrl);

                    return JSendPaged<TraceHistory>(pagedResults);
                }

            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // The localized message receives the record type text, the paging and filter
                // arguments and the exception, so the error response can report which request
                // failed.
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Trace History", param => new { page, pageSize, where, orderBy }, exception => ex]);
            }
        }
    }

    /// <summary>
    /// Returns a map from a key to CredentialAccessLevelDetails for one cardholder, after the
    /// OnGetAccessLevels preprocess rule has run.
    /// </summary>
    [HttpGet("cardholder/{uniqueKey:guid}/accesslevels", Name = "GetAccessLevelsPersonnel")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.List)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnGetAccessLevels))]
    public async Task<ActionResult<Dictionary<Guid, CredentialAccessLevelDetails>>> GetAccessLevelsAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                var storeResult = await _store.GetAccessLevelsAsync(uniqueKey);

                // CreateHttpResult decides the HTTP status from the store result, so not-found and
                // validation outcomes come from the store and not from this action.
                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => Localize.Cardholder, exception => ex]);
            }
        }
    }

    /// <summary>
    /// Bulk form of the access level PUT. It takes a BulkAccessLevels body instead of a plain key
    /// list and has its own preprocess rule, OnApplyBulkAccessLevels.
    /// </summary>
    [HttpPut("cardholder/{uniqueKey:guid}/accesslevels/bulk", Name = "ApplyCardAccessLevelsPersonnel")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.Create)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnApplyBulkAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyBulkAccessLevelsAsync(Guid uniqueKey, [FromBody][Required] BulkAccessLevels bulkAccessLevels)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // This calls the same store method name as the plain PUT, passing the body's
                // AccessLevels. Which overload runs therefore depends on that property's type.
                var storeResult = await _store.ApplyAccessLevelsAsync(uniqueKey, bulkAccessLevels.AccessLevels);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access levels", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Applies a list of access level keys to one cardholder. The [Required] body means model
    /// validation rejects a request with no list before the store is called.
    /// </summary>
    [HttpPut("cardholder/{uniqueKey:guid}/accesslevels", Name = "ApplyAccessLevelsPersonnel")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.Create)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnApplyAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyAccessLevelsAsync(Guid uniqueKey, [FromBody][Required] List<Guid> accessLevelKeys)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // The error path uses the same record type text as the bulk form, so the two PUTs
                // cannot be told apart by message alone.
                var storeResult = await _store.ApplyAccessLevelsAsync(uniqueKey, accessLevelKeys);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access levels", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Grants one cardholder precision access to the given doors under one time schedule. The door
    /// keys come from the body. timeScheduleId carries no binding attribute, so MVC binds it by its
    /// default rules for simple types, not from the body.
    /// </summary>
    [HttpPut("cardholder/{uniqueKey:guid}/accesslevels/precision", Name = "ApplyPrecisionAccessLevelsPersonnel")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.Create)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnApplyPrecisionAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid uniqueKey, [FromBody][Required] List<Guid> doorKeys, int timeScheduleId)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // One schedule id applies to every door in the list. Doors that need different
                // schedules need separate requests.
                var storeResult = await _store.ApplyPrecisionAccessLevelsAsync(uniqueKey, doorKeys, timeScheduleId);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "PrecisionAccess Levels", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Applies access levels to every cardholder at once, so the route has no cardholder key and
    /// uses the plural "cardholders" path.
    /// </summary>
    [HttpPut("cardholders/accesslevels", Name = "CardholderApplyAccessLevelsToAll")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.Create)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnApplyAccessLevelsToAll))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyAccessLevelsToAllAsync([FromBody][Required] List<Guid> accessLevelKeys)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // The scope of "all" is decided inside the store call; this action passes only the
                // keys.
                var storeResult = await _store.ApplyAccessLevelsToAllAsync(accessLevelKeys);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access level", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Cardholder-wide form of the precision PUT: the same door list and schedule id are handed to
    /// the store with no cardholder key.
    /// </summary>
    [HttpPut("cardholders/accesslevels/precision", Name = "ApplyPrecisionAccessLevelsToAllPersonnel")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.Create)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnApplyPrecisionAccessLevelsToAll))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> ApplyPrecisionAccessLevelsToAllAsync([FromBody][Required] List<Guid> doorKeys, int timeScheduleId)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                var storeResult = await _store.ApplyPrecisionAccessLevelsToAllAsync(doorKeys, timeScheduleId);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "PrecisionAccess Levels", exception => ex]);
            }
        }
    }



    /// <summary>
    /// Removes the listed access levels from one cardholder. The delete takes a JSON body, so a
    /// client must send a body with the DELETE request. This route carries a Preprocess rule but no
    /// FlexAudit attribute.
    /// </summary>
    [HttpDelete("cardholder/{uniqueKey:guid}/accesslevels", Name = "RemoveAccessLevelsPersonnel")]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnRemoveAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> RemoveAccessLevelsAsync(Guid uniqueKey, [FromBody][Required] List<Guid> accessLevelKeys)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // The store gets both the cardholder key and the exact list, so only those levels
                // are named for removal.
                var storeResult = await _store.RemoveAccessLevelsAsync(uniqueKey, accessLevelKeys);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access level", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Removes precision access for the listed doors. No time schedule is passed, so removal is
    /// matched by cardholder and door key only.
    /// </summary>
    [HttpDelete("cardholder/{uniqueKey:guid}/accesslevels/precision", Name = "RemovePrecisionAccessLevelsPersonnel")]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnRemovePrecisionAccessLevels))]
    [ConsumesJson]
    public async Task<ActionResult<bool>> RemovePrecisionAccessLevelsAsync(Guid uniqueKey, [FromBody][Required] List<Guid> doorKeys)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                var storeResult = await _store.RemovePrecisionAccessLevelsAsync(uniqueKey, doorKeys);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder precision access level", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Removes every access level from one cardholder. There is no body, so this action has no
    /// ConsumesJson attribute.
    /// </summary>
    [HttpDelete("cardholder/{uniqueKey:guid}/accesslevels/all", Name = "RemoveAllAccessPersonnel")]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnRemoveAllAccessLevels))]
    public async Task<ActionResult<bool>> RemoveAllAccessLevelsAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // The "all" segment in the route is what separates this action from the keyed
                // DELETE on the same base path.
                var storeResult = await _store.RemoveAllAccessLevelsAsync(uniqueKey);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access level", exception => ex]);
            }
        }
    }


    /// <summary>
    /// Clears access from every cardholder. Only the route and the logging scope wrap the store
    /// call: there is no Preprocess rule, audit attribute, body or key.
    /// </summary>
    [HttpDelete("cardholders/accesslevels", Name = "RemoveAllAccessFromAllPersonnel")]
    public async Task<ActionResult<bool>> RemoveAllAccessFromAllAsync()
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // The store call takes no argument, so its effect covers every cardholder the
                // store holds.
                var storeResult = await _store.RemoveAllAccessFromAllAsync();

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access level", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Applies access level groups to one cardholder. The declared result is a sequence of
    /// Cardholder, unlike the bool results of the other apply actions.
    /// </summary>
    [HttpPut("cardholder/{uniqueKey:guid}/accesslevels/groups", Name = "ApplyAccessLevelGroupsPersonnel")]
    [FlexAudit(AuditArea.CardholderGroupMember, AuditAction.Create)]
    [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnApplyAccessLevelGroups))]
    [ConsumesJson]
    public async Task<ActionResult<IEnumerable<Cardholder>>> ApplyAccessLevelGroupsAsync(Guid uniqueKey, [FromBody][Required] List<Guid> accessLevelGroupKeys)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // Group keys go straight to the store, which resolves groups into access levels.
                var storeResult = await _store.ApplyAccessLevelGroupsAsync(uniqueKey, accessLevelGroupKeys);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder access level group", exception => ex]);
            }
        }
    }

    /// <summary>
    /// Sets a use limit for one cardholder. It is a POST, unlike the PUTs above, and it is audited
    /// under the Cardholder area rather than CardholderGroupMember.
    /// </summary>
    [HttpPost("cardholder/{uniqueKey:guid}/uselimit", Name = "CardholderSetUseLimit")]
    [FlexAudit(AuditArea.Cardholder, AuditAction.Update)]
    public async Task<ActionResult<bool>> SetUseLimitsAsync(Guid uniqueKey, int useLimit)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // useLimit is an int passed to the store unchanged; this action makes no range
                // check.
                var storeResult = await _store.SetUseLimitAsync(uniqueKey, useLimit);

                return CreateHttpResult(storeResult);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // The message parameters include the key and the limit, so a failed request can be
                // matched to its input.
                return JSendInternalServerError(ex,  _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => "Cardholder extended unlock"
                                                                                                                    , param => new { uniqueKey, useLimit }
                                                                                                                    , exception => ex]);
            }
        }
    }

    /// <summary>
    /// Pages the cardholder title lookup. Unlike trace history, the four lookup actions have no try
    /// block and default to 200 rows per page.
    /// </summary>
    [HttpGet("cardholder/titles", Name = "GetCardholderTitles")]
    public async Task<IActionResult> GetTitles(
        [FromQuery] int? page = 1,
        [FromQuery] int? pageSize = 200,
        [FromQuery] string where = null,
        [FromQuery] string orderBy = null)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            // Lookups come from _draravanEntryStore, not _store, and are filtered and sorted there
            // by the where and orderBy text.
            var query = _draravanEntryStore.GetTitles(where, orderBy);
            // Url.Link is given the route name, as the trace history action does. The link
            // therefore resolves by the route's Name.
            var pageUrl = Url.Link("GetCardholderTitles", new { where, orderBy });
            // Example: with no query string, page is 1 and pageSize 200, so the first 200 titles
            // are returned with a link to the next page.
            var pagedResult = await CreatePagedResultsAsync(query, page.Value, pageSize.Value, pageUrl);

            return JSendPaged(pagedResult);
        }
    }

    /// <summary>
    /// Department lookup; same shape and defaults as the title action, only the store method and
    /// route name differ.
    /// </summary>
    [HttpGet("cardholder/departments", Name = "GetCardholderDepartments")]
    public async Task<IActionResult> GetDepartments(
        [FromQuery] int? page = 1,
        [FromQuery] int? pageSize = 200,
        [FromQuery] string where = null,
        [FromQuery] string orderBy = null)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            var query = _draravanEntryStore.GetDepartments(where, orderBy);
            // Url.Link is given the route name, so the link resolves by the route's Name.
            var pageUrl = Url.Link("GetCardholderDepartments", new { where, orderBy });
            // Any exception here is not caught in this action.
            var pagedResult = await CreatePagedResultsAsync(query, page.Value, pageSize.Value, pageUrl);

            return JSendPaged(pagedResult);
        }
    }

    /// <summary>
    /// Site lookup, paged the same way as titles and departments.
    /// </summary>
    [HttpGet("cardholder/sites", Name = "GetCardholderSites")]
    public async Task<IActionResult> GetSites(
        [FromQuery] int? page = 1,
        [FromQuery] int? pageSize = 200,
        [FromQuery] string where = null,
        [FromQuery] string orderBy = null)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            // The store method chosen is the only thing that selects which kind of entry is
            // listed.
            var query = _draravanEntryStore.GetSites(where, orderBy);
            // Url.Link is given the route name, so the link resolves by the route's Name.
            var pageUrl = Url.Link("GetCardholderSites", new { where, orderBy });
            var pagedResult = await CreatePagedResultsAsync(query, page.Value, pageSize.Value, pageUrl);

            return JSendPaged(pagedResult);
        }
    }

    /// <summary>
    /// Location lookup, the last of the four paged lookup lists.
    /// </summary>
    [HttpGet("cardholder/locations", Name = "GetCardholderLocations")]
    public async Task<IActionResult> GetLocations(
        [FromQuery] int? page = 1,
        [FromQuery] int? pageSize = 200,
        [FromQuery] string where = null,
        [FromQuery] string orderBy = null)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            // The query stays deferred until CreatePagedResultsAsync reads the requested page.
            var query = _draravanEntryStore.GetLocations(where, orderBy);
            // Url.Link is given the route name, so the link resolves by the route's Name.
            var pageUrl = Url.Link("GetCardholderLocations", new { where, orderBy });
            var pagedResult = await CreatePagedResultsAsync(query, page.Value, pageSize.Value, pageUrl);

            return JSendPaged(pagedResult);
        }
    }

    /// <summary>
    /// Inserts a new lookup entry from a description and a category. This route has no Name, so no
    /// link elsewhere builds a URL to it.
    /// </summary>
    [HttpPost("cardholder/category")]
    [ConsumesJson]
    public async Task<ActionResult<DraravanEntry>> PostAsync([FromBody] EntryBody entry)
    {
        using (_logger.TrackMethod(Level.Debug))
        {
            try
            {
                // Only Description and Category from the body are passed on; the store's result
                // carries the created entry back through CreateHttpResult.
                var storeResult = await _draravanEntryStore.InsertAsync(entry.Description, entry.Category);

                return CreateHttpResult(storeResult);
            }
            catch (Exception e)
            {
                _logger.LogException(e);
                // The message parameters repeat the submitted description and category so the
                // failed insert can be identified.
                return JSendInternalServerError(e,  _liquidLocalizer[Localize.ServiceUnableToExecuteOperation, recordType => Localize.CardholderCategory
                                                                                                                    , param => new { entry.Description, entry.Category }
                                                                                                                    , exception => e]);
            }
        }
    }
}
