/*
 * Adds DevExpress Blazor's services to the web host's service collection when the host runs this
 * hosting startup's Configure.
 */
using DevExpress.Blazor;
using DevExpress.Blazor.Configuration;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Flex
{
    public class DevExpressHostingStartup : IHostingStartup
    {
        void IHostingStartup.Configure(IWebHostBuilder builder)
        {
            builder.ConfigureServices((IServiceCollection serviceCollection) =>
            {
                // The empty delegate leaves DevExpress Blazor's options at their defaults.
                serviceCollection.AddDevExpressBlazor(configure => { });
            });
        }
    }
}
