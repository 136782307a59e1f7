/*
 * Exposes HTTP endpoints that change card access levels for one card, for all cards, or by
 * applying a time schedule to doors. Each action follows the same path: it opens a tracked logging
 * scope, calls the matching store method, broadcasts an "Added" access-level notification to every
 * hub client only when the store reports success, and then converts the store result into an HTTP
 * response. Any exception is logged and turned into a JSend internal server error whose localized
 * message carries the request parameters.
 */
using Flex.Authorization.Enumerations;

using FluentValidation;

using Gurock.SmartInspect;

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Privileges = Flex.Privileges.Privileges;

namespace Flex.API.Controllers {
	using AccessControl;
	using AccessControl.Commands;

	using Common.Mvc;
	using Common.Stores;

	using Hubs;
	using Hubs.Clients;

	using JSend;
	using JSend.Mvc.ActionResults;
	using JSendCandidate = Candidates.JSend;

	using Localization;

	using Microsoft.AspNetCore.Authorization;
	using Microsoft.AspNetCore.Mvc;

	public partial class CardholderController : Flex.SignalR.BroadcastController<ICardholderHubClient> {
		/// <summary>
		/// The guid route constraint means a non-GUID segment does not match this action.
		/// </summary>
		[HttpPost( "cards/{uniqueKey:guid}/accesslevels" )]
		[Produces( JSendCandidate.MediaTypeNames.Application.Json )]
		[AuthorizeAdmin( StandardPrivileges.CardInformationEdit.Modify )]
		public async Task<ActionResult<bool>> ApplyAccessLevelsAsync( [FromRoute] Guid uniqueKey, [FromBody] List<Guid> accessLevelKeys ) {
			try {
				// Declared outside the tracking block so the result is still in scope for
				// CreateHttpResult after the tracker is disposed.
				StoreResult<bool> result;

				// The tracker lives until the block closes, so the tracked span covers both the
				// store call and the broadcast.
				using ( MethodTracker _ = _logger.TrackMethod( Level.Message, this, nameof( ApplyAccessLevelsAsync ) ) ) {
					result = await _store.ApplyAccessLevelsAsync( uniqueKey, accessLevelKeys );

					// A failed store result skips the broadcast but still flows to
					// CreateHttpResult, which builds the response from that result.
					if ( result == StoreOperationResult.Success ) {
						// Clients receive the store's boolean return value, not the card key or
						// access-level keys.
						await NotifyAllAsync( p => p.OnCardholderAccessLevelAsync( NotificationState.Added, result.ReturnValue ) );
					}
				}

				return CreateHttpResult( result );
			} catch ( Exception ex ) {
				_logger.LogException( ex );

				// The localizer gets the record type, an anonymous object of the request values
				// and the exception, so the error text can name what failed.
				return JSendInternalServerError( ex, _liquidLocalizer[ Localize.StringBuilder_InsufficientCapacity,
					recordType => Localize.CardAccessLevel,
					param => new { personnelKey = uniqueKey, accessLevelKeys },
					exception => ex ] );
			}
		}

		/// <summary>
		/// With no card key in the route, the store applies the listed access levels across all
		/// cards.
		/// </summary>
		[HttpPost( "cards/accesslevels" )]
		[Produces( JSendCandidate.MediaTypeNames.Application.Json )]
		[AuthorizeAdmin( StandardPrivileges.CardInformationEdit.Modify )]
		public async Task<ActionResult<bool>> ApplyAccessLevelsToAllAsync( [FromBody] List<Guid> accessLevelKeys ) {
			try {
				StoreResult<bool> result;

				using ( MethodTracker _ = _logger.TrackMethod( Level.Message, this, nameof( ApplyAccessLevelsToAllAsync ) ) ) {
					result = await _store.ApplyAccessLevelsToAllAsync( accessLevelKeys );

					if ( result == StoreOperationResult.Success ) {
						await NotifyAllAsync( p => p.OnCardholderAccessLevelAsync( NotificationState.Added, result.ReturnValue ) );
					}
				}

				return CreateHttpResult( result );
			}
			catch ( Exception ex ) {
				_logger.LogException( ex );

				return JSendInternalServerError( ex, _liquidLocalizer[ Localize.StringBuilder_InsufficientCapacity,
					recordType => Localize.CardAccessLevel,
					param => new { accessLevelKeys },
					exception => ex ] );
			}
		}

