/*
 * Names one operator right along with the permissions the contract resolver checks when
 * serializing and deserializing, and whether lacking the right forces an explicit authorization
 * failure.
 */
using Microsoft.AspNetCore.Authorization;
using Flex.Privileges;

namespace Flex.Authorization
{
    public class OperatorPermissionRequirement : IAuthorizationRequirement
    {

        public OperatorPermissionRequirement(UserRights userRight, OperatorPermission serializePermission, OperatorPermission deserializePermission)
        {
            SerializePermission = serializePermission;
            DeserializePermission = deserializePermission;
            UserRights = userRight;
        }

        public OperatorPermissionRequirement(UserRights userRight)
        {
            // SerializePermission and DeserializePermission keep the enum's default value here.
            UserRights = userRight;
        }

        public OperatorPermission SerializePermission { get; set; }
        public OperatorPermission DeserializePermission { get; set; }
        public UserRights UserRights { get; set; }
        /// <summary>
        /// When true, OperatorPermissionHandler calls Fail on insufficient rights instead of
        /// leaving the requirement pending.
        /// </summary>
        public bool RequireFailed { get; set; }

    }
}
