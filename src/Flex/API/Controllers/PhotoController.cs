/*
 * Serves photo files and photo metadata over HTTP. The two GET actions resolve a key to a file
 * path through the photo store, take a content type from that path, and return the file's bytes.
 * The PUT, DELETE and index-swap actions pass the change to the store. When the store reports
 * success, they broadcast the changed photo or photos to hub clients, then turn the store result
 * into the HTTP response. Every action catches any exception, logs it, and returns a localized
 * internal-server-error body that names the photo record and the request parameters.
 */
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.Mvc;
using Flex.Common.Temporary;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using System.ComponentModel.DataAnnotations;
using System.IO.Abstractions;

namespace Flex.API.Controllers;

[AutoAuthorize]
[ApiController]
[Route("api/v2")]
[Produces("application/json")]
[ValidateModel]
public class PhotoController : BroadcastController<IPhotoHubClient>
{
    private readonly ISession<PhotoController> _logger;
    private readonly ITemporaryFiles _temporaryFiles;
    private readonly IPhotoStore _photoStore;
    private readonly IContentTypeProvider _contentTypeProvider;
    private readonly IFileSystem _fileSystem;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public PhotoController(
        ISession<PhotoController> logger, ITemporaryFiles temporaryFiles,
        IPhotoStore photoStore, IContentTypeProvider contentTypeProvider,
        IFileSystem fileSystem, ILiquidStringLocalizer liquidLocalizer)
    {
        _logger = logger;
        _temporaryFiles = temporaryFiles;
        _photoStore = photoStore;
        // Debug is the same level used by the method tracking and key logging in every action
        // below.
        _logger.Level = Level.Debug;
        _contentTypeProvider = contentTypeProvider;
        _fileSystem = fileSystem;
        _liquidLocalizer = liquidLocalizer;
    }

