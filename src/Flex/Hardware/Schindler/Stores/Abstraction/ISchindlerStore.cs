/*
 * Supplies the Schindler interface settings and master groups as queryable sequences, and reads or
 * replaces a credential's profiles by its GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.Hardware.Schindler.DataObjects;

namespace Flex.Hardware.Schindler.Stores.Abstraction
{
    /// <summary>
    /// The interfaces' settings and master groups, and the profiles of a credential.
    /// </summary>
    public interface ISchindlerStore
    {
        /// <summary>
        /// The query is returned unexecuted, so the caller decides when it runs, as the controller
        /// does with ToListAsync.
        /// </summary>
        IQueryable<Setting> GetAllSettings(string? where = null, string? orderBy = null);

        IQueryable<MasterGroup> GetAllMasterGroups(string? where = null, string? orderBy = null);

        Task<StoreResult<IEnumerable<CredentialProfile>>> GetCredentialProfileDetails(Guid uniqueKey);

        /// <summary>
        /// The whole collection of profiles for the credential is passed in a single call.
        /// </summary>
        Task<StoreResult<IEnumerable<CredentialProfile>>> UpdateCredentialProfileDetails(Guid uniqueKey, IEnumerable<CredentialProfile> profiles);
    }
}
