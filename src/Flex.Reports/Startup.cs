/*
 * Sets up the reports web application's services and request pipeline. ConfigureServices registers
 * the database contexts against one SQL Server connection string, along with shared Flex services,
 * mediator handlers, SignalR, reporting and the mDNS advertiser. Configure builds the middleware
 * chain in the order each request passes through it: optional path base, correlation id, request
 * logging, CORS, routing, authentication, reporting controls, default and static files, cookie
 * policy, then endpoints. Configure also stores the application's root service provider in a
 * static property.
 */
namespace Flex
{
    using System;

    using CorrelationId;
    using CorrelationId.DependencyInjection;

    using DevExpress.AspNetCore;
    using DevExpress.DashboardAspNetCore;

    using Flex.Authorization;
    using Flex.Common;
    using Flex.Common.License;
    using Flex.Common.MVC;
    using Flex.EntityFrameworkCore;
    using Flex.EntityFrameworkCore.Utils;
    using Flex.Mqtt;
    using Flex.Reports;

    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Cors.Infrastructure;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.DependencyModel;
    using Microsoft.Extensions.Hosting;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Serialization;

    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        private IConfiguration Configuration { get; }

        public static IServiceProvider ServiceProvider { get; set; }

        public void ConfigureServices(IServiceCollection services)
        {
            var connectionString = ConnectionString.Build(Configuration, "DefaultConnection");
            // The factory itself is scoped. A context resolved directly is created from that
            // factory, so each request scope gets its own context instance.
            services.AddDbContextFactory<DraravanFusionModel>(p => p.UseSqlServer(connectionString), ServiceLifetime.Scoped);
            services.AddScoped(p => p.GetRequiredService<IDbContextFactory<DraravanFusionModel>>().CreateDbContext());
            // The audit model uses the same connection string but keeps the factory's default
            // lifetime.
            services.AddDbContextFactory<AuditDraravanFusionModel>(p => p.UseSqlServer(connectionString));

            services.AddMemoryCache();
            services.AddLicense();
            services.AddFlexCommonServices();
            services.AddFlexLocalization();
            services.AddFlexIdentity(Configuration);
            services.AddFlexAudits(Configuration);
            services.AddAutoMapper(p => { }, typeof(BaseController).Assembly);
            services.AddMediatR(p => p.RegisterServicesFromAssembly(typeof(BaseController).Assembly));
            // The audit notification handler pushes each audit to the system hub's clients (none here).
            services.AddSignalR();
            services.AddFlexReports(Configuration);
            services.AddUserInterfaceServices();
            // Announces the reports server on the network (mDNS) while it runs.
            services.AddHostedService<AdvertisingService>();
            services.AddDefaultCorrelationId();
            services.AddCors();
            services.AddControllersWithViews()
                .AddNewtonsoftJson();
        }

        public void Configure(
            IApplicationBuilder app,
            IWebHostEnvironment env,
            IConfiguration configuration)
        {
            // Overwritten on every call to Configure; code reading it before then sees null.
            ServiceProvider = app.ApplicationServices;

            string basePath = configuration["basePath"];

            // A missing or empty "basePath" leaves request paths unchanged. Otherwise the base is
            // stripped here, before routing, so routes match the path that remains.
            if (!string.IsNullOrEmpty(basePath))
            {
                app.UsePathBase(new PathString(basePath));
            }

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            // Placed ahead of the request logger so each logged request already carries its
            // correlation id.
            app.UseCorrelationId();
            app.UseMiddleware<RequestLoggerMiddleware>();
            app.UseCors(policy =>
            {
                policy.AllowAnyHeader();
                policy.AllowAnyMethod();
            });

            // Routing must come before authentication and endpoints: the endpoint is selected
            // first, authentication then runs, and the endpoint executes last.
            app.UseRouting();
            app.UseFlexAuthentication();
            app.UseDevExpressControls();

            app.UseDefaultFiles();
            app.UseStaticFiles();
            app.UseCookiePolicy();

            app.UseEndpoints(p =>
            {
                p.MapControllers();
                p.MapDefaultControllerRoute();
                // Dashboard requests are served under the "dashboard" path by the "Dashboard"
                // controller.
                p.MapDashboardRoute("dashboard", "Dashboard");
            });

            app.UseStatusCodePagesWithReExecute("/error");
        }
    }
}
