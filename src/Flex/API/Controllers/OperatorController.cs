/*
 * Exposes operator records over HTTP under api/v2, with count, full or paged listing, lookup by
 * username, insert, update and delete, each handed to an IOperatorStore. Every action runs inside
 * a tracked logging scope and turns the store's result into a JSend response through
 * CreateHttpResult. After a successful insert, update or delete, the returned record is broadcast
 * to operators-hub clients with NotifyAllAsync. Any exception is logged and answered with a
 * localized internal-server-error response that carries the request's inputs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

using Gurock.SmartInspect;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.SignalR;
using Flex.Common.Mvc;
using Flex.API.DataObjects;
using Flex.API.Hubs;
using Flex.API.Hubs.Clients;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Controllers
{
	[AutoAuthorize]
	[ApiController]
	[Route("api/v2")]
	[Produces("application/json")]
	public class OperatorController : BroadcastController<IOperatorsHubClient>
	{
		private readonly IOperatorStore _store;
		private readonly ISession<OperatorController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// The logger's level is set to Message here, the same level that every action passes to
        /// TrackMethod.
        /// </summary>
        public OperatorController(IOperatorStore store, ISession<OperatorController> logger, ILiquidStringLocalizer liquidLocalizer)
		{
			
			_store = store;
			_logger = logger;
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;

        }

        /// <summary>
        /// Count available records
        /// </summary>
        [HttpGet]
		[Route("operators/count")]
		public async Task<ActionResult<int>> CountAsync([FromQuery] string where = null)
		{
			// With a null logger the using statement receives null, which C# allows, so the action
			// still runs without tracking.
			using (_logger?.TrackMethod(Level.Message, this))
			{
				try
				{
					// The where string goes to the store as given, including null when the query
					// omits it.
					var result = await _store.CountAsync(where);
					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger?.LogException(ex);
                    // The localizer gets its template values as named lambdas: recordType,
                    // exception and, in the other actions, param holding the request inputs.
                    return JSendInternalServerError(ex, _liquidLocalizer[@Localize.OperationFailed, recordType => @Localize.RecordType, exception => ex]);

                }
			}
		}

		/// <summary>
		/// Delete a Operator
		/// </summary>
		[HttpDelete("operator/{username}")]
		public async Task<ActionResult<Operator>> DeleteAsync(string username)
		{
			using (_logger?.TrackMethod(Level.Message, this))
			{
				try
				{
					var result = await _store.DeleteAsync(username);
					// Only an Ok result triggers a broadcast. Other outcomes still go through
					// CreateHttpResult, so the caller receives the store's status.
					if (result == Common.Stores.StoreOperationResult.Ok)
					{ 
						// Clients are sent the record that the store returned for the delete.
						await NotifyAllAsync(p => p.OnOperatorAsync(NotificationState.Deleted, result.ReturnValue));
					}
					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger?.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[@Localize.OperationFailed, recordType => @Localize.RecordType, param => new { uniqueKey = username }, exception => ex]);
                }
			}
		}

		/// <summary>
		/// Get all available records, use pages to reduce data sent
		/// </summary>
		[HttpGet("operators", Name = "operatorGetPaged")]
		[FlexAudit(AuditArea.Operator, (AuditAction)AuditOperatorAction.Get, true)]
		public async Task<ActionResult<IEnumerable<Operator>>> GetAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
		{
			using (_logger?.TrackMethod(Level.Message, this))
			{
				try
				{
					var queryable = _store.GetAll(where, orderBy);
					// Page defaults to 1, so this unpaged branch runs only when model binding
					// yields null for page. It then returns the whole filtered, ordered query as
					// one list.
					if(page == null)
                    {
						var list = await queryable.ToListAsync();
						return JSendOk(list );
					}

					// The base link comes from this action's own named route, with where and
					// orderBy, so the paging links keep the same filter and ordering.
					var results = await CreatePagedResultsAsync(queryable, page.Value, pageSize, Url.Link("operatorGetPaged", new {where,orderBy}));
					return JSendPaged(results);
				}
				catch (Exception ex)
				{
					_logger?.LogException(ex);
					return JSendInternalServerError(ex, _liquidLocalizer[@Localize.OperationFailed, recordType => @Localize.RecordType, param => new { page, pageSize, where, orderBy }, exception => ex]);
				}
			}

		}

		/// <summary>
		/// Gets a Operator
		/// </summary>
		[HttpGet("operator/{username}", Name = "operatorGet")]
		[FlexAudit(AuditArea.Operator, (AuditAction)AuditOperatorAction.Get, true)]
		public async Task<ActionResult<Operator>> GetAsync(string username)
		{
			using (_logger?.TrackMethod(Level.Message, this))
			{
				try
				{
					var result = await _store.LookupAsync(username);
					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger?.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[@Localize.OperationFailed, recordType => @Localize.RecordType, param => new { uniqueKey = username }, exception => ex]);
                }
			}
		}


		/// <summary>
		/// Inserts a new Operator
		/// </summary>
		[HttpPost("operator", Name = "operatorPost")]
		[FlexAudit(AuditArea.Operator, (AuditAction)AuditOperatorAction.Add, true)]
		public async Task<ActionResult<Operator>> PostAsync([FromBody, Required] Operator user)
		{
            using (_logger?.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.InsertAsync(user);

					// A failed insert returns at once, with no location link and no broadcast.
					if (result != Common.Stores.StoreOperationResult.Ok)
						return CreateHttpResult(result);

					// The location uses the username from the stored record, not from the posted
					// body, and points at the single-record GET route.
					var url = Url.Link("operatorGet", new { username = result.ReturnValue.Username });
					await NotifyAllAsync(p => p.OnOperatorAsync(NotificationState.Added, result.ReturnValue));

					// The link is passed to CreateHttpResult along with the result.
					return CreateHttpResult(result, url);
                }
                catch (Exception ex)
                {
                    _logger?.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[@Localize.OperationFailed, recordType => @Localize.RecordType, param => new { user }, exception => ex]);
                }

            }
		}


		/// <summary>
		/// Ändrar en existerande användare
		/// </summary>
		[HttpPut("operator/{username}")]
		[FlexAudit(AuditArea.Operator, (AuditAction)AuditOperatorAction.Edit)]
		public async Task<ActionResult<Operator>> PutAsync(string username, [FromBody, Required] Operator user)
		{
			using (_logger?.TrackMethod(Level.Message, this))
			{
				try
				{

					// The route username picks the record to change, and the body supplies its new
					// values.
					var result = await _store.UpdateAsync(username, user);

					if (result == Common.Stores.StoreOperationResult.Ok)
					{
						// The broadcast sends the updated record returned by the store.
						await NotifyAllAsync(p => p.OnOperatorAsync(NotificationState.Edited, result.ReturnValue));
					}

					return CreateHttpResult(result);
				}
				catch (Exception ex)
				{
					_logger?.LogException(ex);
                    // The error details include both the route key and the submitted body.
                    return JSendInternalServerError(ex, _liquidLocalizer[@Localize.OperationFailed, recordType => @Localize.RecordType, param => new { uniqueKey = username, user }, exception => ex]);
                }

			}
		}


	}

}
