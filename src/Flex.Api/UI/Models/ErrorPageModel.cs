/*
 * Bundles what an error page renders for one request: the page options, exception details, the
 * request's query, cookies, headers and route values, a description of the matched endpoint and a
 * title. Every member is settable and starts null.
 */
using Flex.UI.DeveloperException.ExceptionDetails;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Primitives;
using System.Collections.Generic;

namespace Flex.UI.Models
{
    public class ErrorPageModel
    {
        public DeveloperExceptionPageOptions Options { get; set; }

        public IEnumerable<ExceptionDetails> ErrorDetails { get; set; }

        public IQueryCollection Query { get; set; }

        public IRequestCookieCollection Cookies { get; set; }

        public IDictionary<string, StringValues> Headers { get; set; }

        public RouteValueDictionary RouteValues { get; set; }

        public EndpointModel Endpoint { get; set; }

        public string Title { get; set; }
    }
}
