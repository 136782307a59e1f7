/*
 * Serves one endpoint that returns every Mercury floor group from the injected IFloorGroupStore as
 * a JSend response. The store call runs inside a SmartInspect method-tracking scope, and a failure
 * is logged and answered with a localized internal server error.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Flex.Common.MVC;
using Flex.Common.JSend;
using Flex.Common.JSend.Mvc;

using Gurock.SmartInspect;

using Flex.Localization;
using Flex.Localization.Liquid;

using Flex.Hardware.Mercury.Stores;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Controllers
{        
    [AutoAuthorize]
    [ApiController]
    [Route("api/v2/hardware/mercury")]
    [Produces("application/json")]
    [ValidateModel]      
    public class FloorGroupController : BaseController
    { 
        readonly IFloorGroupStore _store;
        readonly ISession<FloorGroupController> _logger;
        readonly ILiquidStringLocalizer _liquidLocalizer;

        public FloorGroupController(IFloorGroupStore store, ISession<FloorGroupController> logger, ILiquidStringLocalizer liquidLocalizer) : base()
        {
            _store = store;
            _logger = logger;
            // Set on construction to match the Message level that the tracking scope in GetAll
            // uses.
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
        }

        /// <summary>
        /// This route takes no filter, order or paging parameters, so the response holds the
        /// store's full result.
        /// </summary>
        [HttpGet("floorgroups")]
        [ProducesResponseType(typeof(IEnumerable<FloorGroup>), 200)]
        public async Task<IActionResult> GetAll()
        {
            using(this._logger.TrackMethod(Level.Message, this, "GetAll"))
            {                
                try
                {
                    // The store call is awaited inside the try, so a failure while loading the
                    // groups reaches the catch below and is not thrown out of the action.
                    var result = await _store.GetAllAsync();    
                    return CreateHttpResult(result);      
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    return JSendInternalServerError(ex, _liquidLocalizer[Localize.LOCALIZE_ERROR_UNABLE, recordType => Localize.LOCALIZE_RECORD_TYPE_ELEVATOR, exception => ex]);
                }
            }            
        }
    }
}
