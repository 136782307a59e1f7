namespace Flex.UI.Models
{
    /// <summary>
    /// Summary of a routing endpoint, copied into plain strings so the error page can display it.
    /// </summary>
    public sealed class EndpointModel
    {
        /// <summary>
        /// Name of the routing endpoint
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Pattern to match
        /// </summary>
        public string RoutePattern { get; set; }

        /// <summary>
        /// Order in which the route pattern will be matched.
        /// </summary>
        public int? Order { get; set; }

        /// <summary>
        /// What http methods are allowed to get to this endpoint
        /// </summary>
        public string HttpMethods { get; set; }
    }
}
