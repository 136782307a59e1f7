// Stand-in for Sustainsys.Saml2.AspNetCore2 (not served): the options Flex Identity sets; the scheme registers and signs no one in.
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Sustainsys.Saml2.Metadata;
using Sustainsys.Saml2.Saml2P;

namespace Sustainsys.Saml2.Metadata
{
    public class EntityId
    {
        public EntityId(string id) => Id = id;

        public string Id { get; set; }
    }
}

namespace Sustainsys.Saml2.Saml2P
{
    public enum NameIdFormat
    {
        NotConfigured,
        Unspecified,
        EmailAddress,
        Persistent,
        Transient
    }

    public class Saml2NameIdPolicy
    {
        public Saml2NameIdPolicy(bool? allowCreate, NameIdFormat format)
        {
            AllowCreate = allowCreate;
            Format = format;
        }

        public bool? AllowCreate { get; }
        public NameIdFormat Format { get; }
    }
}

namespace Sustainsys.Saml2
{
    public class SPOptions
    {
        public EntityId EntityId { get; set; }
        public Saml2NameIdPolicy NameIdPolicy { get; set; }
        public Uri ReturnUrl { get; set; }
        public List<X509Certificate2> ServiceCertificates { get; } = new();
    }

    public class IdentityProvider
    {
        public IdentityProvider(EntityId entityId, SPOptions spOptions)
        {
            EntityId = entityId;
            SPOptions = spOptions;
        }

        public EntityId EntityId { get; }
        public SPOptions SPOptions { get; }
        public string MetadataLocation { get; set; }
        /// <summary>
        /// This stub only stores the flag, while in the library setting it loads the provider's
        /// metadata from MetadataLocation.
        /// </summary>
        public bool LoadMetadata { get; set; }
        public bool AllowUnsolicitedAuthnResponse { get; set; }
    }
}

namespace Sustainsys.Saml2.AspNetCore2
{
    public class Saml2Options : RemoteAuthenticationOptions
    {
        public Saml2Options() => CallbackPath = "/Saml2/Acs";

        public string SignOutScheme { get; set; }
        public SPOptions SPOptions { get; } = new();
        public List<IdentityProvider> IdentityProviders { get; } = new();
    }

    /// <summary>Answers a challenge with 501: no SAML2 identity provider is reached from here.</summary>
    public class Saml2Handler : RemoteAuthenticationHandler<Saml2Options>
    {
        public Saml2Handler(IOptionsMonitor<Saml2Options> options, ILoggerFactory logger, UrlEncoder encoder) : base(options, logger, encoder) { }

        protected override Task<HandleRequestResult> HandleRemoteAuthenticateAsync() =>
            Task.FromResult(HandleRequestResult.Fail("SAML2 sign-in is not available in this build."));

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            // A challenge only sets status 501 in this stub, while the library's handler sends the
            // browser on to the identity provider to sign in.
            Response.StatusCode = 501;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class Saml2AuthExtensions
    {
        public static AuthenticationBuilder AddSaml2(this AuthenticationBuilder builder, string scheme, string displayName, Action<Sustainsys.Saml2.AspNetCore2.Saml2Options> configureOptions) =>
            builder.AddRemoteScheme<Sustainsys.Saml2.AspNetCore2.Saml2Options, Sustainsys.Saml2.AspNetCore2.Saml2Handler>(scheme, displayName, configureOptions);
    }
}
