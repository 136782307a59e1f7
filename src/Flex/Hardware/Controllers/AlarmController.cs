using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Hardware.DataObjects.Preprocessors;
using Flex.Hardware.Hubs.Clients;
using Flex.Hardware.Stores.Abstraction;
using Flex.SignalR;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Flex.Common.Mvc;

namespace Flex.Hardware.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class AlarmController : BroadcastController<IAlarmHubClient>
    {
        private readonly IAlarmStore _store;
        private readonly ISession<AlarmController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public AlarmController(IAlarmStore store, ISession<AlarmController> logger,
            ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Request a list of Alarms based on a a query options.
        /// </summary>
        /// <param name="uniqueKey">A unique key for the stream of messages to stop all other responders from sending the same results.</param>
        /// <param name="count">The number of alarms to retrieve</param>
        /// <returns>A set of Alarms.</returns>
        [HttpGet("alarms", Name = "GetAlarms")]
        [ProducesResponseType(typeof(DataObjects.Alarm[]), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Read)]
        public async Task<ActionResult<IEnumerable<DataObjects.Alarm>>> GetAllAsync([FromQuery] Guid? uniqueKey, [FromQuery] int count, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.GetAllAsync(uniqueKey, count);
                    if (!page.HasValue) return JSendOk(result);

                    string url = Url.Link("GetAlarms", new
                    {
                        uniqueKey,
                        count
                    });

                    var pagedResult = CreatePagedResults(result.AsQueryable(), page.Value, pageSize, url);
                    return JSendPaged(pagedResult);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.AlarmHistory, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Get an instance of an alarm.
        /// </summary>
        /// <param name="uniqueId">The unique id of the alarm</param>
        /// <returns>Status code 200 and the Alarm if it was successfully fetched or error information
        /// otherwise.</returns>
        [HttpGet("alarm/{uniqueId:int}", Name = "GetAlarm")]
        [ProducesResponseType(typeof(DataObjects.Alarm), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Read)]
        public async Task<ActionResult<DataObjects.Alarm>> GetAsync([Required] int uniqueId)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.GetAsync(uniqueId);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.AlarmHistory, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Acknowledge an alarm.
        /// </summary>
        /// <param name="uniqueId">The unique id of the alarm</param>
        /// <param name="dispatchText">The text to dispatch when the acknowledgement is processed.</param>
        /// <returns>Status code 200 and the result if the alarm was successfully acknowledged or error
        /// information otherwise.</returns>
        [HttpPost("alarm/{uniqueId:int}/acknowledge", Name = "PostAcknowledge")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Update)]
        [Consumes("text/plain")]
        [Preprocess(Rule = typeof(AlarmPreprocess), Method = nameof(AlarmPreprocess.OnAcknowledgeAlarm))]
        public async Task<ActionResult<bool>> AcknowledgeAlarmAsync([Required] int uniqueId, [FromBody] string dispatchText = null)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.AcknowledgeAsync(uniqueId, dispatchText);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.AlarmHistory, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Clear an alarm.
        /// </summary>
        /// <param name="uniqueId">The unique id of the alarm</param>
        /// <param name="dispatchText">The text to dispatch when the clear is processed.</param>
        /// <returns>Status code 200 and the result if the alarm was successfully cleared or error information
        /// otherwise.</returns>
        [HttpPost("alarm/{uniqueId:int}/clear", Name = "PostClearAlarm")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Update)]
        [Consumes("text/plain")]
        [Preprocess(Rule = typeof(AlarmPreprocess), Method = nameof(AlarmPreprocess.OnClearAlarm))]
        public async Task<ActionResult<bool>> ClearAlarmAsync([Required] int uniqueId, [FromBody] string dispatchText)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.ClearAsync(uniqueId, dispatchText);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.AlarmHistory, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Dismiss an alarm.
        /// </summary>
        /// <param name="uniqueId">The unique id of the alarm</param>
        /// <param name="dispatchText">The text to dispatch when the dismiss is processed.</param>
        /// <returns>Status code 200 and the result if the alarm was successfully dismissed or error information
        /// otherwise.</returns>
        [HttpPost("alarm/{uniqueId:int}/dismiss", Name = "PostDismissAlarm")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Update)]
        [Consumes("text/plain")]
        [Preprocess(Rule = typeof(AlarmPreprocess), Method = nameof(AlarmPreprocess.OnDismissAlarm))]
        public async Task<ActionResult<bool>> DismissAlarmAsync([Required] int uniqueId, [FromBody] string dispatchText)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.DismissAsync(uniqueId, dispatchText);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.AlarmHistory, exception => ex]);
                }
            }
        }

        /// <summary>
        /// Clear all events for an alarm.
        /// </summary>
        /// <param name="uniqueId">The unique id of the alarm</param>
        /// <param name="dispatchText">The text to dispatch when the clear all is processed.</param>
        /// <returns>Status code 200 and the result of the clear all operation.</returns>
        [HttpPost("alarm/{uniqueId:int}/clearall", Name = "PostClearAllAlarm")]
        [ProducesResponseType(typeof(bool), 200)]
        [FlexAudit(AuditArea.Hardware, AuditAction.Update)]
        [Consumes("text/plain")]
        public async Task<ActionResult<bool>> ClearAllAlarmAsync([Required] int uniqueId, [FromBody] string dispatchText)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.ClearAllAsync(uniqueId, dispatchText);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.AlarmHistory, exception => ex]);
                }
            }
        }
    }
}
