/*
 * Defines how a credential's elevator profile is read and updated by its unique key; both calls
 * return their outcome wrapped in a StoreResult.
 */
using System;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.ThyssenKrupp.DataObjects;

namespace Flex.Hardware.ThyssenKrupp.Stores.Abstraction
{
    /// <summary>
    /// The elevator profile of a credential.
    /// </summary>
    public interface IThyssenKruppStore
    {
        Task<StoreResult<CredentialProfile>> GetCredentialProfileDetails(Guid uniqueKey);

        Task<StoreResult<CredentialProfile>> UpdateCredentialProfileDetails(Guid uniqueKey, CredentialProfile profile);
    }
}
