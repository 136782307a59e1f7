namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// A group of station settings that the server reads none of yet.
/// </summary>
public class ToolTip
{
}
