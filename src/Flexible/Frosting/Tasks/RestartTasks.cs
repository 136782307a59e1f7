/*
 * Restarts services by stopping and then starting them through BuildContext. One task covers every
 * distinct installed package id, and the other covers the identity product alone. The all-services
 * task catches CakeException for each package, logs it and moves on to the next.
 */
using System.Collections.Generic;
using System.Linq;
using Cake.Core;
using Cake.Core.Diagnostics;
using Cake.Frosting;

namespace Flexible.Frosting.Tasks
{
    /// <summary>
    /// Stops and starts the service of every installed package; a service that fails is reported
    /// and the others still restart.
    /// </summary>
    [TaskName("Restart All Services")]
    public sealed class RestartAllServicesTask : FrostingTask<BuildContext>
    {
        public override void Run(BuildContext context)
        {
            var failed = new List<string>();
            // Distinct makes sure a package id listed twice is restarted only once.
            foreach (var id in context.InstalledTools.Select(p => p.Id).Distinct().ToList())
            {
                try
                {
                    context.StopService(id);
                    context.StartService(id);
                }
                catch (CakeException ex)
                {
                    context.Log.Error(ex.Message);
                    failed.Add(id);
                }
            }
            // Throws one exception that names every failed id, so the task still fails after the
            // other services have restarted.
            if (failed.Any())
                throw new CakeException($"Restart failed for {string.Join(", ", failed)}.");
        }
    }

    [TaskName("Restart Identity Service")]
    public sealed class RestartIdentityServiceTask : FrostingTask<BuildContext>
    {
        public override void Run(BuildContext context)
        {
            // Takes the id from FlexIdentityTask, so both tasks always name the same package.
            var packageId = new FlexIdentityTask().PackageId;
            context.StopService(packageId);
            context.StartService(packageId);
        }
    }
}
