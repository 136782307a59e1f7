using MediatR;
using System;

namespace Flex.Hardware.Axis.Messages
{
    /// <summary>
    /// Notification asking the driver to add a controller; published to every registered handler,
    /// with no reply.
    /// </summary>
    public class AddController : INotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:Flex.Hardware.Axis.Messages.AddController" /> class.
        /// </summary>
        public AddController()
        {
            // Stamped with local time at construction; callers may overwrite it through the
            // setter.
            this.Requested = DateTime.Now;
        }

        /// <summary>
        /// Gets or sets the AXIS controller unique key.
        /// </summary>
        public Guid Controller { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether reset controller when added.
        /// </summary>
        public bool Reset { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether connect controller to driver server when added.
        /// </summary>
        public bool Connect { get; set; }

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
