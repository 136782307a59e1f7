using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Common;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Z.EntityFramework.Plus;
using Gurock.SmartInspect;
using Controller = Flex.Hardware.Mercury.DataObjects.Controller;

namespace Flex.Hardware.Mercury.Controllers
{
    /// <summary>
    /// <see cref="Controller"/> Rest API controller.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]
    public class ControllerController : BaseController
    {
        /// <summary>
        /// Store that builds the queries; every action here reads through it and never writes.
        /// </summary>
        private readonly IControllerStore _store;
        private readonly ISession<ControllerController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <inheritdoc cref="ControllerController" />
        public ControllerController(IControllerStore store, ISession<ControllerController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Raised to Message so the TrackMethod scopes and exception logs issued at that level
            // by every action are recorded for this session.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Controller total count.
        /// </summary>
        /// <param name="where">Where clause as C#SQL syntax.</param>
        /// <response code="200">Operation succeeded.</response>
        /// <response code="500">Could not process request because unhandled server error occured.</response>
        [HttpGet("controllers/count")]
        public async Task<ActionResult<int>> CountAsync(Guid? driverKey, [FromQuery] string @where = null)
        {
            // The using scope closes the tracked method on every exit path, including the early
            // unpaged return and the error result from the catch.
            using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
            {
                try
                {
                    // Both driverKey and the where text go to the store unchanged; any filter
                    // parsing or database failure lands in the catch below.
                    var result = await _store.CountAsync(driverKey, @where);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // Logged before the response is built, so the full exception is kept even
                    // though the client only sees the localized message.
                    _logger.LogException(ex);
                    // The param object supplies the values shown in the localized text; only
                    // driverKey is included here, not the where clause.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_controllers_for_params___Reason___0,
                        recordType => Localize.Facility_Hardware_Controller, param => new { driverKey }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets available Controllers.
        /// </summary>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Number of items in a single page.</param>
        /// <param name="where">Where clause as C#SQL syntax.</param>
        /// <param name="orderBy">Result sorting criteria.</param>
        /// <response code="200">Operation succeeded.</response>
        /// <response code="500">Could not process request because unhandled server error occured.</response>
        [HttpGet("controllers", Name = "ControllersGetPaged")]
        [FlexAudit(AuditArea.Hardware, AuditAction.Read, new Type[] { })]
        public async Task<ActionResult<IEnumerable<Controller>>> GetAsync(Guid? driverKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    // This builds a deferred query rather than a list; nothing runs against the
                    // database until ToListAsync or CreatePagedResultsAsync enumerates it, so
                    // errors in where or orderBy only show up at that point, still inside the try.
                    var result = _store.GetAll(driverKey, @where, orderBy);

                    // Because page defaults to 1, paging applies unless the caller explicitly
                    // sends an empty page value; only then is the whole filtered set returned in
                    // one response.
                    if (!page.HasValue)
                        return JSendOk(await result.ToListAsync());

                    // The link keeps the caller's driverKey, where and orderBy, so navigation links built
                    // from it return the same filtered and sorted set.
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, Url.Link("ControllersGetPaged", new { driverKey, where, orderBy }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The param object puts the filter and sort text into the localized error
                    // message so a failing query can be traced back to its input.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_records_for_record_type_0_with_reason_1,
                        recordType => Localize.Facility_Hardware_Controller, param => new { driverKey, where, orderBy }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Get a specific <see cref="Controller"/> by its unique identifier.
        /// </summary>
        /// <response code="200">Operation succeeded.</response>
        /// <response code="500">Could not process request because unhandled server error occured.</response>
        [HttpGet("controller/{uniqueKey:guid}", Name = "ControllerGet")]
        [FlexAudit(AuditArea.Hardware, AuditAction.Read, new Type[] { })]
        public async Task<ActionResult<Controller>> GetAsync( Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    // Looks up a single record by its key; CreateHttpResult turns whatever the
                    // store returns into the response.
                    var result = await _store.LookupAsync(uniqueKey);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The message identifies the record by its key rather than by query
                    // parameters, since this action takes no filter.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_records_for_record_type_0_with_reason_1,
                        recordType => Localize.Facility_Hardware_Controller, recordId => uniqueKey, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Retrieves trace items of <see cref="Controller"/> acquired single time schedule access.
        /// </summary>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Number of items in a single page.</param>
        /// <param name="where">Where clause as C#SQL syntax.</param>
        /// <param name="orderBy">Result sorting criteria.</param>
        [HttpGet("controller/{uniqueKey:guid}/infoready/timeschedule/trace", Name = "ControllerTimeScheduleTrace")]
        [FlexAudit(AuditArea.Logging, AuditAction.Trace, new Type[] { })]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryTimeSchedulesAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(InfoReadyTraceHistoryTimeSchedulesAsync)))
            {
                try
                {
                    // The key scopes the trace rows to one controller; where and orderBy are
                    // applied on top of that scope by the store.
                    var result = _store.TimeScheduleTraceHistory(uniqueKey, where, orderBy);
                    // Declared ahead of the early return so the unpaged branch never builds a link
                    // it would not use.
                    string uriString;

                    // A null page returns every matching trace row, which can be a large set for a
                    // busy controller.
                    if (!page.HasValue)
                        return JSendOk(await result.ToListAsync());

                    // Must match the route name on this action so the paging link points back to
                    // the same trace endpoint.
                    uriString = Url.Link("ControllerTimeScheduleTrace", new { where, orderBy });
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, uriString);
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // Unlike the listing actions, this message also records page and pageSize, so
                    // a failure during paging can be reproduced.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_records_for_record_type_0_with_reason_1,
                        recordType => Localize.Facility_Hardware_Controller, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Retrieves trace items of <see cref="Controller"/> acquired monitor point groups access.
        /// </summary>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Number of items in a single page.</param>
        /// <param name="where">Where clause as C#SQL syntax.</param>
        /// <param name="orderBy">Result sorting criteria.</param>
        [HttpGet("controller/{uniqueKey:guid}/infoready/monitorpointgroup/trace", Name = "ControllerMPGTrace")]
        [FlexAudit(AuditArea.Logging, AuditAction.Trace, new Type[] { })]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryMonitorPointGroupsAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(InfoReadyTraceHistoryMonitorPointGroupsAsync)))
            {
                try
                {
                    // Same shape as the time schedule trace, but over monitor point group trace
                    // rows for one controller.
                    var result = _store.MonitorPointGroupsTraceHistory(uniqueKey, where, orderBy);
                    string uriString;

                    if (!page.HasValue)
                        return JSendOk(await result.ToListAsync());

                    // Must match the route name on this action so the paging link points back to
                    // the monitor point group trace endpoint.
                    uriString = Url.Link("ControllerMPGTrace", new { where, orderBy });
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, uriString);
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_records_for_record_type_0_with_reason_1,
                        recordType => Localize.Facility_Hardware_Controller, param => new { page, pageSize, where, orderBy }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets available <see cref="AccessLevel"/> for Controllers.
        /// </summary>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Number of items in a single page.</param>
        /// <param name="where">Where clause as C#SQL syntax.</param>
        /// <param name="orderBy">Result sorting criteria.</param>
        /// <response code="200">Operation succeeded.</response>
        /// <response code="500">Could not process request because unhandled server error occured.</response>
        [HttpGet("controller/{uniqueKey:guid}/accesslevels")]
        [FlexAudit(AuditArea.AccessLevels, AuditAction.Read, new Type[] { })]
        public async Task<ActionResult<IEnumerable<AccessLevel>>> GetAccessLevelsAsync(Guid? uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAccessLevelsAsync)))
            {
                try
                {
                    // The key is nullable here while the route constraint requires a guid, so in
                    // practice a value always arrives from the path.
                    var result = _store.GetAccessLevels(uniqueKey, @where, orderBy);

                    if (!page.HasValue)
                        return JSendOk(await result.ToListAsync());

                    // Only where and orderBy are carried into the link, as in the other listing
                    // actions.
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, Url.Link("GetAccessLevelsPaged", new { where, orderBy }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The key is reported under the name controller so the message says which
                    // controller's access levels failed.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_records_for_record_type_0_with_reason_1,
                        recordType => Localize.Facility_Hardware_Controller, param => new { controller = uniqueKey, where, orderBy }, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets the members of <see cref="Controller"/> access levels.
        /// </summary>
        /// <param name="page">Page number.</param>
        /// <param name="pageSize">Number of items in a single page.</param>
        /// <param name="where">Where clause as C#SQL syntax.</param>
        /// <param name="orderBy">Result sorting criteria.</param>
        [HttpGet("controller/{uniqueKey:guid}/accesslevels/members")]
        [FlexAudit(AuditArea.AccessLevels, AuditAction.Read, new Type[] { })]
        public async Task<ActionResult<IEnumerable<AccessLevelMember>>> AccessLevelsMembersAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(AccessLevelsMembersAsync)))
            {
                try
                {
                    // Members are gathered across all access levels of the one controller
                    // identified by the key, then filtered and sorted.
                    var result = _store.LookupAccessLevelsMembers(uniqueKey, @where, orderBy);

                    if (!page.HasValue)
                        return JSendOk(await result.ToListAsync());

                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, Url.Link("GetAccessLevelsMembersPaged", new { where, orderBy }));
                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.Facility_Hardware_Controller___Could_not_retrieve_records_for_record_type_0_with_reason_1,
                        recordType => Localize.Facility_Hardware_Controller, param => new { controller = uniqueKey, where, orderBy }, exception => ex]);
                }
            }
        }
    }
}
