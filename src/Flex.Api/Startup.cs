using System;
using System.Threading.Tasks;
using CorrelationId;
using CorrelationId.DependencyInjection;
using Flex.API.Services;
using Flex.API.Stores;
using Flex.API.Stores.Abstraction;
using Flurl.Http;
using Flurl.Http.Newtonsoft;
using Flex.Common.MVC;
using FluentValidation;
using FluentValidation.AspNetCore;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Utils;
using Flex.Hardware.Notifications.Transactions;
using Flex.Mqtt;
using Flex.NamedPipe;
using Flex.Relay.Messages;
using Flex.SignalR;
using Flex.Common.Services.Abstractions;
using Flex.UI.Dashboard;
using Flex.UI.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics.HealthChecks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Routing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using MQTTnet.Client;
using StatusMessage = Flex.Hardware.Notifications.Status.Message;

namespace Flex
{
    public class Startup
    {
        /// <summary>
        /// Route patterns that are answered with a not-found status instead of reaching controllers
        /// or fallbacks. Entries without a catch-all match only that exact single path segment.
        /// </summary>
        private readonly string[] IgnoredDispatches = new string[]
        {
            "/ManagementServer/{*more}",
            "/IDP/{*more}",
            "/serverAPI/{*more}",
            "/RCServer/{*more}",
            ".env",
            "shell",
            "_profiler",
            "phpinfo.php",
            "phpinfo",
            "aws.yml",
            ".env.bak",
            "info.php",
            ".aws",
            "config.js",
            "T3Blbk9wdG",
            "portal",
            "hudson",
            "setup.cgi",
            "a.txt",
            "debug",
            "latest",
            "system_api.php",
            "streaming",
            "stalker_portal",
            "stream",
            "flu",
            "evox",
            "HNAP1",
            "vendor",
            "wp-content",
            "solr",
            "index.php",
            "console",
            "Autodiscover",
            "_ignition",
            "actuator",
            "boafor"
        };

        private readonly IWebHostEnvironment _environment;
        public Startup(IConfiguration configuration, IWebHostEnvironment environment)
        {
            this.Configuration = configuration;
            _environment = environment;
        }

        private IConfiguration Configuration { get; }

        public static IServiceProvider ServiceProvider { get; set; }

