using MediatR;
using System;

namespace Flex.Hardware.Axis.Messages
{
    /// <summary>
    /// Notification asking the driver to refresh a controller's configuration.
    /// </summary>
    public class UpdateController : INotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flex.Hardware.Axis.Messages.UpdateController" /> class.
        /// </summary>
        public UpdateController()
        {
            // Local time at construction, overwritable by the sender.
            this.Requested = DateTime.Now;
        }

        /// <summary>
        /// Gets or sets the AXIS controller unique key.
        /// </summary>
        public Guid Controller { get; set; }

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
