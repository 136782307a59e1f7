/*
 * Converts between stored settings and a HardwareTabsSettingsConfiguration that is held as one
 * integer. Convert loads HardwareTabsSettingsInternal through a SettingsLoader and expands its
 * optional integer, while ConvertBack reloads that object and stores the configuration's integer
 * form in it.
 */
using Flex.API.DataObjects;
using Flex.API.DataObjects.Settings.Helpers;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace Flex.API.Attributes.Settings.Helpers
{
    internal class HardwareTabsSettingsValueConverter : ISettingsComplexTypeConverter
    {
        private readonly SettingsLoader _loader;

        public HardwareTabsSettingsValueConverter(IServiceProvider serviceProvider)
        {
            _loader = ActivatorUtilities.CreateInstance<SettingsLoader>(serviceProvider);
        }

        public object Convert(IEnumerable<DRARAVANSetting> source, string station = null, int? tenantId = null)
        {
            if (source is null)
            {
                return null;
            }

            var result = new HardwareTabsSettingsInternal();
            _loader.ExecuteAsync(source, result).GetAwaiter().GetResult();
            // A missing stored integer counts as 0, so any non-null source yields a configuration.
            return result.HardwareTabsSettings.HasValue ? result.HardwareTabsSettings.Value.ToHardwareTabsSettingsConfiguration() : 0.ToHardwareTabsSettingsConfiguration();
        }

        public void ConvertBack(IEnumerable<DRARAVANSetting> source, object complexType, out object setting, string station = null, int? tenantId = null)
        {
            if (complexType is null)
            {
                setting = null;
                return;
            }

            setting = new HardwareTabsSettingsInternal();
            _loader.ExecuteAsync(source, setting).GetAwaiter().GetResult();
            // A value of another type leaves the loaded object as it was.
            if (complexType is not HardwareTabsSettingsConfiguration value)
            {
                return;
            }

            // When the configuration has no value, the loaded integer is kept.
            if (value.HasValue())
            {
                ((HardwareTabsSettingsInternal)setting).HardwareTabsSettings = value.ToInt32();
            }
        }
    }
}
