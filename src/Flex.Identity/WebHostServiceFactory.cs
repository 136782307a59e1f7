/*
 * Builds and runs the identity web host, applying a database schema script before the host starts.
 * The constructor chains CreateWebHostBuilder, app configuration, logging and the Identity
 * Startup, then picks HTTP.sys on Windows outside containers and Kestrel otherwise, and builds the
 * host once. Settings come from settings.json and identity.settings.json in a per-platform folder,
 * environment variables, command-line arguments and, in Development, user secrets. Run blocks
 * until shutdown, StartAsync returns once the host has started, and Stop cancels a pending start
 * and then stops the host.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Flex.Common;
using Flex.Common.DUST;
using Flex.EntityFrameworkCore.Utils;

namespace Flex
{
	public class WebHostServiceFactory
	{
		/// <summary>
		/// Built once in the constructor and shared by Run, StartAsync and Stop.
		/// </summary>
		private readonly IWebHost _webHost;

		/// <summary>
		/// Set only by StartAsync, so after Run it stays null and Stop has nothing to cancel.
		/// </summary>
		private CancellationTokenSource _cts;

		/// <summary>
		/// Builds the host: HTTP.sys under the identity prefix on Windows, Kestrel elsewhere, both on
		/// the "urls" of the settings. The caller's hook runs last, so its settings override the rest.
		/// </summary>
		public WebHostServiceFactory(string[] args, Action<IWebHostBuilder> configure = null)
		{
			bool isDocker = new EnvironmentInfo.OsInfo().IsDocker;
			IWebHostBuilder builder = CreateWebHostBuilder(isDocker, args)
				.ConfigureAppConfiguration((context, config) => ConfigureAppConfiguration(args, context, config))
				.ConfigureLogging(ConfigureLogger)
				.UseStartup<Identity.Startup>();

			// The OperatingSystem.IsWindows check also satisfies the platform attribute on
			// UseHttpListener.
			builder = !isDocker && OperatingSystem.IsWindows() ? UseHttpListener(builder, args) : UseKestrel(builder, args);

			configure?.Invoke(builder);
			_webHost = builder.Build();
		}

		public static IWebHostBuilder CreateWebHostBuilder(bool isDocker, params string[] args)
		{
			// The environment starts as "Production", but an "environment" command-line argument
			// can replace it, because the builder copies the settings passed at the end of this
			// method.
			IWebHostBuilder builder = new WebHostBuilder()
			   .UseEnvironment("Production")
			   .UseConfiguration(GlobalConfiguration(isDocker, args))
			   .ConfigureAppConfiguration((hostingContext, config) =>
			   {
				   IWebHostEnvironment env = hostingContext.HostingEnvironment;

				   // User secrets join only in Development, and only when an application name is
				   // known to load its assembly.
				   if (env.IsDevelopment() && !string.IsNullOrEmpty(env.ApplicationName))
				   {
					   var appAssembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(env.ApplicationName));
					   if (appAssembly != null)
					   {
						   config.AddUserSecrets(appAssembly, optional: true);
					   }
				   }

				   // Later sources win, so command-line values override environment variables,
				   // which override user secrets.
				   config.AddEnvironmentVariables();
				   if (args != null)
				   {
					   config.AddCommandLine(args);
				   }
			   })
			   .ConfigureServices((hostingContext, services) =>
			   {
				   // PostConfigure runs after other option setup and fills AllowedHosts only if
				   // nothing set it. For example, "a.com;;b.com" gives ["a.com", "b.com"], and a
				   // missing value gives ["*"].
				   services.PostConfigure<Microsoft.AspNetCore.HostFiltering.HostFilteringOptions>(options =>
				   {
					   if (options.AllowedHosts.Count == 0)
					   {
						   string[] hosts = hostingContext.Configuration["AllowedHosts"]?
							   .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
						   options.AllowedHosts = (hosts != null && hosts.Length > 0) ? hosts : new[] { "*" };
					   }
				   });

				   // Lets host filtering options rebuild when the configuration reports a change.
				   services.AddSingleton<IOptionsChangeTokenSource<Microsoft.AspNetCore.HostFiltering.HostFilteringOptions>>(new ConfigurationChangeTokenSource<Microsoft.AspNetCore.HostFiltering.HostFilteringOptions>(hostingContext.Configuration));

				   services.AddTransient<IStartupFilter, HostFilteringStartupFilter>();

				   // The forwarded-headers startup filter and its options setup are registered
				   // together, so the middleware gets configured options.
				   services.AddTransient<IStartupFilter, ForwardedHeadersStartupFilter>();
				   services.AddTransient<IConfigureOptions<ForwardedHeadersOptions>, ForwardedHeadersOptionsSetup>();

				   services.AddRouting();
			   })
			   .UseDefaultServiceProvider((context, opt) =>
			   {
				   // Service graphs are checked at build only in Development, and scope validation
				   // is always off.
				   opt.ValidateOnBuild = context.HostingEnvironment.IsDevelopment();
				   opt.ValidateScopes = false;
			   });

			// These settings are applied last, so command-line host settings override those from
			// GlobalConfiguration and UseEnvironment.
			if (args != null)
			{
				builder.UseConfiguration(new ConfigurationBuilder().AddCommandLine(args).Build());
			}

			return builder;
		}

		public static IWebHostBuilder UseKestrel(IWebHostBuilder builder, params string[] args) =>
			builder.UseKestrel((builderContext, options) =>
			{
				// Endpoints and limits come from the "Kestrel" section and reload when it changes.
				options.Configure(builderContext.Configuration.GetSection("Kestrel"), reloadOnChange: true);
			});

		[System.Runtime.Versioning.SupportedOSPlatform("windows")]
		public static IWebHostBuilder UseHttpListener(IWebHostBuilder builder, params string[] args)
		{
			return builder.UseHttpSys(p =>
			{
				// Reads "urls" from a freshly built configuration rather than the host context, so
				// it must be set in settings.json, environment variables or arguments.
				IConfiguration configuration = GlobalConfiguration(false, args);
				string[] listenUrls = configuration["urls"].Split(';');

				foreach (string url in listenUrls)
				{
					Microsoft.AspNetCore.Server.HttpSys.UrlPrefix urlPrefix = Microsoft.AspNetCore.Server.HttpSys.UrlPrefix.Create(url);
					// Each listen url gets "identity" appended to its path, so a url with path "/"
					// registers under "/identity".
					var identityPrefix = Microsoft.AspNetCore.Server.HttpSys.UrlPrefix.Create(urlPrefix.Scheme, urlPrefix.Host, urlPrefix.Port, $"{urlPrefix.Path}identity");
					p.UrlPrefixes.Add(identityPrefix);
				}
			});
		}

		/// <summary>
		/// Gives tests the same settings.json base configuration as the host, without arguments.
		/// </summary>
		public static IConfiguration IntegrationTestConfiguration() => GlobalConfiguration(false, Array.Empty<string>());

		public static void IntegrationTestLoggingSetup(ILoggingBuilder logging)
		{
			logging.AddConsole()
				.AddDebug()
				.AddSmartInspect(options =>
				{
					options.BasePath = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex\\Logging"));
				});
		}

		/// <summary>
		/// Like ConfigureAppConfiguration, but always uses the Common Documents folder and skips
		/// the environment-specific JSON files.
		/// </summary>
		public static IConfigurationBuilder IntegrationTestConfigureAppConfiguration(string[] args, WebHostBuilderContext context, IConfigurationBuilder config)
		{
			IWebHostEnvironment env = context.HostingEnvironment;

			config
				.SetBasePath(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex"))
				.AddEnvironmentVariables()
				.AddJsonFile("settings.json", optional: false, reloadOnChange: true)
				.AddJsonFile("identity.settings.json", optional: false, reloadOnChange: true)
				.AddCommandLine(args);
			 
			if (env.IsDevelopment())
			{
				var appAssembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(env.ApplicationName));
				if (appAssembly != null)
				{
					config.AddUserSecrets(appAssembly, optional: true);
				}
			}
			return config;
		}

		private static IConfiguration GlobalConfiguration(bool isDocker, params string[] args)
		{
			// The folder is "config" under the working directory in a container or off Windows,
			// and Flex under Common Documents otherwise. settings.json is required, and
			// environment variables come last here, so they override arguments.
			IConfigurationBuilder builder = new ConfigurationBuilder()
				.SetBasePath((isDocker || EnvironmentInfo.OsInfo.IsNotWindows || !OperatingSystem.IsWindows()) ? System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "config") : System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex"))
				.AddJsonFile("settings.json", optional: false, reloadOnChange: false)
				.AddCommandLine(args)
				.AddEnvironmentVariables();
			return builder.Build();
		}

		private static IConfigurationBuilder ConfigureAppConfiguration(string[] args, WebHostBuilderContext context, IConfigurationBuilder config)
		{
			IWebHostEnvironment env = context.HostingEnvironment;
			bool isDocker = new EnvironmentInfo.OsInfo().IsDocker;
			// Uses the same folder rule as GlobalConfiguration, recomputing the container check.
			if (isDocker || EnvironmentInfo.OsInfo.IsNotWindows || !OperatingSystem.IsWindows())
			{
				config.SetBasePath(System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "config"));
			}
			else
			{
				config.SetBasePath(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex"));
			}
			// Environment variables come first here, so the JSON files override them, the
			// environment-specific files override the base ones, and command-line arguments win
			// over all. For EnvironmentName "Production" the optional files are
			// settings.Production.json and identity.settings.Production.json.
			config.AddEnvironmentVariables()
				.AddJsonFile("settings.json", optional: false, reloadOnChange: true)
				.AddJsonFile("identity.settings.json", optional: false, reloadOnChange: true)
				.AddJsonFile($"settings.{env.EnvironmentName}.json", optional: true, reloadOnChange: true)
				.AddJsonFile($"identity.settings.{env.EnvironmentName}.json", optional: true, reloadOnChange: true)
				.AddCommandLine(args);

			if (env.IsDevelopment())
			{
				var appAssembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(env.ApplicationName));
				if (appAssembly != null)
				{
					config.AddUserSecrets(appAssembly, optional: true);
				}
			}
			return config;
		}

		private static void ConfigureLogger(WebHostBuilderContext ctx, ILoggingBuilder logging)
		{
			// Each category's level defaults as shown when its key is missing, for example Error
			// for "Microsoft" and None for "Microsoft.AspNetCore". The whole "Logging" section is
			// then added on top.
			logging
				.AddFilter("Engine", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Engine", LogLevel.Error))
				.AddFilter("System", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:System", LogLevel.Error))
				.AddFilter("Microsoft", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Microsoft", LogLevel.Error))
				.AddFilter("Microsoft.AspNetCore", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Microsoft.AspNetCore", LogLevel.None))
				.AddFilter("Default", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:Default", LogLevel.Information))
				.AddFilter("CorrelationId ", ctx.Configuration.GetValue<LogLevel>("Logging:LogLevel:CorrelationId", LogLevel.Warning))
				.AddConfiguration(ctx.Configuration.GetSection("Logging"));

			LoadSmartInspectSettings(logging, ctx.Configuration);
		}

		private static void LoadSmartInspectSettings(ILoggingBuilder logging, IConfiguration configuration)
		{
			// Base path of the SmartInspect Log Files
			string basePath = configuration.GetValue<string>("SmartInspect:BasePath");
			// A configured path that is empty or names a folder that does not exist falls back to
			// a per-platform folder.
			if (string.IsNullOrEmpty(basePath) || !System.IO.Directory.Exists(basePath))
			{
				bool isDocker = new EnvironmentInfo.OsInfo().IsDocker;
				if (isDocker || EnvironmentInfo.OsInfo.IsNotWindows)
				{
					basePath = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "logs");
				}
				else
				{
					basePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex\\Log Files");
				}
			}

			logging.AddSmartInspect(options =>
			{
				options.AppName = "Flex Identity";
				options.BasePath = basePath;
				// Level and DefaultLevel read the same key, so both default to Message.
				options.Enabled = configuration.GetValue<bool>("SmartInspect:Enabled", true);
				options.Level = configuration.GetValue<Gurock.SmartInspect.Level>("SmartInspect:Level", Gurock.SmartInspect.Level.Message);
				options.DefaultLevel = configuration.GetValue<Gurock.SmartInspect.Level>("SmartInspect:Level", Gurock.SmartInspect.Level.Message);
				// The pipe protocol is added only on Windows. The file protocol is always added.
				if (EnvironmentInfo.OsInfo.IsWindows || OperatingSystem.IsWindows())
				{
					options.Pipe.Add(new Gurock.SmartInspect.PipeProtocolOptions()
					{
						Reconnect = {
											Enabled = configuration.GetValue<bool>("SmartInspect:Pipe:Reconnect:Enabled", true),
											Interval = configuration.GetValue<string>("SmartInspect:Pipe:Reconnect:Interval", "1s"),
										}
					}
					);
				}
				// By default the file appends, rotates daily, caps each part at 50MB and keeps 7
				// parts.
				options.File.Add(new Gurock.SmartInspect.FileProtocolOptions()
				{
					Append = configuration.GetValue<bool>("SmartInspect:File:Append", true),
					Filename = configuration.GetValue<string>("SmartInspect:File:Filename", "Flex.Identity.sil"),
					MaxParts = configuration.GetValue<int>("SmartInspect:File:MaxParts", 7),
					MaxSize = configuration.GetValue<string>("SmartInspect:File:MaxSize", "50MB"),
					Rotate = configuration.GetValue<Gurock.SmartInspect.FileRotate>("SmartInspect:File:Rotate", Gurock.SmartInspect.FileRotate.Daily),
				}
				);
				// A console protocol is added only if configuration has not already supplied one.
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
		/// Applies the schema script synchronously first, so an exception from Execute stops Run
		/// before the host is started. The host then blocks until shutdown.
		/// </summary>
		public void Run()
		{
			var updater = new Dust
			{
				ConnectionString = ConnectionString.Get
			};

			// Loads the Script.dbs resource and runs it against the connection string from
			// ConnectionString.Get.
			updater.LoadFromResource("Script.dbs");
			updater.Execute();

			_webHost.Run();
		}

		// Start tasks async
		public Task StartAsync()
		{
			// A new token source is made on each call and replaces any previous one.
			_cts = new CancellationTokenSource();

			// The schema update runs on a background task. The web host is chained after it with
			// ContinueWith and starts only when the update succeeds.
			Task schemaUpdate = Task.Factory.StartNew(() =>
			{
				var updater = new Dust
				{
					ConnectionString = ConnectionString.Get
				};

				updater.LoadFromResource("Script.dbs");
				updater.Execute();
			}, _cts.Token);

			// The returned task finishes when the host has finished starting, and carries any
			// update or start error.
			return schemaUpdate.ContinueWith(p =>
			{
				// If Stop cancels before the update task begins, the task is canceled and this
				// throws, so the host never starts.
				p.GetAwaiter().GetResult();
				return _webHost.StartAsync(_cts.Token);
			}).Unwrap();
		}

		// Stop Tasks Async
		public void Stop()
		{
			// Stop cancels any start in progress and then stops the host. If StartAsync was never
			// called, the token source is null here.
			_cts?.Cancel();
			// Blocks the caller until the host has finished stopping.
			_webHost.StopAsync().GetAwaiter().GetResult();
		}
	}
}
