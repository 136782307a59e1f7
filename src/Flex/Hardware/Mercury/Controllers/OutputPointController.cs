/*
 * Serves read-only HTTP endpoints over output points from an IOutputPointStore: a count, a list, a
 * single point looked up by key, and the trace history of one point. The list and the trace
 * history are paged unless page binds to null. The count and the list take an optional
 * sub-controller key and a where string, which go to the store unchanged. Every action runs inside
 * a SmartInspect TrackMethod scope. Any exception becomes a logged JSend internal server error
 * with a localized message naming the output point record type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.API.DataObjects;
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
using Microsoft.Extensions.Primitives;

namespace Flex.Hardware.Mercury.Controllers
{
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]
    public class OutputPointController : BaseController
    {
        private readonly IOutputPointStore _store;
        private readonly ISession<OutputPointController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public OutputPointController(IOutputPointStore store, ISession<OutputPointController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Message level keeps the TrackMethod entries that each action writes at Level.Message
            // and drops finer ones.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        [HttpGet("outputpoints/count")]
        public async Task<ActionResult<int>> CountAsync(Guid? subControllerKey, [FromQuery] string? where = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "CountAsync"))
            {
                try
                {
                    var result = await _store.CountAsync(subControllerKey, where);

                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // The template receives the key under the name subController, while the paged
                    // list passes it as subControllerKey.
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorCountingRecords, recordType => Localize.OutputPoint, param => new { subController = subControllerKey }, exception => e]);
                }
            }
        }

        [HttpGet("outputpoints", Name = "OutputPointsGetPaged")]
        [Flex.Audit.FlexAudit(Flex.Audit.AuditArea.Hardware, Flex.Audit.AuditAction.Fetch, true)]
        public async Task<ActionResult<IEnumerable<OutputPoint>>> GetAsync(Guid? subControllerKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string? where = null, [FromQuery] string? orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // The store builds a deferred query here; it runs only at ToListAsync or
                    // inside CreatePagedResultsAsync.
                    var result = _store.GetAll(subControllerKey, where, orderBy);

                    // A missing page parameter binds to 1, so the whole list comes back unpaged
                    // only when binding yields null.
                    if (page == null)
                    {
                        var entities = await result.ToListAsync();

                        return JSendOk(entities);
                    }

                    // The link carries subControllerKey, so a follow-up page link built from it
                    // covers only the sub-controller asked for.
                    var l = Url.Link("OutputPointsGetPaged", new { subControllerKey, where, orderBy });

                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, l);

                    return JSendPaged(pagedResults);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorRetrievingRecords, recordType => Localize.OutputPoint, param => new { subControllerKey, where, orderBy }, exception => e]);
                }
            }
        }

        /// <summary>
        /// The guid constraint keeps a non-guid segment from matching this route; this overload of
        /// GetAsync is told apart from the paged one by its route, not by its name.
        /// </summary>
        [HttpGet("outputpoint/{uniqueKey:guid}", Name = "OutputPointGet")]
        [Flex.Audit.FlexAudit(Flex.Audit.AuditArea.Hardware, Flex.Audit.AuditAction.Fetch)]
        public async Task<ActionResult<OutputPoint>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    var result = await _store.LookupAsync(uniqueKey);

                    // What comes back for a key with no stored point is decided by
                    // CreateHttpResult, not in this method.
                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorRetrievingRecords, recordType => Localize.OutputPoint, recordId => uniqueKey, exception => e]);
                }
            }
        }

        /// <summary>
        /// Route matching in ASP.NET Core ignores case, so the outputPoint segment here matches the
        /// same way as outputpoint above.
        /// </summary>
        [HttpGet("outputPoint/{uniqueKey:guid}/infoready/trace", Name = "OutputPointTrace")]
        [Flex.Audit.FlexAudit(Flex.Audit.AuditArea.OutputPoint, Flex.Audit.AuditAction.Trace)]
        public async Task<ActionResult<IEnumerable<TraceHistory>>> InfoReadyTraceHistoryAsync(Guid uniqueKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string? where = null, [FromQuery] string? orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "InfoReadyTraceHistoryAsync"))
            {
                try
                {
                    // uniqueKey, where and orderBy all go to the store, which returns a query that
                    // runs only when it is listed or paged below.
                    var result = _store.TraceHistory(uniqueKey, where, orderBy);

                    if (page == null)
                    {
                        var entity = await result.ToListAsync();

                        return JSendOk(entity);
                    }

                    var l = Url.Link("OutputPointTrace", new {where, orderBy});

                    // As in the list action, page.Value is reached only after the null branch has
                    // returned.
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, l);

                    return JSendPaged(pagedResults);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    // The error parameters carry the paging and filter values rather than
                    // uniqueKey.
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorRetrievingRecords, recordType => Localize.OutputPoint, param => new { page, pageSize, where, orderBy }, exception => e]);
                }
            }
        }
    }
}
