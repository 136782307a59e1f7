/*
 * Turns a NameValueCollection into a URL query string, a comma-joined parameter list, or a
 * dictionary. The typed dictionary parses each key and value with the TypeDescriptor converter for
 * its type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;

namespace System.Collections.Specialized
{
    public static class NameValueCollectionExtension
    {
        public static string ToQueryString(this NameValueCollection self)
        {
            // Keys and values are URL-encoded, so {a: "x y"} gives "a=x+y".
            return string.Join("&",
                Array.ConvertAll(self.AllKeys,
                    key => string.Format("{0}={1}", WebUtility.UrlEncode(key), WebUtility.UrlEncode(self[key]))));
        }

        public static string ToInitParams(this NameValueCollection self)
        {
            // Encodes pairs like ToQueryString but separates them with commas.
            return string.Join(",",
                Array.ConvertAll(self.AllKeys,
                    key => string.Format("{0}={1}", WebUtility.UrlEncode(key), WebUtility.UrlEncode(self[key]))));
        }

        public static Dictionary<string, string> ToDictionary(this NameValueCollection self)
        {
            // Several values under one key arrive as a single comma-joined string.
            return self.AllKeys.ToDictionary(k => k, k => self[k]);
        }

        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this NameValueCollection self)
        {
            var dictionary = new Dictionary<TKey, TValue>();

            var kconv = TypeDescriptor.GetConverter(typeof(TKey));
            var vconv = TypeDescriptor.GetConverter(typeof(TValue));

            foreach (string k in self)
            {
                var key = (TKey)kconv.ConvertFromString(k);
                var val = (TValue)vconv.ConvertFromString(self[k]);

                // Pairs whose key converts to null are skipped. Keys "1" and "01" both convert to
                // int 1, so Add throws on the second.
                if (key != null)
                {
                    dictionary.Add(key, val);
                }
            }

            return dictionary;
        }
    }
}
