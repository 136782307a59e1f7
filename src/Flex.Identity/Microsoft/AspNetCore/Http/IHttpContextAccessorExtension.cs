using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNetCore.Http
{
    public static class IHttpContextAccessorExtension
    {
        /// <summary>
        /// Get an IHttpContextAccessor's caller IP.
        /// </summary>
        /// <param name="self">An IHttpContextAccessor or an object that can return an IHttpContextAccessor.</param>
        /// <param name="tryUseXForwardHeader">If true, this method will first attempt to get the caller's IP from the X-Forwarded-For HTTP header.</param>
        /// <returns>The caller's IP.</returns>
        public static string? GetRequestIP(this IHttpContextAccessor self, bool tryUseXForwardHeader = false)
        {
            string? ip = null;

            // X-Forwarded-For (csv list): the first entry in the list is used.
            if (tryUseXForwardHeader)
                ip = SplitCsv(self.GetHeaderValueAs<string>("X-Forwarded-For")).FirstOrDefault();

            if (string.IsNullOrWhiteSpace(ip) && self.HttpContext?.Connection?.RemoteIpAddress != null)
                ip = self.HttpContext.Connection.RemoteIpAddress.ToString();

            if (string.IsNullOrWhiteSpace(ip))
                ip = self.GetHeaderValueAs<string>("REMOTE_ADDR");

            if (string.IsNullOrWhiteSpace(ip))
                throw new Exception("Unable to determine caller's IP.");

            return ip;
        }       
        
        static T? GetHeaderValueAs<T>(this IHttpContextAccessor self, string headerName)
        {
            Microsoft.Extensions.Primitives.StringValues values;

            if (self.HttpContext?.Request?.Headers?.TryGetValue(headerName, out values) ?? false)
            {
                string rawValues = values.ToString();   // writes out as Csv when there are multiple.

                if (!string.IsNullOrEmpty(rawValues))
                    return (T)Convert.ChangeType(values.ToString(), typeof(T));
            }
            return default(T);
        }      
        
        static IEnumerable<string>? SplitCsv(this string? csvList, bool nullOrWhitespaceInputReturnsNull = false)
        {
            if (string.IsNullOrWhiteSpace(csvList)) return nullOrWhitespaceInputReturnsNull ? null : new List<string>();
            return csvList?.TrimEnd(',').Split(',').AsEnumerable<string>().Select(s => s.Trim()).ToList();
        }
    }
}
