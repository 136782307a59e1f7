using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Extensions.Logging;
using Flex.Client.Components.Server;

namespace Flex.Client.Components.Framework;

/// <summary>
/// A container that keeps track of its <see cref="WidgetItem"/> children
/// </summary>
public class WidgetContainer : LoadableComponent
{
    /// <summary>
    /// The Muuri grid element on the underlying page, if any
    /// </summary>
    protected ElementReference? MuuriGrid;

    /// <summary>
    /// The widgets registered with this container
    /// </summary>
    private readonly ICollection<WidgetItem> _widgets = new List<WidgetItem>();

    /// <summary>
    /// Optional parameter used to accessed the SystemHub from this component
    /// </summary>
    [CascadingParameter]
    public SystemHub? SystemHub { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="IJSRuntime"/> object
    /// </summary>
    [Inject]
    public IJSRuntime Runtime { get; set; } = null!;

    /// <summary>
    /// Gets or sets the <see cref="ILogger"/> object
    /// </summary>
    [Inject]
    public ILogger<WidgetContainer> Logger { get; set; } = null!;

    /// <summary>
    /// If a Muuri Grid is on the underlying page, then call <see cref="MuuriRefreshLayout"/> to refresh the layout.
    /// </summary>
    public async void MuuriRefreshLayout()
    {
        // With no grid on the page there is nothing to lay out, so the JS call is skipped.
        if (MuuriGrid is null)
            return;

        // This method is async void, so a failure in the JS layout call is not observed by
        // callers.
        await MuuriGrid?.MuuriRefreshLayout(Runtime, Logger)!;
    }

    /// <summary>
    /// Registers the specified component.
    /// </summary>
    /// <param name="component"></param>
    public void Register(WidgetItem component)
    {
        // Duplicates are ignored, so a widget that registers twice is still updated only once per
        // pass.
        if (_widgets.Contains(component))
            return;

        _widgets.Add(component);
    }

    /// <summary>
    /// Removes the specified <see cref="WidgetItem"/>
    /// </summary>
    /// <param name="component"></param>
    public void UnRegister(WidgetItem component)
    {
        // Removing a widget that was never registered is a no-op.
        if (!_widgets.Contains(component))
            return;

        _widgets.Remove(component);
    }

    /// <summary>
    /// Updates the underlying widget list, if the data has changed. Returns <see langword="true"/> if something changed.
    /// </summary>
    /// <param name="widgets"></param>
    public bool UpdateWidgets(DataObjects.Dashboard.Widgets.IDashboardWidget[] widgets)
    {
        // Every widget is visited even after one reports a change, so none misses the update; the
        // result is true if any of them acted.
        bool shouldRefresh = false;
        // The list must not change while this loops; registering or unregistering during the pass
        // throws.
        foreach (var widget in _widgets)
        {
            if (widget.UpdateWidgets(widgets))
                shouldRefresh = true;
        }
        return shouldRefresh;
    }

    /// <summary>
    /// Updates each of the underlying <see cref="WidgetItem"/>'s status
    /// </summary>
    /// <param name="statuses"></param>
    /// <returns></returns>
    public bool UpdateStatus(DataObjects.Hardware.Status[] statuses)
    {
        // Same rule as UpdateWidgets: all widgets receive the statuses and any single true makes
        // the result true.
        bool shouldRefresh = false;
        foreach (var widget in _widgets)
        {
            if(widget.UpdateStatus(statuses))
                shouldRefresh = true;
        }
        return shouldRefresh;
    }
}
