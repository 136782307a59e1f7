/*
 * Serves HTTP endpoints for access level groups, their items and members, and for the groups
 * assigned to a credential. Almost every action follows one pattern: open a logging scope, make
 * one call on the injected group store, and turn the store result into a response with
 * CreateHttpResult. The members action instead calls the personnel credential executor and wraps
 * the result with JSendOk. Any exception is logged and returned as a JSend internal server error
 * carrying a localized message. Only removing groups from a credential notifies connected hub
 * clients, and only after the store reports success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using FluentValidation;
using Flex.API.Extensions;
using Flex.Audit;
using Flex.Authorization;
using Flex.Privileges;
using Flex.Hardware.DataObjects.Preprocessors;
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using Flex.Common.JSend.Mvc;
using Flex.Hardware.Stores.Abstraction;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Preprocessors;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Gurock.SmartInspect;
using Flex.Common.Mvc;
using Flex.Hardware.DataObjects;
using Flex.Common.Stores;
using Flex.Localization.Liquid;
using System.Linq.Expressions;
using Flex.Localization;
using Flex.Hardware.Services;
using Flex.SignalR;

namespace Flex.Hardware.Controllers
{
	/// <summary>
	/// Controller for managing access levels
	/// </summary>
	[AutoAuthorize]
	[ApiController]
	[Route("api/v2")]
	[Produces("application/json")]
	[ValidateModel]
	public class AccessLevelGroupController : BroadcastController<ICredentialHubClient>
	{
		/// <summary>
		/// Group store that backs every action except the members lookup.
		/// </summary>
		private readonly IAccessLevelGroupStore _store;
		private readonly ILiquidStringLocalizer _liquidLocalizer;
		/// <summary>
		/// Logging session whose level is set in the constructor; each action opens a TrackMethod
		/// scope on it.
		/// </summary>
		private readonly ISession<AccessLevelGroupController> _logger;
		/// <summary>
		/// Used only by CardholderCredentialMembers, which lists personnel credentials for a group
		/// rather than reading through the store.
		/// </summary>
		private readonly AccessLevelPersonnelCredentialListServiceExecutor _accessLevelPersonnelCredentialExecutor;

		/// <summary>
		/// Main constructor.
		/// </summary>
		/// <param name="store">Store.</param>
		public AccessLevelGroupController(IAccessLevelGroupStore store, ISession<AccessLevelGroupController> logger, ILiquidStringLocalizer liquidLocalizer, AccessLevelPersonnelCredentialListServiceExecutor accessLevelPersonnelCredentialExecutor)
		{
			_store = store;
			_logger = logger;
			// Every TrackMethod call in this class passes Level.Message, the same level assigned
			// here.
			_logger.Level = Level.Message;
			_liquidLocalizer = liquidLocalizer;
			_accessLevelPersonnelCredentialExecutor = accessLevelPersonnelCredentialExecutor;
		}

		/// <summary>
		/// Retrieves a list of access level groups.
		/// </summary>
		/// <returns></returns>
		[HttpGet("hardware/accesslevel/groups")]
		[ProducesResponseType(typeof(AccessLevelGroup[]), 200)]
		[FlexAudit(AuditArea.General, AuditAction.READ)]
		public async Task<ActionResult<IEnumerable<AccessLevelGroup>>> GetAllAsync()
		{
			// The using scope is disposed when the action leaves, whether it returns normally or
			// from the catch block, so the tracked method always closes.
			using (_logger.TrackMethod(Level.Message, this, nameof(GetAllAsync)))
			{
				try
				{
					var result = await _store.GetAllAsync();

					// CreateHttpResult turns the store's result into the HTTP response, so the
					// status and body come from the store outcome rather than from this action.
					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// List-level reads report E_InfrastructureGenericError with the plural
					// AccessLevelGroups record type. Item and write actions use
					// E_InfrastructureRecordMethodError with the singular AccessLevelGroup.
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.E_InfrastructureGenericError, recordType => ObjectType.AccessLevelGroups, exception => ex]);
				}
			}
		}

		/// <summary>
		/// Retrieves an access level group by a unique key.
		/// </summary>
		/// <returns></returns>
		[HttpGet("hardware/accesslevel/group/{uniqueKey:guid}")]
		[ProducesResponseType(typeof(AccessLevelGroup[]), 200)]
		[FlexAudit(AuditArea.General, AuditAction.READ)]
		public async Task<ActionResult<IEnumerable<AccessLevelGroup>>> GetAsync(Guid uniqueKey)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
			{
				try
				{
					// The route constraint {uniqueKey:guid} means only a well-formed GUID reaches
					// this call. Any other path segment does not match this route.
					var result = await _store.GetAsync(uniqueKey);

					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.E_InfrastructureGenericError, recordType => ObjectType.AccessLevelGroups, exception => ex]);
				}
			}
		}

		/// <summary>
		/// Retrieves items in an access level group by a unique key.
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <returns></returns>
		[HttpGet("hardware/accesslevel/group/{uniqueKey:guid}/items", Name = "SharedAccessLevelGroupItemsGet")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[FlexAudit(AuditArea.General, AuditAction.READ)]
		public async Task<IActionResult> Items(Guid uniqueKey)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(Items)))
			{
				try
				{
					// Returns the items currently held by the group identified by uniqueKey.
					// AvailableItems covers the pool that is not tied to a single group.
					var result = await _store.GetItems(uniqueKey);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Retrieves available access level group items.
		/// </summary>
		/// <returns></returns>
		[HttpGet("hardware/accesslevel/group/items", Name = "SharedAccessLevelGroupAvailableItemsGet")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[FlexAudit(AuditArea.General, AuditAction.READ)]
		public async Task<IActionResult> AvailableItems()
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(AvailableItems)))
			{
				try
				{
					// Takes no key; the store alone decides which items count as available.
					var result = await _store.GetAvailableItems();

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Deletes an access level.
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <returns></returns>
		[HttpDelete("hardware/accesslevel/group/{uniqueKey:guid}", Name = "SharedAccessLevelGroupDelete")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[Preprocess(Rule = typeof(AccessLevelGroupPreprocess), Method = nameof(AccessLevelGroupPreprocess.OnDelete))]
		public async Task<IActionResult> Delete(Guid uniqueKey)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(Delete)))
			{
				try
				{
					// Removes the whole group. The item-level delete is a separate action on the
					// /items route.
					var result = await _store.Delete(uniqueKey);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Deletes items from an access level.
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		[HttpDelete("hardware/accesslevel/group/{uniqueKey:guid}/items", Name = "SharedAccessLevelGroupItemsDelete")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[Preprocess(Rule = typeof(AccessLevelGroupPreprocess), Method = nameof(AccessLevelGroupPreprocess.OnDeleteItems))]
		[ConsumesJson]
		public async Task<IActionResult> DeleteItems(Guid uniqueKey, [FromBody, Required] IEnumerable<Guid> items)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(DeleteItems)))
			{
				try
				{
					// items holds item keys, not full item objects. Because the parameter is
					// marked Required and the class is an ApiController, a missing body fails
					// model validation before this line runs.
					var result = await _store.DeleteItems(uniqueKey, items);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Create an access level
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		[HttpPost("hardware/accesslevel/group", Name = "SharedAccessLevelGroupPost")]
		[ProducesResponseType(200)]
		[FlexAudit(AuditArea.General, AuditAction.CREATE)]
		[ConsumesJson]
		[Preprocess(Rule = typeof(AccessLevelGroupPreprocess), Method = nameof(AccessLevelGroupPreprocess.OnCreate))]
		public async Task<IActionResult> Create(CreateAccessLevelGroup level)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(Create)))
			{
				try
				{
					// The second argument is fixed to false, so callers of this endpoint cannot
					// change it.
					var result = await _store.Create(level, false);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Add items to an existing access level.
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <param name="items"></param>
		/// <param name="force">Force add if items are assigned to other access levels</param>
		/// <returns></returns>
		[HttpPost("hardware/accesslevel/group/{uniqueKey:guid}/items", Name = "SharedAccessLevelGroupItemsPost")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[FlexAudit(AuditArea.General, AuditAction.CREATE)]
		[ConsumesJson]
		[Preprocess(Rule = typeof(AccessLevelGroupPreprocess), Method = nameof(AccessLevelGroupPreprocess.OnAddItems))]
		public async Task<IActionResult> AddItems(Guid uniqueKey, [FromBody, Required] IEnumerable<AccessLevelGroupAddItem> items, [FromQuery]bool force)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(AddItems)))
			{
				try
				{
					// force is bound from the query string and defaults to false when absent. For
					// example, a POST to ".../items?force=true" passes true, while a plain
					// ".../items" passes false.
					var result = await _store.AddItems(uniqueKey, items, force);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Edit an access level
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <param name="group"></param>
		/// <returns></returns>
		[HttpPut("hardware/accesslevel/group/{uniqueKey:guid}", Name = "SharedAccessLevelGroupEdit")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[FlexAudit(AuditArea.General, AuditAction.MODIFY)]
		[Preprocess(Rule = typeof(AccessLevelGroupPreprocess), Method = nameof(AccessLevelGroupPreprocess.OnEdit))]
		[ConsumesJson]
		public async Task<IActionResult> Edit(Guid uniqueKey, EditAccessLevelGroup group)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(Edit)))
			{
				try
				{
					// Edits only the group's own fields from EditAccessLevelGroup. Its item list
					// is changed through EditItems on the /items route.
					var result = await _store.Edit(uniqueKey, group);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Edit an access level group items.
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <param name="items"></param>
		/// <returns></returns>
		[HttpPut("hardware/accesslevel/group/{uniqueKey:guid}/items", Name = "SharedAccessLevelGroupItemsPut")]
		[ProducesResponseType(typeof(IEnumerable<AccessLevelGroupItem>), 200)]
		[FlexAudit(AuditArea.General, AuditAction.MODIFY)]
		[ConsumesJson]
		[Preprocess(Rule = typeof(AccessLevelGroupPreprocess), Method = nameof(AccessLevelGroupPreprocess.OnEditItems))]
		public async Task<IActionResult> EditItems(Guid uniqueKey, [FromBody, Required] IEnumerable<AccessLevelGroupAddItem> items)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(EditItems)))
			{
				try
				{
					// Takes the same AccessLevelGroupAddItem shape as AddItems but has no force
					// flag, so nothing here overrides the store's handling of items assigned
					// elsewhere.
					var result = await _store.EditItems(uniqueKey, items);

					return CreateHttpResult(result);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		/// <summary>
		/// Get access level credentials
		/// </summary>
		[HttpGet("hardware/accesslevel/group/{groupKey:guid}/members", Name = "SharedPersonnelCredentialMembersGet")]
		[ProducesResponseType(typeof(AccessLevelPersonnelCredentialItem), 200)]
		[FlexAudit(AuditArea.General, AuditAction.READ)]
		public IActionResult CardholderCredentialMembers(Guid groupKey)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(CardholderCredentialMembers)))
			{
				try
				{
					// GetItems is called synchronously, which is why this action is not async.
					var members = _accessLevelPersonnelCredentialExecutor.GetItems(groupKey);
					// The executor's output goes out through JSendOk as a 200 response. Unlike the
					// store-backed actions, it is not passed through CreateHttpResult.
					return JSendOk(members);
				}
				catch (Exception e)
				{
					_logger.LogException(e);
					return JSendInternalServerError(e, _liquidLocalizer[Localize.E_InfrastructureRecordMethodError, 
						recordType => ObjectType.AccessLevelGroup, exception => e]);
				}
			}
		}

		#region Access Groups

		/// <summary>
		/// Get a list of access level groups that need to be assigned to a credential.
		/// </summary>
		/// <param name="uniqueKey">The unique key of the credential</param>
		/// <returns></returns>
		[HttpGet("credential/{uniqueKey:guid}/accesslevel/groups", Name = "CredentialAssignedAccessLevelGroups")]
		[FlexAudit(AuditArea.General, AuditAction.READ, forceHttpGetMinimalAudit:true)]
		[Preprocess(Rule = typeof(CredentialPreprocess), Method = nameof(CredentialPreprocess.OnGetAccessLevelGroups))]
		public async Task<ActionResult<IEnumerable<AccessLevelGroup>>> GetAccessLevelGroupsAsync(Guid uniqueKey)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(GetAccessLevelGroupsAsync)))
			{
				try
				{
					// This overload of GetAllAsync takes a credential key and returns the groups
					// for that credential. The parameterless overload in GetAllAsync returns every
					// group.
					var result = await _store.GetAllAsync(uniqueKey);

					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// Credential-scoped errors use the CredentialVerification record type and pass
					// the credential key as a template parameter, so the localized message can
					// name it.
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.E_InfrastructureGenericError, recordType => ObjectType.CredentialVerification,
						param => new { credentialKey = uniqueKey }, exception => ex]);
				}
			}
		}

		/// <summary>
		/// Remove a list of access level groups.
		/// </summary>
		/// <param name="uniqueKey">The unique key of the credential</param>
		/// <returns></returns>
		[HttpDelete("credential/{uniqueKey:guid}/accesslevel/groups", Name = "CredentialRemoveAccessLevelGroups")]
		[Preprocess(Rule = typeof(CredentialPreprocess), Method = nameof(CredentialPreprocess.OnRemoveAccessLevelGroups))]
		[ConsumesJson]
		public async Task<ActionResult<bool>> RemoveAccessLevelGroupsAsync(Guid uniqueKey, [FromBody, Required] List<Guid> accessLevelGroupKeys)
		{
			using (_logger.TrackMethod(Level.Message, this, nameof(RemoveAccessLevelGroupsAsync)))
			{
				try
				{
					// Removes each listed group key from the credential identified by uniqueKey in
					// a single store call.
					var result = await _store.RemoveAccessLevelGroupsAsync(uniqueKey, accessLevelGroupKeys);

					// Clients are notified only on success. A failed or partial outcome goes
					// straight to CreateHttpResult with no broadcast, so hubs never see an
					// unapplied change. The notification carries NotificationState.New with the
					// store's ReturnValue.
					if (result == StoreOperationResult.Success)
						// Notify connected clients
						await NotifyAllAsync(p => p.OnCredentialAccessLevelAsync(NotificationState.New, result.ReturnValue));

					// The response is built the same way whether or not a notification was sent.
					// The HTTP result always reflects the store outcome, not the broadcast.
					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// Both the credential key and the requested group keys go into the message
					// parameters, so the logged error shows exactly which removal failed.
					return JSendInternalServerError(ex, _liquidLocalizer[Localize.E_InfrastructureGenericError, recordType => ObjectType.CredentialVerification, 
						param => new { credentialKey = uniqueKey, accessLevelGroupKeys }, exception => ex]);
				}
			}
		}
		#endregion
	}
}
