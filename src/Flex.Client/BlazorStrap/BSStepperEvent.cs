/*
 * The step pair passed to show and hide callbacks; Deactivated is null on the first selection.
 */
namespace BlazorStrap;

public class BSStepperEvent
{
    public CodeBSStepper Activated { get; set; }
    public CodeBSStepper Deactivated { get; set; }
}
