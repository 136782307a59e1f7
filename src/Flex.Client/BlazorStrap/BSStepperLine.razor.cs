namespace BlazorStrap
{
    public partial class BSStepperLine : CodeBSStepperLine {}
}
