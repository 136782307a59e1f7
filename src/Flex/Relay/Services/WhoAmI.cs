/*
 * Resolves which site driver row describes the current machine and copies its key, name,
 * description and enabled flag. It does this once, in the constructor, using a context that is
 * disposed right after. If no row matches, the properties keep their defaults: an empty Guid, null
 * strings and false.
 */
using Flex.EntityFrameworkCore;
using Flex.Relay.Services.Abstractions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Flex.Relay.Services
{
    internal class WhoAmI : Services.Abstractions.IWhoAmI
    {
        public WhoAmI(IDbContextFactory<DraravanFusionModel> factory)
        {
            using (var context = factory.CreateDbContext())
                this.Initialize(context);
        }

        public Guid UniqueKey { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public bool Enabled { get; private set; }

        private void Initialize(DraravanFusionModel context)
        {
            string domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string hostname = Dns.GetHostName();
            // For host relay1 in domain corp.local this gives relay1.corp.local; an empty domain
            // name leaves a trailing dot, relay1.
            string fqdn = hostname + "." + domainName;

            foreach (var sd in context.SiteDrivers.ToList())
            {
                // The full name is compared only for rows marked IsFQDN, while the bare hostname
                // is compared for every row. Both comparisons ignore case, and the first matching
                // row in query order wins.
                if ((sd.IsFQDN && string.Equals(sd.SiteLocation, fqdn, StringComparison.OrdinalIgnoreCase))
                    || string.Equals(sd.SiteLocation, hostname, StringComparison.OrdinalIgnoreCase))
                {
                    this.UniqueKey = sd.UniqueKey;
                    this.Name = sd.SiteName;
                    this.Description = sd.SiteDescription;
                    this.Enabled = sd.SiteEnabled;

                    return;
                }
            }
        }
    }
}
