/*
 * Builds, starts and stops the reports web host. The constructor layers host settings from a base
 * configuration built from settings.json, args and environment variables, then app configuration
 * with the reports settings files and environment-specific overrides. It uses HTTP.sys on
 * non-Docker Windows and Kestrel otherwise, and builds the host once into a field. Run and
 * StartAsync both execute the embedded Script.dbs database script and then the scripts in a Dust
 * directory before starting that host. Stop cancels the source StartAsync created and then stops
 * the host.
 */
using DevExpress.AspNetCore.Reporting;
using DevExpress.DataAccess.Web;
using DevExpress.Utils;
using DevExpress.XtraReports.Web.ClientControls;
using DevExpress.XtraReports.UI;
using Flex;
using Flex.Common.EnvironmentInfo;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Utils;
using Flex.Mqtt;
using Flex.Privileges;
using Flex.Reports;
using Flex.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HostFiltering;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Server.HttpSys;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection.Metadata;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;

namespace Flex {
    public class WebHostServiceFactory {
        /// <summary>
        /// Assigned only in the constructor and shared by Run, StartAsync and Stop, so each call
        /// acts on the same host instance.
        /// </summary>
        private readonly IWebHost _webHost;
        /// <summary>
        /// Null until StartAsync runs; Stop uses a null-conditional call, so after Run alone it
        /// only stops the host.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Builds the host: HTTP.sys on Windows, Kestrel elsewhere (the "Kestrel" section of the
        /// settings names its endpoints). The caller's hook runs last, so its settings override the
        /// rest.
        /// </summary>
        public WebHostServiceFactory(string[] args, Action<IWebHostBuilder> configure = null) {
            // Docker detection is evaluated again, with a new OsInfo, inside
            // ConfigureAppConfiguration and LoadSmartInspectSettings.
            bool isDocker = new OsInfo().IsDocker;
            IWebHostBuilder builder = CreateWebHostBuilder(isDocker, args)
                .ConfigureAppConfiguration((context, config) => ConfigureAppConfiguration(args, context, config))
                .ConfigureLogging(ConfigureLogger)
                .UseStartup<Startup>();

            // HTTP.sys is chosen only outside Docker on a Windows runtime; every other case,
            // including Docker on Windows, gets Kestrel.
            builder = !isDocker && OperatingSystem.IsWindows() ? UseHttpListener(builder, args) : UseKestrel(builder, args);

            // Runs after the server choice, so the hook can replace the server or override any
            // earlier setting before Build.
            configure?.Invoke(builder);
            // App configuration is loaded during Build, so a missing required
            // reports.settings.json throws from this constructor.
            _webHost = builder.Build();
        }

