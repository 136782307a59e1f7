/*
 * Boots the Blazor WebAssembly client. It creates the host builder, mounts the root components,
 * fetches appsettings.json from the host and adds it to configuration, then registers HTTP
 * clients, OIDC sign-in, UI libraries, caching, validators and view models before running the
 * host. Settings are loaded before services are registered because the service setup reads the
 * "BackgroundWorker" flag from that configuration.
 */
using System.Net.Http.Headers;
using Blazored.FluentValidation;
using BlazorStrap;
using BlazorWorker.Core;
using BlazorWorker.WorkerBackgroundService;
using Flex.Client;
using Flex.Client.Components.ProgressIndicator;
using Flex.Client.DataObjects.Validation;
using Flex.Client.Services;
using Flex.Client.Services.Abstractions;
using Flex.Client.ViewModels;
using Flex.Shared;
using DevExpress.Blazor;
using Flurl;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using CurrieTechnologies.Razor.SweetAlert2;
using Flex.Common.PubSub.Services;
using Flex.Common.PubSub.Services.Abstractions;

namespace Flex.Client
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");
            builder.RootComponents.Add<HeadOutlet>("head::after");
            // Must finish before ConfigureServices, or the "BackgroundWorker" value read there is
            // not yet in configuration.
            await LoadSettings(builder);
            ConfigureServices(builder.Services, builder.HostEnvironment, builder.Configuration);
            await builder.Build().RunAsync();
        }

        private static void ConfigureServices(IServiceCollection services,
            IWebAssemblyHostEnvironment hostEnvironment, WebAssemblyHostConfiguration configuration)
        {
            services.AddLogging();
            // A plain client rooted at the app's base address, with no auth handler attached.
            services.AddScoped(_ => new HttpClient {BaseAddress = new Uri(hostEnvironment.BaseAddress)});
            // The handler is registered itself so the "API" client pipeline below can resolve it
            // from the container.
            services.AddScoped<AuthorizationMessageHandlers>();
            // Named client for authenticated calls: it asks for JSON and sends every request
            // through AuthorizationMessageHandlers.
            services.AddHttpClient("API", client =>
                {
                    client.BaseAddress = new Uri(hostEnvironment.BaseAddress);
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("application/json"));
                    client.DefaultRequestHeaders.Accept.Add(
                        new MediaTypeWithQualityHeaderValue("text/json"));
                }
            ).AddHttpMessageHandler<AuthorizationMessageHandlers>();

            // Same base address but with no message handler, for requests that must go out without
            // the authorization step.
            services.AddHttpClient("API-Unauthorized",
                client => { client.BaseAddress = new Uri(hostEnvironment.BaseAddress); });

            // Registered after the plain HttpClient above, so a component that injects a single
            // HttpClient gets this one, the "API" client, because the container resolves the last
            // registration.
            services.AddScoped(p => p.GetService<IHttpClientFactory>()!.CreateClient("API"));

            // Authority is the app's base address with an "identity" path segment appended by
            // Flurl. The "code" response type selects the authorization code flow, and the three
            // scopes are requested on every sign-in.
            services.AddOidcAuthentication(options =>
            {
                options.ProviderOptions.Authority = hostEnvironment.BaseAddress.AppendPathSegment("identity");
                options.ProviderOptions.ClientId = "flex.draravan.blazor";
                options.ProviderOptions.ResponseType = "code";
                options.ProviderOptions.DefaultScopes.Add("profile");
                options.ProviderOptions.DefaultScopes.Add("email");
                options.ProviderOptions.DefaultScopes.Add("flex_api");
                options.ProviderOptions.PostLogoutRedirectUri = "authentication/logout-callback";
                options.ProviderOptions.RedirectUri = "authentication/login-callback";
            });

            services.AddBootstrapCss();
            services.AddWorkerFactory();
            services.AddMemoryCache();
            services.AddTransient<IAlertMixins, AlertMixins>();
            services.AddTransient<ILicenseProvider, LicenseProvider>();
            services.AddSingleton<IHub, Hub>();
            services.AddScoped<IStorageCaching, StorageCaching>();
            services.AddSingleton(_ => new DashboardProvider());
            services.AddSweetAlert2(options => { options.Theme = SweetAlertTheme.Bootstrap4; });
            services.AddDevExpressBlazor();
            // Sets the process-wide Newtonsoft defaults. Nulls are omitted, date strings are left
            // as strings instead of being parsed, and enums are written as camelCase strings while
            // integer enum values are still accepted.
            JsonConvert.DefaultSettings = () => new JsonSerializerSettings
            {
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                FloatFormatHandling = FloatFormatHandling.DefaultValue,
                DateTimeZoneHandling = DateTimeZoneHandling.RoundtripKind,
                DateParseHandling = DateParseHandling.None,
                Converters = new List<JsonConverter>
                {
                    new StringEnumConverter(new CamelCaseNamingStrategy(true, true, true), true)
                }
            };
            services.AddTransient<IDataTemplateRender, DataTemplateRender>();

            // GetValue returns false when the key is absent, so the polling provider is the
            // default; the background-worker provider is kept as one shared instance.
            var isBackgroundWorkerEnabled =  configuration.GetValue<bool>("BackgroundWorker");
            if (isBackgroundWorkerEnabled) services.AddSingleton<IWidgetProvider, BackgroundWorkerWidgetProvider>();
            else services.AddTransient<IWidgetProvider, WidgetPollingProvider>();
            
            services.AddProgressIndicator();

            services.AddTransient<AccessLevelGroup>();
            services.AddTransient<CreateAccessLevelGroup>();
            services.AddTransient<CardholderValidation>();
            services.AddTransient<CompanyValidation>();
            services.AddTransient<CredentialValidation>();

            // Singletons, so filters, paging and loaded results survive page navigation for the
            // lifetime of the app.
            services.AddSingleton<SearchViewModel>();
            services.AddSingleton<HardwareViewModel>();
            services.AddSingleton<AccessLevelsViewModel>();
        }

        /// <summary>
        /// Uses its own HttpClient because the service container is not built yet at this point.
        /// </summary>
        private static async Task LoadSettings(WebAssemblyHostBuilder builder)
        {
            var httpClient = new HttpClient {BaseAddress = new Uri(builder.HostEnvironment.BaseAddress)};
            using var settings = await httpClient.GetAsync("appsettings.json");
            await using var stream = await settings.Content.ReadAsStreamAsync();
            builder.Configuration.AddJsonStream(stream);
        }
    }
}
