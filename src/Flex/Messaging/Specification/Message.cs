namespace Flex.Messaging.Specification;

/// <summary>
/// A command or request for a driver or a vendor service: its type and its parameters.
/// </summary>
public class Message
{
    public string MessageType { get; set; }

    public object Params { get; set; }
}
