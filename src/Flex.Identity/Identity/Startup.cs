/*
 * Sets up the sign-in server's services and request pipeline. ConfigureServices reads the password
 * key, the SQL Server connection, the claim options and the signing credential from settings. It
 * registers one operator database context per scope, and an IdentityServer whose clients come from
 * a configuration store with renamed tables and whose scopes and resources live in memory, with
 * operator-based profile, password and delegation handling. The host calls ConfigureServices
 * before Configure, which then builds the middleware pipeline in a fixed order.
 */
using System;
using JetBrains.Annotations;
using Flex.Identity.Options;
using Flex.Identity.Services;
using Flex.Mqtt;
using IdentityServer4.Configuration;
using IdentityServer4.EntityFramework.Options;
using IdentityServer4.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyModel;
using Microsoft.Extensions.Logging;

using Flex.EntityFrameworkCore;
using MediatR;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Hosting;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Flex.EntityFrameworkCore.Utils;
using Flex.FileSpecification;
using Flex.Identity.Helpers;
using Flex.Identity.Validation;
using CorrelationId.DependencyInjection;
using Microsoft.EntityFrameworkCore;

namespace Flex.Identity;

public class Startup
{
    private readonly IWebHostEnvironment _environment;
    private readonly ILoggerFactory _loggerFactory;

    public Startup(IConfiguration configuration, IWebHostEnvironment environment, ILoggerFactory loggerFactory)
    {
        Configuration = configuration;
        _environment = environment;
        _loggerFactory = loggerFactory;
    }

    private IConfiguration Configuration { get; }
    private IServiceProvider ServiceProvider { get; set; }

    public void ConfigureServices(IServiceCollection services)
    {
        // The key of the operators' stored passwords; the same setting as Flex.Api's.
        OOFile.DefaultPassword = Configuration["fileSpecification:defaultPassword"];

        // Built once and used for both the operator context and the configuration store, so both
        // read the same database.
        var connectionString = ConnectionString.Build(Configuration, "DefaultConnection");
        // The Scoped argument gives the factory itself a per-scope lifetime.
        services.AddDbContextFactory<DraravanFusionModel>(p => p.UseSqlServer(connectionString), ServiceLifetime.Scoped);
        // Each scope's DraravanFusionModel is made by that factory and disposed by the container
        // when the scope ends; OperatorStore leaves disposal to it.
        services.AddScoped(p => p.GetRequiredService<IDbContextFactory<DraravanFusionModel>>().CreateDbContext());

        services.AddMemoryCache();
        services.AddLicense();
        services.AddFlexCommonServices();
        services.AddDefaultCorrelationId();
        services.AddCors();
        services.AddControllersWithViews();
        // Bound from the "claim" section, which the default settings file written by Program sets
        // to includeRights false.
        services.Configure<ClaimOptions>(Configuration.GetSection("claim"));
        // Scoped and registered by its own type, so within one request it shares the scope's
        // DraravanFusionModel.
        services.AddScoped<OperatorStore>();

        // Clients come from ClientStore and CORS checks from CorsPolicyService, while identity
        // resources, API scopes and API resources are fixed in memory from Config.
        var identityServer = services.AddIdentityServer(options =>
            {
                // One issuer however the server is reached (on its own port or behind the shared one).
                options.IssuerUri = Configuration["authority:issuer"];
            })
            .AddConfigurationStore<IdentityServerConfigurationDbContext>(options =>
            {
                // The same connection string as the operators' context, so client data sits in the
                // same database.
                options.ConfigureDbContext = p => p.UseSqlServer(connectionString);
                // Every configuration table is mapped to a FlexV2 name in the dbo default schema,
                // so the store reads those tables instead of the library's default names.
                options.DefaultSchema = "dbo";
                options.Client = new TableConfiguration("FlexV2.Clients");
                options.ClientGrantType = new TableConfiguration("FlexV2.ClientGrantTypes");
                options.ClientRedirectUri = new TableConfiguration("FlexV2.ClientRedirectUris");
                options.ClientPostLogoutRedirectUri = new TableConfiguration("FlexV2.ClientPostLogoutRedirectUris");
                options.ClientScopes = new TableConfiguration("FlexV2.ClientScopes");
                options.ClientSecret = new TableConfiguration("FlexV2.ClientSecrets");
                options.ClientClaim = new TableConfiguration("FlexV2.ClientClaims");
                options.ClientIdPRestriction = new TableConfiguration("FlexV2.ClientIdPRestrictions");
                options.ClientCorsOrigin = new TableConfiguration("FlexV2.ClientCorsOrigins");
                options.ClientProperty = new TableConfiguration("FlexV2.ClientProperties");
            })
            .AddInMemoryIdentityResources(Config.GetIdentityResources())
            .AddInMemoryApiScopes(Config.GetApiScopes())
            .AddInMemoryApiResources(Config.GetApiResources())
            .AddClientStore<ClientStore>()
            .AddCorsPolicyService<CorsPolicyService>()
            .AddProfileService<OperatorProfileService>()
            .AddResourceOwnerValidator<ResourceOwnerPasswordValidator>()
            .AddExtensionGrantValidator<DelegationGrantValidator>();

        // A missing signingCertificate section falls back to a temporary key, and the default
        // settings file from Program turns the temporary key on as well.
        var certificate = Configuration.GetSection("signingCertificate").Get<IdentityCertificateOptions>() ?? new IdentityCertificateOptions { UseTemporaryKey = true };
        if (certificate.UseTemporaryKey)
        {
            // Made at the first start and kept beside the data-protection keys.
            var keyLocation = EnvironmentInfo.OsInfo.IsWindows
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "PrilaRio, Inc\\Flex\\Keys")
                : Path.Combine(Directory.GetCurrentDirectory(), "config", "keys");
            // Reusing identity.pem keeps the signing key the same across restarts, so tokens
            // signed before a restart still validate; deleting the file leads to a new key.
            identityServer.AddDeveloperSigningCredential(true, Path.Combine(keyLocation, "identity.pem"));
        }
        else
        {
            // A certificate that cannot be loaded or found throws here and stops service setup.
            identityServer.AddSigningCredential(LoadCertificate(certificate));
        }

