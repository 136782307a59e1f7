/*
 * Runs one Flex product package through option-driven stop, uninstall, install and start steps,
 * using the installed tools and feed packages held by BuildContext. Each sealed subclass only
 * supplies a package id and a task name, and DefaultTask depends on all eight. A local installed
 * record is updated as the steps run, so later steps act on the state that earlier ones left.
 */
using System;
using System.Linq;
using Cake.Core.Diagnostics;
using Cake.Frosting;
using Flexible.Frosting.Abstractions;

namespace Flexible.Frosting.Tasks
{
    /// <summary>
    /// One Flex product. Runs what the options ask for, in this order: --Stop, --uninstall/--remove,
    /// --install/--up (only when the feed has a newer version than the installed one), --start.
    /// With none of them it reports the installed and the newest version.
    /// </summary>
    public abstract class FlexProductTask : FrostingTask<BuildContext>, IPackageIdentity
    {
        public abstract string PackageId { get; }

        public override void Run(BuildContext context)
        {
            var commands = context.Commands;
            // Ids are compared ignoring case, so a lowercase installed id still matches this
            // product.
            var installed = context.InstalledTools.FirstOrDefault(p => string.Equals(p.Id, PackageId, StringComparison.OrdinalIgnoreCase));
            // Null when the feed has no package with this id.
            var latest = context.Packages.Where(p => string.Equals(p.Id, PackageId, StringComparison.OrdinalIgnoreCase))
                                .OrderByDescending(p => p.Version)
                                .FirstOrDefault();

            // Skipped when nothing is installed, since there is then no service to stop.
            if (commands.Stop && installed != null)
                context.StopService(PackageId);

            if (commands.Uninstall || commands.Remove)
            {
                context.UninstallPackage(PackageId);
                // Cleared so the install step treats the product as absent and reinstalls the
                // newest version even when it equals the removed one.
                installed = null;
            }

            if (commands.Install || commands.Up)
            {
                // Installs only when something is newer. For example, installed 2.0 with newest
                // 2.1 installs 2.1, while installed 2.1 with newest 2.1 only logs that it is up to
                // date.
                if (latest == null)
                    context.Log.Warning("{0} is not in the feed.", PackageId);
                else if (installed == null || latest.Version > installed.Version)
                {
                    context.InstallPackage(latest);
                    // Recorded so the start step below runs for a freshly installed product.
                    installed = latest;
                }
                else
                    context.Log.Information("{0} already up to date [{1}].", PackageId, installed.Version);
            }

            // After an uninstall with no install, installed is null and start is skipped.
            if (commands.Start && installed != null)
                context.StartService(PackageId);

            // Reached only when no action option is set, and prints "none" for a side that is
            // missing.
            if (!(commands.Stop || commands.Uninstall || commands.Remove || commands.Install || commands.Up || commands.Start))
                context.Log.Information("{0}: installed [{1}], newest [{2}]", PackageId, installed?.Version.ToString() ?? "none", latest?.Version.ToString() ?? "none");
        }
    }

    [TaskName("Flex API")]
    public sealed class FlexApiTask : FlexProductTask
    {
        public override string PackageId => "Flex.Api";
    }

    [TaskName("Flex Companion")]
    public sealed class FlexCompanionTask : FlexProductTask
    {
        public override string PackageId => "Flex.Companion";
    }

    [TaskName("Flex Identity")]
    public sealed class FlexIdentityTask : FlexProductTask
    {
        public override string PackageId => "Flex.Identity";
    }

    [TaskName("Flex Reports")]
    public sealed class FlexReportsTask : FlexProductTask
    {
        public override string PackageId => "Flex.Reports";
    }

    [TaskName("Flex Built In Reports")]
    public sealed class FlexBuiltInReportsTask : FlexProductTask
    {
        public override string PackageId => "Flex.Reports.BuiltIn";
    }

    [TaskName("Flex Tac")]
    public sealed class FlexTacTask : FlexProductTask
    {
        public override string PackageId => "Flex.Tac";
    }

    [TaskName("Flex MQTT")]
    public sealed class FlexMqttTask : FlexProductTask
    {
        public override string PackageId => "Flex.Mqtt";
    }

    [TaskName("Flex Relay")]
    public sealed class FlexRelayTask : FlexProductTask
    {
        public override string PackageId => "Flex.Relay";
    }
}
