/*
 * Finds which packages and versions a feed offers, either from a local folder or from one of two
 * remote feeds. Url picks the feed's pair of locations, and GetAvailableFlexPackages reads that
 * feed's package index JSON, first building it from the .nupkg files when a local index is
 * missing. GetPackageSetFromJson then flattens the index's packages object into one
 * PackageIdentity per listed version. The static paths are computed from environment variables and
 * special folders when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SemanticVersioning;
using Version = SemanticVersioning.Version;

namespace Flexible.Nuget
{
    public static class NugetPackages
    {
        /// <summary>
        /// Shared documents folder, so the installed files are the same for every user on the
        /// machine.
        /// </summary>
        /// <remarks>
        /// CommonDocuments is empty on Linux, so FLEXIBLE_COMMON_DOCUMENTS, when set, names the
        /// shared documents folder instead (on any platform).
        /// </remarks>
        public static string CommonAppDirectory = Path.Combine(Environment.GetEnvironmentVariable("FLEXIBLE_COMMON_DOCUMENTS") ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Sample Vendor Co.", "Flex");

        /// <summary>
        /// Uses the machine-wide .dotnet/tools folder under CommonApplicationData when it exists,
        /// otherwise a .dotnet/tools folder inside CommonAppDirectory.
        /// </summary>
        public static string ToolPath = Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ".dotnet", "tools"))
            ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ".dotnet", "tools")
            : Path.Combine(CommonAppDirectory, ".dotnet", "tools");

        public static Urls Local = new()
        {
            Source = Path.Combine(CommonAppDirectory, ".nuget", "packages"),
            PackageSource = Path.Combine(CommonAppDirectory, ".nuget", "packages", "sleet.packageindex.json")
        };

        public static Urls S3 = new()
        {
            Source = "https://feed.packages.example/sleet/index.json",
            PackageSource = "https://feed.packages.example/sleet/sleet.packageindex.json"
        };

        public static Urls CloudFront = new()
        {
            Source = "https://cdn.packages.example/sleet/index.json",
            PackageSource = "https://cdn.packages.example/sleet/sleet.packageindex.json"
        };

        /// <summary>
        /// Local takes precedence: Url(true, true) returns Local, and S3 is returned only when both
        /// flags are false.
        /// </summary>
        public static Urls Url(bool cloudFront, bool local)
        {
            if (local)
                return Local;
            if (cloudFront)
                return CloudFront;
            return S3;
        }

        public static IEnumerable<PackageIdentity> GetAvailableFlexPackages(bool cloudFront = false, bool local = false)
        {
            var urls = Url(cloudFront,local);
            if (local)
            {
                // The index is built only when the file is missing; once written it is read back
                // as is, so .nupkg files added later are not listed until it is deleted.
                if (!File.Exists(urls.PackageSource))
                {
                    var alivePackages = Directory.GetFiles(urls.Source, "*.nupkg");
                    var packageIndex = JToken.Parse("{\"packages\":{},\"symbols\":{}}");

                    var packages = packageIndex["packages"];
                    if (packages != null)
                        foreach (var package in alivePackages)
                        {
                            // Regex.Split keeps captured groups, so a full-name match yields empty
                            // strings around the id and version, e.g. Foo.Bar.1.2.3-beta.nupkg
                            // gives Foo.Bar and 1.2.3-beta once empties are dropped; the lazy id
                            // takes the shortest prefix after which the rest still matches as a
                            // version, and a name that does not match stays one element and is
                            // skipped.
                            var packageId = Regex.Split(Path.GetFileName(package), @"^(.*?)\.((?:\.?[0-9]+){3,}(?:[-a-z0-9]+)?)\.nupkg$").Where(p => !string.IsNullOrEmpty(p))
                                .ToArray();
                            if (packageId.Length == 2)
                            {
                                var packageName = packageId.First();
                                if (packages[packageName] is not JArray packageVersions)
                                {
                                    packageVersions = new JArray();
                                    packages[packageName] = packageVersions;
                                }

                                packageVersions.Add(packageId.Last());
                            }
                        }

                    File.WriteAllText(urls.PackageSource, packageIndex.ToString());
                }

                return GetPackageSetFromJson(JObject.Parse(File.ReadAllText(urls.PackageSource))["packages"] as JObject);
            }

            using (var web = new GZipWebClient())
            {
                // Remote indexes are downloaded as a string through the gzip-aware client below;
                // download or JSON errors propagate to the caller.
                return GetPackageSetFromJson(JObject.Parse(web.DownloadString(urls.PackageSource))["packages"] as JObject);
            }
        }

        private static IEnumerable<PackageIdentity> GetPackageSetFromJson(JObject packagesNode)
        {
            var packageSet = new List<PackageIdentity>();
            // Each property value must be an array, and each entry becomes its own
            // PackageIdentity, so an id appears once per version, in index order.
            foreach (var package in packagesNode.Properties())
            {
                var jsonVersions = (JArray)package.Value;
                var packageId = package.Name;

                foreach (var jsonVersion in jsonVersions)
                {
                    var version = new Version(jsonVersion.ToObject<string>(), false);

                    packageSet.Add(new PackageIdentity(packageId, version));
                }
            }

            return packageSet;
        }

        public class Urls
        {
            public string Source { get; set; }
            public string PackageSource { get; set; }
        }

        /// <summary>
        /// Sets AutomaticDecompression on every request so gzip or deflate responses from the feed
        /// are accepted and decoded transparently.
        /// </summary>
        private class GZipWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = (HttpWebRequest)base.GetWebRequest(address);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                return request;
            }
        }
    }
}
