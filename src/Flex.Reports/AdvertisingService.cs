/*
 * Announces this server over multicast DNS as an HTTP service, once for each distinct port found
 * in the "urls" setting. The announcement lasts as long as this hosted service runs. The
 * constructor parses the ports once and builds one service profile per port. StartAsync advertises
 * that fixed list and StopAsync withdraws the same list.
 */
namespace Flex
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Makaretu.Dns;

    using Microsoft.AspNetCore.Server.HttpSys;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.Hosting;

    public class AdvertisingService : IHostedService
    {
        private readonly ServiceDiscovery _serviceDiscovery;

        private readonly IReadOnlyCollection<ServiceProfile> _serviceProfiles;

        public AdvertisingService(IConfiguration configuration)
        {
            _serviceDiscovery = new ServiceDiscovery();

            List<ushort> ports = new List<ushort>();
            // Without a "urls" setting there is no port to announce.
            string[] prefixes = configuration["urls"]?.Split(';') ?? Array.Empty<string>();

            foreach (string prefix in prefixes)
            {
                UrlPrefix urlPrefix = UrlPrefix.Create(prefix);

                if (ushort.TryParse(urlPrefix.Port, out ushort port) && !ports.Contains(port))
                {
                    ports.Add(port);
                }
            }

            _serviceProfiles = ports.Select(p =>
            {
                // Every profile has the same instance name and service type and differs only by
                // port; each also gets the "reports" subtype.
                ServiceProfile profile = new ServiceProfile("Flex Reports", "_http._tcp", p);
                profile.Subtypes.Add("reports");

                return profile;
            }).ToList().AsReadOnly();
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            foreach (ServiceProfile profile in _serviceProfiles)
            {
                _serviceDiscovery.Advertise(profile);
            }

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            foreach (ServiceProfile profile in _serviceProfiles)
            {
                _serviceDiscovery.Unadvertise(profile);
            }

            return Task.CompletedTask;
        }
    }
}
