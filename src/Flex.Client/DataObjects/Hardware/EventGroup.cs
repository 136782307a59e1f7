/*
 * Pairs a numeric event group id with its display description.
 */
namespace Flex.Client.DataObjects.Hardware;

public class EventGroup
{
    public int Id { get; set; }

    public string? Description { get; set; }
}
