namespace BlazorStrap
{
    public partial class BSStepperSelectedContent : CodeBSStepperSelectedContent { }
}
