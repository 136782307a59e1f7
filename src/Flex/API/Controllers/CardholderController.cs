using Gurock.SmartInspect;
using Flex.Common.Mvc;
using System.Text.Json;
using Flex.API.Hubs;
using System.Collections;
using System.ComponentModel.DataAnnotations;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.SignalR;
using LinqKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Flex.Common.JSend;
using Flex.Common.Stores;
using Flex.Common;
using Flex.API.Hubs.Clients;
using Flex.Common.Temporary;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.EntityFrameworkCore;
using Flex.API.DataObjects.Preprocessors;
using Flex.EntityFrameworkCore;
using Photo = Flex.API.DataObjects.Photo;

namespace Flex.API.Controllers {
    /// <summary>
    /// Controller for the Cardholder data object.
    /// Cardholder is a root-level data object that has subobjects, so this
    /// has endpoints only for cardholder level data.
    /// </summary>
    [Route("api/v2")]
    [ApiController]
    [ValidateModel]
    [AutoAuthorize]
    public partial class CardholderController : BroadcastController<ICardholderHubClient> {

        #region Fields

        private readonly ICardholderStore _store;
        private readonly ICardholderGroupsStore _groupStore;
        private readonly ISession<CardholderController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly IDraravanEntryStore _draravanEntryStore;

        #endregion

        #region Constructor

