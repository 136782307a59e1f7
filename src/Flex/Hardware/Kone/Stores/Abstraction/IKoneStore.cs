/*
 * Reads and updates a credential's KONE profile, found by its unique key; both calls wrap the
 * profile in a StoreResult.
 */
using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Kone.DataObjects;

namespace Flex.Hardware.Kone.Stores.Abstraction
{
    /// <summary>
    /// The KONE settings of a credential.
    /// </summary>
    public interface IKoneStore
    {
        Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey);

        Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile);
    }
}
