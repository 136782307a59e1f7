using Flex.EntityFrameworkCore;
using System;
using System.Collections.Generic;

namespace Flex.API.Attributes.Settings.Helpers
{
    /// <summary>
    /// Interface for converting groups of settings to and from complex types.
    /// </summary>
    internal interface ISettingsComplexTypeConverter
    {
        /// <summary>
        /// Converts an array of settings to a single complex object type.
        /// </summary>
        /// <param name="source">The source list of settings.</param>
        /// <param name="station">The station the source settings were found.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <returns></returns>
        object Convert(IEnumerable<DRARAVANSetting> source, string station = null, int? tenantId = null);

        /// <summary>
        /// Converts a complex type from the cache object to the database source setting.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="complexType">Type of the complex.</param>
        /// <param name="setting">The source setting.</param>
        /// <param name="station">Name of the station.</param>
        /// <param name="tenantId">The station identifier.</param>
        void ConvertBack(IEnumerable<DRARAVANSetting> source, object complexType, out object setting, string station = null, int? tenantId = null);
    }
}
