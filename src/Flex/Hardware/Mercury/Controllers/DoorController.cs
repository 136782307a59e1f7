/*
 * Serves read-only HTTP endpoints under api/v2/hardware/mercury that count doors, list or fetch
 * them, and read a door's trace history, handing each query to the injected door store. Every
 * action runs inside a tracked logging scope. On any exception it logs the error and returns a
 * JSend internal-server-error whose message the liquid localizer builds. The list actions return
 * the full result when page is null and otherwise a paged JSend result with a link built from a
 * named route.
 */
using Humanizer;
using Flex.Localization;
using Flex.Localization.Liquid;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Audit;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.API.DataObjects;

namespace Flex.Hardware.Mercury.Controllers
{
	using Gurock.SmartInspect;

	using DataObjects;


	[AutoAuthorize]
	[ApiController, ProducesAttribute("application/json"), ValidateModel]
	[Route("api/v2/hardware/mercury")]
	public class DoorController : BaseController
	{
		readonly IDoorStore _store;
		private readonly ISession<DoorController> _logger;
		private readonly ILiquidStringLocalizer _liquidLocalizer;

		public DoorController(IDoorStore store, ISession<DoorController> logger, ILiquidStringLocalizer liquidLocalizer)
		{
			_store = store;
			_logger = logger;
			// The session level is set once here to Level.Message, the same level that every
			// action passes to TrackMethod.
			_logger.Level = Level.Message;

			_liquidLocalizer = liquidLocalizer;
		}

		[HttpGet("doors/count")]
		public async Task<ActionResult<int>> CountAsync(Guid? controllerKey, [FromQuery] string where = null)
		{
			using (_logger.TrackMethod(Level.Message, this))
			{
				try
				{
					// controllerKey may be null and where may be null; both go to the store
					// unchanged, and the store decides how to apply them.
					var result = await _store.CountAsync(controllerKey, where);

					return CreateHttpResult<int>(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// The localized message names the record type as doors and carries the
					// exception, so the client gets a readable error in place of an unhandled 500.
					return JSendInternalServerError(
										exception: ex,
										message: _liquidLocalizer[Localize.CountRecordsError,
																	recordType => Localize.Doors, exception => ex]);
				}
			}
		}

		[HttpGet("doors", Name = "DoorsGetPaged")]
		[FlexAuditAttribute(AuditArea.Cards, AuditAction.Get, true)]
		public async Task<ActionResult<IEnumerable<Door>>> GetAsync(Guid? controllerKey,
																	[FromQuery] int? page = 1,
																	[FromQuery] int pageSize = 10,
																	[FromQuery] string where = null,
																	[FromQuery] string orderBy = null)
		{
			using (_logger.TrackMethod(Level.Message, this))
			{
				try
				{
					// The store builds the query from the raw where and orderBy strings. Nothing
					// is fetched until the query is awaited below.
					var queryable = _store.GetAll(controllerKey, where, orderBy);

					// page defaults to 1, so this branch runs only when the bound page is null. It
					// then loads every matching row into one list.
					if (page == null)
					{
						var result = await queryable.ToListAsync();
						return JSendOk(result);
					}

					// "DoorsGetPaged" names this door list route; the link keeps controllerKey,
					// where and orderBy, so later pages stay on the same controller.
					string nextLink = Url.Link("DoorsGetPaged", new { controllerKey, where, orderBy });
					// page.Value cannot throw here because the null case has already returned
					// above.
					var pagedResults = await CreatePagedResultsAsync<Door>(queryable, page.Value, pageSize, nextLink);
					return JSendPaged(pagedResults);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(
										exception: ex,
										message: _liquidLocalizer[Localize.RetrieveRecordError,
																	recordType => Localize.Doors, param => new { where, orderBy }, exception => ex]);
				}
			}
		}

		[HttpGet("door/{uniqueKey:guid}", Name = "DoorGet")]
		[FlexAuditAttribute(AuditArea.Cards, AuditAction.Get, true)]
		public async Task<ActionResult<Door>> GetAsync(Guid uniqueKey)
		{
			using (_logger.TrackMethod(Level.Message, this))
			{
				try
				{
					var result = await _store.LookupAsync(uniqueKey);

					return CreateHttpResult<Door>(result);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					return JSendInternalServerError(
										exception: ex,
										message: _liquidLocalizer[Localize.RetrieveRecordError,
																	recordType => Localize.Doors, recordId => uniqueKey, exception => ex]);
				}
			}
		}

		[HttpGet("door/{uniqueKey:guid}/infoready/trace", Name = "DoorTrace")]
		[FlexAuditAttribute(AuditArea.Doors, AuditAction.Download)]
		public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey,
																															[FromQuery] int? page = 1,
																															[FromQuery] int pageSize = 10,
																															[FromQuery] string where = null,
																															[FromQuery] string orderBy = null)
		{
			using (_logger.TrackMethod(Level.Message, this))
			{
				try
				{
					// The trace query is keyed by the door's uniqueKey. where and orderBy are
					// passed through as-is, as in the door list.
					var queryable = _store.TraceHistory(uniqueKey, where, orderBy);

					if (page == null)
					{
						var result = await queryable.ToListAsync();
						return JSendOk(result);
					}

					// This link comes from the DoorTrace route and carries only where and orderBy
					// as route values.
					string nextLink = Url.Link("DoorTrace", new { where, orderBy });
					// The element type is inferred from the queryable as TraceHistory, so no
					// explicit type argument is needed.
					var pagedResults = await CreatePagedResultsAsync(queryable, page.Value, pageSize, nextLink);
					return JSendPaged(pagedResults);
				}
				catch (Exception ex)
				{
					_logger.LogException(ex);
					// Unlike the door list's error, these message parameters include page and
					// pageSize along with the filter and order strings.
					return JSendInternalServerError(
										exception: ex,
										message: _liquidLocalizer[Localize.RetrieveRecordError,
																	recordType => Localize.Doors, param => new { page, pageSize, where, orderBy }, exception => ex]);
				}
			}
		}
	}
}
