// Stand-in for IdentityServer4 4.x (not served): its options, service registration and signing keys.
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IdentityServer4;
using IdentityServer4.Configuration;
using IdentityServer4.EntityFramework.Interfaces;
using IdentityServer4.EntityFramework.Options;
using IdentityServer4.Models;
using IdentityServer4.Services;
using IdentityServer4.Stores;
using IdentityServer4.Validation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.IdentityModel.Tokens;

namespace IdentityServer4.Configuration
{
    public class IdentityServerOptions
    {
        /// <summary>A fixed issuer; when empty the issuer is the base URL of each request.</summary>
        public string IssuerUri { get; set; }
        public bool LowerCaseIssuerUri { get; set; } = true;
        public UserInteractionOptions UserInteraction { get; set; } = new UserInteractionOptions();
    }

    public class UserInteractionOptions
    {
        public string LoginUrl { get; set; } = "/account/login";
    }

    /// <summary>The signing key of the tokens and its public form for the key endpoint.</summary>
    public class SigningKeyStore
    {
        public SigningKeyStore(SecurityKey key)
        {
            Key = key;
            Credentials = new SigningCredentials(key, SecurityAlgorithms.RsaSha256);
        }

        public SecurityKey Key { get; }
        public SigningCredentials Credentials { get; }

        public RSAParameters PublicParameters => Key switch
        {
            X509SecurityKey x509 => x509.Certificate.GetRSAPublicKey().ExportParameters(false),
            RsaSecurityKey rsa => rsa.Rsa.ExportParameters(false),
            _ => throw new NotSupportedException("Only RSA keys sign here.")
        };
    }

    /// <summary>The resources that the host declares in memory.</summary>
    public class InMemoryResources
    {
        public List<IdentityResource> IdentityResources { get; } = new();
        public List<ApiScope> ApiScopes { get; } = new();
        public List<ApiResource> ApiResources { get; } = new();
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public interface IIdentityServerBuilder
    {
        IServiceCollection Services { get; }
    }

    public static class IdentityServerServiceCollectionExtensions
    {
        class Builder(IServiceCollection services) : IIdentityServerBuilder
        {
            public IServiceCollection Services { get; } = services;
        }

        /// <summary>
        /// Registers the sign-in service with its cookie schemes "idsrv" (signed in here) and
        /// "idsrv.external" (signed in at an outside provider).
        /// </summary>
        public static IIdentityServerBuilder AddIdentityServer(this IServiceCollection services, Action<IdentityServerOptions> setupAction = null)
        {
            services.Configure(setupAction ?? (_ => { }));
            services.AddHttpContextAccessor();
            services.AddMemoryCache();
            services.TryAddSingleton<InMemoryResources>();
            services.TryAddTransient<IClaimsService, DefaultClaimsService>();
            services.TryAddTransient<ITokenValidator, TokenValidator>();
            services.TryAddTransient<TokenIssuer>();
            services.AddAuthentication(IdentityServerConstants.DefaultCookieAuthenticationScheme)
                .AddCookie(IdentityServerConstants.DefaultCookieAuthenticationScheme)
                .AddCookie(IdentityServerConstants.ExternalCookieAuthenticationScheme);

            return new Builder(services);
        }

        /// <summary>
        /// Only the context and these options are registered here, whereas
        /// IdentityServer4.EntityFramework also registers client, resource and CORS stores backed
        /// by the context, so with this stub the host has to add those stores itself.
        /// </summary>
        public static IIdentityServerBuilder AddConfigurationStore<TContext>(this IIdentityServerBuilder builder, Action<ConfigurationStoreOptions> storeOptionsAction = null)
            where TContext : DbContext, IConfigurationDbContext
        {
            var options = new ConfigurationStoreOptions();
            storeOptionsAction?.Invoke(options);
            builder.Services.AddSingleton(options);
            builder.Services.AddDbContext<TContext>(p => options.ConfigureDbContext?.Invoke(p));
            builder.Services.AddScoped<IConfigurationDbContext>(p => p.GetRequiredService<TContext>());
            return builder;
        }

