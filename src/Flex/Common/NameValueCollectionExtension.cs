/*
 * Builds a URL query string from a NameValueCollection, URL-encoding every key and value and
 * joining the pairs with "&" and "=". So { a: "x y" } gives "?a=x+y", and an empty collection
 * gives just "?" or an empty string.
 */
namespace Flex.Common
{
    using System;
    using System.Linq;
    using System.Collections.Specialized;
    using System.Web;

    internal static class NameValueCollectionExtension
    {
        public static string ToQueryString(this NameValueCollection self)
        {
            return self.ToQueryString(true);
        }

        /// <summary>
        /// The indexer joins repeated values for one key with commas, which are then encoded into
        /// the single value.
        /// </summary>
        public static string ToQueryString(this NameValueCollection self, Boolean IncludeStartingDelim)
        {
            return (IncludeStartingDelim ? "?" : String.Empty) +

                string.Join("&", Array.ConvertAll(self.AllKeys, key =>
                    string.Join("=", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(self[key]))
                ));
        }
    }
}
