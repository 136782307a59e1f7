/*
 * Reads the DescriptionAttribute on a TagType member by reflection, returning its text or null
 * when the member has none.
 */
using System.ComponentModel;
using System.Reflection;

namespace BlazorStrap
{
    public static class EnumeratorExtensions
    {
        public static string ToDescriptionString(this TagType val)
        {
            var attributes = (DescriptionAttribute[])val.GetType().GetField(val.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return attributes.Length > 0 ? attributes[0].Description : null;
        }
    }
}
