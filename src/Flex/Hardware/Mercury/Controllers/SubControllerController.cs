using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Flex.Authorization;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Audit;

using Gurock.SmartInspect;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Controllers;

[AutoAuthorize] // Restrict HTTP requests by default based on the selected security authentication scheme
[ApiController] // Indicates that the type is being used for a Web API
[Route("api/v2/hardware/mercury")]
[Produces("application/json")]
[ValidateModel] // Indicates that the controller (for all actions) requires that the valid state of ModelState be validated
public class SubControllerController : BaseController
{
    private readonly ISubControllerStore _store;
    private readonly ISession<SubControllerController> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public SubControllerController(
        ISubControllerStore store,
        ISession<SubControllerController> logger,
        ILiquidStringLocalizer liquidLocalizer)
    {
        _store = store;
        _logger = logger;
        // Message level is set here so that the method tracking below, which logs at Message, is
        // recorded for every action.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
    }

    /// <summary>
    /// Not audited, unlike the two query actions below; a null controllerKey is passed to the store
    /// unchanged.
    /// </summary>
    [HttpGet("subcontrollers/count")]
    public async Task<ActionResult<int>> CountAsync(
        Guid? controllerKey,
        [FromQuery] string? where = null)
    {
        // Disposing the tracker at the end of the scope closes the method entry, including when
        // the catch block returns.
        using var tracking = _logger.TrackMethod(Level.Message, this, "CountAsync");

        try
        {
            var results = await _store.CountAsync(controllerKey, where);

            return CreateHttpResult(results);
        }
        catch (Exception e)
        {
            _logger.LogException(e);
            // Any exception from the store, including a malformed where filter, becomes a 500 with
            // a localized message naming the controller key.
            return JSendInternalServerError(e, _liquidLocalizer[Localize.FailedProcessTryRecord,
                recordType => LocalizeRecord.SubController,
                param => new { controller = controllerKey },
                exception => e]);
        }
    }

    /// <summary>
    /// Returns all subControllers for a given controller key.
    /// </summary>
    [HttpGet("subcontrollers", Name = "SubControllerGetPaged")]
    [FlexAudit(AuditArea.Mercury, AuditAction.Query)]
    public async Task<ActionResult<IEnumerable<SubController>>> GetAsync(
        Guid? controllerKey,
        [FromQuery] int? page = 1,
        [FromQuery] int pageSize = 10,
        [FromQuery] string? where = null,
        [FromQuery] string? orderBy = null)
    {
        using var tracking = _logger.TrackMethod(Level.Message, this, "GetAsync");

        try
        {
            var queryable = _store.GetAll(controllerKey, where, orderBy);

            // A null page returns the whole filtered, ordered set in one response and ignores
            // pageSize; any value, including the default 1, goes through paging.
            if (!page.HasValue)
            {
                var records = await queryable
                    .ToListAsync();
                return JSendOk(records);
            }

            // The next/previous links are built from the "SubControllerGetPaged" route with
            // controllerKey, where and orderBy, so they keep the same controller.
            var paged = await CreatePagedResultsAsync(queryable, page.Value, pageSize, Url.Link("SubControllerGetPaged",
                new
                {
                    controllerKey,
                    where,
                    orderBy
                }));
            return JSendPaged(paged);
        }
        catch (Exception e)
        {
            _logger.LogException(e);
            return JSendInternalServerError(e, _liquidLocalizer[Localize.FailedProcessRetrieveRecords,
                recordType => LocalizeRecord.SubController,
                param => new { controller = controllerKey, @where, orderBy },
                exception => e]);
        }
    }

    /// <summary>
    /// Retrieve the detail of an existing SubController record with a specified uniqueKey value.
    /// </summary>
    /// <param name="uniqueKey" example="cf62afcc-bc56-4199-97b2-4b49a1ac2fc8">A GUID value used to uniquely identify the SubController</param>
    [HttpGet("subcontroller/{uniqueKey:guid}", Name = "SubControllerGet")]
    [FlexAudit(AuditArea.Mercury, AuditAction.Query)]
    public async Task<ActionResult<SubController>> GetAsync(Guid uniqueKey)
    {
        using var tracking = _logger.TrackMethod(Level.Message, this, "GetAsync");

        try
        {
            // The result goes through CreateHttpResult rather than JSendOk so the response can
            // reflect what the lookup returned.
            var results = await _store.LookupAsync(uniqueKey);

            return CreateHttpResult(results);
        }
        catch (Exception e)
        {
            _logger.LogException(e);
            return JSendInternalServerError(e, _liquidLocalizer[Localize.FailedProcessRetrieveRecords,
                recordType => LocalizeRecord.SubController,
                recordId => uniqueKey,
                exception => e]);
        }
    }
}
