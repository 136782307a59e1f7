/*
 * Declares an asynchronous step that fills a settings object from stored setting rows, optionally
 * for one station and tenant.
 */
using Flex.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flex.API.DataObjects.Settings.Helpers
{
    internal interface ISettingsLoader
    {
        Task ExecuteAsync(IEnumerable<DRARAVANSetting> settings, object settingsObject, string station = null, int? tenantId = null);
    }
}
