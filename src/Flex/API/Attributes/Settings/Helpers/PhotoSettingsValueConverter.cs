/*
 * Converts between stored settings and a PhotoNamingConfiguration that is held as one integer.
 * Convert loads PhotoNameSettings through a SettingsLoader and expands its optional integer, while
 * ConvertBack reloads that object and stores the configuration's integer form in it.
 */
using Flex.API.DataObjects;
using Flex.API.DataObjects.Settings.Helpers;
using Flex.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace Flex.API.Attributes.Settings.Helpers
{
    internal class PhotoSettingsValueConverter : ISettingsComplexTypeConverter
    {
        private readonly SettingsLoader _loader;

        public PhotoSettingsValueConverter(IServiceProvider serviceProvider)
        {
            _loader = ActivatorUtilities.CreateInstance<SettingsLoader>(serviceProvider);
        }

        public object Convert(IEnumerable<DRARAVANSetting> source, string station = null, int? tenantId = null)
        {
            if (source is null)
            {
                return null;
            }
            var result = new PhotoNameSettings();
            _loader.ExecuteAsync(source, result).GetAwaiter().GetResult();
            // A missing stored integer counts as 0, so any non-null source yields a configuration.
            return result.PhotoNameConfiguration.HasValue ? result.PhotoNameConfiguration.Value.ToPhotoNamingConfiguration() : 0.ToPhotoNamingConfiguration();
        }

        public void ConvertBack(IEnumerable<DRARAVANSetting> source, object complexType, out object photoNameSettings, string station = null, int? tenantId = null)
        {
            if (complexType is null)
            {
                photoNameSettings = null;
                return;
            }

            photoNameSettings = new PhotoNameSettings();
            _loader.ExecuteAsync(source, photoNameSettings).GetAwaiter().GetResult();
            // A value of another type leaves the loaded object as it was.
            if (complexType is not PhotoNamingConfiguration value)
            {
                return;
            }

            // When the configuration has no value, the loaded integer is kept.
            if (value.HasValue())
            {
                ((PhotoNameSettings)photoNameSettings).PhotoNameConfiguration = value.ToInt32();
            }
        }
    }
}