        // Registered after AddIdentityServer, so this ClaimsService is the IClaimsService
        // resolved, since the last registration wins.
        services.AddTransient<IClaimsService, ClaimsService>();
        services.AddThirdPartyIdentityProviders(Configuration);
        services.AddFluentEmail(Configuration);
        services.AddHostedService<AdvertisingService>();
    }

    /// <summary>
    /// The signing certificate of the settings: a .pfx file, or a certificate of the personal
    /// store at Location found by thumbprint or subject name.
    /// </summary>
    private static X509Certificate2 LoadCertificate(IdentityCertificateOptions options)
    {
        // In file mode Name is the .pfx path and Password opens it; Location is not used.
        if (options.NameType == NameType.File)
            return X509CertificateLoader.LoadPkcs12FromFile(options.Name, options.Password);

        // The store is opened read-only and disposed when the method returns.
        using var store = new X509Store(StoreName.My, options.Location);
        store.Open(OpenFlags.ReadOnly);
        // Any NameType other than File and Thumbprint searches by subject name, which matches
        // subjects that contain the given text.
        var findType = options.NameType == NameType.Thumbprint ? X509FindType.FindByThumbprint : X509FindType.FindBySubjectName;
        // With validOnly false, expired or untrusted certificates match too; the first match is
        // used, and no match throws.
        return store.Certificates.Find(findType, options.Name, false).OfType<X509Certificate2>().FirstOrDefault()
               ?? throw new InvalidOperationException($"The signing certificate {options.Name} is not in {options.Location}.");
    }

    /// <summary>
    /// Middleware order matters: each step sees only what the earlier steps have applied.
    /// </summary>
    public void Configure(IApplicationBuilder app, IConfiguration configuration)
    {
        ServiceProvider = app.ApplicationServices;
        // With basePath "/identity", a request for /identity/connect/token gets PathBase /identity
        // and Path /connect/token; an empty setting skips this step.
        var basePath = configuration["basePath"];
        
        // Comes first so that all later middleware see PathBase set and the prefix removed from
        // Path.
        if (!string.IsNullOrEmpty(basePath))
            app.UsePathBase(basePath);

        // The detailed exception page is added only in the Development environment.
        if (_environment.IsDevelopment())
            app.UseDeveloperExceptionPage();

        // Placed before logging, CORS and IdentityServer, so they see any forwarded scheme and
        // host it applies.
        app.UseForwardedHeaders();
        // Placed before the request logger, so the correlation id is already set when the logger
        // runs.
        app.UseCorrelationId();
        app.UseMiddleware<RequestLoggerMiddleware>();
        // One policy for every request, added ahead of static files and IdentityServer so their
        // responses pass through it.
        app.UseCors(policy =>
        {
            policy.AllowAnyHeader();
            policy.AllowAnyMethod();
            policy.AllowAnyOrigin();
        });
        // Adds the CSP header before the later steps run, so static files and IdentityServer pages
        // carry it too.
        app.Use(async (context, next) =>
        {
            context.Response.Headers.Add("Content-Security-Policy",
                "default-src 'self';img-src 'self' data: http: https: *.gravatar.com;script-src 'self' 'unsafe-inline' 'unsafe-eval' *;style-src 'self' 'unsafe-inline';font-src 'self' http: https:");
            await next.Invoke();
        });
        app.UseCookiePolicy();
        // UseDefaultFiles only rewrites a folder request to its default file, so it must precede
        // UseStaticFiles, which then serves that file.
        app.UseDefaultFiles();
        app.UseStaticFiles();
        // Routing must precede IdentityServer and authorization. UseAuthorization must sit between
        // UseRouting and UseEndpoints.
        app.UseRouting();
        // Adds the public-facing URL middleware and then IdentityServer, which is why the
        // configuration is passed in.
        app.UseFlexIdentityServer(configuration);
        app.UseAuthorization();
        // Maps attribute-routed controllers and the conventional
        // {controller=Home}/{action=Index}/{id?} route.
        app.UseEndpoints(endpoints =>
        {
            endpoints.MapControllers();
            endpoints.MapDefaultControllerRoute();
        });
    }

}
