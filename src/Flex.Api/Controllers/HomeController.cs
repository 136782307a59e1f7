using Flex.Common.License;
using Flex.Common.MVC;
using Flex.Common.Services.Abstractions;
using Microsoft.AspNetCore.Mvc;

namespace Flex.Controllers;

/// <summary>
/// The fallbacks of the endpoint map: the client's host page, and not-found for unknown API paths.
/// </summary>
[ApiExplorerSettings(IgnoreApi = true)]
public class HomeController : BaseController
{
    private readonly ILicenseService _licenseService;

    public HomeController(ILicenseService licenseService)
    {
        _licenseService = licenseService;
    }

    /// <summary>
    /// The host page of the client, with the licence for its expiry notice. Without a licence
    /// file the page gets a blank demo licence.
    /// </summary>
    public IActionResult Index()
    {
        var license = _licenseService.GetLicense<DRARAVANFusion>() ?? new DRARAVANFusion();

        return View("~/PrilaRio/Pages/Home/Client.cshtml", license);
    }

    public IActionResult ApiFallback()
    {
        return JSendNotFound($"No API endpoint answers {Request.Path}");
    }
}
