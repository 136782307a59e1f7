using System.Threading.Tasks;

namespace Flex.Reports
{
    /// <summary>
    /// The filtering settings of the signed-in operator's profile and what they let it see.
    /// </summary>
    public interface IFiltering
    {
        Task<FilteringOptions> RetrieveOptionsAsync();

        FilteringOptions RetrieveOptions();

        FilteredItem[] AllowedItems();

        Task<FilteredItem[]> AllowedItemsAsync();

        Task<int[]> TenantsAsync();

        int[] Tenants();
    }
}
