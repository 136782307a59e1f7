using System.Security.Claims;
using AutoMapper;
using Flex.API.CustomFilters;
using Flex.API.DataObjects;
using Flex.API.Dtos;
using Flex.API.Extensions;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.Common;
using Flex.Common.Extensions;
using Flex.Common.JSend.Mvc;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Common.Security;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore.Extensions;
using Flex.EntityFrameworkCore.Models;
using Flex.EntityFrameworkCore.Mvc.Models;
using Flex.EntityFrameworkCore.SavedSearches.Extensions;
using Flex.Hardware.WebSocket;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Flex.SignalR;
using Gurock.SmartInspect;
using LinqKit;
using MapperProfiles;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Controllers
{
	[Route("api/v2")]
	[ApiController]
	[AutoAuthorize()]
	[ValidateModel]
	public partial class CardholderController(ASelectStore<Credential> selectCredentialStore,
		ASelectStore<Cardholder> selectStore, ICredentialStore credentialStore, ICardholderStore store,
		ISystemStore systemStore, ASavedSearchStore<CardholderSavedSearch> savedSearchesStore, IUser user, 
		ILiquidStringLocalizer liquidLocalizer, ILogger logger
	) : BroadcastController<ICardholderHubClient>
	{
		private readonly ASelectStore<Credential> _selectCredentialStore = selectCredentialStore;
		private readonly ASelectStore<Cardholder> _selectStore = selectStore;
		private readonly ICredentialStore _credentialStore = credentialStore;
		private readonly ICardholderStore _store = store;
		private readonly ISystemStore _systemStore = systemStore;

		private readonly ASavedSearchStore<CardholderSavedSearch> _savedSearchesStore = savedSearchesStore;

		private readonly IUser _user = user;
		private readonly ILiquidStringLocalizer _liquidLocalizer = liquidLocalizer;
		private readonly ILogger _logger = logger;

		// GET api/v2/personnel/shared
		[HttpGet("personnel/shared", Name = nameof(CardholderSharedSelect))]
		[Private(SystemPrivilege.EditCardholder)]
		public async Task<ActionResult<ListDataItem>> CardholderSharedSelect([FromQuery] ListOptions options)
			=> await ControllerHelpers.ListSharedAsync(
				multiSelect: () =>
				{
					// Only departments the operator can reach are offered; Expand lets the store
					// translate the built predicate into SQL.
					var branch = _user.GetOperatorCustomBranchAccessPredicate<CardholderView>();
					return _selectCredentialStore.SelectAll("personnel_multi_select_shared", branch.Expand()) as IQueryable<ListDataItem>;
				},
				edit: () =>
				{
					// The same branch filter applies to the edit list, so an operator cannot pick
					// a cardholder outside their branches.
					var branch = _user.GetOperatorCustomBranchAccessPredicate<CardholderView>();
					return _selectStore.SelectAll("shared", branch.Expand()) as IQueryable<ListDataItem>;
				});

		// GET api/v2
		[HttpGet(Name = nameof(CardholderSelect))]
		[Private(SystemPrivilege.AccessSystemManagementApplication)]
		public async Task<ActionResult<PageData<ListDataItem>>> CardholderSelect(
			[FromQuery] ListOptions options)
			=> await ControllerHelpers.ListAsync(options,
				list: () =>
				{
					// The paged list is limited to the operator's branches the same way; the
					// predicate here is built on Cardholder, not CardholderView.
					var branch = _user.GetOperatorCustomBranchAccessPredicate<Cardholder>();
					return _selectStore.SelectAll("list", branch.Expand(), true) as IQueryable<ListDataItem>;
				});

		// DELETE api/cardholder/credentials
		[HttpDelete("personnel/credentials", Name = nameof(DeleteCredentialManyAsync))]
		[ActionName(nameof(DeleteCredentialManyAsync))]
		[Private(SystemPrivilege.EditCardholder, SystemPrivilege.CreateCardholder)]
		public async Task<ActionResult<IEnumerable<Guid>>> DeleteCredentialManyAsync([FromBody] List<Guid> uniqueKeys)
		{
			// Disposing the tracker at the end of the method closes the method's log scope,
			// including when it returns through the catch.
			using var tracker = _logger.TrackMethod();
			try
			{
				// NOTE: The API allows this operation but we do not do this in the webapp - webapp requires one credential - only deleting one credential 
				// is meaningful from the user's perspective
				var result = await _credentialStore.DeleteAsync(uniqueKeys);

				// The notification carries no credential and is sent even when the store reports
				// failure, so listening clients must reload rather than apply a delta.
				await NotifyAllAsync(p => p.OnCardholderCredentialAsync(NotificationState.Deleted, default));

				return CreateHttpResult<IEnumerable<Guid>>(result, null);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotDelete,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		/// <summary>
		/// Instead of having one version for a transient credential, we have a separate URL for
		/// updating the credential - this makes it so we can easily "upsert" the entire cardholder
		/// itself - so this is a completely separate call
		/// </summary>
		/// <param name="uniqueKey">the credential's guid</param>
		/// <param name="accessLevelKeys">the access levels applied to the credential</param>
		// PUT api/cardholder/personnel/credentials/xxxx-xxxx-xxxx-xxxx
		[HttpPut("personnel/credentials/{uniqueKey:guid}", Name = nameof(DeleteCredentialOneAsync))]
		[ActionName(nameof(DeleteCredentialOneAsync))]
		[Private(SystemPrivilege.EditCardholder, SystemPrivilege.CreateCardholder)]
		public async Task<ActionResult<bool>> DeleteCredentialOneAsync(Guid uniqueKey, List<Guid> accessLevelKeys)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// This route is a PUT that removes the credential from the cardholder while
				// UpdateExisting keeps the record, and the given access level keys become its
				// defaults, so clients are told the credential was edited, not deleted.
				var result = await _credentialStore.DeleteAsync([uniqueKey], defaultAccessLevelKeys: accessLevelKeys, options: new() { UpdateExisting = true } );

				// As with the bulk delete, clients get an edit notice with no payload and it goes
				// out whatever the store result was.
				await NotifyAllAsync(p => p.OnCardholderCredentialAsync(NotificationState.Edited, default));
				return CreateHttpResult<bool>(result, null);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotDelete,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		/// <summary>
		/// This inserts a credential as initially created on Client, but unsaved until they name it for real and
		/// hit Save - we get one call to create the cardholder with credential, and then if they add other credentials
		/// we call this api which simply links one additional credential to the cardholder
		/// </summary>
		/// <param name="uniqueKey"></param>
		/// <param name="credential"></param>
		// POST api/cardholder/personnel/8f4747e2-e7e9-4e40-ab15-3b23c649ea17/credentials
		[HttpPost("personnel/{uniqueKey:guid}/credentials", Name = nameof(PostCredentialAsync))]
		[ActionName(nameof(PostCredentialAsync))]
		[Private(SystemPrivilege.EditCardholder, SystemPrivilege.CreateCardholder)]
		public async Task<ActionResult<Credential>> PostCredentialAsync(Guid uniqueKey, Credential credential, [FromQuery]bool addDefaultAccessLevels = false)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// With addDefaultAccessLevels set, the store also applies default access levels to
				// the new credential; false leaves its access as sent.
				var result = await _store.InsertAsync(uniqueKey, credential, addDefaultAccessLevels);
				if (result != StoreOperationResult.Success)
					return CreateHttpResult(result);

				// Update all listening clients as well
				var uri = Url.Link("CardholderInsertCredentials", new { nodeId = result.ReturnValue.UniqueKey }); // NOTE: resource id is the new object's uniqueKey

				await NotifyAllAsync(p => p.OnCardholderCredentialAsync(NotificationState.Added, result.ReturnValue));
				return CreateHttpResult(result, uri);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.CouldNotSave,
					recordType => Localize.DataObject_Credential,
					param => new { uniqueKey, credential },
					exception => ex
				]);
			}
		}

		[HttpPost("personnel/{cardholderKey:guid}/privileges", Name = nameof(PersonnelSetCustomPrivileges))]
		[ActionName(nameof(PersonnelSetCustomPrivileges))]
		[Private(SystemPrivilege.EditCardholder, SystemPrivilege.CreateCardholder)]
		public async Task<ActionResult<int>> PersonnelSetCustomPrivileges(Guid cardholderKey,
			[FromBody] CustomPrivilegesChangeRequest request
		)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// NOTE: TransientID will be 0 if nothing is to be deleted
				var result = await _store.SetCustomPrivilegesAsync(cardholderKey, request);
				if (result != StoreOperationResult.Success)
					return CreateHttpResult(result);

				await NotifyAllAsync(p => p.OnCardholderPrivilegesAsync(NotificationState.Added, result.ReturnValue));
				return CreateHttpResult(result);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotSave,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		// GET api/v2/personnel/{uniqueKey}
		[HttpGet("personnel/{uniqueKey:guid}", Name = nameof(CardholderSelectOne))]
		[Private(SystemPrivilege.EditCardholder, SystemPrivilege.CreateCardholder)]
		public async Task<ActionResult<Cardholder>> CardholderSelectOne(Guid uniqueKey)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// The store is synchronous; this action does no awaiting.
				var result = _selectStore.SelectOne(uniqueKey);
				return CreateHttpResult(result, null);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotLoadRecord,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		/// <summary>
		/// Both routes bind to this one action; the select name is built from which route matched,
		/// so the personnel_image route always loads the default custom-access content and the
		/// client drops it when the operator lacks the search privileges listed below.
		/// </summary>
		[HttpGet("personnel/{cardholderKey:guid}/credentials/{credentialKey:guid}/access", Name = nameof(PersonnelSelectCustomAccess))]
		[HttpGet("personnel_image/{cardholderKey:guid}/credentials/{credentialKey:guid}/access", Name = "personnel_image")]
		[ActionName(nameof(PersonnelSelectCustomAccess))]
		[Private(SystemPrivilege.SearchCardholders, SystemPrivilege.SearchCredentials, SystemPrivilege.SearchTransactions,
			SystemPrivilege.CreateCredential, SystemPrivilege.EditCardholder)]
		// The client will generally decide based on privileges what parts to load - person_image always comes back with the default
		// content, and then it's ignored by client if the person does not have the search privileges above
		public async Task<ActionResult<IEnumerable<AccessLevel>>> PersonnelSelectCustomAccess(Guid cardholderKey, Guid credentialKey)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// The suffix comes from the request route, so the same action reads a different
				// select for each of its two URLs; a third route here needs a matching select or
				// the lookup gets an unknown name.
				var selectString = $"personnel{ControllerHelpers.GetControllerType(HttpContext, "custom_access", true)}";
				var result = _store.SelectCardholderCredentialAccess(selectString, cardholderKey, credentialKey);

				if (result != StoreOperationResult.Success)
					return CreateHttpResult(result);

				return CreateHttpResult(result);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotLoadRecord,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		[HttpGet("personnel_image/{uniqueKey:guid}", Name = $"{nameof(CardholderSelectImage)}")]
		[Private(SystemPrivilege.SearchCredentials)]
		public async Task<ActionResult> CardholderSelectImage(Guid uniqueKey)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				var result = _selectStore.SelectOne(uniqueKey);
				if (result != StoreOperationResult.Success)
					return CreateHttpResult(result);

				// A cardholder with no image returns 204 instead of an error, so callers can treat
				// a missing photo as normal.
				if (result.ReturnValue.CardholderImage is null)
					return NoContent();

				// Image bytes are always served as JPEG whatever format they were stored in.
				return File(result.ReturnValue.CardholderImage.ImageData, "image/jpeg");
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotLoadRecord,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		// POST api/cardholder
		[HttpPost("personnel", Name = "CardholderInsert")]
		[ActionName("personnel")]
		[Private(SystemPrivilege.EditCardholder, SystemPrivilege.CreateCardholder)]
		public async Task<ActionResult<Cardholder>> PostAsync([FromBody] Cardholder cardholder)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// NOTES: this causes it to add the specified credentials in the
				// _request.AddCredentialUniqueKeys list - if any -  and to link them up, and then to update all
				// the access levels for those credentials - (no incrementaldeltas are allowed when inserting)
				var result = await _store.InsertAsync(cardholder);
				if (result != StoreOperationResult.Success)
					return CreateHttpResult(result);

				// Update all listening clients as well
				var uri = Url.Link("CardholderInsert", new { nodeId = result.ReturnValue.UniqueKey }); // NOTE: resource id is the new object's uniqueKey

				// Clients get the stored cardholder, so keys or fields filled in by the insert
				// are in this notification.
				await NotifyAllAsync(p => p.OnCardholderAsync(NotificationState.Added, result.ReturnValue));
				return CreateHttpResult(result, uri);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.CouldNotSave,
					recordType => Localize.Personnel,
					param => new { personnel = cardholder },
					exception => ex
				]);
			}
		}

		// PUT api/cardholder/uniquekey
		[HttpPut("personnel/{uniqueKey:guid}", Name = nameof(PutAsync))]
		[ActionName("personnel")]
		[Private(SystemPrivilege.EditCardholder)]
		public async Task<ActionResult<Cardholder>> PutAsync(Guid uniqueKey, [FromBody] Cardholder cardholder)
		{
			using var tracker = _logger.TrackMethod();

			try
			{
				var result = await _store.UpdateAsync(uniqueKey, cardholder);
				if (result == StoreOperationResult.Success)
				{
					// Only a successful update notifies clients, and they receive the stored
					// cardholder rather than the posted body.
					await NotifyAllAsync(p => p.OnCardholderAsync(NotificationState.Edited, result.ReturnValue));
				}
				return CreateHttpResult(result);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.CouldNotSave,
					recordType => Localize.Personnel,
					param => new { uniqueKey, personnel = cardholder },
					exception => ex
				]);
			}
		}

		#region Cardholder Previews Methods

		[HttpGet("personnel/{cardholderUniqueKey:guid}/visits", Name = nameof(SelectPersonnelVisits))]
		public async Task<ActionResult<VisitView>> SelectPersonnelVisits(Guid cardholderUniqueKey, ITableOptions options)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// They went to the cardholder Q&A from the regular Q&A grid
				var parameters = new SqlParameter[1] { new("CardholderUniqueKey", cardholderUniqueKey) };
				return await ControllerHelpers.ListSharedAsync(
					// PERFORMANCE: This query is very slow right now
					list: () => _store.SelectCardholderVisits("list", parameters)
				);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotLoadRecord,
						param => new { recordType }),
					addException: true
				]);
			}
		}

		#endregion



		// PATCH api/personnel/query/savedsearches/preview
		// This runs an adhoc query - to be used when the user is starting out by specifying some criteria
		[HttpPatch("personnel/query/savedsearches/preview", Name = nameof(GetPreviewResults))]
		[ActionName(nameof(GetPreviewResults))]
		public async Task<ActionResult<IEnumerable<ListDataItem>>> GetPreviewResults([FromBody] CardholderSavedSearch patchedEntity)
		{
			using var tracker = _logger.TrackMethod();
			try
			{
				// Make sure the search text they pass in is valid
				if (patchedEntity == null)
				{
					throw new Exception("Invalid query text");
				}

				var result = _savedSearchesStore.SelectPreviewResults(typeof(Cardholder), patchedEntity,
					systemPrivilege: SystemPrivilege.SearchCardholders,
					ruleFilter: (rules) =>
						rules.Where(x => x.FullFieldName != nameof(DataObjects.Cardholder.DepartmentUniqueKey) || ControllerHelpers.BranchPredicate.Compile()((Guid)x.Value))
				);

				return CreateHttpResult(result, null);
			}
			catch (Exception ex)
			{
				_logger.LogException(ex);
				return JSendInternalServerError(ex, _liquidLocalizer[Localize.UserInterface
					.Format(recordType => Localize.UserInterface.CouldNotLoadRecord,
						param => new { recordType = Localize.Personnel })]);
			}
		}
	}
}
