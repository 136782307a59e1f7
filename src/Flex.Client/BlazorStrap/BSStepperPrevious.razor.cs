namespace BlazorStrap
{
    public partial class BSStepperPrevious : CodeBSStepperPrevious { }
}
