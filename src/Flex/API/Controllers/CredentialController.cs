/*
 * Exposes credential records over HTTP under api/v2: counts, whole or paged lists, single lookups,
 * existence checks, access-level assignment and removal, use limits, updates and deletes. Every
 * action has the same shape. It opens a logging scope named after itself, delegates the work to
 * the injected credential store, and turns the store result into a response with CreateHttpResult.
 * For writes, each action broadcasts a notification to all hub clients through NotifyAllAsync, but
 * only when the store reports success. Any exception is caught inside the action, logged, and
 * returned as a JSend internal-server-error whose localized message names the record type and
 * echoes the request parameters.
 */
using Flex.API.DataObjects.Preprocessors;
using System.ComponentModel.DataAnnotations;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Common.Validation;
using Flex.SignalR;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Gurock.SmartInspect;
using Flex.API.DataObjects;
using Flex.Common.JSend.Mvc;
using Flex.Common.JSend.Mvc.ActionResults;
using System.Linq.Expressions;

namespace Flex.API.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action below: every route is relative to api/v2
    /// and responses are declared as JSON. NotifyAllAsync, CreateHttpResult,
    /// CreatePagedResultsAsync and the JSend helpers are called unqualified, so they come from the
    /// BroadcastController&lt;ICredentialHubClient&gt; base chain.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2")]
    [Produces("application/json")]
    [ValidateModel]
    public class CredentialController: BroadcastController<ICredentialHubClient>
    {
        /// <summary>
        /// The only data source; every action below reads or changes credentials through this store
        /// and adds no data logic of its own.
        /// </summary>
        private readonly ICredentialStore _store;
        /// <summary>
        /// Logging session typed to this controller, used for the per-action TrackMethod scopes and
        /// for recording caught exceptions.
        /// </summary>
        private readonly ISession<CredentialController> _logger;
        /// <summary>
        /// Used only inside catch blocks to build error text; its indexer takes a message key
        /// followed by values written as lambdas (recordType, param, exception), so each value
        /// travels with a name.
        /// </summary>
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// All three dependencies are supplied by the container; the instance only stores them and
        /// sets the logging level.
        /// </summary>
        public CredentialController(ICredentialStore store, ISession<CredentialController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // The level is set to Message on each new controller instance, matching the
            // Level.Message passed to every TrackMethod call below.
            _logger.Level = Level.Message;

            _liquidLocalizer = liquidLocalizer;
        }

        #region GET
        /// <summary>
        /// Returns a plain count; the where text is forwarded unchanged, so both its syntax and the
        /// meaning of a null filter are decided by the store.
        /// </summary>
        [HttpGet("credentials/count", Name = "CredentialCount")]
        public async Task<ActionResult<int>> CountAsync([FromQuery] string? where = null)
        {
            // The using block closes the tracking scope on every exit path, including the early
            // return from the catch block.
            using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
            {
                try
                {

                    // get the count
                    var result = await _store.CountAsync(where);

                    // return
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // Logging happens before the response is built, so the failure is recorded
                    // even if building the localized message fails.
                    _logger.LogException(ex);
                    // The exception is passed twice: once as the error payload and once as a named
                    // value inside the localized message.
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.CountFailed, recordType => Localize.Credential, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Lists credentials, filtered by where and sorted by orderBy. Because page defaults to 1,
        /// paging is on unless the bound page value is null; pageSize defaults to 10.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [HttpGet("credentials", Name = "CredentialGetPaged")]
        public async Task<ActionResult<IEnumerable<Credential>>> GetAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            // Both GetAsync overloads log under the same method name, so the route, not the log
            // entry, tells them apart.
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    // get all credentials
                    var credentials = _store.GetAll(where, orderBy);

                    // Paging only happens when page has a value. With page null, the whole
                    // filtered set is loaded and returned in one response. Otherwise, the query
                    // and a self link are handed to CreatePagedResultsAsync. Url.Link builds an
                    // absolute URL to this same named route carrying only where and orderBy, so
                    // generated page links keep the filter and sort.
                    if (!page.HasValue)
                    {
                        var results = await credentials.ToListAsync();
                        // The unpaged branch returns a plain JSend OK with the full list, not a
                        // paged envelope.
                        return JSendOk(results);
                    }
                    else
                    {
                        // build paged
                        var paged = await CreatePagedResultsAsync(credentials, page.Value, pageSize, Url.Link("CredentialGetPaged", new { where, orderBy }));
                        // The paged envelope from CreatePagedResultsAsync is sent through
                        // JSendPaged rather than JSendOk.
                        return JSendPaged(paged);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { page, pageSize, where, orderBy }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// The guid constraint means a key that is not a GUID does not match this route at all, so
        /// the method is never entered for it.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [HttpGet("credential/{uniqueKey:guid}", Name = "Credential")]
        public async Task<ActionResult<Credential>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    // A single lookup by key; how a missing record is reported is left to the
                    // store result and CreateHttpResult.
                    var result = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { uniqueKey }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Checks for existing credentials matching any combination of card number, facility code
        /// and PIN; all three come from the query string and each may be absent.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Read, true)]
        [HttpGet("credentials/exist", Name = "CredentialDoesExist")]
        public async Task<ActionResult<IEnumerable<Credential>>> DoesExistAsync([FromQuery] ulong? cardNumber, [FromQuery] int? facilityCode, [FromQuery] string pinCode)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(DoesExistAsync)))
            {
                try
                {
                    /*
                     * Validate
                     */

                    if (!cardNumber.HasValue && !facilityCode.HasValue && string.IsNullOrEmpty(pinCode))
                    {
                        // The request is rejected only when all three inputs are missing; an empty
                        // pinCode counts as missing. For example, cardNumber=5 alone passes, while
                        // a call with no parameters gets one failure per field, all with the same
                        // message. Inputs that pass are forwarded to the store as they are,
                        // including nulls.
                        return new ValidationFailedResult(new[]
                        {
                            new ValidationFailure(nameof(cardNumber), "One or more fields required"),
                            new ValidationFailure(nameof(facilityCode), "One or more fields required"),
                            new ValidationFailure(nameof(pinCode), "One or more fields required")
                        });
                    }

                    // find
                    var result = await _store.DoesExistAsync(cardNumber, facilityCode, pinCode);

                    // return
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The catch echoes all three inputs, PIN included, into the localized error
                    // message.
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,

                        message: _liquidLocalizer[
                        Localize.RequestFailed,
                        recordType => Localize.Credential,
                        param => new { cardNumber, facilityCode, pinCode },
                        exception => ex]
                    );
                }
            }
        }
        #endregion

        #region GET Info Ready
        /// <summary>
        /// Lists what the credential identified by uniqueKey has access to. The paging rules and
        /// defaults match the credential list above: page 1 and size 10 unless page is null.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Read)]
        [HttpGet("credential/{uniqueKey:guid}/infoready/hasaccessto", Name = "CredentialHasAccessTo")]
        public async Task<ActionResult<IEnumerable<HasAccessTo>>> InfoReadyHasAccessToAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(InfoReadyHasAccessToAsync)))
            {
                try
                {
                    // A deferred query scoped to the one credential, with the caller's where and
                    // orderBy applied on top by the store.
                    var hasAccess = _store.HasAccessTo(uniqueKey, where, orderBy);

                    // A null page returns everything at once. Otherwise, the page link is built
                    // from this action's own route name, so it carries where and orderBy.
                    if (!page.HasValue)
                    {
                        var results = await hasAccess.ToListAsync();
                        return JSendOk(results);
                    }
                    else
                    {
                        // build the url
                        var url = Url.Link("CredentialHasAccessTo", new { where, orderBy });

                        // build paged
                        var paged = await CreatePagedResultsAsync(hasAccess, page.Value, pageSize, url);
                        return JSendPaged(paged);
                    }
                }
                catch (Exception ex)
                {
                    // The echoed parameters omit uniqueKey, so the error message does not identify
                    // which credential failed.
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { page, pageSize, where, orderBy }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Trace history for one credential, using the same page/unpaged split and link building as
        /// the access listing above.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Read)]
        [HttpGet("credential/{uniqueKey:guid}/infoready/tracehistory", Name = "CredentialTraceHistory")]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(InfoReadyTraceHistoryAsync)))
            {
                try
                {
                    // Another deferred query; it is executed only by ToListAsync or by the paging
                    // helper.
                    var traceHistory = _store.TraceHistory(uniqueKey, where, orderBy);

                    if (!page.HasValue)
                    {
                        var results = await traceHistory.ToListAsync();
                        return JSendOk(results);
                    }
                    else
                    {
                        // build the url
                        var url = Url.Link("CredentialTraceHistory", new { where, orderBy });

                        // build paged
                        var paged = await CreatePagedResultsAsync(traceHistory, page.Value, pageSize, url);
                        return JSendPaged(paged);
                    }
                }
                catch (Exception ex)
                {
                    // As in the previous action, the logged parameter set leaves out uniqueKey.
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { page, pageSize, where, orderBy }, exception => ex]
                    );
                }
            }
        }

        #endregion

        #region GET/PUT/POST - Access levels
        /// <summary>
        /// Returns the access levels assigned to one credential. The Preprocess attribute ties this
        /// action to the OnGetAccessLevels method on CredentialPreprocess.
        /// </summary>
        [FlexAudit(AuditArea.AccessLevel, AuditAction.Read, true)]
        [HttpGet("credential/{uniqueKey:guid}/accesslevels", Name = "CredentialAssignedAccessLevels")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnGetAccessLevels")]
        public async Task<ActionResult<CredentialAccessLevelDetails>> GetAccessLevelsAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAccessLevelsAsync)))
            {
                try
                {
                    // The store returns a result object that CreateHttpResult maps to the
                    // response.
                    var result = await _store.AccessLevelsAsync(uniqueKey);

                    // return
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Assigns access-level groups, given as a required JSON list of keys in the body, to the
        /// credential in the route. Success is broadcast as an Added access-level change.
        /// </summary>
        [FlexAudit(AuditArea.AccessLevel, AuditAction.Create)]
        [HttpPut("credential/{uniqueKey:guid}/accesslevel/groups", Name = "CredentialAssignAccessLevelGroups")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnApplyAccessLevelGroups")]
        [ConsumesJson]
        public async Task<ActionResult<bool>> OnApplyAccessLevelGroupsAsync(Guid uniqueKey, [FromBody, Required] List<Guid> groupKeys)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(OnApplyAccessLevelGroupsAsync)))
            {
                try
                {
                    // The whole key list is handed to the store in one call; how it treats
                    // duplicate or unknown keys is decided there.
                    var result = await _store.ApplyAccessLevelGroupsAsync(uniqueKey, groupKeys);

                    // Notification waits for success and comes before the response is built. A
                    // failed store call returns with no broadcast. An exception thrown while
                    // notifying falls into the catch block and produces a 500 even though the
                    // store change was already made.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Added, result.ReturnValue));
                    }

                    // The same store result drives both the broadcast payload (ReturnValue) and
                    // the HTTP response.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey, accessLevelGroupKeys = groupKeys }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Applies individual access levels rather than groups; the flow matches the group action
        /// above, including the Added notification.
        /// </summary>
        [FlexAudit(AuditArea.AccessLevel, AuditAction.Create)]
        [HttpPut("credential/{uniqueKey:guid}/accesslevels", Name = "CredentialApplyAccessLevels")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnApplyAccessLevels")]
        [ConsumesJson]
        public async Task<ActionResult<bool>> ApplyAccessLevelsAsync(Guid uniqueKey, [FromBody, Required] List<Guid> accessLevelKeys)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(ApplyAccessLevelsAsync)))
            {
                try
                {
                    // The key list arrives through a required JSON body, so an absent body is
                    // refused before this point.
                    var result = await _store.ApplyAccessLevelsAsync(uniqueKey, accessLevelKeys);

                    // Clients are told only about a successful apply, with the store's ReturnValue
                    // as the payload.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Added, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey, accessLevelKeys }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Precision access ties a list of door keys to one time schedule. doorKeys comes from the
        /// JSON body; timeScheduleId is a simple type with no source attribute, so under
        /// ApiController it is bound from the query string.
        /// </summary>
        [FlexAudit(AuditArea.AccessLevel, AuditAction.Create)]
        [HttpPut("credential/{uniqueKey:guid}/accesslevel/precision", Name = "CredentialApplyPrecisionAccessLevels")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnApplyPrecisionAccessLevels")]
        [ConsumesJson]
        public async Task<ActionResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid uniqueKey, [FromBody, Required] List<Guid> doorKeys, int timeScheduleId)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(ApplyPrecisionAccessLevelsAsync)))
            {
                try
                {
                    // All doors in the list are given the same timeScheduleId in a single store
                    // call.
                    var result = await _store.ApplyPrecisionAccessLevelsAsync(uniqueKey, doorKeys, timeScheduleId);

                    // Success is broadcast on the same access-level channel and with the same
                    // Added state as ordinary access levels.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Added, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey, doorKeys, timeScheduleId }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Removes access levels from a credential, taking the key list from a JSON body on a
        /// DELETE request. This action has no FlexAudit attribute.
        /// </summary>
        [HttpDelete("credential/{uniqueKey:guid}/accesslevels", Name = "CredentialRemoveAccessLevelsFromCredential")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnRemoveAccessLevels")]
        [ConsumesJson]
        public async Task<ActionResult<bool>> RemoveAccessLevelsAsync(Guid uniqueKey, [FromBody, Required] List<Guid> accessLevelKeys)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(RemoveAccessLevelsAsync)))
            {
                try
                {
                    // Declared before the branch so both store calls can assign into it.
                    StoreResult<bool> result;

                    // An empty list means remove every level. For example, [] calls
                    // RemoveAllAccessLevelsAsync, while [a, b] removes only those two keys.
                    if (accessLevelKeys.Any())
                    {
                        result = await _store.RemoveAccessLevelsAsync(uniqueKey, accessLevelKeys);
                    }
                    else
                    {
                        result = await _store.RemoveAllAccessLevelsAsync(uniqueKey);
                    }

                    // Both branches broadcast the same Deleted notification, so clients cannot
                    // tell a full clear from a partial removal.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey, accessLevelKeys }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Removes precision access for the listed doors only; unlike the action above, an empty
        /// list is passed straight to the store with no special case.
        /// </summary>
        [HttpDelete("credential/{uniqueKey:guid}/accesslevel/precision", Name = "CredentialRemovePrecisionAccessLevelsFromCredential")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnRemoveAllPrecisionAccessLevels")]
        [ConsumesJson]
        public async Task<ActionResult<bool>> RemovePrecisionAccessLevelsAsync(Guid uniqueKey, [FromBody, Required] List<Guid> doorKeys)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(RemovePrecisionAccessLevelsAsync)))
            {
                try
                {
                    // The store decides what an empty doorKeys list does.
                    var result = await _store.RemovePrecisionAccessLevelsAsync(uniqueKey, doorKeys);

                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey, doorKeys }, exception => ex]
                        );
                }
            }
        }

        /// <summary>
        /// Clears every access level with no body at all; it uses the same store call as the
        /// empty-list case of RemoveAccessLevelsAsync.
        /// </summary>
        [HttpDelete("credential/{uniqueKey:guid}/allaccesslevels", Name = "CredentialRemoveAllAccessFromCredential")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnRemoveAllAccessLevels")]
        public async Task<ActionResult<bool>> RemoveAllAccessLevelsAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(RemoveAllAccessLevelsAsync)))
            {
                try
                {
                    // The result comes back as a store result whose success drives both the
                    // notification and the response.
                    var result = await _store.RemoveAllAccessLevelsAsync(uniqueKey);

                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { credentialKey = uniqueKey }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Copies access levels from the credential in the route (the source) to destinationKey.
        /// The destination is a plain GUID parameter with no attribute, so it is read from the
        /// query string.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        [HttpPut("credential/{uniqueKey:guid}/copyaccesslevels", Name = "CredentialCopyAccessLevels")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnCopyAccessLevels")]
        public async Task<ActionResult<bool>> CopyAccessLevelsAsync(Guid uniqueKey, Guid destinationKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(CopyAccessLevelsAsync)))
            {
                try
                {
                    // copy
                    var result = await _store.CopyAccessLevelsAsync(uniqueKey, destinationKey);

                    // The change is broadcast as Edited rather than Added, with the store's
                    // ReturnValue as the payload.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.Edited, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { source = uniqueKey, destination = destinationKey }, exception => ex]
                    );
                }
            }
        }

        #endregion
        
        #region POST/PUT/DELETE

        /// <summary>
        /// Sets a use limit on a credential. useLimit is read from the query string and is not
        /// range-checked here, so zero or negative values go straight to the store.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Execute)]
        [HttpPost("credential/{uniqueKey:guid}/uselimit", Name = "CredentialSetUseLimits")]
        public async Task<ActionResult<bool>> SetUseLimitsAsync(Guid uniqueKey, int useLimit)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(SetUseLimitsAsync)))
            {
                try
                {
                    // The limit is applied by the store in a single call.
                    var result = await _store.SetUseLimitAsync(uniqueKey, useLimit);

                    // Unlike the access-level actions, success is broadcast on the hardware
                    // channel, OnCredentialHardwareAsync.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialHardwareAsync(NotificationState.Edited, result.ReturnValue));
                    }

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // The echoed parameters label the credential key as source, the same naming
                    // the copy action uses.
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { source = uniqueKey, useLimit }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Updates a credential. The key comes from the route and the replacement record from a
        /// required JSON body; both are passed to the store, and this method does not check that
        /// they agree.
        /// </summary>
        [FlexAudit(AuditArea.Credential, AuditAction.Update)]
        [HttpPut("credential/{uniqueKey:guid}", Name = "CredentialUpdate")]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = "OnUpdate")]
        [ConsumesJson]
        public async Task<ActionResult<Credential>> PutAsync(Guid uniqueKey, [FromBody, Required] Credential credential)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(PutAsync)))
            {
                try
                {
                    // update
                    var result = await _store.UpdateAsync(uniqueKey, credential);

                    // Only a successful update notifies clients, sending the store's returned
                    // record as Edited.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAsync(NotificationState.Edited, result.ReturnValue));
                    }

                    // The response reflects the store result, so a failed update reaches the
                    // client through CreateHttpResult without a broadcast.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { uniqueKey, credential }, exception => ex]
                    );
                }
            }
        }

        /// <summary>
        /// Deletes one credential by key. This action has neither an audit attribute nor a
        /// preprocess rule.
        /// </summary>
        [HttpDelete("credential/{uniqueKey:guid}", Name = "CredentialDelete")]
        public async Task<ActionResult<Credential>> DeleteAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(DeleteAsync)))
            {
                try
                {
                    // delete
                    var result = await _store.DeleteAsync(uniqueKey);

                    // Clients receive a Deleted notification with the store's ReturnValue only
                    // after the store reports success.
                    if (result == StoreOperationResult.Success)
                    {
                        // notify
                        await NotifyAllAsync(p => p.OnCredentialAsync(NotificationState.Deleted, result.ReturnValue));
                    }

                    // The store result is returned through the same CreateHttpResult mapping used
                    // for reads, so a delete of a missing key is reported however the store
                    // classifies it.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(
                        exception: ex,
                        message: _liquidLocalizer[Localize.RequestFailed, recordType => Localize.Credential, param => new { uniqueKey }, exception => ex]
                    );
                }
            }
        }
        #endregion
    }
}
