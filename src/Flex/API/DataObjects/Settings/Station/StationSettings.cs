namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// The settings of one station (workstation): its alarm grid colours, alarm behaviour and the
/// rest of its own groups.
/// </summary>
public class StationSettings
{
    public AlarmGrid AlarmGrid { get; set; } = new();

    public Alarm Alarm { get; set; } = new();

    public Debug Debug { get; set; } = new();

    public Directory Directory { get; set; } = new();

    public Email Email { get; set; } = new();

    public Isonas Isonas { get; set; } = new();

    public PhotoRecall PhotoRecall { get; set; } = new();

    public SiteDriver SiteDriver { get; set; } = new();

    public SortOrder SortOrder { get; set; } = new();

    public StationBadging Badging { get; set; } = new();

    public StationPersonnel Personnel { get; set; } = new();

    public ToolTip ToolTip { get; set; } = new();

    public Video Video { get; set; } = new();
}
