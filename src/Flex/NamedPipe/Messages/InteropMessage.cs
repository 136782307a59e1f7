using MediatR;
using Newtonsoft.Json.Linq;

namespace Flex.NamedPipe.Messages;

/// <summary>
/// A message that a pipe client (the DRARAVAN driver) sends, or that the pipe server raises
/// ("Connected", Source "PipeServer", Data {ClientId}) when a client connects.
/// </summary>
public class InteropMessage : INotification
{
    public int Version { get; set; } = 1;

    public string Message { get; set; }

    public string Source { get; set; }

    public JToken Data { get; set; }
}
