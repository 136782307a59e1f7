/*
 * Reports whether a settings row named for download on demand has ValueSetting1 equal to 1 and,
 * only when it does, returns the (Site, Controller1) pairs of every controller whose
 * ControllerFlags has bit value 8192 set.
 */
using AutoMapper;
using Flex.API.DataObjects;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Hardware.Services;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Flex.Hardware.Mercury.Services
{
    public partial class AccessLevelGroupItemsService : IAccessLevelGroupItemsService
    {
        private async Task<(bool, (int, int)[])> GetDownloadOnDemandControllers()
        {
            // AnyAsync means duplicate matching rows do no harm: one row with value 1 is enough to
            // turn the feature on.
            bool downloadOnDemand = await _context.DRARAVANSettings.AnyAsync(p => p.KeyName == "NPowerDRARAVAN General"
                && p.SettingName == "Download on Demand"
                && p.ValueSetting1 == 1);

            // When the setting is off the controller query is skipped, and an empty array rather
            // than null is returned so callers can still iterate the result.
            if (!downloadOnDemand)
                return (false, Array.Empty<(int, int)>());

            // Only the two key columns are selected, and the tuples are built in memory after the
            // rows are materialized.
            var controllers = await _context.Controllers
                .Where(p => (p.ControllerFlags & 8192) != 0)
                .Select(p => new { p.Site, p.Controller1 })
                .ToArrayAsync();

            return (true, controllers.Select(p => (p.Site, p.Controller1)).ToArray());
        }
    }
}
