/*
 * Serves the ASSA card formats as JSON at GET api/v2/hardware/assa/cardformats. It passes the
 * optional where text to the store and turns the store result into the HTTP result.
 * CardFormatStore reports database and other failures inside its StoreResult instead of throwing,
 * so the catch here only sees exceptions raised outside that handling.
 */
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Hardware.Assa.DataObjects;
using Flex.Hardware.Assa.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Hardware.Assa.Controllers;

/// <summary>
/// The card formats of the ASSA door service routers.
/// </summary>
[AutoAuthorize]
[ApiController]
[Route("api/v2/hardware/assa")]
[Produces("application/json")]
[ValidateModel]
public class AssaCardFormatController : BaseController
{
    private readonly ICardFormatStore _store;
    private readonly ISession<AssaCardFormatController> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public AssaCardFormatController(ICardFormatStore store, ISession<AssaCardFormatController> logger, ILiquidStringLocalizer liquidLocalizer)
    {
        _store = store;
        _logger = logger;
        _liquidLocalizer = liquidLocalizer;
    }

    /// <summary>
    /// The card formats that the optional criteria take, "None" (id 0) first.
    /// </summary>
    [HttpGet("cardformats")]
    public async Task<ActionResult<List<AssaCardFormat>>> GetAllAsync(string? where)
    {
        // The tracking block is disposed when the method returns, on both the success path and the
        // error path.
        using var method = _logger.TrackMethod(Level.Message, this);
        try
        {
            return CreateHttpResult(await _store.GetAll(where));
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // The localized message names card formats as the record type and carries the
            // exception.
            return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500, recordType => Localize.CardFormats, exception => ex]);
        }
    }
}
