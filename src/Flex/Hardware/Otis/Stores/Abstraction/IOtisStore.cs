/*
 * Reads and replaces a credential's Otis elevator settings by the credential's GUID, returning
 * each outcome inside a StoreResult.
 */
using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Otis.DataObjects;

namespace Flex.Hardware.Otis.Stores.Abstraction
{
    /// <summary>
    /// The elevator settings of a credential.
    /// </summary>
    public interface IOtisStore
    {
        Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey);

        Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile);
    }
}
