namespace Flex.Client.DataObjects.Dashboard.Widgets;

/// <summary>
/// Implementers must change the GetHash output whenever alert content changes, or a dismissed alert
/// stays hidden.
/// </summary>
public interface IDashboardWidget
{
    /// <summary>
    /// A human-friendly name for this widget (e.g. Metrics, Tasks, Journals).
    /// By displaying based on | eg "Metrics | Server down" it can help differentiate between widgets.
    /// </summary>
    string Name { get; set; }

    /// <summary>
    /// A unique-id used for the dismissing an alert. When the hash of an alert is updated, it will reappear on the dash
    /// </summary>
    string? GetHash();
}
