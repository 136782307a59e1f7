using System;
using System.Threading.Tasks;
using Flex.Common.License;
using Flex.Common.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Flex.Authorization.DynamicAuthority
{
    /// <summary>
    /// Implementation of <see cref="IDynamicAuthorityResolver"/> that can be used
    /// to dynamically change the Authority URL based on the tunnel setting in the license and the
    /// host parts of the HTTP request.
    /// </summary>
    internal class ResolveAuthorityService : IDynamicAuthorityResolver
    {
        private readonly IConfiguration _configuration;
        private readonly ILicenseService _licenseService;

        public ResolveAuthorityService(IConfiguration configuration,
                                       ILicenseService licenseService)
        {
            _configuration = configuration;
            _licenseService = licenseService;
        }

        public TimeSpan ExpirationOfConfiguration => TimeSpan.FromHours(1);

        /// <summary>
        /// Falls back to "authority:url" unless a license exists, it has a tunnel host, and the
        /// request Host equals that host, ignoring case. HostString includes any port, so
        /// "tunnel.example:8443" matches only a TunnelHost written with that port. The null check
        /// below applies only when httpContext is null. An empty Host header is compared as "" and
        /// falls through to the default.
        /// </summary>
        public Task<string> ResolveAuthority(HttpContext httpContext)
        {
            // get the default authority from the appsettings
            var requestedAuthority = _configuration.GetValue<string>("authority:url");

            // get license
            DRARAVANFusion license = _licenseService.GetLicense<DRARAVANFusion>();

            // if there is no license return the default authority
            if (license == null) { return Task.FromResult(requestedAuthority); }

            // if tunnel is not enabled return the default authority
            if (string.IsNullOrEmpty(license.Tunnel.TunnelHost)) { return Task.FromResult(requestedAuthority); }

            // get host name
            var incomingHost = httpContext?.Request.Host;

            // if there is no host return the default authority
            if (incomingHost == null) { return Task.FromResult(requestedAuthority); }

            // if the host of the current http request is the same as the tunnel host, then this request is made through the reverse tunnel.
            if (string.Equals(incomingHost.ToString(), license.Tunnel.TunnelHost, StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(license.Tunnel.TunnelUrl + "/identity");
            }

            // otherwise, return default authority
            return Task.FromResult(requestedAuthority);
        }
    }
}
