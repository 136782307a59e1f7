/*
 * Parameters for an authorized-only timer chart. The alias makes Timer mean the metrics type that
 * supplies the chart's data.
 */
using Flex.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Timer = Flex.Client.Components.Dashboard.Metrics.Timer;

namespace Flex.Client.Components.Dashboard.Metrics;

[Authorize]
public partial class TimerChart
{
    [Parameter]
    public Timer Data { get; set; } = null!;
}