        /// <summary>
        /// Create WebHostBuilder instance with default settings
        /// </summary>
        /// <param name="args">Arguments</param>
        /// <returns></returns>
        public static IWebHostBuilder CreateWebHostBuilder(bool isDocker, params string[] args) {
            // Production is only the starting environment; the host settings applied afterwards by
            // UseConfiguration replace it if they contain an environment key.
            IWebHostBuilder iWebHostBuilder = new WebHostBuilder().UseEnvironment("Production");
            // GlobalConfiguration supplies host settings such as urls before any app configuration
            // exists, and reading its required settings.json happens here.
            iWebHostBuilder = iWebHostBuilder.UseConfiguration(GlobalConfiguration(isDocker, args)).
            ConfigureAppConfiguration((hostingContext, config) => {
                var env = hostingContext.HostingEnvironment;

                // User secrets are added only in Development and only when an application name is
                // available to load the assembly from.
                if(env.IsDevelopment()) {
                    if(!string.IsNullOrEmpty(env.ApplicationName)) {
                        var appAssembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(env.ApplicationName));
                        if(appAssembly != null) {
                            config.AddUserSecrets(appAssembly, optional: true);
                        }
                    }
                }

                // Environment variables go before the command line, so a command-line value wins
                // for the same key.
                config.AddEnvironmentVariables();
           
                if(args != null)
                    config.AddCommandLine(args);
            }).
               ConfigureServices((hostingContext, services) => {
                   services.PostConfigure<HostFilteringOptions>(options => {
                       if(options.AllowedHosts.Count == 0) {
                           // "AllowedHosts": "localhost;127.0.0.1;[::1]"
                           var hosts = hostingContext.Configuration["AllowedHosts"]?.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                           // Fall back to "*" to disable.
                           options.AllowedHosts = (hosts?.Length > 0 ? hosts : new[] { "*" });
                       }
                   });
                   // Change notification
                   services.AddSingleton<IOptionsChangeTokenSource<HostFilteringOptions>>(new ConfigurationChangeTokenSource<HostFilteringOptions>(hostingContext.Configuration));

                   // Startup filters wrap the pipeline built by Startup, so the middleware they
                   // add runs ahead of it for every request.
                   services.AddTransient<IStartupFilter, HostFilteringStartupFilter>();

                   services.AddTransient<IStartupFilter, ForwardedHeadersStartupFilter>();
                   services.AddTransient<IConfigureOptions<ForwardedHeadersOptions>, ForwardedHeadersOptionsSetup>();

                   services.AddRouting();
           }).UseDefaultServiceProvider((context, options) => {
                   // Build-time validation is on only in Development; scope validation is off in
                   // every environment, so scoped services resolved from the root provider are not
                   // reported.
                   options.ValidateOnBuild = context.HostingEnvironment.IsDevelopment();
                   options.ValidateScopes = false;
               });

            // The command line is applied once more as host settings last, so a host key such as
            // urls given as an argument overrides settings.json and environment variables.
            if(args != null) 
                iWebHostBuilder.UseConfiguration(new ConfigurationBuilder().AddCommandLine(args).Build());

            return iWebHostBuilder;
        }


        /// <summary>
        /// Basic impleentation of Kestrel
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IWebHostBuilder UseKestrel(IWebHostBuilder builder, params string[] args) {

            return builder.UseKestrel((builderContext, options) => {

                // Endpoints come only from the Kestrel section; with reloadOnChange Kestrel
                // rebinds them when that section changes.
                options.Configure(builderContext.Configuration.GetSection("Kestrel"), reloadOnChange: true);
            });
        }

