/*
 * Base for canvas gauges: it collects every unmatched attribute into Attributes so subclasses can
 * copy them onto their canvas.
 */
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.CanvasGauges;

public class BaseGauge : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public Dictionary<string, object> Attributes { get; set; }
}
