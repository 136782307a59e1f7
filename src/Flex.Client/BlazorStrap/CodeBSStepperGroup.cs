/*
 * Holds a stepper's shared state: the ordered step list, the current selection and the Disposing
 * flag that steps toggle. Assigning a different step to Selected invokes ShowEvent and HideEvent
 * at once and queues ShownEvent and HiddenEvent. After the next render, OnAfterRenderAsync invokes
 * the queued callbacks with the most recent event pair. ClassName maps IsVertical and IsLinear to
 * CSS classes.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;

namespace BlazorStrap;

public class CodeBSStepperGroup : ComponentBase
{
    /// <summary>
    /// While true, every Selected assignment is ignored; steps set it on disposal and the next
    /// Select clears it.
    /// </summary>
    internal bool Disposing;

    private CodeBSStepper _selected;

    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    protected string ClassName
    {
        get
        {
            var builder = new CssBuilder("bs-stepper");
            builder.AddClass("vertical", IsVertical);
            builder.AddClass("linear", IsLinear);
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    [Parameter]
    public string Class { get; set; }

    /// <summary>
    /// List order is step order, and steps add and remove themselves here.
    /// </summary>
    public List<CodeBSStepper> Steppers = new();

    internal BSStepperEvent BSStepperEvent { get; set; }

    public CodeBSStepper Selected
    {
        get => _selected;
        set
        {
            // An ignored assignment does not re-render either.
            if (Disposing)
                return;

            if (_selected != value)
            {
                // One object serves all four callbacks.
                BSStepperEvent = new() { Activated = value, Deactivated = _selected };

                // These calls are not awaited; their tasks are discarded.
                ShowEvent.InvokeAsync(BSStepperEvent);
                HideEvent.InvokeAsync(BSStepperEvent);

                EventQue.Add(ShownEvent);
                EventQue.Add(HiddenEvent);

                _selected = value;
            }

            // Re-renders even when the assigned value equals the current one.
            StateHasChanged();
        }
    }

    [Parameter]
    public bool IsAnimated { get; set; } = true;

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    internal List<EventCallback<BSStepperEvent>> EventQue { get; set; } = new();

    [Parameter]
    public EventCallback<BSStepperEvent> ShowEvent { get; set; }

    [Parameter]
    public EventCallback<BSStepperEvent> ShownEvent { get; set; }

    [Parameter]
    public EventCallback<BSStepperEvent> HideEvent { get; set; }

    [Parameter]
    public EventCallback<BSStepperEvent> HiddenEvent { get; set; }

    [Parameter]
    public bool IsLinear { get; set; }

    [Parameter]
    public bool IsVertical { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Each entry is invoked and then removed, and i-- brings i back to 0: with two entries,
        // entry 0 runs, then the former entry 1. Nothing is awaited.
        for (int i = 0; i < EventQue.Count; i++)
        {
            EventQue[i].InvokeAsync(BSStepperEvent);
            EventQue.RemoveAt(i);
            i--;
        }

        await base.OnAfterRenderAsync(firstRender);
    }
}
