/*
 * Serves read-only HTTP endpoints over readers from an IReaderStore: a count, a list, and a single
 * reader looked up by key. The list is paged unless page binds to null. The count and the list
 * take an optional sub-controller key and a where string, which are passed to the store unchanged.
 * Each action runs inside a SmartInspect TrackMethod scope. An exception is logged and answered
 * with a JSend internal server error whose localized message names the reader record type.
 */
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
    public class ReaderController : BaseController
    {
        private readonly IReaderStore _store;
        private readonly ISession<ReaderController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        public ReaderController(IReaderStore store, ISession<ReaderController> logger, ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            // Message level keeps the Level.Message TrackMethod entries that each action writes.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// HttpGet with a separate Route attribute maps the same way as the single HttpGet template
        /// used in the other controllers.
        /// </summary>
        [HttpGet, Route("readers/count")]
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
                    // Only the record type and the exception go to the message template; the
                    // sub-controller key and the filter are not included.
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorCountingRecords, recordType => Localize.Reader, exception => e]);
                }
            }
        }
        
        [HttpGet, Route("readers", Name = "ReadersGetPaged")]
        [Flex.Audit.FlexAudit(Flex.Audit.AuditArea.Hardware, Flex.Audit.AuditAction.Fetch, true)]
        public async Task<ActionResult<IEnumerable<Reader>>> GetAsync(Guid? subControllerKey, [FromQuery] int? page = 1, [FromQuery] int pageSize = 10, [FromQuery] string? where = null, [FromQuery] string? orderBy = null)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    // The returned query is deferred and runs at ToListAsync or inside
                    // CreatePagedResultsAsync below.
                    var result = _store.GetAll(subControllerKey, where, orderBy);

                    // page binds to 1 when it is omitted, so the unpaged branch is taken only when
                    // binding gives null.
                    if (page == null)
                    {
                        var list = await result.ToListAsync();

                        return JSendOk(list);
                    }

                    // The sub-controller key, where and orderBy go into the page link, so they are
                    // kept when the client follows it.
                    var l = Url.Link("ReadersGetPaged", new { subControllerKey, where, orderBy });

                    // The null case has returned above, so page.Value is set here.
                    var pagedResults = await CreatePagedResultsAsync(result, page.Value, pageSize, l);

                    return JSendPaged(pagedResults);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorRetrievingRecords, recordType => Localize.Reader, exception => e]);
                }
            }
        }

        /// <summary>
        /// The guid constraint stops this route from matching a non-guid segment; this GetAsync
        /// overload is told apart from the list one by its route alone.
        /// </summary>
        [HttpGet, Route("reader/{uniqueKey:guid}", Name = "ReaderGet")]
        [Flex.Audit.FlexAudit(Flex.Audit.AuditArea.Hardware, Flex.Audit.AuditAction.Fetch, true)]
        public async Task<ActionResult<Reader>> GetAsync(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            {
                try
                {
                    var result = await _store.LookupAsync(uniqueKey);

                    // The response for whatever LookupAsync returns, including no match, is chosen
                    // by CreateHttpResult.
                    return CreateHttpResult(result);
                }
                catch (Exception e)
                {
                    _logger.LogException(e);
                    return JSendInternalServerError(e, _liquidLocalizer[Localize.ErrorRetrievingRecords, recordType => Localize.Reader, recordId => uniqueKey, exception => e]);
                }
            }
        }
    }
}
