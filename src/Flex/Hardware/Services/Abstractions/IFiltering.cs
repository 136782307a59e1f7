/*
 * Offers each filtering query in synchronous and asynchronous form: the options, the allowed items
 * for given options, and tenant numbers.
 */
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;


namespace Flex.Hardware.Services.Abstractions
{
    public interface IFiltering
    {
        Task<FilteringOptions> RetrieveOptionsAsync();

        FilteringOptions RetrieveOptions();

        /// <summary>
        /// Options default to null, so callers may omit them.
        /// </summary>
        FilteredItem[] AllowedItems(FilteringOptions options = null);

        Task<FilteredItem[]> AllowedItemsAsync(FilteringOptions options = null);

        int[] Tenants();

        Task<int[]> TenantsAsync();
    }
}