        /// <summary>
        /// Basic impleentation of Http.sys aka HttpListener
        /// </summary>
        /// <param name="builder"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        public static IWebHostBuilder UseHttpListener(IWebHostBuilder builder, params string[] args) {
            return builder.UseHttpSys( p => {
                // Rereads the base configuration with isDocker false instead of using the
                // builder's configuration, so urls here comes from settings.json, args or
                // environment variables only.
                IConfiguration config = GlobalConfiguration(false, args);
                // A missing urls key yields null and Split throws when HTTP.sys options are
                // configured; several prefixes are separated by ';'.
                string[] urls = config["urls"].Split(';');
                foreach (var item in urls) {
                    UrlPrefix pref = UrlPrefix.Create(item);
                    // UrlPrefix.Create ends each path with '/', so a prefix with path / becomes
                    // /api/v2/reports and one with path /flex/ becomes /flex/api/v2/reports;
                    // HTTP.sys then receives only requests under that reports path.
                    UrlPrefix reportsPrefix = UrlPrefix.Create(pref.Scheme, pref.Host, pref.Port, $"{pref.Path}api/v2/reports");
                    p.UrlPrefixes.Add(reportsPrefix);
                }
            });
        }

        /// <summary>
       /// Integration tests configurator
      /// </summary>
      /// <returns></returns>
        public static IConfiguration IntegrationTestConfiguration() {
            // Returns the same base configuration the host uses outside Docker, for tests that
            // build their own host.
            return GlobalConfiguration(false);
        }

        public static void IntegrationTestLoggingSetup(ILoggingBuilder logging) {
            logging.AddConsole();
            logging.AddDebug();
            // Tests log to console, debug output and SmartInspect files in a Logging folder under
            // the product folder in Common Documents.
            logging.AddSmartInspect(p => {
                string commonDocuments = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                p.BasePath = (Path.Combine($"{Path.Combine(commonDocuments, @"PrilaRio, Inc\Flex\Logging")}"));
            });
        }

        /// <summary>
        /// Integration tests configurator
        /// </summary>
        /// <returns></returns>
        public static IConfigurationBuilder IntegrationTestConfigureAppConfiguration(string[] args, WebHostBuilderContext context, IConfigurationBuilder config) {
            var env = context.HostingEnvironment;
            // Unlike ConfigureAppConfiguration, the base path is always the Common Documents
            // product folder and no environment-specific files are read; both JSON files are
            // required, and because environment variables are added first, the files and then args
            // override them.
            config.SetBasePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), $"PrilaRio, Inc\\Flex"))
                    .AddEnvironmentVariables()
                    .AddJsonFile("settings.json", optional: false, reloadOnChange: true)
                    .AddJsonFile($"reports.settings.json", optional: false, reloadOnChange: true)
                    .AddCommandLine(args);
            // Development adds user secrets last, so they override every earlier source for the
            // same key.
            if(env.IsDevelopment()) {
                System.Reflection.Assembly appAssembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(env.ApplicationName));
                config.AddUserSecrets(appAssembly, optional: true);
            }
            return config;
        }
        /// <summary>
        /// Reading settings in from string parameters, environment variables, <br/>
        /// config file or in the case when it is launched as docker container, from ./config folder
        /// </summary>
        /// <param name="isDocker"> For docker only</param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static IConfiguration GlobalConfiguration(bool isDocker, params string[] args) {
            // The config folder under the current directory is used in Docker or off Windows, the
            // Common Documents product folder otherwise. settings.json is required here, and
            // environment variables come after args, so they beat the command line for the same
            // key, the reverse of the app configuration order.
            IConfigurationBuilder builder = new ConfigurationBuilder().
                SetBasePath((isDocker || OsInfo.IsNotWindows || !OperatingSystem.IsWindows()) ? Path.Combine(Directory.GetCurrentDirectory(), "config") : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), $"PrilaRio, Inc\\Flex")).
                AddJsonFile("settings.json").AddCommandLine(args).AddEnvironmentVariables();

            // Building reads the files immediately, so a missing settings.json throws from the
            // caller, including inside the HTTP.sys options callback.
            return builder.Build();
        }

        /// <summary>
        /// Specifying settings configuration
        /// </summary>
        /// <param name="args"></param>
        /// <param name="context"></param>
        /// <param name="config"></param>
        /// <returns></returns>
    private static IConfigurationBuilder ConfigureAppConfiguration(string[] args, WebHostBuilderContext context, IConfigurationBuilder config) {
            var env = context.HostingEnvironment;
            bool isDocker = new OsInfo().IsDocker;
            // Same base-path rule as GlobalConfiguration, so host and app settings come from the
            // same folder.
            if(isDocker  || OsInfo.IsNotWindows || !OperatingSystem.IsWindows()) {
                config.SetBasePath(Path.Combine(Directory.GetCurrentDirectory(), $"config"));
            } else {
                config.SetBasePath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), $"PrilaRio, Inc\\Flex"));
            }
            
                    // Later sources win: environment variables are lowest, then settings.json,
                    // reports.settings.json, the environment-specific pair,
                    // reports/reports.settings.json and the command line. Example: in Production,
                    // settings.Production.json overrides settings.json, and a matching argument
                    // overrides both.
                    config.AddEnvironmentVariables()
                    .AddJsonFile("settings.json", optional: false, reloadOnChange: true)
                    .AddJsonFile($"reports.settings.json", optional:false, reloadOnChange: true)
                    .AddJsonFile($"settings.{env.EnvironmentName}.json", optional: true, reloadOnChange: true)
                    .AddJsonFile($"reports.settings.{ env.EnvironmentName }.json", optional: true, reloadOnChange: true)
                    .AddJsonFile($"reports/reports.settings.json", optional: true, reloadOnChange: true)
                    .AddCommandLine(args);

            // User secrets come after the command line, so in Development they override arguments
            // for the same key.
            if(env.IsDevelopment()) {
                System.Reflection.Assembly appAssembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(env.ApplicationName));
                config.AddUserSecrets(appAssembly, optional: true);
            }
            return config;
        }


        /// <summary>
        /// Making certain to enable SmartInspect everytime a web host in launched.
        /// </summary>
        /// <param name="ctx">Host context</param>
        /// <param name="logging"></param>
        private static void ConfigureLogger(WebHostBuilderContext ctx, ILoggingBuilder logging) {

            // Each category's minimum level comes from Logging:LogLevel with a fallback: with no
            // Microsoft key, Microsoft logs below Error are dropped, and Microsoft.AspNetCore
            // defaults to None, which silences it. The Logging section is then layered on top by
            // AddConfiguration.
            logging.AddFilter("Engine", ctx.Configuration.GetValue("Logging:LogLevel:Engine", LogLevel.Error))
       .AddFilter("System", ctx.Configuration.GetValue("Logging:LogLevel:System", LogLevel.Error))
       .AddFilter("Microsoft", ctx.Configuration.GetValue("Logging:LogLevel:Microsoft", LogLevel.Error))
        .AddFilter("Microsoft.AspNetCore", ctx.Configuration.GetValue("Logging:LogLevel:Microsoft.AspNetCore", LogLevel.None))
       .AddFilter("Default", ctx.Configuration.GetValue("Logging:LogLevel:Default", LogLevel.Information))
       .AddFilter("CorrelationId ", ctx.Configuration.GetValue("Logging:LogLevel:CorrelationId", LogLevel.Warning)).AddConfiguration(ctx.Configuration.GetSection("Logging"))
                    .AddConsole()
                    .AddDebug();

            //build smartinspect logger;

            LoadSmartInspectSettings(logging, ctx.Configuration);
        }


        private static void LoadSmartInspectSettings(ILoggingBuilder logging, IConfiguration configuration) {
            // A configured SmartInspect:BasePath is used only if that directory already exists; an
            // empty or missing one falls back below.
            string basePath = configuration.GetValue("SmartInspect:BasePath", string.Empty);
            if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath)) {
                bool isDocker = new OsInfo().IsDocker;
                if (isDocker || OsInfo.IsNotWindows){
                    // In Docker or off Windows logs go to a logs folder under the current
                    // directory, otherwise to Log Files in the Common Documents product folder.
                    basePath = Path.Combine(Directory.GetCurrentDirectory(), "logs");
                }
                else {
                    basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), $"PrilaRio, Inc\\Flex\\Log Files");
                }
            }

            logging.AddSmartInspect(options => {
                options.AppName = "Flex Reports";
                options.BasePath = basePath;
                options.Enabled = configuration.GetValue("SmartInspect:Enabled", true);
                // Level and DefaultLevel both read SmartInspect:Level, each defaulting to Message
                // when the key is absent.
                options.Level = configuration.GetValue("SmartInspect:Level", Gurock.SmartInspect.Level.Message);
                options.DefaultLevel = configuration.GetValue("SmartInspect:Level", Gurock.SmartInspect.Level.Message);

                // Pipe output is added only on Windows and reconnects every 1s unless configured
                // otherwise.
                if (OsInfo.IsWindows || OperatingSystem.IsWindows()) {
                    options.Pipe.Add(new Gurock.SmartInspect.PipeProtocolOptions {
                        Reconnect = {

                            Enabled = configuration.GetValue("SmartInspect:Pipe:Reconnect:Enabled", true),
                            Interval = configuration.GetValue("SmartInspect:Pipe:Reconnect:Interval", "1s")
                        }
                    });
                }

                // File defaults: append to Flex.Reports.sil, rotate daily, with MaxParts 7 and
                // MaxSize 50MB, each overridable under SmartInspect:File.
                options.File.Add(new Gurock.SmartInspect.FileProtocolOptions {
                    Append = configuration.GetValue("SmartInspect:File:Append", true),
                    Filename = configuration.GetValue("SmartInspect:File:Filename", "Flex.Reports.sil"),
                    MaxParts = configuration.GetValue("SmartInspect:File:MaxParts", 7),
                    MaxSize = configuration.GetValue("SmartInspect:File:MaxSize", "50MB"),
                    Rotate = configuration.GetValue("SmartInspect:File:Rotate", Gurock.SmartInspect.FileRotate.Daily),
                });

                // A console target is added only when the list is still empty here, so an existing
                // console entry is kept instead of duplicated.
                if (!options.Console.Any()) {
                    options.Console.Add(new Gurock.SmartInspect.ConsoleProtocolOptions {
                        ShowTextViewer = false,
                    });
                }
            });

        }

        /// <summary>
        /// Blocking run
        /// </summary>
        [System.Runtime.Versioning.UnsupportedOSPlatform("windows")]
        public void Run() {
            // Both script sets run synchronously before the host starts, the embedded Script.dbs
            // first; an exception from either leaves the host unstarted.
            Common.DUST.Dust resourceScripts = new Common.DUST.Dust { ConnectionString = ConnectionString.Get };
            resourceScripts.LoadFromResource($"Script.dbs");
            resourceScripts.Execute();

            Common.DUST.Dust dbScripts = new Common.DUST.Dust { ConnectionString = ConnectionString.Get };
            // Run reads scripts from reports/Dust under the current directory, whereas StartAsync
            // reads them from the Common Documents product folder.
            dbScripts.LoadFromDirectory($"{Path.Combine(Directory.GetCurrentDirectory(), "reports", "Dust")}");
            dbScripts.Execute();


            // Blocks until the host shuts down.
            _webHost.Run();
        }


        /// <summary>
        /// Asynchronous run. <br/>
        /// To stop web host, use <see cref="Stop"/> 
        /// </summary>
        /// <returns></returns>
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        public Task StartAsync() {
            // A new source replaces any earlier one on each call, so Stop cancels only the latest
            // start.
            _cts = new CancellationTokenSource();
            // Each step rethrows a failure or cancellation of the previous one, and the returned
            // task finishes when the host has finished starting.
            return Task.Factory.StartNew(() => {
                // The token only keeps this step from starting once cancelled; it does not
                // interrupt an Execute already running.
                Common.DUST.Dust resourceScripts = new Common.DUST.Dust { ConnectionString = ConnectionString.Get };
                resourceScripts.LoadFromResource($"Script.dbs");
                resourceScripts.Execute();
            }, _cts.Token)
            .ContinueWith(p => {
                // Rethrows the previous step's exception or cancellation, so the directory scripts
                // are skipped and the failure surfaces in the returned task.
                p.GetAwaiter().GetResult();
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), $"PrilaRio, Inc\\Flex\\Reports\\Dust");
                Common.DUST.Dust dbScripts = new Common.DUST.Dust { ConnectionString = ConnectionString.Get };
                dbScripts.LoadFromDirectory(dir);
                dbScripts.Execute();

            })
            .ContinueWith(p => {
                p.GetAwaiter().GetResult();
                // The token also reaches the host's startup; Unwrap makes the returned task
                // complete when this inner start task does.
                return _webHost.StartAsync(_cts.Token);
            }).Unwrap();
        }

        /// <summary>
        /// Sending cancel signal to asynchronous run to stop  <br/>
        /// web host
        /// </summary>
        public void Stop() {
            // Cancels pending startup steps first, then blocks until the host has stopped.
            _cts?.Cancel();
            _webHost.StopAsync().GetAwaiter().GetResult();
        }
    }
}
