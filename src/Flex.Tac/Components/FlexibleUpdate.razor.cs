namespace Flex.AspNetCore.Components
{
    public partial class FlexibleUpdate
    {
    }
}
