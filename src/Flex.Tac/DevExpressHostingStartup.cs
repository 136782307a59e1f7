/*
 * Registers the DevExpress Blazor services on the web host through the hosting-startup hook that
 * ASP.NET Core calls on the builder.
 */
using BlazorStrap;
using DevExpress.Blazor.Configuration;
using Flex.Audit;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.AspNetCore {

	public class DevExpressHostingStartup : IHostingStartup {
		void IHostingStartup.Configure(IWebHostBuilder builder) {
			builder.ConfigureServices(serviceCollection => {
				serviceCollection.AddDevExpressBlazor();
			});
		}
	}
}
