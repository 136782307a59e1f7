namespace BlazorStrap
{
    public partial class BSStepperGroup : CodeBSStepperGroup { }
}
