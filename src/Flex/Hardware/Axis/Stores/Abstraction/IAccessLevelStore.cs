using System;
using System.Collections.Generic;
using Flex.Common.Stores;
using Flex.Hardware.Axis.DataObjects;

namespace Flex.Hardware.Axis.Stores.Abstraction
{
    /// <summary>
    /// The doors and the credentials of an access level group's AXIS levels.
    /// </summary>
    public interface IAccessLevelStore
    {
        StoreResult<IEnumerable<Door>> LookupMembers(Guid groupKey);

        StoreResult<IEnumerable<AccessLevelGroupCredentialMember>> LookupPersonnelCredentialMembers(Guid groupKey);
    }
}
