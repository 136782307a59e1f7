using Flex.Relay;

namespace Flex.Hardware.Isonas.Commands
{
    /// <summary>
    /// Instruct the controller to use card only mode
    /// </summary>
    [OverrideMessageType("Command.CardOnlyMode")]
    public class CardOnlyMode : IsonasBaseMessage
    {

    }
}
