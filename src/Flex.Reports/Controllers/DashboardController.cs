/*
 * Exposes the DevExpress dashboard endpoints under the AutoAuthorize attribute by subclassing the
 * library's controller and passing the injected configurator and optional data-protection provider
 * straight to its base.
 */
using DevExpress.DashboardAspNetCore;
using DevExpress.DashboardWeb;
using Flex.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using System.Security.Claims;

namespace Flex.Controllers {
    [AutoAuthorize]
    public class DashboardController:DevExpress.DashboardAspNetCore.DashboardController {
        public DashboardController(DashboardConfigurator configurator, IDataProtectionProvider dataProtectionProvider = null) 
            : base(configurator, dataProtectionProvider) {
        }
    }
}
