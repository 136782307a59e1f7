using Microsoft.Net.Http.Headers;

namespace Flex.Common.Mvc
{
    /// <summary>
    /// Defines well known <see cref="MediaTypeHeaderValue"/> instances for commonly used media types.
    /// </summary>
    public static class MediaTypeHeaderValues
    {
        /// <summary>
        /// "text/plain"
        /// </summary>
        public static readonly string TextPlain = "text/plain";

        /// <summary>
        /// "application/json"
        /// </summary>
        public static readonly string ApplicationJson = "application/json";

        /// <summary>
        /// "text/json"
        /// </summary>
        public static readonly string TextJson = "text/json";

        /// <summary>
        /// "application/json-patch+json"
        /// </summary>
        public static readonly string ApplicationJsonPatch = "application/json-patch+json";

        /// <summary>
        /// "application/*+json"
        /// </summary>
        public static readonly string ApplicationAnyJson = "application/*+json";

        /// <summary>
        /// MediaTypeHeaderValue for "text/plain"
        /// </summary>
        public static readonly MediaTypeHeaderValue TextPlainHeader =
            MediaTypeHeaderValue.Parse(TextPlain).CopyAsReadOnly();

        /// <summary>
        /// MediaTypeHeaderValue for "application/json"
        /// </summary>
        public static readonly MediaTypeHeaderValue ApplicationJsonHeader =
            MediaTypeHeaderValue.Parse(ApplicationJson).CopyAsReadOnly();

        /// <summary>
        /// MediaTypeHeaderValue for "text/json"
        /// </summary>
        public static readonly MediaTypeHeaderValue TextJsonHeader =
            MediaTypeHeaderValue.Parse(TextJson).CopyAsReadOnly();

        /// <summary>
        /// MediaTypeHeaderValue for "application/json-patch+json"
        /// </summary>
        public static readonly MediaTypeHeaderValue ApplicationJsonPatchHeader =
            MediaTypeHeaderValue.Parse(ApplicationJsonPatch).CopyAsReadOnly();

        /// <summary>
        /// MediaTypeHeaderValue for "application/*+json"
        /// </summary>
        public static readonly MediaTypeHeaderValue ApplicationAnyJsonSyntaxHeader =
            MediaTypeHeaderValue.Parse(ApplicationAnyJson).CopyAsReadOnly();
    }
}
