using Flex.Messaging.Specification;

namespace Flex.Messaging;

/// <summary>
/// An outbound queue that a vendor service reads.
/// </summary>
public interface IMessageQueue
{
    void Send(Message message);
}
