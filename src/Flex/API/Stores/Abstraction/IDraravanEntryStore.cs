/*
 * Declares operations on DraravanEntry records by category. There are four separate queries
 * (departments, locations, sites and titles) plus insert and delete. Insert and delete address an
 * entry by its description text and a DraravanEntryCategory rather than by a key.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Stores.Abstraction;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;

namespace Flex.API.Stores.Abstraction
{

    /// <summary>
    /// What the controllers and the other stores ask of the draravanentry store.
    /// </summary>
    public interface IDraravanEntryStore
    {
        /// <summary>
        /// The where and orderBy parameters have no defaults here, so callers must pass both,
        /// unlike the other stores' list queries.
        /// </summary>
        IQueryable<DraravanEntry> GetDepartments(string where, string orderBy);

        IQueryable<DraravanEntry> GetLocations(string where, string orderBy);

        IQueryable<DraravanEntry> GetSites(string where, string orderBy);

        IQueryable<DraravanEntry> GetTitles(string where, string orderBy);

        Task<StoreResult<DraravanEntry>> InsertAsync(string description, DraravanEntryCategory category);

        /// <summary>
        /// Uses the same description and category pair as InsertAsync, and returns the entry inside
        /// a StoreResult.
        /// </summary>
        Task<StoreResult<DraravanEntry>> DeleteAsync(string description, DraravanEntryCategory category);
    }
}
