/*
 * Applies a new value to a list of named configuration entries: the first entry with that name is
 * updated or removed, and a missing name is appended.
 */
using Flex.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace Flex.Hardware.Axis.Extensions
{
    /// <summary>
    /// Extension methods for lists of AXIS configuration entries.
    /// </summary>
    public static class AxisConfigExtension
    {
        public static void Update(this IList<AxisConfig> self, string name, object value)
        {
            var config = self.FirstOrDefault(p => p.Name == name);
            if (config != default)
            {
                // An empty rendered value removes the entry; a null value throws on ToString.
                if (string.IsNullOrEmpty(value.ToString())) self.Remove(config);
                else config.Value = value.ToString();
                
            }
            else
            {
                self.Add(new AxisConfig { Name = name, Value = value.ToString() });
            }
        }
    }
}
