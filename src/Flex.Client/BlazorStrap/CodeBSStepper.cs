/*
 * Base logic for one step pane. On initialization a step appends itself to the group's Steppers
 * list and becomes the selection if there is none, and list position is its Index, which Next and
 * Previous use to pick a neighbour. Dispose and Select share the group's Disposing flag: after a
 * disposal, the next Select call only clears the flag. ClassName shows or hides the pane from the
 * group's selection and the animation state.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;

namespace BlazorStrap;

public class CodeBSStepper : ComponentBase, IDisposable
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    public string ClassName
    {
        get
        {
            var builder = new CssBuilder("bs-stepper-pane dstepper-block");
            builder.AddClass("fade", Group.IsAnimated);
            builder.AddClass("active", Group.Selected == this && !IsAnimating);
            builder.AddClass("dstepper-none", Group.Selected != this);
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    [Parameter]
    public string Id { get; set; } = Guid.NewGuid().ToString();

    [Parameter]
    public string Class { get; set; }

    public RenderFragment Content { get; set; }

    public bool Selected => Group != null && Group.Selected == this;

    [CascadingParameter] protected BSStepperGroup Group { get; set; }
    [CascadingParameter] protected BSStepperList Parent { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// IndexOf returns -1 when this step is no longer in the list, as after Dispose.
    /// </summary>
    public int Index => Group.Steppers.IndexOf(this);

    public bool IsAnimating { get; set; }

    protected override Task OnInitializedAsync()
    {
        // Registration order fixes step order, so the first step to initialize becomes the initial
        // selection.
        Group.Steppers.Add(this);
        if (Group.Selected == null)
            Group.Selected = this;

        return base.OnInitializedAsync();
    }

    public async Task Select()
    {
        // A pending disposal swallows exactly this one call and resets the flag.
        if (Group.Disposing)
        {
            Group.Disposing = false;
            return;
        }

        if (Group.IsAnimated)
        {
            // With animation on, the selection moves only after a 150 ms delay, and IsAnimating is
            // true during that window.
            IsAnimating = true;

            await Task.Delay(150);

            IsAnimating = false;

            Group.Selected = this;
        }
        else
            Group.Selected = this;
    }

    public void UpdateContent()
    {
        // item is always this step; First throws InvalidOperationException if the step is not
        // registered.
        var item = Group.Steppers.First(q => q == this);
        item.Content = Content;
        if (this != Group.Selected) return;
        // Clearing then restoring counts as two changes in the group setter: Show and Hide fire
        // twice, four callbacks are queued, and all of them later receive the last pair, Activated
        // this and Deactivated null.
        Group.Selected = null;
        Group.Selected = this;
        StateHasChanged();
    }

    /// <summary>
    /// Every disposed step leaves the group's list and hands its selection on; Disposing is cleared
    /// first so that the group takes the new selection, then set again for the next Select.
    /// </summary>
    public void Dispose()
    {
        Group.Disposing = false;

        Group.Steppers.Remove(this);
        Group.Selected = Group.Selected == this ? Group.Steppers.FirstOrDefault() : Group.Selected;
        Group.Disposing = true;
    }

    public Task Next()
    {
        var index = Index;
        // With 3 steps, index 2 gives 3 >= 3, so nothing happens; an unregistered step (Index -1)
        // moves to step 0.
        if (index + 1 >= Group.Steppers.Count)
            return Task.CompletedTask;

        return Group.Steppers[index + 1].Select();
    }

    public Task Previous()
    {
        var index = Index;
        // Index 0 gives -1 and stops here, as does an unregistered step.
        if (index - 1 <= -1)
            return Task.CompletedTask;

        return Group.Steppers[index - 1].Select();
    }
}
