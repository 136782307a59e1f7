namespace Flex.Common;

/// <summary>
/// A started background task: its id and the address to ask for its details.
/// </summary>
public class TaskResult
{
    public string Id { get; set; }

    public string Url { get; set; }
}
