using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Cake.Common;
using Cake.Common.IO;
using Cake.Core;
using Cake.Core.Diagnostics;
using Cake.Core.IO;
using Cake.Core.Packaging;
using Cake.Frosting;
using Flexible.Frosting.Commands;
using Flexible.Nuget;
using Path = System.IO.Path;
using Version = SemanticVersioning.Version;

namespace Flexible.Frosting
{
    /// <summary>
    /// The Flexible tasks' context: the packages in the feed, the packages installed in the shared
    /// application directory, and the install, uninstall, start and stop of one package.
    /// </summary>
    public class BuildContext : FrostingContext
    {
        public readonly DirectoryPath CommonAppDirectory;
        public readonly FlexibleCommands Commands;
        private readonly IPackageInstaller _installer;

        public BuildContext(ICakeContext context, FlexibleCommands commands, IPackageInstaller installer) : base(context)
        {
            Commands = commands;
            _installer = installer;
            CommonAppDirectory = context.Directory(NugetPackages.CommonAppDirectory);
            Initialize();
        }

        /// <summary>
        /// Every id and version in the feed; pre-release versions are left out while HidePrerelease
        /// is set.
        /// </summary>
        public IEnumerable<PackageIdentity> Packages { get; private set; }

        /// <summary>
        /// The packages unpacked in the application directory, one "{id}.{version}" folder each.
        /// </summary>
        public IEnumerable<PackageIdentity> InstalledTools { get; private set; }

        /// <summary>
        /// Rereads the feed and the application directory.
        /// </summary>
        public void Initialize()
        {
            Packages = NugetPackages.GetAvailableFlexPackages(Commands.S3, Commands.Local)
                                    .Where(p => Commands.HidePrerelease != true || !p.Version.IsPreRelease)
                                    .ToList();

            var installed = new List<PackageIdentity>();
            if (Directory.Exists(CommonAppDirectory.FullPath))
                foreach (var folder in Directory.GetDirectories(CommonAppDirectory.FullPath))
                {
                    // Same split as the local index: "Flex.Api.1.2.3" gives "Flex.Api" and "1.2.3".
                    var match = Regex.Match(Path.GetFileName(folder), @"^(.*?)\.((?:\.?[0-9]+){3,}(?:[-a-z0-9]+)?)$");
                    if (match.Success)
                        installed.Add(new PackageIdentity(match.Groups[1].Value, new Version(match.Groups[2].Value, true)));
                }
            InstalledTools = installed;
        }

        /// <summary>
        /// The service that a package installs: "PrilaRio." and the package id, as the Identity and
        /// Reports hosts name theirs (PrilaRio.Flex.Identity, PrilaRio.Flex.Reports).
        /// </summary>
        public string GetServiceName(string packageId) => $"PrilaRio.{packageId}";

        /// <summary>
        /// Unpacks the package from the feed into "{CommonAppDirectory}/{id}.{version}", after
        /// removing the other installed versions of the same id.
        /// </summary>
        public void InstallPackage(PackageIdentity package)
        {
            UninstallPackage(package.Id);
            this.Log.Information("Installing {0} version {1}", package.Id, package.Version);
            // In local mode the feed folder comes from the NuGet_Source setting.
            var source = Commands.Local ? string.Empty : NugetPackages.Url(Commands.S3, Commands.Local).Source;
            _installer.Install(new PackageReference($"nuget:{source}?package={package.Id}&version={package.Version}&prerelease"), PackageType.Tool, CommonAppDirectory);
            Initialize();
            var installed = InstalledTools.FirstOrDefault(p => string.Equals(p.Id, package.Id, StringComparison.OrdinalIgnoreCase) && p.Version == package.Version);
            if (installed == null)
                throw new CakeException($"Package {package} was not found in the feed.");
            this.Log.Information("Installed into {0}", InstalledToolsFolder(installed));
        }

        /// <summary>
        /// Deletes every installed version of the package id.
        /// </summary>
        public void UninstallPackage(string packageId)
        {
            foreach (var installed in InstalledTools.Where(p => string.Equals(p.Id, packageId, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                this.Log.Information("Removing {0}", installed);
                this.DeleteDirectory(InstalledToolsFolder(installed), new DeleteDirectorySettings { Recursive = true, Force = true });
            }
            Initialize();
        }

        public void StartService(string packageId) => ControlService("start", packageId);

        public void StopService(string packageId) => ControlService("stop", packageId);

        /// <summary>
        /// Starts or stops the package's service through the service manager: systemctl on Linux,
        /// sc on Windows. A missing service or service manager fails the task with an error.
        /// </summary>
        private void ControlService(string action, string packageId)
        {
            var serviceName = GetServiceName(packageId);
            var tool = this.Environment.Platform.IsUnix() ? "systemctl" : "sc.exe";
            this.Log.Information("{0} {1} {2}", tool, action, serviceName);
            int exitCode;
            try
            {
                exitCode = this.StartProcess(tool, new ProcessSettings { Arguments = $"{action} \"{serviceName}\"" });
            }
            catch (Exception ex)
            {
                throw new CakeException($"Could not {action} service {serviceName}: {ex.Message}");
            }
            if (exitCode != 0)
                throw new CakeException($"Could not {action} service {serviceName} ({tool} exit code {exitCode}).");
        }

        private DirectoryPath InstalledToolsFolder(PackageIdentity package) => CommonAppDirectory.Combine(package.ToString());
    }
}
