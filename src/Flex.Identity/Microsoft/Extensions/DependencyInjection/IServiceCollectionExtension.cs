/*
 * Registers external sign-in schemes on ASP.NET Core authentication, one for each of the Google,
 * Microsoft, WsFederation, AzureAd and Saml2 configuration sections that is present, and registers
 * the client administration services. Each scheme's options are first filled from its section
 * through ApplyOptions and then given fixed values, so those fixed values override configuration.
 * Every scheme sets its SignInScheme to "idsrv.external". SAML settings are read into private
 * option classes before being copied onto the Sustainsys options.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Google;
using Microsoft.AspNetCore.Authentication.MicrosoftAccount;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Authentication.WsFederation;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using Sustainsys.Saml2;
using Sustainsys.Saml2.AspNetCore2;
using Flex.Identity.Services;
using Flex.Identity.Services.Abstractions;
using Sustainsys.Saml2.Metadata;
using Sustainsys.Saml2.Saml2P;
using Microsoft.EntityFrameworkCore;
using Flex.Common;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class IServiceCollectionExtension
    {
        /// <summary>
        /// Each block follows the same order: check that the section exists, read an optional
        /// DisplayName with a fallback, then register the handler under a fixed scheme name. A
        /// section that is absent adds no scheme.
        /// </summary>
        public static IServiceCollection AddThirdPartyIdentityProviders(this IServiceCollection services, IConfiguration configuration)
        {
            var builder = services.AddAuthentication();

            if (configuration.HasSection("Google"))
            {
                var displayName = configuration.GetValue<string>("Google:DisplayName");
                displayName = displayName ?? GoogleDefaults.DisplayName;

                builder.AddGoogle("Google", displayName, p =>
                {
                    configuration.ApplyOptions<GoogleOptions>("Google", p);
                    // This is set after ApplyOptions, so a SignInScheme value in the Google
                    // section cannot replace it.
                    p.SignInScheme = "idsrv.external";
                });
            }


            if (configuration.HasSection("Microsoft"))
            {
                var displayName = configuration.GetValue<string>("Microsoft:DisplayName");
                displayName = displayName ?? MicrosoftAccountDefaults.DisplayName;

                builder.AddMicrosoftAccount("Microsoft", displayName, p =>
                {
                    configuration.ApplyOptions<MicrosoftAccountOptions>("Microsoft", p);
                    p.SignInScheme = "idsrv.external";
                });
            }


            if (configuration.HasSection("WsFederation"))
            {
                var displayName = configuration.GetValue<string>("WsFederation:DisplayName");
                displayName = displayName ?? "WsFederation";

                builder.AddWsFederation("WsFederation", displayName, p =>
                {
                    configuration.ApplyOptions<WsFederationOptions>("WsFederation", p);
                    p.SignInScheme = "idsrv.external";
                });
            }


            if (configuration.HasSection("AzureAd"))
            {
                var displayName = configuration.GetValue<string>("AzureAd:DisplayName");
                displayName = displayName ?? "Azure Active Directory";

                builder.AddOpenIdConnect("AzureAd", displayName, options =>
                {
                    // Configuration is applied first, so each assignment below overwrites what the
                    // AzureAd section set for that property, and the two scopes are added to any
                    // scopes already present.
                    configuration.ApplyOptions<OpenIdConnectOptions>("AzureAd", options);
                    options.SignInScheme = "idsrv.external";
                    options.SignOutScheme = "idsrv";
                    options.Scope.Add("openid");
                    options.Scope.Add("profile");
                    // This replaces the whole TokenValidationParameters object, so any validation
                    // parameters bound from configuration are discarded.
                    options.TokenValidationParameters = (new TokenValidationParameters() { ValidateIssuer = false });
                    options.GetClaimsFromUserInfoEndpoint = true;
                });
            }


            if (configuration.HasSection("Saml2"))
            {
                var displayName = configuration.GetValue<string>("Saml2:DisplayName");
                displayName = displayName ?? "Saml2";

                builder.AddSaml2("Saml2", displayName, options =>
                {
                    // The section is read into this SamlOptions because its EntityId, ReturnUrl
                    // and certificate paths are strings that must be converted into Sustainsys
                    // objects below.
                    var samlOptions = new SamlOptions();
                    configuration.ApplyOptions<SamlOptions>("Saml2", samlOptions);

                    options.SignInScheme = "idsrv.external";
                    options.SignOutScheme = "idsrv";

                    options.SPOptions.EntityId = new EntityId(samlOptions.EntityId);
                    options.SPOptions.NameIdPolicy = new Saml2NameIdPolicy(false, NameIdFormat.Persistent);

                    // An empty or missing ReturnUrl leaves SPOptions.ReturnUrl untouched, and the
                    // Uri constructor never sees an empty string.
                    if (!String.IsNullOrEmpty(samlOptions.ReturnUrl))
                    {
                        options.SPOptions.ReturnUrl = new Uri(samlOptions.ReturnUrl);
                    }

                    foreach (var provider in samlOptions.Providers)
                    {
                        // A provider without its own EntityId reuses the service provider's
                        // EntityId. For example, an entry with only Metadata set is registered
                        // under the Saml2:EntityId value.
                        var providerEntityId = new EntityId(provider.EntityId ?? samlOptions.EntityId);

                        options.IdentityProviders.Add(new Sustainsys.Saml2.IdentityProvider(providerEntityId, options.SPOptions)
                        {
                            MetadataLocation = provider.Metadata,
                            LoadMetadata = provider.Load,
                            AllowUnsolicitedAuthnResponse = provider.AllowUnsolicitedAuthentication
                        });
                    }

                    foreach (var cert in samlOptions.Certificates)
                    {
                        // Certificate entries are file paths, and a path that does not exist is
                        // skipped without an error.
                        if (System.IO.File.Exists(cert))
                        {
                            options.SPOptions.ServiceCertificates.Add(new System.Security.Cryptography.X509Certificates.X509Certificate2(cert));
                        }
                    }
                });
            }

            return services;
        }        
        
        /// <summary>
        /// The client repository is bound to the DbContext type the caller supplies. The repository
        /// and the client service are transient, while ClientServiceResources is shared within a
        /// scope.
        /// </summary>
        public static IServiceCollection AddAdminServices<TConfigurationDbContext>(this IServiceCollection services) where TConfigurationDbContext : DbContext, IAdminConfigurationDbContext
        {
            services.AddTransient<IClientRepository, ClientRepository<TConfigurationDbContext>>();
            services.AddTransient<IClientService, ClientService>();
            services.AddScoped<IClientServiceResources, ClientServiceResources>();

            return services;
        }

        private class SamlProviderOptions
        {
            public string EntityId { get; set; }
            public string Metadata { get; set; }
            public bool Load { get; set; }
            public bool AllowUnsolicitedAuthentication { get; set; }
        }

        /// <summary>
        /// Both lists start empty, so the provider and certificate loops run zero times when the
        /// section omits them.
        /// </summary>
        private class SamlOptions
        {
            public string EntityId { get; set; }
            public string ReturnUrl { get; set; }

            public List<SamlProviderOptions> Providers { get; set; } = new List<SamlProviderOptions>();
            public List<string> Certificates { get; set; } = new List<string>();
        }
    }
}
