using Flex.Messaging.Specification;

namespace Flex.NamedPipe.Interfaces;

/// <summary>
/// A named pipe server whose clients send messages of type T and receive Messages.
/// </summary>
public interface IPipeServer<T>
{
    void SendAll(Message message);

    void Send(string clientId, Message message);
}
