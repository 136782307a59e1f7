using Flex.Audit;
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
    /// The <see cref="MessageQueueHandler"/> class.
    /// </summary>
    /// <seealso cref="MediatR.INotificationHandler{Flex.Hardware.Axis.Messages.MessageQueue}" />
    public class MessageQueueHandler : INotificationHandler<MessageQueue>, IRequestHandler<MessageQueue, string>
    {
        /// <summary>
        /// Applications Session
        /// </summary>        
        private readonly ISession<MessageQueueHandler> _logger;

        /// <summary>
        /// Flex audit.
        /// </summary>
        private readonly IFlexAudit _audit;
        /// <summary>
        /// Managed client; sends are buffered while disconnected.
        /// </summary>
        private readonly IManagedMqttClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageQueueHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="audit">Audit service.</param>
        public MessageQueueHandler(ISession<MessageQueueHandler> logger, IFlexAudit audit, IManagedMqttClient client)
        {
            this._logger = logger;
            // Forces verbose level on the shared injected session.
            this._logger.Level = Level.Verbose;
            // Child audit gives each forwarded message its own correlation id.
            this._audit = audit.CreateChild();
            this._client = client;
        }

        /// <summary>
        /// Handles the specified notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task Handle(MessageQueue notification, CancellationToken cancellationToken)
        {
            using (this._logger.TrackMethod())
            {
                try
                {
                    // Uses the message's ToString for the audit text.
                    var message = $"Sending command to Axis Driver {notification.Message}";
                    this._audit.AddAuditDetail("Audit Text", message, AuditPropertyTypeCode.String);
                    this._logger.LogVerbose(message);

                    // attach the correlation id to the message
                    notification.Message.CorrelationId = this._audit.CorrelationId;

                    // The caller's message object is changed in place and sent as-is; Controller,
                    // IsSystemMessage, Operator and Requested are not used here.
                    await this._client.EnqueueAsync(p => p.SendQueueMessage("axis-system", notification.Message));

                    await this._audit.SaveChangesAsync();
                }
                catch (System.Exception e)
                {
                    // Logged and rethrown; a null Message fails here after the audit detail was
                    // added.
                    this._logger.LogException(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Sent as a request (as the controller store sends it), the message is queued the same
        /// way and its correlation id is the answer.
        /// </summary>
        async Task<string> IRequestHandler<MessageQueue, string>.Handle(MessageQueue request, CancellationToken cancellationToken)
        {
            await this.Handle(request, cancellationToken);
            return request.Message.CorrelationId;
        }
    }
}