		/// <summary>
		/// Same path as the single-card POST, but as a PUT that takes a bulk access-level object
		/// instead of a plain key list.
		/// </summary>
		[HttpPut( "cards/{uniqueKey:guid}/accesslevels" )]
		[Produces( JSendCandidate.MediaTypeNames.Application.Json )]
		[AuthorizeAdmin( StandardPrivileges.CardInformationEdit.Modify )]
		public async Task<ActionResult<bool>> ApplyBulkAccessLevelsAsync( [FromRoute] Guid uniqueKey, [FromBody] DataObjects.BulkAccessLevels bulkAccessLevels ) {
			try {
				StoreResult<bool> result;

				using ( MethodTracker _ = _logger.TrackMethod( Level.Message, this, nameof( ApplyBulkAccessLevelsAsync ) ) ) {
					result = await _store.ApplyBulkAccessLevelsAsync( uniqueKey, bulkAccessLevels );

					if ( result == StoreOperationResult.Success ) {
						await NotifyAllAsync( p => p.OnCardholderAccessLevelAsync( NotificationState.Added, result.ReturnValue ) );
					}
				}

				return CreateHttpResult( result );
			}
			catch ( Exception ex ) {
				_logger.LogException( ex );

				return JSendInternalServerError( ex, _liquidLocalizer[ Localize.StringBuilder_InsufficientCapacity,
					recordType => Localize.CardAccessLevel,
					param => new { personnelKey = uniqueKey, cardAccessLevels = bulkAccessLevels },
					exception => ex ] );
			}
		}

		/// <summary>
		/// Both routes reach this action, and only the second one carries a card key; door keys
		/// come from the query string, not the body.
		/// </summary>
		[HttpPost( "cards/accesslevels/time-schedule/{timeScheduleId:int}" )]
		[HttpPost( "cards/{uniqueKey:guid}/accesslevels/time-schedule/{timeScheduleId:int}" )]
		[Produces( JSendCandidate.MediaTypeNames.Application.Json )]
		[AuthorizeAdmin( StandardPrivileges.CardInformationEdit.Modify )]
		public async Task<ActionResult<bool>> ApplyTimeScheduleToAccessLevelsAsync( [FromRoute] Guid uniqueKey, [FromQuery] List<Guid> doorKeys, [FromRoute] int timeScheduleId ) {
			try {
				StoreResult<bool> result;

				using ( MethodTracker _ = _logger.TrackMethod( Level.Message, this, nameof( ApplyTimeScheduleToAccessLevelsAsync ) ) ) {
					result = await _store.ApplyTimeScheduleToAccessLevelsAsync( uniqueKey, doorKeys, timeScheduleId );

					if ( result == StoreOperationResult.Success ) {
						await NotifyAllAsync( p => p.OnCardholderAccessLevelAsync( NotificationState.Added, result.ReturnValue ) );
					}
				}

				return CreateHttpResult( result );
			}
			catch ( Exception ex ) {
				_logger.LogException( ex );

				// Unlike the other actions, the parameters are passed to the localizer as one
				// formatted string rather than an anonymous object.
				return JSendInternalServerError( ex, _liquidLocalizer[ Localize.StringBuilder_InsufficientCapacity,
					recordType => Localize.CardAccessLevel,

					param => $"Parameters '{nameof( uniqueKey )}' = '{uniqueKey}', '{nameof( timeScheduleId )}' = '{timeScheduleId}', '{nameof( doorKeys )}' = '{doorKeys}'.",
					exception => ex ] );
			}
		}
	}
}
