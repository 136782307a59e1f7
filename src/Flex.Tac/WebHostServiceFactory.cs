/*
 * Builds the web host for the Flex Tac service and lets callers run it blocking or start it
 * asynchronously. The constructor takes the builder from CreateWebHostBuilder and adds app
 * configuration, logging, static web assets and Startup. An optional callback can then adjust the
 * builder before it is built once, and Host, Run and StartAsync all act on that single host.
 * Settings come from JSON files in SettingsFolder, environment variables and command-line
 * arguments, and the three configuration methods layer them in different orders. Windows uses
 * HTTP.sys with flex-tac URL prefixes, and other systems use Kestrel.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Flex.Audit;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.HostFiltering;
using Microsoft.AspNetCore.Hosting.StaticWebAssets;
using Microsoft.AspNetCore.Server.HttpSys;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Gurock.SmartInspect;

namespace Flex.AspNetCore {
	public class WebHostServiceFactory {
		private readonly IWebHost _webHost;
		private CancellationTokenSource _cts;

		public WebHostServiceFactory(string[] args, Action<IWebHostBuilder> configure = null) {
			// Process-wide callback for outgoing ServicePointManager connections: a server
			// certificate passes only when there are no SSL policy errors, and each instance adds
			// one more handler.
			ServicePointManager.ServerCertificateValidationCallback +=
				(sender, cert, chain, errors) => errors == SslPolicyErrors.None;
			var builder = CreateWebHostBuilder(args)
				.ConfigureAppConfiguration((context, builder) => {
					ConfigureAppConfiguration(args, context, builder);
				})
				.ConfigureLogging(ConfigureLogger)
				.UseStaticWebAssets()
				.UseStartup<Startup>();
			// Runs after UseStartup, so the callback's changes to the builder come last.
			if (configure != null) {
				configure(builder);
			}
			_webHost = builder.Build();
		}

		public static IWebHostBuilder CreateWebHostBuilder(string[] args) {
			var folderPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
			var webHostBuilder = new WebHostBuilder()
				.UseEnvironment(Environments.Production)
				.UseWebRoot(Path.Combine(folderPath, "wwwroot"))
				.UseContentRoot(folderPath)
				.UseConfiguration(ConfigureConfiguration(args));
			// HTTP.sys on Windows; elsewhere Kestrel at the "urls" of the settings, with the path of
			// the prefix as the settings' basePath.
			webHostBuilder = (!OperatingSystem.IsWindows() ? webHostBuilder.UseKestrel() : webHostBuilder
				.UseHttpSys(p => {
					// Reads its own configuration from the settings folder because the builder's
					// configuration is not available here; a missing urls value makes the Split
					// throw.
					var globalConfig = GlobalConfiguration(args);
					var urls = globalConfig["urls"].Split(';');
					foreach (var url in urls) {
						var uri = UrlPrefix.Create(url);
						var urlPrefix = UrlPrefix.Create(uri.Scheme, uri.Host, uri.Port,
							uri.Path + "flex-tac");
						p.UrlPrefixes.Add(urlPrefix);
					}
				}))
				.UseIISIntegration()
				.ConfigureServices((hostingContext, services) => {
					// Fallback
					services.PostConfigure<HostFilteringOptions>(options => {
						if (options.AllowedHosts == null || options.AllowedHosts.Count == 0) {
							// "AllowedHosts": "localhost;127.0.0.1;[::1]"
							var hosts = hostingContext.Configuration["AllowedHosts"]
								?.Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
							// Fall back to "*" to disable.
							options.AllowedHosts = (hosts?.Length > 0 ? hosts : new [] { "*" });
						}
					});
					// Change notification
					services.AddSingleton<IOptionsChangeTokenSource<HostFilteringOptions>>(
						new ConfigurationChangeTokenSource<HostFilteringOptions>(
						hostingContext.Configuration));

					// Puts the host-filtering middleware at the front of the request pipeline
					// built by Startup.
					services.AddTransient<IStartupFilter,HostFilteringStartupFilter>();
				})
				.UseDefaultServiceProvider((context, options) => {
					// Scoped services may be resolved from the root provider without an exception.
					options.ValidateScopes = false;
				});
			if (args != null) {
				// Layered after the settings so command-line arguments override them; skipped when
				// args is null.
				webHostBuilder.UseConfiguration(new ConfigurationBuilder()
					.AddCommandLine(args)
					.Build());
			}
			return webHostBuilder;
		}

		/// <summary>
		/// The shared documents folder on Windows; elsewhere the config folder under the working
		/// directory, as the other hosts have it.
		/// </summary>
		private static string SettingsFolder => OperatingSystem.IsWindows()
			? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"Northwind Systems\Flex")
			: Path.Combine(Directory.GetCurrentDirectory(), "config");

		private static IConfiguration ConfigureConfiguration(string[] args) {
			// Later sources win, so here settings.json overrides environment variables, while
			// GlobalConfiguration adds environment variables last and lets them win.
			return new ConfigurationBuilder()
				.SetBasePath(SettingsFolder)
				.AddEnvironmentVariables()
				.AddJsonFile("settings.json")
				.AddJsonFile("tac.settings.json", true, true)
				.AddCommandLine(args)
				.Build();
		}

		private static IConfiguration GlobalConfiguration(params string[] args) {
			var config = new ConfigurationBuilder()
				.SetBasePath(SettingsFolder)
				.AddJsonFile("settings.json")
				.AddCommandLine(args)
				.AddEnvironmentVariables();
			return config.Build();
		}

		private static IConfigurationBuilder ConfigureAppConfiguration(string[] args, 
			WebHostBuilderContext context, IConfigurationBuilder config) {

			IWebHostEnvironment env = context.HostingEnvironment;

			// settings.json is required and throws if missing; the environment-specific files come
			// after the base files so they override them, and command-line arguments override all
			// of the files.
			config.SetBasePath(SettingsFolder)
				.AddEnvironmentVariables()
				.AddJsonFile("settings.json", false, true)
				.AddJsonFile("tac.settings.json", true, true)
				.AddJsonFile($"settings.{env.EnvironmentName}.json", true, true)
				.AddJsonFile($"tac.settings.{env.EnvironmentName}.json", true, true)
				.AddCommandLine(args);

			if (env.IsDevelopment()) {
				var appAssembly = Assembly.Load(new AssemblyName(env.ApplicationName));
				if (appAssembly != null) {
					// Only in Development, and added after the command line, so user secrets
					// override it.
					config.AddUserSecrets(appAssembly, optional: true);
				}
			}

			// Makes static web assets from referenced projects available through the environment's
			// web root.
			StaticWebAssetsLoader.UseStaticWebAssets(context.HostingEnvironment, context.Configuration);

			return config;
		}

		private static void ConfigureLogger(WebHostBuilderContext ctx, ILoggingBuilder logging) {
			// Each category gets a default level unless the Logging:LogLevel key is set;
			// Microsoft.AspNetCore defaults to None, which silences it even though Microsoft
			// defaults to Error.
			logging.AddFilter("Engine", ctx.Configuration.GetValue("Logging:LogLevel:Engine", LogLevel.Error))
				.AddFilter("System", ctx.Configuration.GetValue("Logging:LogLevel:System", LogLevel.Error))
				.AddFilter("Microsoft", ctx.Configuration.GetValue("Logging:LogLevel:Microsoft", LogLevel.Error))
				.AddFilter("Microsoft.AspNetCore", ctx.Configuration.GetValue("Logging:LogLevel:Microsoft.AspNetCore", LogLevel.None))
				.AddFilter("CorrelationId", ctx.Configuration.GetValue("Logging:LogLevel:CorrelationId", LogLevel.Warning))
				.AddConfiguration(ctx.Configuration.GetSection("Logging"))
				.AddConsole()
				.AddDebug();
			LoadSmartInspectSettings(logging, ctx.Configuration);
		}

		private static void LoadSmartInspectSettings(ILoggingBuilder logging, IConfiguration configuration) {
			string basePath = configuration.GetValue<string>("SmartInspect:BasePath");
			// An unset or nonexistent folder falls back to a Log Files folder under the shared
			// documents folder.
			if (string.IsNullOrEmpty(basePath) || !Directory.Exists(basePath)) {
				basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"Northwind Systems\Flex\Log Files");
			}
			logging.AddSmartInspect(options => {
				options.AppName = "Flex Tac";
				options.BasePath = basePath;
				options.Enabled = configuration.GetValue<bool>("SmartInspect:Enabled", true);
				options.Level = configuration.GetValue<Level>("SmartInspect:Level", Level.Debug);
				options.DefaultLevel = configuration.GetValue<Level>("SmartInspect:Level", Level.Debug);
				options.Pipe.Add(new PipeProtocolOptions {
					Reconnect = {
						Enabled = configuration.GetValue<bool>("SmartInspect:Pipe:Reconnect:Enabled", true),
						Interval = configuration.GetValue<string>("SmartInspect:Pipe:Reconnect:Interval", "1s")
					}
				});
				// File log defaults: append, daily rotation, at most 7 parts of 50MB.
				options.File.Add(new FileProtocolOptions() {
					Append = configuration.GetValue<bool>("SmartInspect:File:Append", true),
					Filename = configuration.GetValue<string>("SmartInspect:File:Filename", "Flex.Tac.sil"),
					MaxParts = configuration.GetValue<int>("SmartInspect:File:MaxParts", 7),
					MaxSize = configuration.GetValue<string>("SmartInspect:File:MaxSize", "50MB"),
					Rotate = configuration.GetValue<FileRotate>("SmartInspect:File:Rotate", FileRotate.Daily)
				});
			});
		}

		public IWebHost Host {
			get {
				return _webHost;
			}
		}

		public void Run() {
			// Blocks until the host shuts down.
			_webHost.Run();
		}

		public Task StartAsync(CancellationToken cancellationToken = default) {
			// Returns once the server has started, leaving the rest of the host's lifetime to the
			// caller.
			return _webHost.StartAsync(cancellationToken);
		}
	}
}
