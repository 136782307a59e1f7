using Flex.Audit;
using Flex.Common.JSend.Mvc;
using Flex.Common.MVC;
using Flex.Common.Stores;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Hardware.DataObjects;
using Flex.Hardware.DataObjects.Preprocessors;
using Flex.Hardware.Stores.Abstraction;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;

namespace Flex.Hardware.Controllers
{
    /// <summary>
    /// Card format controller
    /// </summary>
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware")]
    [Produces("application/json")]
    [ValidateModel]
    public class CardFormatController : BaseController
    {               
        private readonly ICardFormatStore _store;
        private readonly ISession<CardFormatController> _logger;
        private readonly ILiquidStringLocalizer _liquidLocalizer;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardFormatController"/> class.
        /// </summary>
        /// <param name="store">The store to use with the controller.</param>
        /// <param name="logger">The SmartInspect logger to write messages to.</param>
        /// <param name="liquidLocalizer">The string localizer to be used by the controller.</param>
        public CardFormatController(ICardFormatStore store, ISession<CardFormatController> logger,
            ILiquidStringLocalizer liquidLocalizer)
        {
            _store = store;
            _logger = logger;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// Request a list of CardFormats based on a a query options.
        /// </summary>
        /// <param name="where">The optional criteria to use when populating the result list.</param>
        /// <returns>Status code 200 and the list of Card Formats if any were matching the critera in
        /// the Data parameter within the JSend response or error information otherwise as specified
        /// by the JSend specification.</returns>
        [HttpGet("cardformats", Name = "GetCardFormats")]
        public async Task<ActionResult<List<CardFormat>>> GetAllAsync(string where)
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                try
                {
                    var result = await _store.GetAll(where);
                    return CreateHttpResult(result);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.ApiError500,
                        recordType => Localize.CardFormats, exception => ex]);
                }
            }
        }
    }
}
