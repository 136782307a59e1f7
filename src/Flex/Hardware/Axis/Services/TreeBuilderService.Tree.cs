using Flex.Hardware.Axis.TreeBuilder;
using Flex.Hardware.DataObjects;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Axis.Services
{
    public partial class TreeBuilderService
    {
        /// <summary>
        /// The driver holding the controllers and their doors; with a valid uniqueKey only the
        /// controller that is, or holds, the item is kept, cut down to the door when it is one.
        /// </summary>
        public async Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync(HashSet<string> filter, bool flatten, string hardwareType, Guid uniqueKey, IQueryCollection query)
        {
            // An unlicensed install gets no AXIS branch, and the rest of the tree still loads.
            if (!this.IsLicensed())
                return Array.Empty<HardwareTreeItem>();

            var controllers = (await this._context.AxisControllers
                    .AsNoTracking()
                    .Include(p => p.Doors).ThenInclude(p => p.DoorController)
                    .OrderBy(p => p.ID)
                    .ToListAsync())
                .Select(p => this._mapper.Map<Controller>(p))
                .ToList();

            if (uniqueKey != Guid.Empty)
            {
                controllers = controllers.Where(p => p.UniqueKey == uniqueKey || p.Doors.Any(d => d.UniqueKey == uniqueKey)).ToList();
                foreach (var controller in controllers.Where(p => p.UniqueKey != uniqueKey))
                    controller.Doors = controller.Doors.Where(d => d.UniqueKey == uniqueKey).ToList();
            }

            var driver = new Driver { Controllers = controllers };
            driver.SetFiltering(filter, flatten, query, this._filtering);

            // An excluded driver gives its controllers' doors in its place, as its Items does.
            return driver.Include() ? new HardwareTreeItem[] { driver } : driver.Items.ToArray();
        }
    }
}
