using Flex.API.Messages;
using Flex.Audit;
using Flex.Hardware.Axis.Commands;
using Flex.Relay;
using Gurock.SmartInspect;
using MediatR;
using MQTTnet.Extensions.ManagedClient;
using System;
using System.Threading;
using System.Threading.Tasks;
using Flex.Mqtt;
using DownloadCredentials = Flex.API.Messages.DownloadCredentials;

namespace Flex.Hardware.Axis.Handlers
{
    /// <summary>
    /// The <see cref="DownloadCredentialsHandler"/> class.
    /// </summary>
    /// <seealso cref="MediatR.INotificationHandler{Flex.API.Messages.DownloadCredentials}" />
    public class DownloadCredentialsHandler : INotificationHandler<DownloadCredentials>
    {
        /// <summary>
        /// Applications Session
        /// </summary>        
        private readonly ISession<DownloadCredentialsHandler> _logger;

        /// <summary>
        /// Flex audit.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Managed client; sends are buffered while disconnected.
        /// </summary>
        private readonly IManagedMqttClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadCredentialsHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="audit">Audit service.</param>
        public DownloadCredentialsHandler(ISession<DownloadCredentialsHandler> logger, IFlexAudit audit, IManagedMqttClient client)
        {
            this._logger = logger;
            // Forces verbose level on the shared injected session.
            this._logger.Level = Level.Verbose;
            // Child audit gives this download request its own correlation id.
            this._audit = audit.CreateChild();
            this._client = client;
        }

        /// <summary>
        /// Handles the specified notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task Handle(DownloadCredentials notification, CancellationToken cancellationToken)
        {
            using (this._logger.TrackMethod())
            {
                try
                {
                    // Qualified with Commands because the notification type has the same name; the
                    // command carries no credential list, only the routing fields.
                    var downloadRequest = new Commands.DownloadCredentials
                    {
                        // indicate this is a controller wide message by setting the tag/station to basic values.
                        Tag = 0,
                        Station = 0,

                        // attach the correlation id to the message
                        CorrelationId = this._audit.CorrelationId
                    };

                    // Queued on the driver's system topic; completion means only that the message
                    // was enqueued.
                    await this._client.EnqueueAsync(p => p.SendQueueMessage("axis-system", downloadRequest));

                    // Saved after queueing; no audit text is added for this request.
                    await this._audit.SaveChangesAsync();
                }
                catch (System.Exception e)
                {
                    // Logged and rethrown so the publisher sees the failure.
                    this._logger.LogException(e);
                    throw;
                }
            }
        }
    }
}
