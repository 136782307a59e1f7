/*
 * Serves read-only HTTP endpoints over monitor point group detail records from an IMPGDetailStore.
 * One endpoint returns how many records match, and the other returns them either all at once or
 * one page at a time. Both pass an optional group key and a where string to the store unchanged.
 * Each action runs inside a SmartInspect TrackMethod scope. Any exception is logged and answered
 * with a JSend internal server error whose message is localized with the record type and the
 * request parameters.
 */
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]
    public class MonitorPointGroupDetailController : BaseController
    {
        private readonly IMPGDetailStore _store;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISession<MonitorPointGroupDetailController> _logger;

        public MonitorPointGroupDetailController(IMPGDetailStore store, ISession<MonitorPointGroupDetailController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Setting the session level to Message lets the Message-level TrackMethod entries
            // below be recorded, while finer levels such as Debug are dropped.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        [HttpGet("monitorpointgroup/details/count")]
        public async Task<ActionResult<int>> CountAsync(Guid? monitorPointGroupKey, [FromQuery] string? where = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "CountAsync"))
            {
                try
                {
                    // How a null key or null where string narrows the count is decided by the
                    // store, not here.
                    var result = await _store.CountAsync(monitorPointGroupKey, where);

                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorCountingRecords, recordType => Localize.MonitorPointGroupDetail, param => new { monitorPointGroupKey }, exception => e]);
                }
            }
        }

        [HttpGet("monitorpointgroup/details", Name = "MPGDetailsGetPaged")]
        [Flex.Audit.FlexAudit(Flex.Audit.AuditArea.Hardware, Flex.Audit.AuditAction.Fetch, true)]
        public async Task<ActionResult<IEnumerable<MPGDetail>>> GetAsync(Guid? monitorPointGroupKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string? where = null, [FromQuery] string? orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // GetAll yields a query that has not run yet; it executes either in
                    // ToListAsync below or inside CreatePagedResultsAsync, so the database work
                    // happens after this line.
                    var result = _store.GetAll(monitorPointGroupKey, where, orderBy);

                    // page binds to 1 when the query string omits it, so the full unpaged list is
                    // returned only when binding gives null.
                    if (page == null)
                    {
                        var list = await result.ToListAsync();
                        
                        return JSendOk(list);
                    }

                    // The page link carries monitorPointGroupKey, where and orderBy, so the links
                    // built for the next and previous pages keep the same group, filter and sort.
                    var l = Url.Link("MPGDetailsGetPaged", new { monitorPointGroupKey, where, orderBy });

                    // page.Value cannot throw here because the null case has already returned.
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, l);

                    return JSendPaged(pagedResults);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorRetrievingRecords, recordType => Localize.MonitorPointGroupDetail, param => new { monitorPointGroupKey, where, orderBy }, exception => e]);
                }
            }
        }
    }
}
