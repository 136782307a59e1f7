/*
 * Authorized component that receives a Counter to render as its chart data.
 */
using Microsoft.AspNetCore.Authorization;

namespace Flex.Client.Components.Dashboard.Metrics;

[Authorize]
public partial class CounterChart
{
    [Parameter]
    public Counter Data { get; set; }
}
