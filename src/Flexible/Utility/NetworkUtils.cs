/*
 * Two independent network helpers: a quick reachability check by ping, and a matcher that tests a
 * hostname against a list of DNS names that may contain leading *. wildcards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Flexible.Utility
{
    public class NetworkUtils
    {
        /// <summary>
        /// Pings a public host with a 500 ms timeout; any exception counts as no access, as does a
        /// null reply or any status other than Success.
        /// </summary>
        public static bool HasInternetAccess()
        {
            try
            {
                using var ping = new Ping();
                var reply = ping.Send("google.com", 500);
                return reply?.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsDomainOrWildcardMatch(IEnumerable<string> dnsNames, string hostname, bool matchWildcardsToRootDomain = false)
        {
            var isMatch = false;
            //TEST : Does the dnsName match the pattern?
            if (!string.IsNullOrEmpty(hostname))
            {
                // Exact match comes first, using the default case-sensitive string comparison; a
                // null or empty hostname is never matched.
                if (dnsNames.Contains(hostname))
                {
                    isMatch = true;
                }
                else
                {
                    foreach (var domainName in dnsNames.Where(d => d.StartsWith("*.")))
                    {
                        if (string.Equals(domainName, hostname, StringComparison.OrdinalIgnoreCase))
                        {
                            //TEST : The whole domain name exactly matches the wildcard domain
                            isMatch = true;
                        }
                        else
                        {
                            // Replace removes every "*." so "*.example.com" gives the root
                            // "example.com"; the root itself matches only when
                            // matchWildcardsToRootDomain is set.
                            var rootDomain = domainName.Replace("*.", "");
                            if (string.Equals(rootDomain, hostname, StringComparison.OrdinalIgnoreCase) && matchWildcardsToRootDomain)
                            {
                                //TEST : The root domain exactly matches the root name
                                isMatch = true;
                            }
                            else if (hostname.EndsWith($".{rootDomain}"))
                            {
                                // A wildcard covers exactly one extra label: with root example.com
                                // (one dot), api.example.com has two dots and matches, while
                                // a.b.example.com has three and does not.
                                var dots = hostname.Count(p => p == '.');
                                if (dots == rootDomain.Count(p => p == '.') + 1)
                                {
                                    isMatch = true;
                                }
                            }
                        }

                        if (isMatch)
                            return isMatch;
                    }
                }
            }

            return isMatch;
        }
    }
}
