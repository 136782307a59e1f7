/*
 * Reads and replaces a credential's Mitsubishi elevator profile by the credential's GUID,
 * reporting each outcome in a StoreResult rather than by exception.
 */
using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Mitsubishi.DataObjects;

namespace Flex.Hardware.Mitsubishi.Stores.Abstraction
{
    /// <summary>
    /// The elevator profile of a credential.
    /// </summary>
    public interface IMitsubishiStore
    {
        Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey);

        Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile);
    }
}
