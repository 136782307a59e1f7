/*
 * Parameters for an authorized-only meter chart: the required Meter data, plus switches, both on
 * by default, for showing count and mean.
 */
using DevExpress.Blazor;
using Flex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.Dashboard.Metrics;

[Authorize]
public partial class MeterChart
{
    [Parameter]
    public Meter Data { get; set; } = null!;

    [Parameter]
    public bool ShowCount { get; set; } = true;

    [Parameter]
    public bool ShowMean { get; set; } = true;
}
