using CorrelationId;
using CorrelationId.DependencyInjection;
using Flex.Common.PubSub.Services.Abstractions;
using FluentValidation.AspNetCore;
using Flex.BackgroundTask;
using Flex.Common;
using Flex.SignalR;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.AspNetCore.Components.Web;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Filters;
using System.Security.Principal;
using Microsoft.AspNetCore.Routing;
using Flex.Audit;
using Microsoft.AspNetCore.Server.HttpSys;
using Microsoft.Extensions.Primitives;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Hosting;
using BlazorStrap;

namespace Flex.AspNetCore {
	public class Startup {

		public Startup(IConfiguration configuration) {
			this.Configuration = configuration;
		}

		private IConfiguration Configuration { get; }

		public void ConfigureServices(IServiceCollection services) {
			services.AddFlexIdentity(Configuration);
			services.AddDefaultCorrelationId();
			services.AddCors();
			services.AddSignalR();
			services.AddRazorPages();
			services.AddServerSideBlazor();
			services.AddBootstrapCss();
			// The log entries that the background tasks receive, for the pages.
			services.AddSingleton<IHub, Flex.Common.PubSub.Services.Hub>();
		}

		// This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
		public void Configure(IApplicationBuilder app, IWebHostEnvironment env) {
			// Off HTTP.sys the path of the URL prefix (/flex-tac) comes from the settings.
			string basePath = Configuration["basePath"];
			if (!string.IsNullOrEmpty(basePath)) {
				app.UsePathBase(new PathString(basePath));
			}
			// Only in the Development environment does a request get the detailed exception page,
			// so stack traces reach the browser there alone.
			if (env.IsDevelopment()) {
				app.UseDeveloperExceptionPage();
			}
			app.UseCorrelationId();
			// No origin is configured, so this policy permits only headers and methods; it grants
			// no origin by itself.
			app.UseCors(policy => {
				policy.AllowAnyHeader();
				policy.AllowAnyMethod();
			});
			app.UseRouting();
			app.UseFlexAuthentication();
			app.UseFlexBackgroundTasks(Configuration);
			// Must precede UseStaticFiles so that a folder request is rewritten to its default
			// document before the file lookup.
			app.UseDefaultFiles();
			app.UseStaticFiles();
			app.UseCookiePolicy();
			app.UseEndpoints(p => {
				p.MapHub<SystemHub>("/system");
				p.MapBlazorHub();
				// Any route no endpoint matched renders _Host, which hands client-side routing to
				// the Blazor app.
				p.MapFallbackToPage("/_Host");
			});
			// Registered after UseEndpoints, so it only wraps status codes from handlers later in
			// the chain, not the endpoints above.
			app.UseStatusCodePagesWithReExecute("/error");
		}
	}
}
