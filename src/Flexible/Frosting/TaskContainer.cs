using System.Collections.Generic;
using System.Linq;
using Cake.Frosting;
using Flexible.Frosting.Tasks;

namespace Flexible.Frosting
{
    /// <summary>
    /// The tasks made from the feed: "Install {id}.{version}" for every version, and
    /// "Uninstall {id}", "Start {id}" and "Stop {id}" for every package id.
    /// </summary>
    public class TaskContainer : List<IFrostingTask>
    {
        public TaskContainer(IFrostingContext context)
        {
            if (context is not BuildContext buildContext)
                return;

            foreach (var package in buildContext.Packages.OrderBy(p => p.Id).ThenByDescending(p => p.Version))
                Add(new PackageTask($"Install {package}", $"Install {package.Id} version {package.Version}", package.Id, c => c.InstallPackage(package)));

            foreach (var id in buildContext.Packages.Select(p => p.Id).Distinct())
            {
                Add(new PackageTask($"Uninstall {id}", $"Uninstall {id}", id, c => c.UninstallPackage(id)));
                Add(new PackageTask($"Start {id}", $"Start the service of {id}", id, c => c.StartService(id)));
                Add(new PackageTask($"Stop {id}", $"Stop the service of {id}", id, c => c.StopService(id)));
            }
        }
    }
}
