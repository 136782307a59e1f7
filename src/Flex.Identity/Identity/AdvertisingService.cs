/*
 * Announces the identity service on the local network through multicast DNS service discovery
 * while the host runs. The constructor reads the semicolon-separated "urls" setting, collects each
 * distinct port and builds one _http._tcp profile with the subtype identity per port. StartAsync
 * advertises those profiles and StopAsync withdraws the same set, and both return at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Makaretu.Dns;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Flex.Identity
{
	public class AdvertisingService : IHostedService
    {
        private readonly ServiceDiscovery _serviceDiscovery;
        private readonly IReadOnlyCollection<ServiceProfile> _serviceProfiles;

        public AdvertisingService(IConfiguration configuration)
        {
            _serviceDiscovery = new ServiceDiscovery();

            var ports = new List<ushort>();

			// Each distinct port among the "urls" entries is advertised once. Entries whose port
			// does not parse as a ushort are skipped. Without a "urls" value there is no port to
			// announce.
			string[] listenUrls = configuration["urls"]?.Split(';') ?? Array.Empty<string>();
			foreach (string url in listenUrls)
			{
				Microsoft.AspNetCore.Server.HttpSys.UrlPrefix urlPrefix = Microsoft.AspNetCore.Server.HttpSys.UrlPrefix.Create(url);
				if (ushort.TryParse(urlPrefix.Port, out ushort port) && !ports.Contains(port))
				{
                    ports.Add(port);
				}
			}

            // An empty port list gives no profiles, so starting and stopping then announce
            // nothing.
            _serviceProfiles = ports.Select(p =>
            {
                // Every profile shares the instance name "Flex Identity" and differs only by port.
                var profile = new ServiceProfile("Flex Identity", "_http._tcp", p);
                profile.Subtypes.Add("identity");
                return profile;
            }).ToList().AsReadOnly();


        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            foreach (var svcProfile in _serviceProfiles)
            {
                _serviceDiscovery.Advertise(svcProfile);
            }

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            foreach (var svcProfile in _serviceProfiles)
            {
                _serviceDiscovery.Unadvertise(svcProfile);
            }

            return Task.CompletedTask;
        }
    }
}
