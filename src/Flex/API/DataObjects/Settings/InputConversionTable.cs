namespace Flex.API.DataObjects.Settings;

/// <summary>
/// How sensor (input point) resistances convert to states, priorities and status codes.
/// </summary>
public class InputConversionTable
{
    public LowerResistance LowerResistance { get; set; } = new();

    public ReportPriority ReportPriority { get; set; } = new();

    public StatusCode StatusCode { get; set; } = new();

    public UpperResistance UpperResistance { get; set; } = new();
}
