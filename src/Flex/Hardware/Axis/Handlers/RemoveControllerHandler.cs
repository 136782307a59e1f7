using Flex.Audit;
using Flex.Hardware.Axis.Commands;
using Flex.Hardware.Axis.Messages;
using Flex.Relay;
using Gurock.SmartInspect;
using MediatR;
using MQTTnet.Extensions.ManagedClient;
using System.Threading;
using System.Threading.Tasks;
using Flex.Mqtt;

namespace Flex.Hardware.Axis.Handlers
{
    /// <summary>
    /// The <see cref="RemoveControllerHandler"/> class.
    /// </summary>
    /// <seealso cref="MediatR.INotificationHandler{Flex.Hardware.Axis.Messages.RemoveController}" />
    public class RemoveControllerHandler : INotificationHandler<RemoveController>
    {
        /// <summary>
        /// Applications Session
        /// </summary>        
        private readonly ISession<AddControllerHandler> _logger;

        /// <summary>
        /// Flex audit.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Managed client; sends are buffered while disconnected.
        /// </summary>
        private readonly IManagedMqttClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveControllerHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="audit">Audit service.</param>
        public RemoveControllerHandler(ISession<AddControllerHandler> logger, IFlexAudit audit, IManagedMqttClient client)
        {
            // The session is typed for AddControllerHandler, so its log entries carry that
            // handler's name.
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
        public async Task Handle(RemoveController notification, CancellationToken cancellationToken)
        {
            using (this._logger.TrackMethod())
            {
                try
                {
                    var message = $"Removing Axis controller {notification.Controller}";
                    this._audit.AddAuditDetail("Audit Text", message, AuditPropertyTypeCode.String);
                    this._logger.LogVerbose(message);

                    // Only the controller key is needed to remove it; tag and station zero mark a
                    // controller-wide message.
                    var addRequest = new RemovePanel
                    {
                        UniqueKey = notification.Controller,

                        // indicate this is a controller wide message by setting the tag/station to basic values.
                        Tag = 0,
                        Station = 0,

                        // attach the correlation id to the message
                        CorrelationId = this._audit.CorrelationId
                    };

                    // Queued on the driver's system topic without waiting for the controller.
                    await this._client.EnqueueAsync(p => p.SendQueueMessage("axis-system", addRequest));

                    // Saved after queueing, so a failed enqueue leaves no audit record.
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
