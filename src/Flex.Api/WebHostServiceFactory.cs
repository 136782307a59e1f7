/*
 * Builds and runs the web host: it picks the server by platform, layers configuration from a
 * settings folder, the command line and environment variables, sets logging filters and
 * SmartInspect sinks, and runs a database script resource before the host starts. The constructor
 * composes the builder from the static helpers and builds the host once into a field; Run or
 * StartAsync then executes the script and starts that host, and Stop cancels a pending start and
 * stops it. GlobalConfiguration feeds host settings and the HTTP.sys URLs, while
 * ConfigureAppConfiguration feeds application configuration. Static test helpers offer comparable
 * configuration and logging setups.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HostFiltering;
using Flex.Common.DUST;
using Flex.Common.EnvironmentInfo;
using Flex.EntityFrameworkCore.Utils;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.HttpSys;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using App.Metrics.AspNetCore;

namespace Flex
{
    public class WebHostServiceFactory
    {
        #region Constructors

        /// <summary>
        /// Built once in the constructor; Run, StartAsync and Stop all act on this same host.
        /// </summary>
        private readonly IWebHost _webHost;
        /// <summary>
        /// Created by each StartAsync call and cancelled by Stop; it stays null when only Run is
        /// used, which is why Stop cancels through a null check.
        /// </summary>
        private CancellationTokenSource _cts;

        /// <summary>
        /// Builds the host: HTTP.sys on Windows, Kestrel elsewhere, both on the "urls" of the
        /// settings. The caller's hook runs last, so its settings override the rest.
        /// </summary>
        public WebHostServiceFactory(string[] args, Action<IWebHostBuilder> configure = null)
        {
            // The Docker check decides both the server chosen below and the folder that host
            // settings are read from.
            var isDocker = new OsInfo().IsDocker;
            var builder = CreateWebHostBuilder(isDocker, args)
                .ConfigureAppConfiguration((context, config) => ConfigureAppConfiguration(args, context, config))
                .ConfigureLogging(ConfigureLogger)
                .UseStartup<Startup>()
                // Serves the client's files from the build output as well as from a publish.
                .UseStaticWebAssets();

            // HTTP.sys only outside Docker on Windows; Docker on Windows and every other platform
            // get Kestrel.
            builder = !isDocker && OperatingSystem.IsWindows() ? UseHttpListener(builder, args) : UseKestrel(builder, args);

            configure?.Invoke(builder);
            // Building runs the registered configuration and service delegates, so a missing
            // required settings.json makes the constructor throw.
            _webHost = builder.Build();
        }

        /// <summary>
        /// Base builder with metrics, Production as default environment, host settings from
        /// GlobalConfiguration, app configuration from user secrets, environment variables and the
        /// command line, plus host filtering, forwarded headers and routing services.
        /// </summary>
        public static IWebHostBuilder CreateWebHostBuilder(bool isDocker, params string[] args)
        {
            var builder = new WebHostBuilder()
                .UseMetrics()
                .UseEnvironment(Environments.Production)
                .UseConfiguration(GlobalConfiguration(isDocker, args))
                .ConfigureAppConfiguration((hostingContext, config) =>
                {
                    var env = hostingContext.HostingEnvironment;

                    // User secrets only in Development and only when an application name is set,
                    // since that name loads the assembly carrying the secrets id.
                    if (env.IsDevelopment() && !string.IsNullOrEmpty(env.ApplicationName))
                    {
                        var appAssembly = Assembly.Load(new AssemblyName(env.ApplicationName));

                        config.AddUserSecrets(appAssembly, optional: true);
                    }

                    config.AddEnvironmentVariables();

                    if (args != null)
                    {
                        config.AddCommandLine(args);
                    }
                })
                .ConfigureServices((hostingContext, services) =>
                {
                    // Fallback
                    services.PostConfigure<HostFilteringOptions>(options =>
                    {
                        // Fills in hosts only when nothing else set them: "a;;b" yields [a, b],
                        // and a missing or empty value yields "*", which lets every host through.
                        if (options.AllowedHosts.Count == 0)
                        {
                            // "AllowedHosts": "localhost;127.0.0.1;[::1]"
                            var hosts = hostingContext.Configuration["AllowedHosts"]?.Split(new[] { ';' },
                                StringSplitOptions.RemoveEmptyEntries);
                            // Fall back to "*" to disable.
                            options.AllowedHosts = (hosts?.Length > 0 ? hosts : new[] { "*" });
                        }
                        return;
                    });
                    // Change notification
                    services.AddSingleton<IOptionsChangeTokenSource<HostFilteringOptions>>(
                        new ConfigurationChangeTokenSource<HostFilteringOptions>(hostingContext.Configuration));

                    // Startup filters receive the pipeline that Startup builds and can add
                    // middleware around it; the options setup below configures the
                    // forwarded-header handling.
                    services.AddTransient<IStartupFilter, HostFilteringStartupFilter>();
                    services.AddTransient<IStartupFilter, ForwardedHeadersStartupFilter>();
                    services.AddTransient<IConfigureOptions<ForwardedHeadersOptions>, ForwardedHeadersOptionsSetup>();
                    
                    SetupServices(hostingContext, services);
                })
                .UseDefaultServiceProvider((context, options) =>
                {
                    // Registrations are checked at build only in Development, so a missing
                    // dependency fails at startup there but only on first resolve elsewhere; scope
                    // validation is off in every environment.
                    options.ValidateOnBuild = context.HostingEnvironment.IsDevelopment();
                    options.ValidateScopes = false;
                });

            // Applied after the other host settings, so command-line values win over settings.json
            // and environment variables for host keys such as urls or environment.
            if (args != null)
                builder.UseConfiguration(new ConfigurationBuilder().AddCommandLine(args).Build());

            return builder;

            static void SetupServices(WebHostBuilderContext ctx, IServiceCollection services)
            {
                // Application services.

                services.AddRouting();
            }
        }

        /// <summary>
        /// Endpoints and limits come from the Kestrel section of the app configuration and are
        /// reloaded when that configuration changes.
        /// </summary>
        public static IWebHostBuilder UseKestrel(IWebHostBuilder builder, params string[] args)
        {
            return builder.UseKestrel((builderContext, options) => { options.Configure(builderContext.Configuration.GetSection("Kestrel"), true); });
        }

        /// <summary>
        /// Windows-only because HTTP.sys exists only there; the constructor calls this only after
        /// OperatingSystem.IsWindows returns true.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public static IWebHostBuilder UseHttpListener(IWebHostBuilder builder, params string[] args)
        {
            return builder.UseHttpSys(p =>
            {
                // Allows synchronous body reads and writes, which HTTP.sys rejects by default.
                p.AllowSynchronousIO = true;
                p.RequestQueueName = "FlexApiV2Queue";
                // Attaches to the named queue if it already exists, otherwise creates it.
                p.RequestQueueMode = RequestQueueMode.CreateOrAttach;

                // Reads its own settings instead of the app configuration, so urls come from
                // settings.json, the command line or environment variables in the Windows settings
                // folder.
                var config = WebHostServiceFactory.GlobalConfiguration(false, args);

                var urls = config["urls"].Split(';');

                // Cleared first so prefixes added elsewhere don't remain alongside the configured
                // ones.
                p.UrlPrefixes.Clear();

                foreach (var url in urls)
                    p.UrlPrefixes.Add(url);
            });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Same host settings as the service but with no command-line arguments; the base path
        /// still follows the OS checks in GlobalConfiguration.
        /// </summary>
        public static IConfiguration IntegrationTestConfiguration()
        {
            return GlobalConfiguration(false);
        }

        /// <summary>
        /// Replaces every logging provider with console, debug and SmartInspect, writing
        /// SmartInspect output to a Logging folder in the shared documents folder.
        /// </summary>
        public static void IntegrationTestLoggingSetup(ILoggingBuilder logging)
        {
            logging
                .ClearProviders()
                .AddConsole()
                .AddDebug()
                .AddSmartInspect(options => options.BasePath = Path.Combine(
                                                                           Path.Combine(
                                                                                        Environment.GetFolderPath(Environment
                                                                                                                      .SpecialFolder.CommonDocuments),
                                                                                        "PrilaRio, Inc\\Flex\\Logging")));
        }

        /// <summary>
        /// Like ConfigureAppConfiguration, but it always reads from the shared documents settings
        /// folder, whatever the platform.
        /// </summary>
        public static IConfigurationBuilder IntegrationTestConfigureAppConfiguration(
            string[] args,
            WebHostBuilderContext context,
            IConfigurationBuilder config)
        {
            var env = context.HostingEnvironment;

            // Same source order and precedence as ConfigureAppConfiguration.
            config
            .SetBasePath(Path.Combine(
                                      Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                                      "PrilaRio, Inc\\Flex"))
            .AddEnvironmentVariables()
            .AddJsonFile("settings.json", false, true)
            .AddJsonFile("settings." + env.EnvironmentName + ".json" 
                                            , true, true)
            .AddCommandLine(args);

            if (env.IsDevelopment())
            {
                var appAssembly = Assembly.Load(new AssemblyName(env.ApplicationName));

                config.AddUserSecrets(appAssembly, optional: true);
            }

            return config;
        }

        /// <summary>
        /// The base path is a config folder under the working directory in Docker or off Windows,
        /// otherwise the shared documents folder; settings.json is required, and environment
        /// variables come last, so they override command-line values here.
        /// </summary>
        private static IConfiguration GlobalConfiguration(bool isDocker, params string[] args)
        {

            var builder = new ConfigurationBuilder()
                .SetBasePath(isDocker || OsInfo.IsNotWindows || !OperatingSystem.IsWindows()
                                 ? Path.Combine(Directory.GetCurrentDirectory(), "config")
                                 : Path.Combine(
                                                Environment.GetFolderPath(Environment.SpecialFolder         .CommonDocuments),
                                                "PrilaRio, Inc\\Flex"))
                .AddJsonFile("settings.json")
                .AddCommandLine(args)
                .AddEnvironmentVariables();

            return builder.Build();
        }

        /// <summary>
        /// Runs after the sources added in CreateWebHostBuilder, so the sources added here take
        /// precedence over those.
        /// </summary>
        private static IConfigurationBuilder ConfigureAppConfiguration(string[] args, WebHostBuilderContext context,
                                                                       IConfigurationBuilder config)
        {
            var env = context.HostingEnvironment;

            var isDocker = new OsInfo().IsDocker;

            // Same folder choice as GlobalConfiguration, worked out again because this delegate
            // receives no Docker flag.
            if (isDocker || OsInfo.IsNotWindows || !OperatingSystem.IsWindows())
            {
                config.SetBasePath(Path.Combine(Directory.GetCurrentDirectory(), "config"));
            } else {
                config.SetBasePath(Path.Combine(
                                                Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                                                "PrilaRio, Inc\\Flex"));
            }

            // Later sources win: settings.json overrides environment variables, the
            // environment-specific file overrides settings.json, and command-line arguments
            // override both; settings.json is required, the other file optional, and both reload
            // on change.
            config
            .AddEnvironmentVariables()
            .AddJsonFile("settings.json", false, true)
            .AddJsonFile("settings." + env.EnvironmentName + ".json" 
                                            , true, true)
            .AddCommandLine(args);

            // Added last, so in Development user secrets override every other source.
            if (env.IsDevelopment())
            {
                var appAssembly = Assembly.Load(new AssemblyName(env.ApplicationName));

                config.AddUserSecrets(appAssembly, optional: true);
            }
           

            return config;
        }

        /// <summary>
        /// Code defaults apply only when a Logging:LogLevel key is absent; the most specific
        /// category prefix wins, so Microsoft.AspNetCore is silenced while other Microsoft
        /// categories log at Error.
        /// </summary>
        private static void ConfigureLogger(WebHostBuilderContext ctx, ILoggingBuilder logging)
        {
            logging
                   .AddFilter("System", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:System"   , LogLevel.Error))
                   .AddFilter("Microsoft", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Microsoft"   , LogLevel.Error))
                   .AddFilter("Microsoft.AspNetCore", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Microsoft.AspNetCore", LogLevel.None))
                   .AddFilter("Flex.UI", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Flex.UI", LogLevel.None))
                   .AddFilter("Default", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Default", LogLevel.Information))
                   .AddFilter("CorrelationId", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:CorrelationId", LogLevel.Warning))
                   .AddConfiguration(ctx.Configuration.GetSection("Logging"));

            LoadSmartInspectSettings(logging, ctx.Configuration);
        }

        /// <summary>
        /// Registers SmartInspect with values from the SmartInspect section or code defaults: a
        /// file sink every time, a pipe sink on Windows and a console sink when none exists yet.
        /// </summary>
        private static void LoadSmartInspectSettings(ILoggingBuilder logging, IConfiguration configuration)
        {  
            var basePath = configuration.GetValue<string>("SmartInspect:BasePath");

            // A missing or nonexistent configured folder falls back to a logs folder under the
            // working directory in Docker or off Windows, otherwise a Log Files folder in the
            // shared documents folder.
            if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
            {
                var isDocker = new OsInfo().IsDocker;
   
                if((isDocker || OsInfo.IsNotWindows)) 
                {
                      basePath = Path.Combine(Directory.GetCurrentDirectory(), "logs");
                } else {
                    basePath = Path.Combine(
                                            Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments),
                                            "PrilaRio, Inc\\Flex\\Log Files");
                }
            }

            logging.AddSmartInspect(options =>
                                    { 
                                        options.AppName = "Flex v2";

                                        options.BasePath = basePath;
                                                                         
                                        // Enabled unless SmartInspect:Enabled is set to false.
                                        options.Enabled = configuration.GetValue<bool>("SmartInspect:Enabled", true);

                                        // Level and DefaultLevel read the same key, so they always
                                        // match; Message is used when the key is absent.
                                        options.Level = configuration.GetValue<Gurock.SmartInspect.Level>("SmartInspect:Level", Gurock.SmartInspect.Level.Message);

                                        options.DefaultLevel = configuration.GetValue("SmartInspect:Level", Gurock.SmartInspect.Level.Message);

                                        // The pipe sink retries its connection, every second by
                                        // default.
                                        if (OsInfo.IsWindows || OperatingSystem.IsWindows()) {

                                            options.Pipe.Add(new Gurock.SmartInspect.PipeProtocolOptions
                                            {
                                                Reconnect = {
                                                                Enabled = configuration.GetValue("SmartInspect:Pipe:Reconnect:Enabled", true),
                                                                Interval = configuration.GetValue("SmartInspect:Pipe:Reconnect:Interval", "1s")
                                                }
                                            });
                                        }

                                        // File defaults: append to the existing log, rotate daily,
                                        // up to 50MB per part and 7 parts.
                                        options.File.Add(new Gurock.SmartInspect.FileProtocolOptions
                                        {
                                            Append = configuration.GetValue("SmartInspect:File:Append", true),
                                            Filename = configuration.GetValue("SmartInspect:File:Filename", "FlexV2.sil"),
                                            MaxParts = configuration.GetValue("SmartInspect:File:MaxParts", 7),
                                            MaxSize = configuration.GetValue("SmartInspect:File:MaxSize", "50MB"),
                                            Rotate = configuration.GetValue<Gurock.SmartInspect.FileRotate>("SmartInspect:File:Rotate", Gurock.SmartInspect.FileRotate.Daily)
                                        });

                                        // Added with its text viewer off, and only when the
                                        // options hold no console entry yet, so an existing one is
                                        // not duplicated.
                                        if (!options.Console.Any())
                                        {
                                            options.Console.Add(new Gurock.SmartInspect.ConsoleProtocolOptions()
                                            {
                                                ShowTextViewer = false
                                            });
                                        }
                                    });
        }

        /// <summary>
        /// Blocking start: runs the Script.dbs resource against the configured connection string,
        /// then runs the host until shutdown; if the script throws, the host never starts.
        /// </summary>
        public void Run()
        {
            var dust = new Dust
            {
                ConnectionString = ConnectionString.Get
            };

            dust.LoadFromResource("Script.dbs");
            dust.Execute();

            _webHost.Run();
        }

        public Task StartAsync()
        {
            // A new source on each call; Stop cancels whichever one was created last.
            _cts = new CancellationTokenSource();

            // Scripts run on a worker task, and the host starts in the continuation once they
            // succeed. The returned task completes when the host has finished starting.
            return Task.Factory.StartNew(() =>
            {
                var dust = new Dust
                {
                    ConnectionString = ConnectionString.Get
                };

                dust.LoadFromResource("Script.dbs");
                dust.Execute();
            }, _cts.Token).ContinueWith(p =>
            {
                // Rethrows the script's exception, or a cancellation if the token was cancelled
                // before the script task began, so the returned task faults and the host is not
                // started.
                p.GetAwaiter().GetResult();
                // The same token lets Stop abort a host start that is still in progress.
                return _webHost.StartAsync(_cts.Token);
            }).Unwrap();
        }

        public void Stop()
        {
            // Cancels the token passed to the script task and to the host start, then stops the host.
            _cts?.Cancel();
            // Blocks the caller until the host's stop completes.
            _webHost.StopAsync().GetAwaiter().GetResult();
        }

        #endregion
    }
}
