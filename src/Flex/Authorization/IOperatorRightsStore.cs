using System;
using System.Collections;
using Flex.Privileges;

namespace Flex.Authorization
{
    /// <summary>
    /// The signed-in operator of the current request: who it is, its profile, administrator level
    /// and rights (see OperatorRightsStore).
    /// </summary>
    public interface IOperatorRightsStore
    {
        IRightsDetail this[UserRights right] { get; }

        bool LoadProfileInfo();

        bool IsAuthenticated { get; }

        bool FromContext { get; }

        Guid UserId { get; }

        string Email { get; }

        string Name { get; }

        string Username { get; }

        string ProfileName { get; }

        int AdminLevel { get; }

        string ClientId { get; }

        BitArray Rights { get; }

        bool AllowWebUse { get; }
    }
}
