using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Kone.Services
{
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
    }
}
