using Flex.Relay;
using MediatR;
using System;

namespace Flex.Hardware.Axis.Messages
{
    /// <summary>
    /// Wraps an arbitrary driver message so it can be audited and queued; usable both as a
    /// notification and as a request returning a string.
    /// </summary>
    public class MessageQueue : INotification, IRequest<string>
    {
        /// <summary>
        /// Gets or sets the AXIS <see cref="IMessage"/> instance.
        /// </summary>
        public IMessage Message { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether system message.
        /// </summary>
        public bool IsSystemMessage { get; set; }

        /// <summary>
        /// Gets or sets the AXIS controller unique key.
        /// </summary>
        public Guid? Controller { get; set; }

        /// <summary>
        /// A reference to the user / operator who made the request.
        /// </summary>
        public OriginatingOperator Operator { get; set; }

        /// <summary>
        /// A stamp for the date and time the request was made.
        /// </summary>
        public DateTime Requested { get; set; }
    }
}