        public static IIdentityServerBuilder AddInMemoryIdentityResources(this IIdentityServerBuilder builder, IEnumerable<IdentityResource> resources) =>
            builder.Resources(p => p.IdentityResources.AddRange(resources));

        public static IIdentityServerBuilder AddInMemoryApiScopes(this IIdentityServerBuilder builder, IEnumerable<ApiScope> scopes) =>
            builder.Resources(p => p.ApiScopes.AddRange(scopes));

        public static IIdentityServerBuilder AddInMemoryApiResources(this IIdentityServerBuilder builder, IEnumerable<ApiResource> resources) =>
            builder.Resources(p => p.ApiResources.AddRange(resources));

        static IIdentityServerBuilder Resources(this IIdentityServerBuilder builder, Action<InMemoryResources> add)
        {
            var descriptor = builder.Services.FirstOrDefault(p => p.ServiceType == typeof(InMemoryResources) && p.ImplementationInstance != null);
            var resources = descriptor?.ImplementationInstance as InMemoryResources ?? new InMemoryResources();
            if (descriptor == null)
            {
                builder.Services.RemoveAll<InMemoryResources>();
                builder.Services.AddSingleton(resources);
            }
            add(resources);
            return builder;
        }

        public static IIdentityServerBuilder AddProfileService<T>(this IIdentityServerBuilder builder) where T : class, IProfileService
        {
            builder.Services.AddTransient<IProfileService, T>();
            return builder;
        }

        public static IIdentityServerBuilder AddResourceOwnerValidator<T>(this IIdentityServerBuilder builder) where T : class, IResourceOwnerPasswordValidator
        {
            builder.Services.AddTransient<IResourceOwnerPasswordValidator, T>();
            return builder;
        }

        public static IIdentityServerBuilder AddExtensionGrantValidator<T>(this IIdentityServerBuilder builder) where T : class, IExtensionGrantValidator
        {
            builder.Services.AddTransient<IExtensionGrantValidator, T>();
            return builder;
        }

        public static IIdentityServerBuilder AddClientStore<T>(this IIdentityServerBuilder builder) where T : class, IClientStore
        {
            builder.Services.AddTransient<IClientStore, T>();
            return builder;
        }

        public static IIdentityServerBuilder AddCorsPolicyService<T>(this IIdentityServerBuilder builder) where T : class, ICorsPolicyService
        {
            builder.Services.AddTransient<ICorsPolicyService, T>();
            return builder;
        }

        /// <summary>
        /// The certificate is taken without checking that it holds a private key, unlike
        /// IdentityServer4, which throws InvalidOperationException for a certificate without one.
        /// </summary>
        public static IIdentityServerBuilder AddSigningCredential(this IIdentityServerBuilder builder, X509Certificate2 certificate)
        {
            builder.Services.AddSingleton(new SigningKeyStore(new X509SecurityKey(certificate)));
            return builder;
        }

        /// <summary>
        /// Signs with an RSA key made at start; when persisted, it is kept as PEM in the file and
        /// read from there on the next start.
        /// </summary>
        public static IIdentityServerBuilder AddDeveloperSigningCredential(this IIdentityServerBuilder builder, bool persistKey = true, string filename = null)
        {
            // The key is kept as PEM in tempkey.pem by default, unlike IdentityServer4 4.x, which
            // writes it as a JSON web key to tempkey.jwk; this stub also offers no choice of
            // signing algorithm and always signs with RS256.
            filename ??= Path.Combine(Directory.GetCurrentDirectory(), "tempkey.pem");
            var rsa = RSA.Create(2048);
            if (persistKey && File.Exists(filename))
            {
                rsa.ImportFromPem(File.ReadAllText(filename));
            }
            else if (persistKey)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
                File.WriteAllText(filename, rsa.ExportRSAPrivateKeyPem());
            }

            var keyId = Base64UrlEncoder.Encode(SHA256.HashData(rsa.ExportParameters(false).Modulus)[..16]);
            builder.Services.AddSingleton(new SigningKeyStore(new RsaSecurityKey(rsa) { KeyId = keyId }));
            return builder;
        }
    }
}
