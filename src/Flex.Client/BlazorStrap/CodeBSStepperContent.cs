/*
 * Passes its child content to the enclosing step during initialization and asks the step to
 * refresh, then offers Next and Previous that move from that step; it needs a cascading BSStepper
 * as Parent.
 */
using Microsoft.AspNetCore.Components;

namespace BlazorStrap;

public class CodeBSStepperContent : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    [CascadingParameter] protected BSStepper Parent { get; set; }

    protected override Task OnInitializedAsync()
    {
        Parent.Content = ChildContent;
        Parent.UpdateContent();

        return base.OnInitializedAsync();
    }

    public Task Next()
    {
        return Parent.Next();
    }

    public Task Previous()
    {
        return Parent.Previous();
    }
}
