namespace Flex.Relay;

/// <summary>
/// A command that the relay hands on to a vendor's queue.
/// </summary>
public interface IMessage
{
    string CorrelationId { get; set; }
}
