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
    /// The <see cref="AddControllerHandler"/> class.
    /// </summary>
    /// <seealso cref="MediatR.INotificationHandler{Flex.Hardware.Axis.Messages.AddController}" />
    public class AddControllerHandler : INotificationHandler<AddController>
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
        /// Managed client, so enqueued messages are buffered and sent when the connection is
        /// available.
        /// </summary>
        private readonly IManagedMqttClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="AddControllerHandler" /> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="audit">Audit service.</param>
        public AddControllerHandler(ISession<AddControllerHandler> logger, IFlexAudit audit, IManagedMqttClient client)
        {
            this._logger = logger;
            // Forces verbose level on the injected session, which affects every user of that same
            // session instance.
            this._logger.Level = Level.Verbose;
            // A child audit is created so this request gets its own correlation id and audit
            // details.
            this._audit = audit.CreateChild();
            this._client = client;
        }

        /// <summary>
        /// Handles the specified notification.
        /// </summary>
        /// <param name="notification">The notification.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        public async Task Handle(AddController notification, CancellationToken cancellationToken)
        {
            using (this._logger.TrackMethod())
            {
                try
                {
                    // The same text goes to the audit record and the log so the two can be
                    // matched.
                    var message = $"Adding Axis controller {notification.Controller}";
                    this._audit.AddAuditDetail("Audit Text", message, AuditPropertyTypeCode.String);
                    this._logger.LogVerbose(message);

                    // Reset and Connect are passed through from the request unchanged; the panel
                    // type is fixed for this driver.
                    var addRequest = new AddPanel
                    {
                        UniqueKey = notification.Controller,
                        PanelType = PanelType.Controller01,
                        Reset = notification.Reset,
                        Connect = notification.Connect,

                        // indicate this is a controller wide message by setting the tag/station to basic values.
                        Tag = 0,
                        Station = 0,

                        // attach the correlation id to the message
                        CorrelationId = this._audit.CorrelationId
                    };
                                        
                    // Queued on the driver's system topic; enqueueing does not wait for delivery
                    // to the controller.
                    await this._client.EnqueueAsync(p => p.SendQueueMessage("axis-system", addRequest));

                    // The audit is saved only after the message is queued, so a failed enqueue
                    // leaves no audit record.
                    await this._audit.SaveChangesAsync();
                }
                catch (System.Exception e)
                {
                    // Logged then rethrown, so the publisher still sees the failure.
                    this._logger.LogException(e);
                    throw;
                }
            }
        }
    }
}
