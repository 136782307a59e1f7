using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to use card or pin mode
    /// </summary>
    [OverrideMessageType("Command.CardOrPinMode")]
    public class CardOrPinMode : IsonasBaseMessage
    {
        /// <summary>
        /// Gets or sets a value indicating whether on card or pin mode for the aux inputs
        /// </summary>
        public bool Aux { get; set; } = true;
        /// <summary>
        /// Gets or sets a value indicating whether on card or pin mode for the rex input
        /// </summary>
        public bool Rex { get; set; } = true;
        /// <summary>
        /// Gets or sets a value indicating whether on card or pin mode for the card input
        /// </summary>
        public bool Card { get; set; } = true;
    }
}
