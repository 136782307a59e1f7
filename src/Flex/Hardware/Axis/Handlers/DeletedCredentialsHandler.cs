using Flex.API.Messages;
using Flex.Audit;
using Flex.Hardware.Axis.Commands;
using Flex.Relay;
using Gurock.SmartInspect;
using MediatR;
using MQTTnet.Extensions.ManagedClient;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Flex.Mqtt;

namespace Flex.Hardware.Axis.Handlers
{
    /// <summary>
    /// The <see cref="DeletedCredentialsHandler"/> class.
    /// </summary>
    /// <seealso cref="MediatR.INotificationHandler{Flex.API.Messages.DeleteCredentials}" />
    public class DeletedCredentialsHandler : INotificationHandler<DeleteCredentials>
    {
        /// <summary>
        /// Applications Session
        /// </summary>        
        private readonly ISession<DeletedCredentialsHandler> _logger;

        /// <summary>
        /// Flex audit.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Managed client; messages are buffered until the broker connection is up.
        /// </summary>
        private readonly IManagedMqttClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeletedCredentialsHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="audit">Audit service.</param>
        public DeletedCredentialsHandler(ISession<DeletedCredentialsHandler> logger, IFlexAudit audit, IManagedMqttClient client)
        {
            this._logger = logger;
            // Forces verbose level on the injected session for all its users.
            this._logger.Level = Level.Verbose;
            // Child audit gives this removal its own correlation id.
            this._audit = audit.CreateChild();
            this._client = client;
        }

        /// <summary>
        /// Handles the specified notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task Handle(DeleteCredentials notification, CancellationToken cancellationToken)
        {
            using (this._logger.TrackMethod())
            {
                try
                {
                    // One message carries every keycard id; an empty credential list still sends a
                    // message with an empty array.
                    var removeRequest = new RemoveCredentials
                    {
                        KeycardIds = notification.Credentials.Select(p => p.KeyCardID).ToArray(),

                        // indicate this is a controller wide message by setting the tag/station to basic values.
                        Tag = 0,
                        Station = 0,

                        // attach the correlation id to the message
                        CorrelationId = this._audit.CorrelationId
                    };

                    // Queued on the driver's system topic; no acknowledgement is awaited.
                    await this._client.EnqueueAsync(p => p.SendQueueMessage("axis-system", removeRequest));

                    // Saved after queueing, so an enqueue failure leaves no audit record; unlike
                    // the controller handlers, no audit text is added.
                    await this._audit.SaveChangesAsync();
                }
                catch (System.Exception e)
                {
                    // Logged and rethrown so the caller sees the failure.
                    this._logger.LogException(e);
                    throw;
                }
            }
        }
    }
}