        public void ConfigureServices(IServiceCollection services)
        {
            // The key of the operators' stored passwords; the same setting as Flex.Identity's.
            FileSpecification.OOFile.DefaultPassword = Configuration["fileSpecification:defaultPassword"];

            var connectionString = ConnectionString.Build(Configuration, "DefaultConnection");
            services.AddDbContextFactory<DraravanFusionModel>(p => p.UseSqlServer(connectionString), ServiceLifetime.Scoped);
            services.AddScoped(p => p.GetRequiredService<IDbContextFactory<DraravanFusionModel>>().CreateDbContext());
            services.AddDbContextFactory<AuditDraravanFusionModel>(p => p.UseSqlServer(connectionString));

            services.AddMemoryCache();
            services.AddLicense();
            services.AddFlexCommonServices();
            services.AddFlexLocalization();
            services.AddFlexIdentity(Configuration);
            services.AddFlexAudits(Configuration);
            services.AddAutoMapper(p => { }, typeof(BaseController).Assembly);
            services.AddMediatR(p => p.RegisterServicesFromAssembly(typeof(BaseController).Assembly));
            services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();
            services.AddDefaultCorrelationId();
            services.AddCors();
            // The hub protocol of Newtonsoft.Json, as the client speaks it: a status's extension data goes out with it.
            services.AddSignalR().AddNewtonsoftJsonProtocol();
            // Plain text bodies (the dispatch text of an alarm's acknowledgement in the hardware core) besides JSON.
            services.AddControllersWithViews(p => p.InputFormatters.Add(new Flex.Common.Formatter.TextPlainInputFormatter()))
                .AddApplicationPart(typeof(BaseController).Assembly)
                .AddNewtonsoftJson();
            services.AddHealthChecks();

            // API v2: the settings of the signed-in operator, the stores behind the
            // controllers and the validators of the data objects, which run as the request body
            // is bound (ValidateModel answers their failures).
            services.AddHttpContextAccessor();
            services.AddScoped<ISettingsService, SettingsService>();
            services.AddTransient<IAcreMobileStore, AcreMobileStore>();
            services.AddTransient<IAuditHistoryStore, AuditHistoryStore>();
            services.AddTransient<IBadgeTemplateStore, BadgeTemplateStore>();
            services.AddTransient<ICardholderGroupsStore, CardholderGroupsStore>();
            services.AddTransient<ICardholderStore, CardholderStore>();
            services.AddTransient<ICompanyStore, CompanyStore>();
            services.AddTransient<ICredentialStore, CredentialStore>();
            services.AddTransient<IDraravanEntryStore, DraravanEntryStore>();
            services.AddTransient<IHostBasedMacroStore, HostBasedMacroStore>();
            services.AddTransient<IInfoReadyReportStore, InfoReadyReportStore>();
            services.AddTransient<IOperatorProfileStore, OperatorProfileStore>();
            services.AddTransient<IOperatorStore, OperatorStore>();
            services.AddTransient<IPhotoStore, PhotoStore>();
            services.AddTransient<ISettingStore, SettingStore>();
            services.AddTransient<ITenantStore, TenantStore>();
            // The ACRE cloud's answers are read through Newtonsoft.Json, as their data objects name them.
            FlurlHttp.Clients.WithDefaults(p => p.WithSettings(s => s.JsonSerializer = new NewtonsoftJsonSerializer()));
            services.AddValidatorsFromAssembly(typeof(BaseController).Assembly, ServiceLifetime.Scoped);
            services.AddFluentValidationAutoValidation();

            // The relay: its caches, the DRARAVAN driver's pipe and the MQTT client with the
            // topics that the relay hands on to the driver, the pipe and the vendors' queues.
            services.AddRelay();
            services.AddPipeServer(Configuration["Relay:PipeName"]);
            services.AddFlexMqtt(Configuration, p => p
                .WithInteropSubscription("driver", e => new DriverMessage(e.ApplicationMessage))
                .WithInteropSubscription("queue", e => new RelayQueueMessage(e.ApplicationMessage))
                .WithInteropSubscription("pipe", e => new DraravanPipeMessage(e.ApplicationMessage))
                .WithInteropSubscription("license", e => new LicenseMessage(e.ApplicationMessage)));

            // The hardware core: its stores and services, and the relay's topics whose statuses,
            // alarms and events go out on the system hub (flex/<source>/<hardware>/<key>/status,
            // flex/<source>/Driver/status, flex/<type parts>/<key>/alarm and .../event).
            services.AddFlex2Hardware();
            services.AddFlexMqtt(Configuration, p => p
                .WithSubscription("flex/+/+/+/status", e => new StatusMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/Driver/status", e => new StatusMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/+/+/alarm", e => new AlarmMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/+/alarm", e => new AlarmMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/alarm", e => new AlarmMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/+/+/event", e => new EventMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/+/event", e => new EventMessage(e.ApplicationMessage))
                .WithSubscription("flex/+/event", e => new EventMessage(e.ApplicationMessage)));

            // Mercury: the stores of api/v2/hardware/mercury, the hardware that an operator may see
            // (the tree and the events read it), and Mercury's part of the hardware tree, of the access
            // level groups' items and of their members' credentials. MediatR (above) takes its handlers,
            // which write the DRARAVAN driver's command rows.
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IAccessAreaStore, Hardware.Mercury.Stores.AccessAreaStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IAccessLevelGroupStore, Hardware.Mercury.Stores.AccessLevelGroupStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IAccessLevelStore, Hardware.Mercury.Stores.AccessLevelStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IChannelStore, Hardware.Mercury.Stores.ChannelStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IControllerStore, Hardware.Mercury.Stores.ControllerStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IDoorStore, Hardware.Mercury.Stores.DoorStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IDriverStore, Hardware.Mercury.Stores.DriverStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IElevatorStore, Hardware.Mercury.Stores.ElevatorStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IFloorGroupStore, Hardware.Mercury.Stores.FloorGroupStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IInputPointStore, Hardware.Mercury.Stores.InputPointStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IMPGDetailStore, Hardware.Mercury.Stores.MPGDetailStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IMPGStore, Hardware.Mercury.Stores.MPGStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IOutputPointStore, Hardware.Mercury.Stores.OutputPointStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.IReaderStore, Hardware.Mercury.Stores.ReaderStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.ISubControllerStore, Hardware.Mercury.Stores.SubControllerStore>();
            services.AddTransient<Hardware.Mercury.Stores.Abstraction.ITimeScheduleStore, Hardware.Mercury.Stores.TimeScheduleStore>();
            services.AddScoped<Hardware.Services.Abstractions.ITreeBuilderFilteredService, Hardware.Mercury.Services.TreeBuilderFilteredService>();
            services.AddTreeBuilderService<Hardware.Mercury.Services.TreeBuilderService>();
            services.AddAccessLevelGroupItemService<Hardware.Mercury.Services.AccessLevelGroupItemsService>();
            services.AddAccessLevelPersonnelCredentialItemService<Hardware.Mercury.Services.AccessLevelPersonnelCredentialListService>();

            // The door vendors, Engage, Isonas, AXIS and ASSA: their stores,
            // tree builders and access level services (MediatR and AutoMapper find their handlers
            // and maps in the library). Their commands go out on the vendors' MQTT queues.
            services.AddTransient<Hardware.Engage.Stores.Abstraction.IEngageStore, Hardware.Engage.Stores.EngageStore>();
            services.AddTreeBuilderService<Hardware.Engage.Services.TreeBuilderService>();
            services.AddAccessLevelGroupItemService<Hardware.Engage.Services.AccessLevelGroupItemsService>();
            services.AddTransient<Hardware.Isonas.Stores.Abstraction.IIsonasStore, Hardware.Isonas.Stores.IsonasStore>();
            services.AddTreeBuilderService<Hardware.Isonas.Services.TreeBuilderService>();
            services.AddAccessLevelGroupItemService<Hardware.Isonas.Services.AccessLevelGroupItemsService>();
            services.AddTransient<Hardware.Axis.Stores.Abstraction.IControllerStore, Hardware.Axis.Stores.ControllerStore>();
            services.AddTransient<Hardware.Axis.Stores.Abstraction.IInputStore, Hardware.Axis.Stores.InputStore>();
            services.AddTransient<Hardware.Axis.Stores.Abstraction.IReaderStore, Hardware.Axis.Stores.ReaderStore>();
            services.AddTransient<Hardware.Axis.Stores.Abstraction.IAccessLevelStore, Hardware.Axis.Stores.AccessLevelStore>();
            services.AddTreeBuilderService<Hardware.Axis.Services.TreeBuilderService>();
            services.AddAccessLevelGroupItemService<Hardware.Axis.Services.AccessLevelGroupItemsService>();
            services.AddAccessLevelPersonnelCredentialItemService<Hardware.Axis.Services.AccessLevelPersonnelCredentialListService>();
            services.AddTransient<Hardware.Assa.Stores.Abstraction.ICardFormatStore, Hardware.Assa.Stores.CardFormatStore>();
            services.AddTreeBuilderService<Hardware.Assa.Services.TreeBuilderService>();

            // The UI's endpoints: the cardholder search store, the dashboard's widget builders
            // and the executor that runs them; the metrics, reported to the system hub.
            services.AddTransient<Flex.UI.Stores.Abstraction.ICardholderStore, Flex.UI.Stores.CardholderStore>();
            services.AddTransient<IDashboardBuilderExecutor, DashboardBuilderExecutor>();
            services.AddDashboardBuilderService<AccessAreaTimeframe>();
            services.AddDashboardBuilderService<AuditEvent>();
            services.AddDashboardBuilderService<ControllerTimeframe>();
            services.AddDashboardBuilderService<DirectCommands>();
            services.AddDashboardBuilderService<DoorTimeframe>();
            services.AddDashboardBuilderService<EventsTimeframe>();
            services.AddDashboardBuilderService<InputPointTimeframe>();
            services.AddDashboardBuilderService<MacrosTimeframe>();
            services.AddDashboardBuilderService<MonitorPointGroupTimeframe>();
            services.AddDashboardBuilderService<OutputPointTimeframe>();
            services.AddDashboardBuilderService<RecentAccess>();
            services.AddDashboardBuilderService<RecentAlarms>();
            services.AddDashboardBuilderService<SubControllerTimeframe>();
            services.AddDashboardBuilderService<SystemMonitoring>();
            services.AddDashboardBuilderService<TimeScheduleTimeframe>();
            services.AddDashboardBuilderService<TransactionHistory>();
            services.AddFlexMetrics(() => ServiceProvider);

            // The elevator vendors: the credential profile stores of Otis, Mitsubishi and
            // Schindler through their own AddFlex2*Hardware, and the stores behind the
            // ThyssenKrupp and KONE routes.
            services.AddFlex2OtisHardware();
            services.AddFlex2MitsubishiHardware();
            services.AddFlex2SchindlerHardware();
            services.AddTransient<Hardware.ThyssenKrupp.Stores.Abstraction.IThyssenKruppStore, Hardware.ThyssenKrupp.Stores.ThyssenKruppStore>();
            services.AddTransient<Hardware.ThyssenKrupp.Stores.Abstraction.IFloorGroupStore, Hardware.ThyssenKrupp.Stores.FloorGroupStore>();
            services.AddTransient<Hardware.ThyssenKrupp.Stores.Abstraction.IFloorStore, Hardware.ThyssenKrupp.Stores.FloorStore>();
            services.AddTransient<Hardware.Kone.Stores.Abstraction.IFloorGroupStore, Hardware.Kone.Stores.FloorGroupStore>();
            services.AddTransient<Hardware.Kone.Stores.Abstraction.ICallTypeStore, Hardware.Kone.Stores.CallTypeStore>();
            services.AddTransient<Hardware.Kone.Stores.Abstraction.IKoneStore, Hardware.Kone.Stores.KoneStore>();
            // The KONE DOPs of access level groups: its service wraps Mercury's, which it takes as itself.
            services.AddTransient<Hardware.Mercury.Services.AccessLevelGroupItemsService>();
            services.AddAccessLevelGroupItemService<Hardware.Kone.Services.AccessLevelGroupItemsService>();
        }

