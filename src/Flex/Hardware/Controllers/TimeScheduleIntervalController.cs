/*
 * Serves read-only GET endpoints under api/v2/hardware for time schedule intervals: a count, a
 * list, and a lookup by GUID key. Each action opens a TrackMethod scope, passes its inputs
 * unchanged to ITimeScheduleIntervalStore, and wraps the outcome in a JSend response. Any
 * exception is logged and answered with a JSend internal server error whose localized text names
 * the interval record type.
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
    public class TimeScheduleIntervalController : BroadcastController<ITimeScheduleIntervalHubClient>
    {
        /// <summary>
        /// All data comes from this store. Count and lookup return a StoreResult, while GetAll
        /// returns a query that this controller runs.
        /// </summary>
        private readonly ITimeScheduleIntervalStore _store;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISession<TimeScheduleIntervalController> _logger;

        public TimeScheduleIntervalController(ITimeScheduleIntervalStore store, ISession<TimeScheduleIntervalController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Sets the injected session to Message level, the same level that each TrackMethod
            // call in this class passes.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        [ProducesResponseType(typeof(int), 200)]
        [HttpGet("timescheduleintervals/count")]
        public async Task<ActionResult<int>> CountAsync(Guid? timeScheduleKey, [FromQuery] string where = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    StoreResult<int> result = await _store.CountAsync(timeScheduleKey, where);

                    // The StoreResult, through CreateHttpResult, decides the response, not this
                    // method.
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.GenericExceptionCountRecords, recordType => Localize.TimeScheduleIntervalRecord, exception => ex]);
                }
            }
        }

        [ProducesResponseType(typeof(TimeScheduleInterval[]), 200)]
        [HttpGet("timescheduleintervals")]
        [FlexAudit(AuditArea.Hardware, AuditAction.Other)]
        public async Task<ActionResult<IEnumerable<TimeScheduleInterval>>> GetAsync(Guid? timeScheduleKey, [FromQuery] string where = null, [FromQuery] string orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    // ToListAsync is awaited inside the try, so errors raised while the query runs
                    // reach the catch below.
                    List<TimeScheduleInterval> result = await _store.GetAll(timeScheduleKey, where, orderBy).ToListAsync();

                    return JSendOk(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.GenericExceptionGetRecord, recordType => Localize.TimeScheduleIntervalRecord, exception => ex]);
                }
            }
        }

        [ProducesResponseType(typeof(TimeScheduleInterval), 200)]
        [HttpGet("timescheduleinterval/{uniqueKey:guid}", Name = "TimeScheduleIntervalGet")]
        [FlexAudit(AuditArea.Hardware, AuditAction.Other)]
        public async Task<ActionResult<Flex.EntityFrameworkCore.TimeScheduleInterval>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    StoreResult<TimeScheduleInterval> result = await _store.LookupAsync(uniqueKey);

                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);

                    // Adds recordId so the localized error can name the key that failed.
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.GenericExceptionGetRecord, recordType => Localize.TimeScheduleIntervalRecord, recordId => uniqueKey, exception => ex]);
                }
            }
        }
    }
}
