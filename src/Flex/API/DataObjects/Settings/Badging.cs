namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Badge printing settings.
/// </summary>
public class Badging
{
    public IssueCode IssueCode { get; set; } = new();
}
