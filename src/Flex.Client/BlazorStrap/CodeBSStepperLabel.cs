/*
 * Logic for a step's clickable header, reading the cascading group and step. ClassName marks it
 * active when its step is selected, and disabled when the group is linear and its step is not.
 * Select applies the same rule: a disabled label does nothing, so in linear mode only the Next and
 * Previous components can change steps.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;

namespace BlazorStrap;

public class CodeBSStepperLabel : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    protected string ClassName
    {
        get
        {
            var builder = new CssBuilder("step-trigger");
            // Without a cascading step the label counts as not selected.
            builder.AddClass("active", Parent?.Selected ?? false);
            builder.AddClass("disabled", Group.IsLinear && Parent != null && !Parent.Selected);
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    protected string IconClassName
    {
        get
        {
            var builder = new CssBuilder("bs-stepper-circle");
            builder.AddClass(IconClass);
            return builder.Build();
        }
    }

    [CascadingParameter] protected BSStepperGroup Group { get; set; }
    [CascadingParameter] protected BSStepper Parent { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public string IconClass { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [Parameter]
    public RenderFragment Icon { get; set; }

    protected Task Select()
    {
        // A linear group blocks jumping to an unselected step from its label.
        if (Group.IsLinear && Parent != null && !Parent.Selected)
            return Task.CompletedTask;

        // Reached with a null Parent in a non-linear group, this throws NullReferenceException.
        return Parent.Select();
    }

    /// <summary> Call If refresh needed. </summary>
    public Task Refresh()
    {
        return InvokeAsync(StateHasChanged);
    }
}
