using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Flex.API.Enumerations;
using Flex.Audit;
using Flex.Common.JSend.Mvc.ActionResults;
using Flex.Common.Mvc;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Enumerations;
using Flex.Hardware.DataObjects.Preprocessors;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;

namespace Flex.Hardware.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class EventController : BroadcastController<IEventHubClient>
    {
        private readonly IEventStore _store;
        private readonly ISession<EventController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public EventController(IEventStore store, ISession<EventController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Gets the list of events, filtered to a particular source system.
        /// </summary>
        /// <param name="startId">Only include events with this ID or higher</param>
        /// <param name="finishId">Only include events with this ID or lower</param>
        /// <param name="filter">Allow selection of alarm events or all events</param>
        /// <param name="page">List page to request</param>
        /// <param name="pageSize">List page size to request. Default = 10.</param>
        /// <param name="where">LINQ Dynamic expression to further filter results</param>
        /// <param name="orderBy">LINQ Dynamic expression describing how to order results</param>
        /// <param name="count">Include up to this many events</param>
        /// <param name="sourceSystem">For data filtering, apply the appropriate `DateDimType`</param>
        [HttpGet("event", Name = "GetEvents")]
        [ProducesResponseType(typeof(Event[]), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event)]
        public async Task<ActionResult<IEnumerable<Event>>> GetAsync([FromQuery] long startId, [FromQuery] long finishId, [FromQuery] EventFilter[] filter, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null, [FromQuery] int count = 200, [FromQuery] SourceSystem sourceSystem = SourceSystem.Mercury)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var items = _store.Get(startId, finishId, filter, where, orderBy, count, sourceSystem);

                    // If no paging list is requested, 
                    if (page == null)
                    {
                        var data = await items.ToListAsync();
                        return JSendOk(data);
                    }
                    else
                    {
                        var url = Url.Link("GetEvents", new { startId, finishId, filter, where, orderBy, count, sourceSystem });
                        var results = await CreatePagedResultsAsync(items, page.Value, pageSize, url);

                        return JSendPaged(results);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_Event, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets a list of the most recent events.
        /// </summary>
        /// <param name="uniqueKey">Optional unique key, only events in hardware with this unique key are included.</param>
        /// <param name="count">The count of the most recent events.</param>
        /// <param name="page">List page to request</param>
        /// <param name="pageSize">List page size to request. Default = 10.</param>
        [HttpGet("event/mostrecent", Name = "GetMostRecent")]
        [ProducesResponseType(typeof(Event[]), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event)]
        public async Task<ActionResult<IEnumerable<Event>>> GetMostRecentAsync([FromQuery] Guid? uniqueKey, [FromQuery] int count, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var items = _store.GetMostRecent(uniqueKey, count);

                    // If no paging list is requested, 
                    if (page == null)
                    {
                        var data = await items.ToListAsync();
                        return JSendOk(data);
                    }
                    else
                    {
                        var url = Url.Link("GetMostRecent", new { uniqueKey, count });
                        var results = await CreatePagedResultsAsync(items, page.Value, pageSize, url);

                        return JSendPaged(results);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_Event, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets a range of events.
        /// </summary>
        /// <param name="startId">Start id filter.</param>
        /// <param name="finishId">Finish id filter.</param>
        /// <param name="page">List page to request</param>
        /// <param name="pageSize">List page size to request. Default = 10.</param>
        [HttpGet("event/range", Name = "EventGetRange")]
        [Preprocess(Rule = typeof(EventPreprocess), Method = nameof(EventPreprocess.OnGetRange))]
        [ProducesResponseType(typeof(Event[]), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event)]
        public async Task<ActionResult<IEnumerable<Event>>> GetRangeAsync([FromQuery][Required] long startId, [FromQuery][Required] long finishId, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var items = _store.GetRange(startId, finishId);

                    // If no paging list is requested, 
                    if (page == null)
                    {
                        var data = await items.ToListAsync();
                        return JSendOk(data);
                    }
                    else
                    {
                        var url = Url.Link("EventGetRange", new { startId, finishId });
                        var results = await CreatePagedResultsAsync(items, page.Value, pageSize, url);

                        return JSendPaged(results);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_Event, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets the list of event groups.
        /// </summary>
        /// <param name="page">List page to request</param>
        /// <param name="pageSize">List page size to request. Default = 10.</param>
        /// <param name="where">LINQ Dynamic expression to further filter results</param>
        /// <param name="orderBy">LINQ Dynamic expression describing how to order results</param>
        [HttpGet("event/groups", Name = "EventGroups")]
        [ProducesResponseType(typeof(Flex.API.DataObjects.EventGroup[]), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event)]
        public async Task<ActionResult<IEnumerable<EventGroup>>> GroupsAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var groups = _store.Groups(where, orderBy);

                    // If no paging list is requested, 
                    if (page == null)
                    {
                        var data = await groups.ToListAsync();
                        return JSendOk(data);
                    }
                    else
                    {
                        var url = Url.Link("EventGroups", new { where, orderBy});
                        var results = await CreatePagedResultsAsync(groups, page.Value, pageSize, url);

                        return JSendPaged(results);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_EventGroup, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Adds a new event group.
        /// </summary>
        /// <param name="description">The description of the group.</param>
        /// <param name="icon">The database id of the icon.</param>
        [HttpPost("event/group")]
        [ProducesResponseType(typeof(Flex.API.DataObjects.EventGroup), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event, AuditAction.Insert)]
        [Preprocess(Rule = typeof(EventPreprocess), Method = nameof(EventPreprocess.OnInsertGroup))]
        [ConsumesJson]
        public async Task<ActionResult<EventGroup>> InsertGroupAsync(string description, int icon)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var result = await _store.InsertGroupAsync(description, icon);
                    // Notify that a new group was created
                    await NotifyAllAsync(p => p.OnEventHardwareAsync(Flex.API.Hubs.NotificationState.Added, result.ReturnValue.Description));

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_EventGroup, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Gets the list of descriptions for an event.
        /// </summary>
        /// <param name="page">List page to request</param>
        /// <param name="pageSize">List page size to request. Default = 10.</param>
        /// <param name="where">LINQ Dynamic expression to further filter results</param>
        /// <param name="orderBy">LINQ Dynamic expression describing how to order results</param>
        [HttpGet("event/descriptions", Name = "EventsDescription")]
        [ProducesResponseType(typeof(EventDescription[]), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event)]
        public async Task<ActionResult<IEnumerable<EventDescription>>> DescriptionsAsync([FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var descriptions = _store.Descriptions(where, orderBy);

                    // If no paging list is requested, 
                    if (page == null)
                    {
                        var data = await descriptions.ToListAsync();
                        return JSendOk(data);
                    }
                    else
                    {
                        var url = Url.Link("EventsDescription", new { where, orderBy});
                        var results = await CreatePagedResultsAsync(descriptions, page.Value, pageSize, url);

                        return JSendPaged(results);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_EventDescription, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Adds a new event description.
        /// </summary>
        /// <param name="eventDescription">The object representing the newly arrived event.</param>
        [HttpPost("event/description")]
        [ProducesResponseType(typeof(EventDescription), StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event, AuditAction.Insert)]
        [Preprocess(Rule = typeof(EventPreprocess), Method = nameof(EventPreprocess.OnInsertDescription))]
        [ConsumesJson]
        public async Task<ActionResult<EventDescription>> InsertDescriptionAsync([FromBody] EventDescription eventDescription)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var result = await _store.InsertDescriptionAsync(eventDescription);
                    // Notify that a new description was created
                    await NotifyAllAsync(p => p.OnEventHardwareAsync(Flex.API.Hubs.NotificationState.Added, result.ReturnValue.Description));

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_EventDescription, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Sends a new event.
        /// </summary>
        /// <param name="uniqueKey">The unique key of the hardware that calls the method.</param>
        /// <param name="sendEvent">The object representing the newly arrived event.</param>
        [HttpPost("event")]
        [HttpPost("event/{uniqueKey:guid}")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [FlexAudit(AuditArea.Event, AuditAction.Insert)]
        [ConsumesJson]
        public async Task<ActionResult> InsertEventAsync(Guid? uniqueKey, SendEvent sendEvent)
        {
            using (_logger.TrackMethod())
            {
                try
                {
                    var result = await _store.SendEvent(uniqueKey, sendEvent);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.REST_InternalServerError, recordType => Localize.Hardware_EventGroup, exception => ex]);
                }
            }
        }
    }
}
