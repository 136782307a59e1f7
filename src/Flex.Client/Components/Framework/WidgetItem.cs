using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.Framework;

/// <summary>
/// A basic widget in the widget container
/// </summary>
public class WidgetItem : LoadableComponent
{
    /// <summary>
    /// The parent associated with this widget item
    /// </summary>
    [Parameter]
    public WidgetContainer? Parent { get; set; }

    /// <summary>
    /// Handles updating the widget object if the id matches
    /// </summary>
    /// <param name="values"></param>
    /// <returns>Returns true if this widget takes action, otherwise it returns false.</returns>
    public virtual bool UpdateWidgets(DataObjects.Dashboard.Widgets.IDashboardWidget[] values) => false;

    /// <summary>
    /// Updates the hardware status
    /// </summary>
    /// <param name="status"></param>
    /// <returns>Returns true if this widget took action, otherwise false.</returns>
    public virtual bool UpdateStatus(DataObjects.Hardware.Status[] status) => false;

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        // The base call runs first so the widget joins the load state provider before its parent.
        base.OnInitialized();
        Parent?.Register(this);
    }

    /// <inheritdoc />
    public override void Dispose()
    {
        // Order is the reverse of OnInitialized: leave the parent first, then the provider.
        Parent?.UnRegister(this);
        base.Dispose();
    }
}
