using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Stores.Abstraction
{
    /// <summary>
    /// The Mercury side of the access level groups: the personnel credentials that a group grants.
    /// </summary>
    public interface IAccessLevelGroupStore
    {
        StoreResult<IEnumerable<AccessLevelPersonnelCredentialMember>> LookupPersonnelCredentialMembers(Guid groupKey);
    }
}
