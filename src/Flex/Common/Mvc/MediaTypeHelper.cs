using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Net.Http.Headers;

namespace Flex.Common.Mvc
{
    /// <summary>
    /// Holds a fixed set of allowed media types and checks request types against them.
    /// </summary>
    public class MediaTypeHelper
    {
        /// <summary>
        /// Every type is parsed first, so a malformed type makes the constructor throw before
        /// ContentTypes is set.
        /// </summary>
        public MediaTypeHelper(params string[] contentTypes)
        {
            // validate types
            foreach (string contentType in contentTypes)
                MediaTypeHeaderValue.Parse(contentType);

            ContentTypes = GetContentTypes(contentTypes);
        }

        private static MediaTypeCollection GetContentTypes(IEnumerable<string> args)
        {
            List<string> mediaType = new List<string>();
            mediaType.AddRange(args);
            MediaTypeCollection types = new MediaTypeCollection();

            foreach (string arg in mediaType)
                types.Add(arg);

            return types;
        }

        public MediaTypeCollection ContentTypes { get; set; }

        /// <summary>
        /// Determines whether the media type is subset of any of the registered content type.
        /// </summary>
        /// <param name="requestMediaType">Request media type.</param>
        /// <returns>
        ///   <c>true</c> if the specified request media type is subset of any registered media type; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSubsetOfAnyContentType(string requestMediaType)
        {
            if (!string.IsNullOrEmpty(requestMediaType))
            {
                var mediaType = new MediaType(requestMediaType);

                for (int i = 0; i < ContentTypes.Count; i++)
                {
                    var contentType = new MediaType(ContentTypes[i]);
                    if (mediaType.IsSubsetOf(contentType))
                        return true;
                }
            }

            // A null or empty request type never matches, and neither does any type when
            // ContentTypes is empty.
            return false;
        }

        /// <summary>
        /// Builds and validates a new helper on every call. Malformed content types throw here even
        /// when requestMediaType is empty.
        /// </summary>
        public static bool IsSubsetOfAnyContentType(string requestMediaType, params string[] contentTypes)
        {
            var checker = new MediaTypeHelper(contentTypes);
            return checker.IsSubsetOfAnyContentType(requestMediaType);
        }
    }
}
