using Flex.API.DataObjects;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects.Enumerations;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using TimeSchedule = Flex.Hardware.DataObjects.TimeSchedule;
using TimeScheduleSet = Flex.Hardware.DataObjects.TimeScheduleSet;

namespace Flex.Hardware.Mercury.Controllers
{
    /// <summary>
    /// Every action logs through the method tracker and turns any exception into a JSend internal
    /// server error carrying a localized message, so callers never see a raw exception page.
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]
    public class TimeScheduleController : BaseController
    {
        #region Variables

        /// <summary>
        /// The store owns all querying and command dispatch; this controller only shapes HTTP
        /// results around it.
        /// </summary>
        private readonly ITimeScheduleStore _store;
        private readonly ISession<TimeScheduleController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        #endregion

        #region Constructors

        public TimeScheduleController(ITimeScheduleStore store,
                                ISession<TimeScheduleController> logger,
                                ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Forces the session level to Message for this controller, so the Message-level method
            // tracking below is emitted whatever level the session was created with.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        #endregion

        #region HttpGet Actions

        /// <summary>
        /// Action to handle HTTP method GET where only the number of records is 
        /// needed given an optional where cause. Routing template: 
        /// "api/v2/hardware/mercury/timeschedules/count".
        /// </summary>
        /// <param name="where">A where clause predicate. Optional.</param>
        /// <returns>A task to HTTP Get Result with integer number of records 
        /// in the payload of the response.</returns>
        [HttpGet("timeschedules/count")]
        public async Task<ActionResult<int>> CountAsync([FromQuery] string where = null)
        {
            // The tracker is disposed when the using block ends, so method exit is recorded on
            // success and on the error path alike.
            using (_logger.TrackMethod(Level.Message, this, nameof(CountAsync)))
            {
                try
                {
                    // A null where counts every time schedule the store exposes.
                    var result = await _store.CountAsync(where);

                    // The count travels as the payload of a normal result; a failure in the store
                    // surfaces only through the catch below.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    // Logged before the error response is built, so the exception is recorded even
                    // if localizing the message fails.
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex,
                                                    _liquidLocalizer[Localize.An_error_occurred_while_trying_to_perform_action_on_record,
                                                                   recordType => Localize.RECORD_TYPE_TIME_SCHEDULES,
                                                                   exception => ex]);
                }
            }
        }

        /// <summary>
        /// Action to handle HTTP method GET where only the page number of 
        /// TimeSchedule objects is requested. Routing template: 
        /// "api/v2/hardware/mercury/timeschedules".
        /// </summary>
        /// <param name="page" type="int">Optional Current page to retrieve.
        /// </param>
        /// <param name="pageSize" type="int">Optional Number of items per page to 
        /// retrieve. Default to 10.</param>
        /// <param name="where" type="string">Optional Constructed LINQ where 
        /// clauses to apply to query. Default to null.</param>
        /// <param name="orderBy" type="string">Optional Constructed LINQ order by 
        /// clause to apply to query. Default to null.</param>
        /// <returns>A task to HTTP Get Result with List of TimeSchedule objects
        /// in the payload of the response, and if requested paginated result 
        /// will add HATEOAS links.</returns>
        [FlexAudit(AuditArea.Hardware | AuditArea.TimeSchedules, AuditAction.Retrieve, true)]
        [HttpGet("timeschedules", Name = "TimeScheduleGetPaged")]
        public async Task<ActionResult<IEnumerable<TimeSchedule>>> GetAsync(
                                                                       [FromQuery] int? page = 1,
                                                                       [FromQuery] int pageSize = 10,
                                                                       [FromQuery] string where = null,
                                                                       [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    // The query is only composed here; no database work runs until it is listed or
                    // paged below.
                    IQueryable<TimeSchedule> query = _store.GetAll(where, orderBy);

                    // Page defaults to 1, so the full unpaged list comes back only when the caller
                    // explicitly sends an empty page value.
                    if (!page.HasValue)
                    {
                        var timeSchedules = await query.ToListAsync();

                        return JSendOk(timeSchedules);
                    }

                    // Create a page of instances
                    var link = Url.Link("TimeScheduleGetPaged", new { where = where, orderBy = orderBy });
                    // The link built above keeps where and orderBy, so the paging links repeat the
                    // same filter and sort; pageSize has the default 10 when omitted.
                    var results = await CreatePagedResultsAsync(
                                                query,
                                                page.Value,
                                                pageSize,
                                                link);

                    return JSendPaged(results);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The error message carries the where and orderBy text, so a failing filter or
                    // sort string can be read back from the response.
                    return JSendInternalServerError(ex,
                                                    _liquidLocalizer[Localize.An_error_occurred_with_record_action, recordType => Localize.RECORD_TYPE_TIME_SCHEDULES,
                                                                                                                                    param => new
                                                                                                                                    {
                                                                                                                                        where = where,
                                                                                                                                        orderBy = orderBy
                                                                                                                                    },
                                                                                                                                    exception => ex]);
                }
            }
        }

        /// <summary>
        /// Action to handle HTTP method GET for a given TimeSchedule UniqueKey.
        /// Routing template: "api/v2/hardware/mercury/timeschedule/{uniqueKey:guid}".
        /// </summary>
        /// <param name="uniqueKey" type="Guid">TimeSchedule UniqueKey</param>
        /// <returns>A task to HTTP Get Result with TimeSchedule object 
        /// in the payload of the response, with HATEOAS links.</returns>
        [FlexAudit(AuditArea.Hardware | AuditArea.TimeSchedules, AuditAction.Retrieve, true)]
        [HttpGet("timeschedule/{uniqueKey:guid}", Name = "TimeScheduleGet")]
        public async Task<ActionResult<TimeSchedule>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(GetAsync)))
            {
                try
                {
                    // The lookup result goes through CreateHttpResult, which decides the response
                    // when no schedule has that key.
                    var result = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex,
                                                    _liquidLocalizer[Localize.An_error_occurred_with_record_action, recordType => Localize.RECORD_TYPE_TIME_SCHEDULES,
                                                                                                                                    recordId => uniqueKey,
                                                                                                                                    exception => ex]);
                }
            }
        }

        /// <summary>
        /// Action to handle HTTP method POST setting the Mode of a given time schedule command.
        /// Routing template: "api/v2/hardware/mercury/timeschedule/{uniqueKey:guid}/mode".
        /// </summary>
        /// <param name="uniqueKey" type="Guid">TimeSchedule UniqueKey</param>
        /// <param name="parentKey" type="Guid">Parent UniqueKey</param>
        /// <param name="command" type="TimeScheduleControl">Time Schedule Control object to change Mode.</param>
        /// <returns>A task for HTTP Post Result indicating processing 
        /// was successfully or not.</returns>
        [FlexAudit(AuditArea.Hardware | AuditArea.TimeSchedules, AuditAction.Retrieve)]
        [HttpPost("timeschedule/{uniqueKey:guid}/mode", Name = "TimeScheduleControl")]
        public async Task<ActionResult<TimeScheduleSet>> PostAsync(Guid uniqueKey, [FromQuery] Guid parentKey,
                                                                [FromBody, Required] TimeScheduleControl command)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(PostAsync)))
            {
                try
                {
                    // The command value must match a TimeScheduleControl member such as 1 for
                    // TemporaryOff or 6 for RefreshStatus; the store receives the parent key with
                    // it so it can address the owning device.
                    await _store.ControlAsync(uniqueKey, parentKey, command);

                    // Success returns an empty JSend payload even though the declared result type
                    // is TimeScheduleSet.
                    return JSendOk();
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex,
                                                    _liquidLocalizer[Localize.An_error_occurred_with_record_action, recordType => Localize.RECORD_TYPE_TIME_SCHEDULES,
                                                                                                                                    recordId => uniqueKey,
                                                                                                                                    exception => ex]);
                }
            }
        }

        /// <summary>
        /// Action to handle HTTP method GET the info ready trace histories for a given time schedule unique key, 
        /// or can be filtered for all info ready traces. Routing template: 
        /// "api/v2/hardware/mercury/timeschedule/{uniqueKey:guid}/infoready/trace".
        /// </summary>
        /// <param name="uniqueKey" type="Guid">TimeSchedule UniqueKey. Can be optional. If specified will filter to only trace histories of the given TimeSchedule UniqueKey.</param>
        /// <param name="page" type="int">Optional Current page to retrieve.</param>
        /// <param name="pageSize" type="int">Optional Number of items per page to retrieve. Default to 10.</param>
        /// <param name="where" type="string">Optional Constructed LINQ where clauses to apply to query. Default to null.</param>
        /// <param name="orderBy" type="string">Optional Constructed LINQ order by clause to apply to query. Default to null.</param>
        /// <returns>A task to HTTP Get Result with List of TraceHistory objects in the payload of the response,
        /// and if requested paginated result will add HATEOAS links.</returns>
        [FlexAudit(AuditArea.Traces | AuditArea.Hardware, AuditAction.TraceHistoryRetrieve)]
        [HttpGet("timeschedule/{uniqueKey:guid}/infoready/trace", Name = "TimeScheduleTrace")]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(
                                                                                Guid uniqueKey, [FromQuery] int? page = 1,
                                                                                [FromQuery] int pageSize = 10,
                                                                                [FromQuery] string where = null,
                                                                                [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, nameof(InfoReadyTraceHistoryAsync)))
            {
                try
                {

                    // The route constraint makes uniqueKey a required Guid here, so each call
                    // reads the trace history of one schedule key.
                    var query = _store.TraceHistory(uniqueKey, where, orderBy);

                    // As with the schedule list, an explicit empty page returns every trace row
                    // unpaged.
                    if (!page.HasValue)
                    {
                        var result = await query.ToListAsync();

                        return JSendOk(result);
                    }

                    // Paging links are built from the TimeScheduleTrace route with only where and
                    // orderBy, so pageSize is not carried into those links.
                    var link = Url.Link("TimeScheduleTrace", new { where = where, orderBy = orderBy });
                    var pagedResults = await CreatePagedResultsAsync(
                                                        query,
                                                        page.Value,
                                                        pageSize,
                                                        link);

                    return JSendPaged(pagedResults);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    // The error payload echoes the paging values too, so a bad page or pageSize is
                    // visible alongside the filter.
                    return JSendInternalServerError(ex,
                                                    _liquidLocalizer[Localize.An_error_occurred_with_record_action, recordType => Localize.RECORD_TYPE_TIME_SCHEDULES,
                                                                                                                                    param => new
                                                                                                                                    {
                                                                                                                                        page = page,
                                                                                                                                        pageSize = pageSize,
                                                                                                                                        where = where,
                                                                                                                                        orderBy = orderBy
                                                                                                                                    },
                                                                                                                                    exception => ex]);
                }
            }
        }

        #endregion
    }
}
