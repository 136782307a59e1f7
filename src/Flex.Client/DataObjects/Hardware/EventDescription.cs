namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// The description of an event type, keyed by UniqueId.
/// </summary>
public class EventDescription
{
    public int UniqueId { get; set; }
    public string? Description { get; set; }
    public int GroupIndex { get; set; }
}
