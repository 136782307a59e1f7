/*
 * Exposes api/v2 endpoints for badge printing: listing and downloading badge templates, recording
 * when a credential's badge was last printed, and serving cardholder photos. Each action runs
 * inside a tracked logging scope and delegates to a store. On any exception it logs the error and
 * returns a localized JSend internal-server-error response. A successful last-printed update is
 * broadcast to hub clients as an edit. A photo is resolved to a file path, typed from that path,
 * then read through the injected file system.
 */
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Common.JSend.Mvc;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace Flex.API.Controllers
{
	[AutoAuthorize]
	[ApiController]
	[Route("api/v2")]
	[Produces("application/json")]
	[ValidateModel]
	public class BadgeTemplateController : BroadcastController<IBadgeTemplateHubClient>
	{
		private readonly Gurock.SmartInspect.ISession<BadgeTemplateController> _logger;
		private readonly IBadgeTemplateStore _store;
		private readonly ILiquidStringLocalizer _liquidLocalizer;
		private readonly IPhotoStore _photoStore;
		private readonly IContentTypeProvider _contentTypeProvider;
		private readonly IFileSystem _fileSystem;

		public BadgeTemplateController(ISession<BadgeTemplateController> logger, IBadgeTemplateStore store, IFileSystem fileSystem, 
			ILiquidStringLocalizer liquidLocalizer, IPhotoStore photoStore, IContentTypeProvider contentTypeProvider)
		{
			_logger = logger;
			_store = store;
			// Sets the session level to Message, the same level every action passes to
			// TrackMethod.
			_logger.Level = Level.Message;
			this._fileSystem = fileSystem;
			this._liquidLocalizer = liquidLocalizer;
			_photoStore = photoStore;
			_contentTypeProvider = contentTypeProvider;
		}

		/// <summary>
		/// Gets available badge templates
		/// </summary>
		[HttpGet("badging/templates")]
		public async Task<ActionResult<string[]>> AvailableTemplates([FromQuery] bool serverSide = false)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(AvailableTemplates)))
			{
				try
				{
					// The serverSide query flag defaults to false and is passed through unchanged,
					// so its meaning is decided by the store.
					var templates = await this._store.AvailableTemplates(serverSide);
					return JSendOk(templates);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.Could_not_serve_event_MESSAGE_Could_not_select_record_EXCEPTION_exception, recordType => Localize.BadgeTemplate, exception => ex]);
				}
			}
		}

		/// <summary>
		/// Gets badge template as a zip archive
		/// </summary>
		[HttpGet("badging/template/{templateName}", Name = nameof(GetTemplateAsync))]
		public async Task<IActionResult> GetTemplateAsync(string templateName)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(GetTemplateAsync)))
			{
				try
				{
					var template = await this._store.GetTemplate(templateName);
					// Every non-Ok store result, not only a missing template, is reported to the
					// caller as file-not-found.
					if (template.Result != StoreOperationResult.Ok)
					{
						return JSendFileNotFound();
					}
					return File(template.ReturnValue, "application/zip");
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.Could_not_serve_event_MESSAGE_Could_not_select_record_EXCEPTION_exception, recordType => Localize.BadgeTemplate, param => new { templateName }, exception => ex]);
				}
			}
		}

		/// <summary>
		/// Update LastPrinted time of badge within given template
		/// </summary>
		[HttpPost("credential/{credentialKey:guid}/lastPrinted", Name = nameof(UpdateLastPrinted))]
		public async Task<ActionResult<bool>> UpdateLastPrinted(Guid credentialKey, [FromBody] BadgeTemplateUpdated updated)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(UpdateLastPrinted)))
			{
				try
				{
					var result = await this._store.UpdateLastPrinted(credentialKey, updated.LastPrinted, updated.TemplateName);
					// Clients are notified only on success, but CreateHttpResult still turns every
					// outcome into the HTTP response.
					if (result == StoreOperationResult.Ok)
					{
						// The broadcast is awaited before the response is built, so an exception
						// here lands in the catch and produces a 500 even though the store update
						// already succeeded.
						await this.NotifyAllAsync(client => client.OnBadgeTemplateAsync(NotificationState.Edited, result.ReturnValue));
					}
					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.Could_not_serve_event_MESSAGE_Could_not_update_record_param_EXCEPTION_exception, recordType => Localize.BadgeTemplate, recordId => credentialKey, param => new { credentialKey, updated.LastPrinted, updated.TemplateName }, exception => ex]);
				}
			}
		}

		/// <summary>
		/// Gets photo of given cardholder by the index of the photo (0 being the default)
		/// </summary>
		[ApiExplorerSettings(IgnoreApi = true)]
		[HttpGet("cardholder/{cardholderKey:guid}/photo/{photoIndex:int}", Name = nameof(GetPhotoByIndex))]
		public async Task<IActionResult> GetPhotoByIndex(Guid cardholderKey, int photoIndex)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(GetPhotoByIndex)))
			{
				try
				{
					var photo = await _photoStore.GetPathForAsync(cardholderKey, photoIndex);

					// A null or empty path means the cardholder has no photo at that index, which
					// yields 404 rather than an attempted read.
					if (string.IsNullOrEmpty(photo))
					{
						return JSendNotFound();
					}
					else
					{
						// The content type is inferred from the path alone. If the provider does
						// not recognize it, the request gets 400 and the file is never opened.
						if (!_contentTypeProvider.TryGetContentType(photo, out var contentType))
							return JSendBadRequest<string>("Invalid file type");

						// The whole file is buffered in memory before being returned. If the file
						// is missing or unreadable at that path, the read throws and the catch
						// reports a server error.
						var array = await _fileSystem.File.ReadAllBytesAsync(photo);
						return File(array, contentType);
					}
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.Could_not_serve_event_MESSAGE_Could_not_select_record_EXCEPTION_exception, recordType => Localize.PhotoPath, param => new { cardholderKey, photoIndex }, exception => ex]);
				}
			}
		}

	}

}
