// Stand-in for DevExpress.AspNetCore.Core: the DevExpress web controls' client scripts and styles are
// not shipped here, so there are no services to add and no resources to serve.
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace DevExpress.AspNetCore
{
    public static class DevExpressControlsExtensions
    {
        public static IServiceCollection AddDevExpressControls(this IServiceCollection services) => services;

        public static IApplicationBuilder UseDevExpressControls(this IApplicationBuilder app) => app;
    }
}