    [HttpGet("photo/{uniqueKey:guid}", Name = "PhotoGet")]
    [FlexAudit(AuditArea.OtherLt, AuditAction.Show, true)]
    public async Task<IActionResult> GetAsync(Guid uniqueKey)
    {
        // Disposal at the end of the method closes the tracked scope on every exit path, including
        // the early returns and the catch block.
        using var watcher = _logger.TrackMethod(Level.Debug, this);

        try
        {
            _logger.LogGuid(Level.Debug, nameof(uniqueKey), uniqueKey);

            var path = await _photoStore.GetPathForAsync(uniqueKey);

            // A null or empty path means the store has no file for this key, so the client gets a
            // file-not-found response rather than an error.
            if (string.IsNullOrEmpty(path))
            {
                return JSendFileNotFound();
            }

            // The type is resolved from the path alone, before any disk access, so a path the
            // provider cannot map is answered as a bad request without reading the file.
            if (!_contentTypeProvider.TryGetContentType(path, out var contentType))
            {
                return JSendBadRequest<string>("Invalid file type");
            }

            // The whole file is loaded into memory as one array. If the file is missing or
            // unreadable, the call throws and the catch block returns a server error.
            var fileContents = await _fileSystem.File.ReadAllBytesAsync(path);

            return File(fileContents, contentType);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);

            return JSendInternalServerError(ex,
                _liquidLocalizer[Localize.ApiInternalServerError,
                    recordType => Localize.LibraryPhoto,
                    param => new { uniqueKey },
                    exception => ex]);
        }
    }

    [HttpGet("photo/{cardholderKey:guid}/default", Name = "PhotoGetDefault")]
    [FlexAudit(AuditArea.OtherLt, AuditAction.Show, true)]
    public async Task<IActionResult> GetDefaultAsync(Guid cardholderKey)
    {
        using var watcher = _logger.TrackMethod(Level.Debug, this);

        try
        {
            _logger.LogGuid(Level.Debug, nameof(cardholderKey), cardholderKey);

            if (cardholderKey == Guid.Empty)
            {
                return JSendNotFound();
            }

            // A user id of 0 is treated as no personnel record. Otherwise the default path is then
            // looked up by this numeric id, not by the cardholder key.
            var userId = await _photoStore.GetPersonnelUserIdAsync(cardholderKey);
            if (userId == 0)
            {
                return JSendNotFound();
            }

            var path = await _photoStore.GetDefaultPathForUserAsync(userId);
            // Unlike GetAsync, a missing path here gives a plain not-found rather than a
            // file-not-found response.
            if (string.IsNullOrEmpty(path))
            {
                return JSendNotFound();
            }

            if (!_contentTypeProvider.TryGetContentType(path, out var contentType))
            {
                return JSendBadRequest<string>("Invalid file type");
            }

            var fileContents = await _fileSystem.File.ReadAllBytesAsync(path);

            return File(fileContents, contentType);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);

            return JSendInternalServerError(ex,
                _liquidLocalizer[Localize.ApiInternalServerError,
                    recordType => Localize.LibraryPhoto,
                    param => new { uniqueKey = cardholderKey },
                    exception => ex]);
        }
    }

    [HttpPut("photo/{uniqueKey:guid}")]
    [FlexAudit(AuditArea.OtherLt, AuditAction.Edit)]
    [ConsumesJson]
    public async Task<ActionResult<Photo>> PutAsync(Guid uniqueKey, [FromBody][Required] Photo photo)
    {
        using var method = _logger.TrackMethod(Level.Debug, this);

        try
        {
            var result = await _photoStore.UpdateAsync(uniqueKey, photo);

            // Only a successful result triggers a broadcast. Any other result skips notification
            // and is passed straight to CreateHttpResult.
            if (result == Common.Stores.StoreOperationResult.Success)
            {
                // Every connected hub client receives the Edited state with the store's
                // ReturnValue.
                await NotifyAllAsync(p => p.OnPhotoAsync(NotificationState.Edited, result.ReturnValue));
            }

            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);

            return JSendInternalServerError(ex,
                _liquidLocalizer[Localize.ApiInternalServerError,
                    recordType => Localize.LibraryPhoto,
                    param => new { uniqueKey, photo },
                    exception => ex]);
        }
    }
    

    [HttpDelete("photo/{uniqueKey:guid}")] 
    [FlexAudit(AuditArea.OtherLt, AuditAction.Delete)]
    public async Task<ActionResult<Photo>> DeleteAsync(Guid uniqueKey)
    {
        using var method = _logger.TrackMethod(Level.Debug, this);

        try
        {
            var result = await _photoStore.DeleteAsync(uniqueKey);

            if (result == Common.Stores.StoreOperationResult.Success)
            {
                // Clients are told of the deletion with the store's ReturnValue.
                await NotifyAllAsync(p => p.OnPhotoAsync(NotificationState.Deleted, result.ReturnValue));
            }

            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);

            return JSendInternalServerError(ex,
                _liquidLocalizer[Localize.ApiInternalServerError,
                    recordType => Localize.LibraryPhoto,
                    param => new { uniqueKey },
                    exception => ex]);
        }
    }

    [HttpPost("photo/{cardholderKey:guid}/indexinterchange")]
    [FlexAudit(AuditArea.OtherLt, AuditAction.Edit)]
    public async Task<ActionResult<IEnumerable<Photo>>> PhotoIndexInterchangeAsync([FromRoute]Guid cardHolderKey, int primaryIndex, int secondaryIndex)
    {
        using var method = _logger.TrackMethod(Level.Debug, this);

        try
        {
            // The result carries a collection of photos, which OnPhotosAsync broadcasts as a
            // single Edited notification.
            var result = await _photoStore.InterchangeIndexesAsync(cardHolderKey, primaryIndex, secondaryIndex);

            if (result == Common.Stores.StoreOperationResult.Success)
            {
                await NotifyAllAsync(p => p.OnPhotosAsync(NotificationState.Edited, result.ReturnValue));
            }

            return CreateHttpResult(result);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);

            return JSendInternalServerError(ex,
                _liquidLocalizer[Localize.ApiInternalServerErrorWithId,
                    recordType => Localize.LibraryPhoto,
                    recordId => cardHolderKey,
                    param => new { cardHolderKey, primaryIndex, secondaryIndex },
                    exception => ex]);
        }
    }
}
