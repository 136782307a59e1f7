/*
 * Button logic that advances the stepper. Next always acts on whichever step the group currently
 * has selected rather than a fixed one, and ClassName is btn btn-primary plus Class.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;

namespace BlazorStrap;

public class CodeBSStepperNext : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    public string ClassName
    {
        get
        {
            var builder = new CssBuilder("btn btn-primary");
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [CascadingParameter] protected BSStepperGroup Group { get; set; }

    public Task Next()
    {
        // Throws when the group has no selection; on the last step it does nothing.
        return Group.Selected.Next();
    }
}
