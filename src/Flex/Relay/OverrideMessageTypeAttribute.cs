namespace Flex.Relay;

/// <summary>
/// The message type that a queued command is sent under, in place of its class name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class OverrideMessageTypeAttribute : Attribute
{
    public OverrideMessageTypeAttribute(string messageType)
    {
        MessageType = messageType;
    }

    public string MessageType { get; }
}
