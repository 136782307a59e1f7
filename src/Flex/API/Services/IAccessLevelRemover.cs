using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.Common.Stores;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.API.Services;

/// <summary>
/// Finds the access level groups of a credential so that removing its access can include them;
/// the hardware part's access level group store gives it.
/// </summary>
public interface IAccessLevelRemover
{
    Task<StoreResult<IEnumerable<AccessLevelGroup>>> GetAllAsync(Guid credentialKey);
}
