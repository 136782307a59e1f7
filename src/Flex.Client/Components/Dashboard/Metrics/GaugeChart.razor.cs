/*
 * Authorized component that receives a Gauge to render as its chart data.
 */
using Microsoft.AspNetCore.Authorization;

namespace Flex.Client.Components.Dashboard.Metrics;

[Authorize]
public partial class GaugeChart
{
    [Parameter]
    public Gauge Data { get; set; }
}
