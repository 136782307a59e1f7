/*
 * Renders an empty row followed by a DashboardChartModal whose instance it captures, so
 * ShowSettings can open that modal on request.
 */
using System.Collections.Generic;
using System.Net.Http;
using BlazorStrap;
using Flex.Client.Components.Dashboard.Metrics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Radzen.Blazor;

namespace Flex.Client.Components.Dashboard;

[Authorize]
public class DashboardCharts : ComponentBase
{
    private DashboardChartModal modal;
    private bool showModal = false;

    [CascadingParameter]
    public List<Context> Metrics { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenComponent<BSRow>(0);
        builder.CloseComponent();

        builder.OpenComponent<DashboardChartModal>(1);
        builder.AddComponentReferenceCapture(2, value => modal = (DashboardChartModal)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Works only after the first render, since modal stays null until the reference capture runs.
    /// </summary>
    public void ShowSettings() {
        modal.Show();
    }
}
