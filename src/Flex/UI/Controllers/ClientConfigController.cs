/*
 * Exposes the "blazor" configuration section to clients as JSON at the appsettings.json route, and
 * sends an empty object when that section serializes with no values.
 */
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Gurock.SmartInspect;
using Flex.Common.JSend.Mvc;
using Microsoft.Extensions.Configuration;
using ISession = Gurock.SmartInspect.ISession;

namespace Flex.UI.Controllers
{
    [ApiExplorerSettings(IgnoreApi = true)]
    public class ClientConfigController : Common.JSend.Mvc.JSendController
    {
        private readonly IConfiguration _configuration;

        public ClientConfigController(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        #region Configuration
        [HttpGet("appsettings.json")]
        public IActionResult GetConfig()
        {
            // Only this section is serialized; the rest of the configuration is not read here.
            var result = _configuration.GetSection("blazor").Serialize();

            if(result.HasValues)
            {
                return Ok(result);
            }

            return Ok(new object());
        }

        #endregion

    }
}
