namespace BlazorStrap
{
    public partial class BSStepperLabel : CodeBSStepperLabel {}
}
