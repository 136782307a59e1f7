namespace Flex.Client.DataObjects.Settings;

/// <summary>
/// A predefined text an operator can acknowledge an alarm with.
/// </summary>
public class Acknowledgment
{
    public string? AcknowledgmentText { get; set; }
}
