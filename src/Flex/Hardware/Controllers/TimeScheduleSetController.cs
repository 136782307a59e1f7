/*
 * Serves read-only GET endpoints under api/v2/hardware for time schedule sets: a count, a list,
 * and a lookup by GUID key. Each action runs inside a TrackMethod logging scope and delegates to
 * ITimeScheduleSetStore. Caught exceptions are logged and become a JSend internal server error
 * with a localized message about set records. Unlike the interval controller, nothing here is
 * scoped to a parent time schedule.
 */
using Flex.API.Hubs;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation.AspNetCore;
using Flex.Localization.Liquid;
using Flex.Common.Mvc;
using Microsoft.AspNetCore.Authorization;

namespace Flex.Hardware.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class TimeScheduleSetController : BroadcastController<ITimeScheduleSetHubClient>
    {
        /// <summary>
        /// Source of every result. CountAsync and LookupAsync hand back a StoreResult, while GetAll
        /// hands back a query that is materialized here.
        /// </summary>
        private readonly ITimeScheduleSetStore _store;
        private readonly ISession<TimeScheduleSetController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public TimeScheduleSetController(ITimeScheduleSetStore store, ISession<TimeScheduleSetController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Every TrackMethod call in this class also uses Message level.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        [ProducesResponseType(typeof(int), 200)]
        [HttpGet("timeschedulesets/count")]
        public async Task<ActionResult<int>> CountAsync([FromQuery] string where = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    StoreResult<int> result = await _store.CountAsync(where);

                    // CreateHttpResult turns the StoreResult into the HTTP response, so this
                    // method never picks a status itself.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.GenericExceptionCountRecords, recordType => Localize.TimeScheduleSetRecord, exception => ex]);
                }
            }
        }

        [ProducesResponseType(typeof(TimeScheduleSet[]), 200)]
        [HttpGet("timeschedulesets")]
        [FlexAudit(AuditArea.Hardware, AuditAction.Other)]
        public async Task<ActionResult<IEnumerable<TimeScheduleSet>>> GetAsync([FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // Awaiting ToListAsync inside the try means failures while the query executes
                    // are caught and logged below.
                    List<TimeScheduleSet> result = await _store.GetAll(where, orderBy).ToListAsync();

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.GenericExceptionGetRecord, recordType => Localize.TimeScheduleSetRecord, exception => ex]);
                }
            }
        }

        [ProducesResponseType(typeof(TimeSchedule), 200)]
        [HttpGet("timescheduleset/{uniqueKey:guid}", Name = "TimeScheduleSetGet")]
        [FlexAudit(AuditArea.Hardware, AuditAction.Other)]
        public async Task<ActionResult<Flex.EntityFrameworkCore.TimeScheduleSet>> GetTimeScheduleSetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    StoreResult<TimeScheduleSet> result = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // Passing uniqueKey as recordId lets the localized message say which set could
                    // not be read.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.GenericExceptionGetRecord, recordType => Localize.TimeScheduleSetRecord, recordId => uniqueKey, exception => ex]);
                }
            }
        }
    }
}
