/*
 * Serves read-only HTTP endpoints for driver records: a count, a filtered and sorted list, and a
 * single lookup by key, all backed by the injected driver store. Each action opens a tracking
 * scope on the shared logger and wraps its store call in a catch. The catch logs the exception and
 * returns a JSend internal-server-error whose message is localized and names the driver record
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Controllers;

[AutoAuthorize]
[ApiController]
[Route("api/v2/hardware/mercury")]
[Produces("application/json")]
[ValidateModel]
public class DriverController : BaseController
{
    private readonly IDriverStore _store;
    private readonly ISession<DriverController> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public DriverController(
        IDriverStore store,
        ISession<DriverController> logger,
        ILiquidStringLocalizer liquidLocalizer)
    {
        _store = store;
        _logger = logger;
        // The session level is set to Message, the same level every action passes to TrackMethod.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
    }

    [HttpGet]
    [Route("drivers/count")]
    public async Task<ActionResult<int>> CountAsync(
        [FromQuery] string? where = null)
    {
        using (_logger.TrackMethod(Level.Message, this, "CountAsync"))
            try
            {
                var result = await _store.CountAsync(where);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.UnableToCountRecords,
                        recordType => Localize.Driver, exception => ex]);
            }
    }

    [HttpGet]
    [Route("drivers", Name = "DriversGetPaged")]
    [FlexAudit(AuditArea.QcMsrStep, AuditAction.SelectOne)]
    public async Task<ActionResult<IEnumerable<Driver>>> GetAsync(
        [FromQuery] int? page = 1,
        [FromQuery] int pageSize = 10,
        [FromQuery] string? where = null,
        [FromQuery] string? orderBy = null)
    {
        using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            try
            {
                // Only the where and orderBy strings shape the query here; it is read only further
                // down, either in full by ToListAsync or through the paging helper.
                var results = _store.GetAll(where, orderBy);

                // An omitted page binds to the default of 1, giving the first 10 rows; only a page
                // that binds to null returns every matching row unpaged.
                if (!page.HasValue)
                {
                    var list = await results.ToListAsync();
                    return JSendOk(list);
                }

                // The link is built from this action's own route name with where and orderBy, so
                // the paging links carry the same filter and sort.
                var pagedResults = await CreatePagedResultsAsync(
                    results, page.Value, pageSize,
                    Url.Link("DriversGetPaged",
                        new { where, orderBy }));
                return JSendPaged(pagedResults);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // The error message carries the filter and sort that were used, so a failing query
                // can be matched to its request.
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.UnableToRetrieveRecords,
                        recordType => Localize.Driver,
                        param => new { where, orderBy },
                        exception => ex]);
            }
    }

    [HttpGet]
    [FlexAudit(AuditArea.QcMsrStep, AuditAction.SelectOne)]
    [Route("driver/{uniqueKey:guid}", Name = "DriverGet")]
    public async Task<ActionResult<Driver>> GetAsync(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Message, this, "GetAsync"))
            try
            {
                // The guid route constraint means a key that is not a valid guid never reaches
                // this action.
                var result = await _store.LookupAsync(uniqueKey);
                return CreateHttpResult(result);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                // Unlike the list error, this message names the requested key instead of query
                // parameters.
                return JSendInternalServerError(
                    ex,
                    _liquidLocalizer[Localize.UnableToRetrieveRecords,
                        recordType => Localize.Driver,
                        recordId => uniqueKey, exception => ex]);
            }
    }
}
