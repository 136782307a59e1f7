/*
 * Serves the instance's license as raw bytes in a binary download, on both the bare route and the
 * route with a signature segment.
 */
using Flex.Common.Services.Abstractions;
using Microsoft.AspNetCore.Mvc;

namespace Flex.UI.Controllers
{
    /// <summary>
    /// Returns License for an instance
    /// </summary>
    [ApiExplorerSettings(IgnoreApi = true)]
    [Route("[controller]")]
    public class LicenseController : Controller
    {
        private readonly ILicenseService _licenseService;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public LicenseController(ILicenseService licenseService)
        {
            _licenseService = licenseService;
        }

        /// <summary>
        /// Returns the instance's license
        /// </summary>
        [HttpGet]
        [HttpGet("{signature}")]
        public IActionResult GetLicense(string signature = null)
        {
            var result = _licenseService.RawBytes();
            // A null or zero-length byte array counts as no license and is answered with 404 and a
            // text message instead of an empty file.
            if (result == null || result.Length ==0 )
                return NotFound("Unable to load license");
            return File(result, "application/octet-stream");
        }
    }
}
