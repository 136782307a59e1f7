// Stand-in for Microsoft.AspNetCore.Authentication.WsFederation (served only for ASP.NET Core 2): the options Flex Identity binds; the scheme registers and signs no one in.
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.WsFederation;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Microsoft.AspNetCore.Authentication.WsFederation
{
    public class WsFederationOptions : RemoteAuthenticationOptions
    {
        public WsFederationOptions() => CallbackPath = "/signin-wsfed";

        public string MetadataAddress { get; set; }
        public string Wtrealm { get; set; }
    }

    /// <summary>Answers a challenge with 501: no WS-Federation provider is reached from here.</summary>
    public class WsFederationHandler : RemoteAuthenticationHandler<WsFederationOptions>
    {
        public WsFederationHandler(IOptionsMonitor<WsFederationOptions> options, ILoggerFactory logger, UrlEncoder encoder) : base(options, logger, encoder) { }

        protected override Task<HandleRequestResult> HandleRemoteAuthenticateAsync() =>
            Task.FromResult(HandleRequestResult.Fail("WS-Federation sign-in is not available in this build."));

        protected override Task HandleChallengeAsync(AuthenticationProperties properties)
        {
            // Microsoft's handler redirects a challenge to the provider's sign-in page found
            // through the metadata; this one reads no metadata and only sets the status.
            Response.StatusCode = 501;
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class WsFederationExtensions
    {
        public static AuthenticationBuilder AddWsFederation(this AuthenticationBuilder builder, string authenticationScheme, string displayName, Action<WsFederationOptions> configureOptions) =>
            builder.AddRemoteScheme<WsFederationOptions, WsFederationHandler>(authenticationScheme, displayName, configureOptions);
    }
}
