/*
 * Re-runs the report schema scripts whenever the schema options change to a new Version. The
 * constructor registers a change callback that loads the scripts from the Dust folder under the
 * reports directory and executes them against the configured connection string. Any failure is
 * logged. Start and stop do nothing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Hosting;
using Gurock.SmartInspect;
using Flex.Common.Services.Abstractions;
using Flex.Reports.Options;
using Flex.EntityFrameworkCore.Utils;
using Flex.Common.DUST;

namespace Flex.Reports
{
	// https://github.com/DevExpress-Examples/XtraReports_how-to-adjust-queries-per-operator-is-online-mode-e4173
	public class SchemaMonitorService : IHostedService
	{
		public SchemaMonitorService(IOptionsMonitor<SchemaOptions> options, ISession<SchemaMonitorService> logger, IDirectoryService directoryService)
		{
			var lastOptions = options.CurrentValue;
			if (options != null) {
				options.OnChange(p => {
					// Reloads that keep the same Version are ignored. lastOptions is updated
					// before the scripts run, so a failed run is not retried until the Version
					// changes again.
					if (lastOptions.Version == p.Version) {
						return;
					}

					lastOptions = p;
					try {
						var schemaDirectory = System.IO.Path.Combine(directoryService.ReportsDirectory, "Dust");
						var dust = new Dust { ConnectionString = ConnectionString.Get };
						dust.LoadFromDirectory(schemaDirectory);
						dust.Execute();
					}
					catch (Exception e) {
						logger.LogException(e);
					}
				});
			}
		}

		public Task StartAsync(CancellationToken cancellationToken) {
			return Task.CompletedTask;
		}

		public Task StopAsync(CancellationToken cancellationToken) {
			return Task.CompletedTask;
		}
	}
}
