namespace BlazorStrap
{
    public partial class BSStepperNext : CodeBSStepperNext { }
}
