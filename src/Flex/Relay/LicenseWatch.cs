/*
 * Hosted service that publishes a LicenseMessage through MediatR once at startup and again on each
 * change to a .dat file in a license folder under the common application data folder. Before each
 * republish on a change, it clears the license service. StopAsync disposes the watcher, which ends
 * the change events.
 */
using Flex.Common.Services.Abstractions;
using MediatR;
using Microsoft.Extensions.Hosting;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Flex.Relay
{
    public class LicenseWatch : IHostedService
    {
        private readonly IMediator _mediator;
        private readonly ILicenseService _license;
        private FileSystemWatcher _fileWatch;


        public LicenseWatch(IMediator mediator, ILicenseService license)
        {
            _mediator = mediator;
            _license = license;
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The returned task is not awaited, so StartAsync finishes without waiting for the
            // notification handlers.
            _mediator.Publish(new Messages.LicenseMessage(), cancellationToken);

            _fileWatch = new FileSystemWatcher(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Northwind Controls LLC\DRARAVANFusion\License"));
            // Clear runs before Publish so handlers read license data again rather than a cached
            // copy. The token captured here is the startup token, which is reused for every later
            // publish.
            _fileWatch.Changed += delegate (object s, FileSystemEventArgs e) { _license.Clear(); _mediator.Publish(new Messages.LicenseMessage(), cancellationToken); };
            _fileWatch.Filter = "*.dat";
            _fileWatch.IncludeSubdirectories = false;
            _fileWatch.EnableRaisingEvents = true;

            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken cancellationToken)
        {
            // The null-conditional call lets StopAsync run even if StartAsync never created a
            // watcher.
            _fileWatch?.Dispose();
            _fileWatch = null;
            return Task.CompletedTask;
        }
    }
}
