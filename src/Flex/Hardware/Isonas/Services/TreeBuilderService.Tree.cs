using AutoMapper;
using Flex.Authorization;
using IsonasController = Flex.EntityFrameworkCore.IsonasController;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Isonas.TreeBuilder;
using Flex.Hardware.Services.Abstractions;
using Flex.Privileges;
using Microsoft.AspNetCore.Http;

namespace Flex.Hardware.Isonas.Services;

public partial class TreeBuilderService
{
    /// <summary>
    /// The doors of the controllers that the operator's filtering allows (all of them when no
    /// filtering applies), cut down to the one door when a key is given.
    /// </summary>
    internal Task<List<Door>> FilterDoorsAsync(IEnumerable<IsonasController> controllers, FilteredItem[] allowed, Guid uniqueKey, IQueryCollection query)
    {
        var doors = controllers
            .Where(p => uniqueKey == Guid.Empty || p.UniqueKey == uniqueKey)
            .Where(p => allowed == null || allowed.Any(a => a.UniqueKey == p.UniqueKey))
            .Select(p => _mapper.Map<Door>(p))
            .ToList();
        return Task.FromResult(doors);
    }

    /// <summary>
    /// The driver holding the doors, or in flat mode the doors that the filter takes. A request for
    /// another hardware type, or a filter that takes nothing, gets no Isonas branch.
    /// </summary>
    internal IEnumerable<HardwareTreeItem> BuildTree(List<Door> doors, HashSet<string> filter, string hardwareType, bool flatten)
    {
        if (!doors.Any() || !string.IsNullOrEmpty(hardwareType) && string.Compare(hardwareType, Globals.DoorType, true) != 0)
            return Array.Empty<HardwareTreeItem>();

        var driver = new Driver { Doors = doors };
        driver.SetFiltering(filter, flatten, null, _filtering);
        if (flatten)
            return doors.Where(p => p.Include(filter)).ToArray();
        return driver.Include(filter) ? new HardwareTreeItem[] { driver } : Array.Empty<HardwareTreeItem>();
    }
}

internal static class TreeBuilderFilteringExtension
{
    /// <summary>
    /// The items that the operator may see when operator or tenant filtering is on; null when
    /// nothing is filtered.
    /// </summary>
    public static async Task<FilteredItem[]> BuildFilter(this IFiltering filtering, IQueryCollection query)
    {
        var options = await filtering.RetrieveOptionsAsync();
        return options.Operator || options.TenantsEnabled && options.TenantsFiltering ? await filtering.AllowedItemsAsync(options) : null;
    }

    /// <summary>
    /// The operator reads the hardware of a site when it holds the right to view hardware.
    /// </summary>
    public static bool AllowRead(this IOperatorRightsStore operatorRights, int site, string hardwareType)
    {
        return operatorRights[UserRights.ViewHdwACM].HasPermission();
    }

    extension(IsonasController controller)
    {
        /// <summary>
        /// A controller is enabled until it is decommissioned.
        /// </summary>
        public bool Enabled => controller.DeCommissioned == 0;
    }
}