        public CardholderController(
            ICardholderStore store,
            ICardholderGroupsStore groupStore,
            ISession<CardholderController> logger,
            ILiquidStringLocalizer liquidLocalizer, IDraravanEntryStore draravanEntryStore)
        {
            _draravanEntryStore = draravanEntryStore;
            _store = store;
            _groupStore = groupStore;
            _logger = logger;
            // Every instance sets the session level to Message, which matches the level each
            // action passes to TrackMethod.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }
        #endregion

        #region GET

        /// <summary>
        /// Get the number of records we have;
        /// </summary>
        /// <param name="where">Optional Linq-to-entities where statement</param>
        /// <returns></returns>
        [HttpGet("cardholders/count", Name = "CardholderCount")]
        public async Task<ActionResult<int>> CountAsync([FromQuery] string? where = null)
        {
            // The disposable returned by TrackMethod lives until the method returns, so tracking
            // covers both the store call and the error path.
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // The where text goes to the store as is. A null value is passed on unchanged.
                StoreResult<int> result = await _store.CountAsync(where);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                // Each action logs the exception before answering. The localized message gets the
                // record type and the exception, so the client still receives a JSend error body
                // instead of an unhandled fault.
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, exception => ex]);
            }
        }

        /// <summary>
        /// Delete a specific item
        /// </summary>
        /// <param name="uniqueKey">Guid of the primary key</param>
        /// <returns></returns>
        [HttpDelete("cardholder/{uniqueKey:guid}", Name = "CardholderDelete")]
        public async Task<ActionResult<Cardholder>> DeleteAsync(Guid uniqueKey)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // The deleted cardholder is returned through CreateHttpResult, which maps the
                // store result state to the HTTP response.
                StoreResult<Cardholder> result = await _store.DeleteAsync(uniqueKey);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey }, exception => ex]);
            }
        }

        /// <summary>
        /// Get a specific item
        /// </summary>
        /// <param name="uniqueKey">Guid of the primary key</param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey:guid}", Name = "Cardholder")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Retreive, true)]
        public async Task<ActionResult<Cardholder>> GetAsync(Guid uniqueKey)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                StoreResult<Cardholder> result = await _store.LookupAsync(uniqueKey);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey }, exception => ex]);
            }
        }

        /// <summary>
        /// Return the collection, paged if necessary
        /// </summary>
        /// <param name="page">The page number to start</param>
        /// <param name="pageSize">The default page size limit</param>
        /// <param name="where">Optional Linq-to-entities where statement</param>
        /// <param name="orderBy">Optional Linq-to-entities orderBy statement</param>
        /// <returns></returns>
        [HttpGet("cardholders", Name = "CardholderGetPaged")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Retreive, true)]
        public async Task<ActionResult<IEnumerable<Cardholder>>> GetAsync(
            [FromQuery] int? page = 1,
            [FromQuery] int pageSize = 10,
            [FromQuery] string? where = null,
            [FromQuery] string? orderBy = null)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // The query stays deferred until it is listed or paged, so errors from the where
                // or orderBy text can surface at that point. They are caught below and reported as
                // a query error.
                var items = _store.GetAll(where, orderBy);

                // A null page returns every matching row in one list. Any integer page, including
                // the default 1, goes through the paged response and builds links.
                if (page == null)
                {
                    return JSendOk(await items.ToListAsync());
                }

                // The link route values carry only where and orderBy. CreatePagedResultsAsync
                // receives page and pageSize separately and uses the "CardholderGetPaged" route
                // name to build its navigation links.
                var results = await CreatePagedResultsAsync(items, page.Value, pageSize, Url.Link("CardholderGetPaged",
                    new { @where, orderBy }));

                return JSendPaged(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // Listing failures use the query-error message with all paging and filter inputs.
                // The single-item actions use the generic internal-error message instead.
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_QUERY_ERROR, recordType => Localize.CARDHOLDER, param => new { page, pageSize, where, orderBy }, exception => ex]);
            }
        }

        /// <summary>
        /// Get the credentials of a cardholder
        /// </summary>
        /// <param name="uniqueKey">Guid of the primary key</param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey:guid}/credentials", Name = "CardholderCredentials")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Retreive, true)]
        public async Task<ActionResult<IEnumerable<Credential>>> GetCredentialsAsync(Guid uniqueKey)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // The credential list is returned as OK whatever its contents. Not-found handling
                // is left to the store.
                var credentials = await _store.CredentialsAsync(uniqueKey);
                return CreateHttpResult(credentials);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey }, exception => ex]);
            }
        }

        /// <summary>
        /// Get the deleted credentials of a cardholder
        /// </summary>
        /// <param name="uniqueKey">Guid of the primary key</param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey:guid}/credentials/deleted", Name = "CardholderDeletedCredentials")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Retreive, true)]
        public async Task<ActionResult<IEnumerable<Credential>>> GetDeletedCredentialsAsync(Guid uniqueKey)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // These are the same shape as the live credentials but come from the store's
                // deleted set.
                var credentials = await _store.DeletedCredentialsAsync(uniqueKey);
                return CreateHttpResult(credentials);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey }, exception => ex]);
            }
        }

        /// <summary>
        /// Returns a list of cardholder group uniquekeys that the cardholder is a member of
        /// </summary>
        /// <param name="uniqueKey">Cardholder key</param>
        /// <returns>Unique key of CardholderGroups that the Cardholder is a member of.</returns>
        [HttpGet("cardholder/{uniqueKey:guid}/memberof", Name = "CardholderMemberOf")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Retreive, true)]
        public async Task<ActionResult<IEnumerable<CardholderGroup>>> MemberOfAsync(Guid uniqueKey)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // An empty membership list is still returned as a successful response.
                var groups = await _store.MemberOfAsync(uniqueKey);
                return CreateHttpResult(groups);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey }, exception => ex]);
            }
        }

        /// <summary>
        /// Add a cardholder to a CardholderGroup. The passed cardholder will be added to the cardholder
        /// group with the default accesslevels
        /// </summary>
        /// <remarks>The passed cardholder will be added to the cardholder group with the default accesslevels</remarks>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <param name="groupKeys">Cardholder Group unique keys</param>
        /// <param name="addDefaultAccessLevels">False if we want to bypass default access levels</param>
        /// <returns></returns>
        [HttpPost("cardholder/{uniqueKey:guid}/groups")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Insert)]
        [ConsumesJson]
        public async Task<ActionResult<GroupMember>> AddToGroupsAsync(Guid uniqueKey, [FromBody] Guid[] groupKeys, [FromQuery] bool addDefaultAccessLevels = true)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // When addDefaultAccessLevels is false, the store is told to skip the group's
                // default access levels. Whether the result is success or failure is decided by
                // CreateHttpResult from the store result.
                StoreResult<GroupMember> result = await _groupStore.AddToGroups(uniqueKey, groupKeys, addDefaultAccessLevels);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_GROUP_MEMBERSHIP_ERROR, recordType => Localize.CARDHOLDERGROUP, param => new { uniqueKey, groupKeys, addDefaultAccessLevels }, exception => ex]);
            }
        }

        /// <summary>
        /// Remove a cardholder from a cardholdergroup.
        /// </summary>
        /// <remarks>Remove a cardholder from a cardholdergroup. The cardholder will be removed from the group with the default accesslevels.
        /// Use AccessLevelController to remove any additional AccessLevels.
        /// </remarks>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <param name="groupKeys">Cardholder Group unique keys</param>
        /// <param name="removeDefaultAccessLevels">False if we want to bypass default access levels</param>
        /// <returns></returns>
        [HttpDelete("cardholder/{uniqueKey:guid}/groups")]
        [ConsumesJson]
        public async Task<ActionResult<GroupMember>> RemoveFromGroupsAsync(Guid uniqueKey, [FromBody] Guid[] groupKeys, [FromQuery] bool removeDefaultAccessLevels)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // removeDefaultAccessLevels has no default value here, so a request that leaves it
                // out binds false. This differs from adding to groups, which defaults to true.
                StoreResult<GroupMember> result = await _groupStore.RemoveFromGroups(uniqueKey, groupKeys, removeDefaultAccessLevels);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // The error parameters leave out removeDefaultAccessLevels, while the add path
                // includes its own flag.
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_GROUP_MEMBERSHIP_ERROR, recordType => Localize.CARDHOLDERGROUP, param => new { uniqueKey, groupKeys }, exception => ex]);
            }
        }

        /// <summary>
        /// Get the cardholder photos
        /// </summary>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey:guid}/photos", Name = "CardholderPhotos")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Retreive, true)]
        public async Task<ActionResult<IEnumerable<Flex.API.DataObjects.Photo>>> PhotosAsync(Guid uniqueKey)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // Only photo metadata objects are returned here. Uploads go through UploadAsync.
                var results = await _store.PhotosAsync(uniqueKey, Url);
                return CreateHttpResult(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey }, exception => ex]);
            }
        }

        #endregion

        #region POST

        /// <summary>
        /// Entry point for inserting a cardholder.
        /// </summary>
        /// <param name="cardholder">Cardholder that will be added</param>
        /// <returns></returns>
        [HttpPost("cardholder", Name = "CardholderInsert")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Insert, typeof(AuditTypePair<Personnel, Cardholder>))]
        [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnInsert))]
        [ConsumesJson]
        public async Task<ActionResult<Cardholder>> PostAsync([Required] [FromBody] Cardholder cardholder)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // Before this call, the Preprocess attribute runs CardholderPreprocess.OnInsert on
                // the body, and ValidateModel checks the model.
                StoreResult<Cardholder> result = await _store.InsertAsync(cardholder);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { cardholder }, exception => ex]);
            }
        }

        /// <summary>
        /// Support for general credential insert
        /// </summary>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <param name="credential">Credential containing data for association with the individual or organization</param>
        /// <param name="addDefaultAccessLevels">Optional  paramater that allows optional bypassing defaultAcceessLevels</param>
        /// <returns>Credential, with any assigned changes</returns>
        [HttpPost("cardholder/{uniqueKey:guid}/credential", Name = "CardholderInsertCredentials")]
        [FlexAudit(AuditArea.PersonnelCredential, AuditAction.Insert, typeof(AuditTypePair<Keycard, Credential>))]
        [Preprocess(Rule = typeof(CredentialPreprocess), Method = nameof(CredentialPreprocess.OnInsert))]
        [ConsumesJson]
        public async Task<ActionResult<Credential>> PostCredentialAsync(Guid uniqueKey, [Required] [FromBody] Credential credential, [FromQuery] bool addDefaultAccessLevels)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // addDefaultAccessLevels has no default, so it is false unless the query sets it.
                // The credential is linked to the cardholder in the route.
                StoreResult<Credential> result = await _store.InsertAsync(uniqueKey, credential, addDefaultAccessLevels);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey, credential }, exception => ex]);
            }
        }

        #endregion

        #region PUT

        /// <summary>
        /// Entry point for cardholder update
        /// </summary>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <param name="cardholder">Cardholder that will be updated</param>
        /// <returns></returns>
        [HttpPut("cardholder/{uniqueKey:guid}", Name = "CardholderUpdate")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Update, typeof(AuditTypePair<Personnel, Cardholder>))]
        [Preprocess(Rule = typeof(CardholderPreprocess), Method = nameof(CardholderPreprocess.OnUpdate))]
        [ConsumesJson]
        public async Task<ActionResult<Cardholder>> PutAsync(Guid uniqueKey, [Required] [FromBody] Cardholder cardholder)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // The key comes from the route and is passed next to the body. Before the store
                // sees the body, CardholderPreprocess.OnUpdate runs on it.
                StoreResult<Cardholder> result = await _store.UpdateAsync(uniqueKey, cardholder);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey, cardholder }, exception => ex]);
            }
        }

        /// <summary>
        /// Uploads a file to the FilesCacheDirectory
        /// </summary>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <param name="file">File posted by the client</param>
        /// <param name="temporaryFiles">Injected internally</param>
        /// <param name="photoStore">Injected internally</param>
        /// <returns>Status</returns>
        [HttpPost("cardholder/{uniqueKey:guid}/upload", Name = "CardholderUploadPhoto")]
        [FlexAudit(AuditArea.PersonnelCardholder, AuditAction.Insert)]
        public async Task<ActionResult<Photo>> UploadAsync([FromRoute] Guid uniqueKey, IFormFile file, [FromServices] ITemporaryFiles temporaryFiles, [FromServices] IPhotoStore photoStore)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);

            try
            {
                var result = default(StoreResult<Photo>);
                // An absent or empty file is rejected before any temporary file is made or the
                // store is called, so nothing is broadcast.
                if (file == null || file.Length <= 0)
                    return JSendBadRequest(_liquidLocalizer[Localize.IDS_UPLOAD_FILE_DOES_NOT_EXIST]);
                // The upload is first written to a temporary file because the photo store
                // saves from a file path, not from the request stream.
                var filePath = temporaryFiles.GetTempFileName();
                // The stream is disposed before the save, so the file is complete and no
                // handle stays open while the store reads it.
                using (var stream = new FileStream(filePath, FileMode.Create)) await file.CopyToAsync(stream);
                var userId = await photoStore.GetPersonnelUserIdAsync(uniqueKey);
                result = await photoStore.SaveAsync(filePath, userId);
                // On a failed save the store result is returned unchanged, and clients are not
                // notified.
                if (result != StoreOperationResult.Success) return CreateHttpResult(result);

                // Clients hear of the photo only after it is saved.
                await NotifyAllAsync(p => p.OnCardholderPhotoAsync(NotificationState.Added, result.ReturnValue));
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_INTERNAL_SERVER_ERROR, recordType => Localize.CARDHOLDER, param => new { uniqueKey, file }, exception => ex]);
            }
        }
        #endregion

        #region InfoReady
        /// <summary>
        /// InfoReady version of unique groups, documents that the cardholder has access to,
        /// using the paging interface specified docs from here: https://www.npmjs.com/package/odata2loopback
        /// </summary>
        /// <param name="uniqueKey">Cardholder unique key</param>
        /// <param name="page">Zero base page number to retrieve</param>
        /// <param name="pageSize">Number of items to return per page</param>
        /// <param name="where">This is a filter highly influenced by the OData specification, good documentation here: http://docs.telerik.com/kendo-ui/framework/datasource/filtering</param>
        /// <param name="orderBy">Allows us to sort the result query. If this value is null, we return the unordered query for better speed</param>
        /// <returns></returns>
        [HttpGet("cardholder/{uniqueKey:guid}/infoready/hasaccessto", Name = "CardholderHasAccessTo")]
        [FlexAudit(AuditArea.IntegrationInfoready, AuditAction.Export)]
        public async Task<ActionResult<IEnumerable<HasAccessTo>>> InfoReadyHasAccessToAsync(
            Guid uniqueKey,
        [FromQuery] int? page = 1,
            [FromQuery] int pageSize = 10,
            [FromQuery] string? where = null,
            [FromQuery] string? orderBy = null)
        {
            using var _ = _logger.TrackMethod(Level.Message, this);
            try
            {
                // This builds a query without running it. Rows are fetched later, by ToListAsync
                // or by the paging helper.
                var items = _store.HasAccessTo(uniqueKey, where, orderBy);

                // As in the cardholder list, a null page returns the whole query unpaged. Paging
                // is applied only when a page number is given.
                if (page == null)
                {
                    return JSendOk(await items.ToListAsync());
                }

                // The route values hold only where and orderBy. The uniqueKey in the template is
                // not passed here, so Url.Link depends on ambient route values to fill it.
                var route = Url.Link("CardholderHasAccessTo",
                    new { @where, orderBy });

                var results = await CreatePagedResultsAsync(items, page.Value, pageSize, route);

                return JSendPaged(results);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(ex, _liquidLocalizer[Localize.IDS_QUERY_ERROR, recordType => Localize.CARDHOLDER, param => new { page, pageSize, where, orderBy }, exception => ex]);
            }
        }
        #endregion

    }
}
