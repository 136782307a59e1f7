using Flex.Authorization;
using Flex.Privileges;
using Flex.Privileges.Extensions;

namespace Flex.Hardware.Engage.Extensions
{
    public static class OperatorRightsStoreExtension
    {
        /// <summary>
        /// The right that the operator needs for the items of the group.
        /// </summary>
        public static UserRights ToSecurityLevel(this IOperatorRightsStore operatorRights, SecurityGroup group)
        {
            return UserRights.HardwareFull.ToSecurityLevel(group);
        }
    }
}
