using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization.Liquid;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Flex.Audit;
using static Microsoft.AspNetCore.Http.StatusCodes;
using Flex.Common.Mvc;
using TimeSchedule = Flex.Hardware.DataObjects.TimeSchedule;
using TimeScheduleSet = Flex.Hardware.DataObjects.TimeScheduleSet;
using Flex.Localization;

namespace Flex.Hardware.Controllers
{
    /// <inheritdoc cref="BroadcastController{TClient}" />
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class TimeScheduleController : BroadcastController<ITimeScheduleHubClient>
    {
        private readonly ITimeScheduleStore _store;
        private readonly ISession<TimeScheduleController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        
        /// <inheritdoc cref="TimeScheduleController"/>
        public TimeScheduleController(ITimeScheduleStore store, ISession<TimeScheduleController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Setting the level in the constructor affects the session shared under this
            // controller's type. Whether other users of that session see the change depends on how
            // the session is registered.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }
        
        /// <summary>Returns a count of the number of qualified <see cref="TimeSchedule" /> records.</summary>
        /// <remarks>You may utilise Queryable Operators to pass encoded <em>$where</em> filter parameters for any entity filterable property.</remarks>
        /// <param name="timeScheduleSetKey">Set to only count records where the <see cref="TimeSchedule.TimeScheduleSetKey"/> field matches this key.</param>
        /// <param name="where">A string containing a where predicate with fields and values appropriately delimited as per the protocol. </param>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="int"/>.</returns>
        /// <response code="200">A count of the number of records that matched the criteria.</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        /// <response code="500">A JSend error result with status code equal to whatever was provided but the default is 500.</response>
        [HttpGet("timeschedules/count")]
        [ProducesResponseType(typeof(int), Status200OK)]
        public async Task<ActionResult<int>> CountAsync(Guid? timeScheduleSetKey, [FromQuery] string @where = null)
        {
            // The tracking scope is opened at message level, which matches the level set in the
            // constructor.
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // A null set key and a null where string are both passed through. Leaving out
                    // either one is meant to drop that filter in the store.
                    var result = await _store.CountAsync(timeScheduleSetKey, @where);
                    
                    // The count goes through CreateHttpResult, unlike GetAsync below, which uses
                    // JSendOk directly.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // This is the only action in the class that uses the "count not obtained"
                    // message. The other two report "record not updated", even though they only
                    // read.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordCountNotObtained, recordType => Localize.TimeSchedule, exception => ex]);
                }
            }
        }
        
        /// <summary>Returns a collection of <see cref="TimeSchedule" /> records.</summary>
        /// <remarks>You may utilise Queryable Operators to pass encoded <em>$where</em> or <em>$orderby</em> filter parameters for any entity filterable property.</remarks>
        /// <param name="timeScheduleSetKey">Set to only return records where the <see cref="TimeSchedule.TimeScheduleSetKey"/> field matches this key.</param>
        /// <param name="where">A string containing a where predicate with fields and values appropriately delimited as per the protocol. </param>
        /// <param name="orderBy">A string containing a comma delimited list of field names to sort the results by.</param>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="T:List{TimeSchedule}"/></returns>
        /// <response code="200">A JSend success result with an array of <see cref="TimeSchedule"/> objects</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        /// <response code="500">A JSend error result with status code equal to whatever was provided but the default is 500.</response>
        [HttpGet("timeschedules")]
        [ProducesResponseType(typeof(TimeSchedule[]), Status200OK)]
        [FlexAudit(AuditArea.TIM, AuditAction.READ)]
        public async Task<ActionResult<IEnumerable<TimeSchedule>>> GetAsync(Guid? timeScheduleSetKey, [FromQuery] string @where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // ToListAsync runs the query inside the try block, so errors raised by the
                    // where or orderBy text during execution are caught here and not later during
                    // serialisation.
                    var dataObjects = await _store
                        .GetAll(timeScheduleSetKey, @where, orderBy)
                        .ToListAsync();

                    // A query that matches no rows gives an empty list, which is returned as
                    // success rather than not found.
                    return JSendOk(dataObjects);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // The message is the "record not updated" text even though this action only
                    // reads records.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordNotUpdated, recordType => Localize.TimeSchedule, exception => ex]);
                }
            }
        }
        
        /// <summary>Returns a single <see cref="TimeSchedule" /> instance that matches the specified unique identifier.</summary>
        /// <param name="uniqueKey">The record's unique key.</param>
        /// <returns><see cref="ActionResult{T}"/>, where T is <see cref="TimeScheduleSet" />.</returns>
        /// <returns>A single <see cref="TimeSchedule" /> instance that matches the specified unique identifier.</returns>
        /// <response code="200">A JSend success result with a complete <see cref="TimeSchedule"/> object, otherwise NULL.</response>
        /// <response code="400">A JSend fail result with an error object containing reasons why model validation failed.</response>
        /// <response code="401">A JSend fail result with relevant authentication messages.</response>
        /// <response code="403">A JSend fail result with relevant authorization messages.  The current user lacks the necessary privileges to perform this operation.</response>
        /// <response code="500">A JSend error result with status code equal to whatever was provided but the default is 500.</response>
        [HttpGet("timeschedule/{uniqueKey:guid}", Name = "HardwareTimeScheduleGet")]
        [ProducesResponseType(typeof(TimeSchedule), Status200OK)]
        [FlexAudit(AuditArea.TIM, AuditAction.READ)]
        public async Task<ActionResult<TimeScheduleSet>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // The lookup's result, including null for a key that is not found, is passed
                    // to CreateHttpResult, and the documented 200 response allows NULL.
                    var result = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // This message also passes the unique key as the record id, so the error text
                    // can say which schedule failed. The count and list messages have no id to
                    // give.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.RecordNotUpdated, recordType => Localize.TimeSchedule, recordId => uniqueKey, exception => ex]);
                }
            }
        }
        
        
    }
}
