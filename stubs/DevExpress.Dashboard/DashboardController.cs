// Stand-in for DevExpress.DashboardAspNetCore: the dashboard endpoint answers with the dashboards of
// the configurator's storage (list, load, save, add) under the route that MapDashboardRoute maps.
using System.Xml.Linq;
using DevExpress.DashboardWeb;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;

namespace DevExpress.DashboardAspNetCore
{
    public abstract class DashboardController : Controller
    {
        private readonly DashboardConfigurator _configurator;

        protected DashboardController(DashboardConfigurator configurator, IDataProtectionProvider dataProtectionProvider = null)
        {
            _configurator = configurator;
        }

        [HttpGet]
        public IActionResult Dashboards() => Ok(_configurator.DashboardStorage.GetAvailableDashboardsInfo());

        [HttpGet]
        public IActionResult Dashboard(string id)
        {
            var dashboard = _configurator.DashboardStorage.LoadDashboard(id);
            return dashboard == null ? NotFound() : Content(dashboard.ToString(), "application/xml");
        }

        [HttpPost]
        public async Task<IActionResult> Save(string id)
        {
            _configurator.DashboardStorage.SaveDashboard(id, await XDocument.LoadAsync(Request.Body, LoadOptions.None, HttpContext.RequestAborted));
            return Ok();
        }

        /// <summary>
        /// The new dashboard's id, or Forbidden where the storage adds none.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Add(string name)
        {
            var id = _configurator.DashboardStorage.AddDashboard(await XDocument.LoadAsync(Request.Body, LoadOptions.None, HttpContext.RequestAborted), name);
            return id == null ? StatusCode(403) : Ok(id);
        }
    }

    public static class DashboardEndpointRouteBuilderExtensions
    {
        /// <summary>
        /// Routes {prefix}/{action}/{id?} to the named dashboard controller.
        /// </summary>
        public static ControllerActionEndpointConventionBuilder MapDashboardRoute(this IEndpointRouteBuilder endpoints, string prefix, string controllerName) =>
            endpoints.MapControllerRoute("dashboard", prefix + "/{action}/{id?}", new { controller = controllerName });
    }
}
