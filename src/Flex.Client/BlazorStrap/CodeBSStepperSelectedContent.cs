/*
 * Parameters for the container of step panes: ClassName is bs-stepper-content plus the caller's
 * Class, unmatched attributes are captured, and the cascading group is available to its markup.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;

namespace BlazorStrap;

public class CodeBSStepperSelectedContent : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    public string ClassName
    {
        get
        {
            var builder = new CssBuilder("bs-stepper-content");
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    [Parameter]
    public string Class { get; set; }

    [CascadingParameter] protected BSStepperGroup Group { get; set; }
}