        public void Configure(IApplicationBuilder app)
        {
            // Exposed statically so code outside dependency injection can resolve services after
            // startup.
            ServiceProvider = app.ApplicationServices;

            string basePath = Configuration["basePath"];

            if (!string.IsNullOrEmpty(basePath))
            {
                app.UsePathBase(new PathString(basePath));
            }

            if (_environment.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseCorrelationId();
            app.UseMiddleware<RequestLoggerMiddleware>();
            app.UseCors(policy =>
            {
                policy.AllowAnyHeader();
                policy.AllowAnyMethod();
            });

            app.UseRouting();
            // Placed between routing and endpoints so authentication sees the chosen endpoint.
            app.UseFlexAuthentication();

            // The client's _framework files, then the static files (the client's among them).
            app.UseBlazorFrameworkFiles();
            app.UseDefaultFiles();
            app.UseStaticFiles();
            app.UseCookiePolicy();

            app.UseEndpoints(fm);
        }

        /// <summary>
        /// Registers all endpoints. The ignored patterns come first so the probing paths are
        /// claimed before the general routes.
        /// </summary>
        private void fm(IEndpointRouteBuilder p)
        {
            foreach (var m in this.IgnoredDispatches)
            {
                // Requests of any method to these patterns are intercepted here. The handler sets 404
                // and writes no body.
                p.Map(m, context =>
                {
                    // 404
                    return Task.FromResult(context.Response.StatusCode = 404);
                });
            }
            p.MapHub<SystemHub>("/signalr/api/v2/system");
            p.MapControllers();
            p.MapDefaultControllerRoute();
            // Catch-all fallback to Home/Index for any path that no other route matches.
            p.MapFallbackToController("Index", "Home");
            // Takes precedence over the general fallback for /api paths. The nonfile constraint
            // leaves paths that look like file names, such as /api/x.js, to other handling.
            p.MapFallbackToController("/api/{**path:nonfile}", "ApiFallback", "Home");

            p.MapHealthChecks("/health", new HealthCheckOptions()
            {
                // Exclude caching for this
                AllowCachingResponses = false,
            });
        }
    }
}
