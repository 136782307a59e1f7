namespace BlazorStrap
{
    public partial class BSStepperList : CodeBSStepperList { }
}
