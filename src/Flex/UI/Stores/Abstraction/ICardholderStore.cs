/*
 * Declares the contract that CardholderStore fulfils: two lookups by cardholder key that return a
 * StoreResult, and eight searches that share one filter signature and return composable queries
 * rather than loaded lists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.Stores;
using Flex.UI.DataObjects;
using Flex.UI.DataObjects.Search;

namespace Flex.UI.Stores.Abstraction
{
    /// <summary>
    /// What the UI's cardholder controller asks of the cardholder store: the views of one
    /// cardholder and the searches, each a query that the controller pages.
    /// </summary>
    public interface ICardholderStore
    {
        /// <summary>
        /// Gives the full view; a missing or filtered-out key comes back as a result status, not as
        /// an exception.
        /// </summary>
        Task<StoreResult<CardholderDetails>> DetailsAsync(Guid uniqueKey);

        Task<StoreResult<CardholderMinimal>> BasicsAsync(Guid uniqueKey);

        /// <summary>
        /// At their defaults the trailing parameters add no filter: an empty groupId, a companyId
        /// and tenantId of 0, and inverse false.
        /// </summary>
        Task<IQueryable<Cardholder>> SearchByCardNumberAsync(string value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        Task<IQueryable<Cardholder>> SearchByDepartmentAsync(string value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        Task<IQueryable<Cardholder>> SearchByFullnameAsync(string value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        Task<IQueryable<Cardholder>> SearchByFirstNameAsync(string value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        Task<IQueryable<Cardholder>> SearchByLastNameAsync(string value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        Task<IQueryable<Cardholder>> SearchByLocationAsync(string value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        /// <summary>
        /// Takes a DateTime rather than text, so it matches a stored date instead of a substring.
        /// </summary>
        Task<IQueryable<Cardholder>> SearchByExpirationAsync(DateTime value, string orderBy = null, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);

        /// <summary>
        /// Has no search value; the two flags choose the sort and byOperator limits the result to
        /// the current operator's changes.
        /// </summary>
        Task<IQueryable<Cardholder>> SearchMostRecent(bool added, bool updated, bool byOperator, Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false);
    }
}
