/*
 * Provides three cardholder actions on a controller that broadcasts to hub clients: removing
 * precision access levels for given doors, setting a precision use limit, and uploading a photo.
 * Each action runs inside a logger tracking scope and calls a store. Only when the store reports
 * success does it notify every connected client with the store's return value, and then it turns
 * the store result into an HTTP result. Any exception is logged and answered with a JSend internal
 * server error whose localized message carries the call's arguments. The upload first writes the
 * form file to a temporary file and then hands that path to the photo store.
 */
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Common;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Common.Temporary;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Flex.API.Controllers
{
    /// <summary>
    /// Holds cardholder related methods
    /// </summary>
    public partial class CardholderController : BroadcastController<ICardholderHubClient>
    {        
        /// <summary>
        /// Removes the precision access levels by unique key and door keys list
        /// </summary>
        /// <param name="uniqueKey">Personnel unique key</param>
        /// <param name="doorKeys">List of Door keys</param>
        /// <returns>Returns removed result</returns>
        public async Task<ActionResult<bool>> RemovePrecisionAccessLevelsAsync(Guid uniqueKey, List<Guid> doorKeys)
        {
            // The tracking scope encloses the try/catch, so a failure is logged while the method
            // is still being tracked.
            using (_logger.TrackMethod(Level.Message, this, nameof(RemovePrecisionAccessLevelsAsync)))
            {
                try
                {
                    var result = await _store.RemovePrecisionAccessLevelsAsync(uniqueKey, doorKeys);
                    // Clients get a Deleted notice only on success, and the broadcast finishes
                    // before the HTTP result is built; a failed removal is returned without any
                    // broadcast.
                    if (result == StoreOperationResult.Success)
                        await NotifyAllAsync(p => p.OnCardholderAccessLevelAsync(NotificationState.Deleted, result.ReturnValue));
                    return CreateHttpResult(result);
                }
                catch (Exception ex) 
                { 
                    _logger.LogException(ex);
                    // The localized error names the cardholder record type and includes both the
                    // personnel key and the door key list, so the failing input can be found in
                    // the response.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Liquid_ErrorBeginAtMethodArguments, recordType => Localize.Cardholder, param => new { personnelKey = uniqueKey, doorKeys = doorKeys }, exception => ex]);
                }
            }
        }


        /// <summary>
        /// Sets Use limit on precision hardware for the personnel
        /// </summary>
        /// <param name="uniqueKey">Uniquekey of the personnel</param>
        /// <param name="useLimit">Use limit count on Precision hardware</param>
        /// <returns>Returns use limit result</returns>
        public async Task<ActionResult<bool>> SetUseLimitsAsync(Guid uniqueKey, int useLimit)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(SetUseLimitsAsync)))
            {
                try
                {
                    var result = await _store.SetUseLimitAsync(uniqueKey, useLimit);
                    // A changed use limit is broadcast as an Edited hardware notification rather
                    // than as an access level one.
                    if (result == StoreOperationResult.Success)
                        await NotifyAllAsync(p => p.OnCardholderHardwareAsync(NotificationState.Edited, result.ReturnValue));
                    
                    return CreateHttpResult(result);
                }
                catch (Exception ex) 
                { 
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Liquid_ErrorBeginAtMethodArguments, recordType => Localize.Cardholder, param => new { source = uniqueKey, useLimit = useLimit }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Uloads picture of the cardholder
        /// </summary>
        /// <param name="uniqueKey">Unique key of the personnel</param>
        /// <param name="file">The file</param>
        /// <param name="temporaryFiles">Temporary files provider</param>
        /// <param name="photoStore">Photo store</param>
        ///<returns>Returns the photo of the personnel uploaded results</returns>
        public async Task<ActionResult<Photo>> UploadAsync(Guid uniqueKey, IFormFile file, ITemporaryFiles temporaryFiles, IPhotoStore photoStore)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(UploadAsync)))
            {
                try
                {
                    var result = default(StoreResult<Photo>);
                    // A missing or zero-length upload is rejected before any temporary file is
                    // created or any store is called.
                    if (file == null || file.Length <= 0)
                        return CreateHttpResult(new StoreResult<int>(StoreOperationResult.Failure, _liquidLocalizer[Localize.Liquid_InvalidArgumentWithExpected, recordType => Localize.Liquid_InvalidArgumentWithExpected, param => new { uniqueKey = uniqueKey, file = file }]));
                    var filePath = temporaryFiles.GetTempFileName();
                    // The using block closes the stream before SaveAsync runs, so the copied bytes
                    // are written out and the file is not held open while the photo store reads
                    // it.
                    using (var stream = new FileStream(filePath, FileMode.Create)) await file.CopyToAsync(stream);
                    // The personnel unique key is resolved to a user id, which SaveAsync takes
                    // alongside the temporary path.
                    var userId = await photoStore.GetPersonnelUserIdAsync(uniqueKey);
                    result = await photoStore.SaveAsync(filePath, userId);
                    // On failure the store result is returned directly, which skips creating the
                    // link and broadcasting Added.
                    if (result != StoreOperationResult.Success) return CreateHttpResult(result);
                    // The link comes from the named route PersonnelUploadPhoto and is keyed by the
                    // saved photo's unique key, not the personnel key; it is returned together
                    // with the result.
                    var link = Url.Link($"PersonnelUploadPhoto", new { uniqueKey = result.ReturnValue.UniqueKey });

                    await NotifyAllAsync(p => p.OnCardholderPhotoAsync(NotificationState.Added, result.ReturnValue));
                    return CreateHttpResult(result, link);
                }
                catch (Exception ex) 
                { 
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Liquid_ErrorBeginAtMethodArguments, recordType => Localize.Photo, param => new { uniqueKey = uniqueKey, file = file }, exception => ex]);
                }
            }
        }
    }
}
