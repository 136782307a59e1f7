/*
 * Base MVC controller built on the JSend helpers. It turns store results into JSend HTTP responses
 * and pages IQueryables into PagedResults with next and previous links. It also builds absolute or
 * root-relative URLs from the current request. Both paging methods take one page, count the whole
 * query, then pass to BuildPagedResults, which works out the page count and links. Both
 * GenerateUrl overloads use AppendPathAndFragment, which puts the request's PathBase in front of
 * the path.
 */
using System.Text;
using Flex.Common.JSend.Mvc;
using Flex.Common.Security.Jwt;
using Flex.Common.Stores;
using Flurl;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace Flex.Common.MVC
{
    public abstract class BaseController : JSendController
    {

        [NonAction]
        protected ActionResult CreateHttpResult(StoreResult result)
        {
            // Success and NotModified both return plain Ok. Failed returns BadRequest with the
            // message, and NotFound returns NotFound. OperationError and InternalError return
            // BadRequest carrying the exception too. Any other value falls through to a 500.
            switch (result.Result)
            {
                case StoreOperationResult.Success:
                    return JSendOk();
                case StoreOperationResult.NotModified:
                    return JSendOk();
                case StoreOperationResult.Failed:
                    return JSendBadRequest(result.Message);
                case StoreOperationResult.NotFound:
                    return JSendNotFound(result.Message);
                case StoreOperationResult.OperationError:
                case StoreOperationResult.InternalError:
                    return JSendBadRequest(result.Message, result.Exception);
            }

            return JSendInternalServerError();
        }

        [NonAction]
        protected ActionResult CreateHttpResult<T>(StoreResult<T> result, string urlLink = null)
        {
            switch (result.Result)
            {
                
                // When urlLink is given, success becomes Created pointing at that link.
                // NotModified always returns plain Ok.
                case StoreOperationResult.Success:
                    if (urlLink == null)
                        return JSendOk(result.ReturnValue);
                    return JSendCreated(urlLink, result.ReturnValue);
                case StoreOperationResult.NotModified:
                    return JSendOk(result.ReturnValue);
                case StoreOperationResult.Failed:
                    return JSendBadRequest(result.Message);
                case StoreOperationResult.NotFound:
                    return JSendNotFound(result.Message);
                case StoreOperationResult.OperationError:
                case StoreOperationResult.InternalError:
                    return JSendBadRequest(result.Message, result.Exception);
            }

            return JSendInternalServerError();
        }

        [NonAction]
        protected async Task<PagedResults<TReturn>> CreatePagedResultsAsync<TReturn>(
            IQueryable<TReturn> queryable,
            int page,
            int pageSize,
            string urlLink)
        {
            // Pages count from 1: page 3 with pageSize 20 skips 40 rows.
            var skip = pageSize * (page - 1);

            var projection = queryable
                .Skip(skip)
                .Take(pageSize);
            
            int totalNumberOfRecords;
            List<TReturn> results;

            // Only a source that implements IAsyncEnumerable, as EF Core queries do, takes the
            // async path. CountAsync and ToListAsync throw on plain in-memory queryables, so those
            // use Count and ToList instead.
            if (projection is IAsyncEnumerable<TReturn>)
            {
                // The count runs on the unpaged query, so the total covers every record, not just
                // this page.
                totalNumberOfRecords = await queryable.CountAsync();
                results = await projection.ToListAsync();
            }
            else
            {
                totalNumberOfRecords = queryable.Count();
                results = projection.ToList();
            }

            return BuildPagedResults(page, pageSize, urlLink, totalNumberOfRecords, results);
        }

        [NonAction]
        protected PagedResults<TReturn> CreatePagedResults<TReturn>(
            IQueryable<TReturn> queryable,
            int page,
            int pageSize,
            string urlLink)
        {
            var skip = pageSize * (page - 1);
            
            var projection = queryable.Skip(skip)
                .Take(pageSize);
            
            // Same as the async version, but always synchronous: one count query on the whole
            // source, then one page query.
            var totalNumberOfRecords = queryable.Count();
            var results = projection.ToList();
           
            return BuildPagedResults(page, pageSize, urlLink, totalNumberOfRecords, results);
        }

        protected string GenerateUrl(string virtualPath, string fragment = null)
        {
            // Scheme and host come from the current request, so the URL matches how the caller
            // reached the server.
            var protocol = HttpContext.Request.Scheme;
            var host = HttpContext.Request.Host.ToUriComponent();

            return GenerateUrl(protocol, host, virtualPath, fragment);
        }
        
        /// <summary>
        /// Generates an url based on the parameters supplied.
        /// </summary>
        protected string GenerateUrl(string protocol, string host, string virtualPath, string fragment = null)
        {
            var builder = new StringBuilder();

            try
            {
                // With neither protocol nor host, the result is a root-relative path that is made
                // to start with "/".
                if (string.IsNullOrEmpty(protocol)
                    && string.IsNullOrEmpty(host))
                {
                    AppendPathAndFragment(builder, virtualPath, fragment);

                    if (builder.Length == 0
                        || builder[0] != '/')
                    {
                        builder.Insert(0, '/');
                    }
                }
                else
                {
                    protocol = (string.IsNullOrEmpty(protocol)) ? "http" : protocol;

                    builder.Append(protocol);
                    builder.Append("://");

                    host = (string.IsNullOrEmpty(host)) ? HttpContext.Request.Host.Value : host;
                    builder.Append(host);

                    AppendPathAndFragment(builder, virtualPath, fragment);
                }

                return builder.ToString();
            }
            finally
            {
                // The return value is captured before finally runs, so clearing the builder does
                // not change the result.
                builder.Clear();
            }
        }

        /// <summary>
        /// A null or empty id gives a 400 response. Otherwise the id is returned with an absolute
        /// URL to its job-details page.
        /// </summary>
        protected IActionResult CreateTaskResult(string? taskId)
        {
            if (string.IsNullOrEmpty(taskId))
            {
                return this.JSendBadRequest("Unable to execute command");
            }

            return this.JSendOk(new TaskResult()
            {
                Id = taskId,
                Url = this.GenerateUrl($"/tasks/jobs/details/{taskId}")
            });
        }

        /// <summary>
        /// Copies the paging metadata from the primary results and swaps in the expanded list as
        /// Data. The list's length is not checked against PageSize.
        /// </summary>
        public PagedResults<TExpandedResults> ExpandPagedResults<TExpandedResults, TReturn>
            (PagedResults<TReturn> primaryPagedResults, List<TExpandedResults> results   )
        {
            return new PagedResults<TExpandedResults>()
            {
                Data = results,
                PageNumber = primaryPagedResults.PageNumber,
                PageSize = primaryPagedResults.PageSize,
                TotalNumberOfPages = primaryPagedResults.TotalNumberOfPages,
                TotalNumberOfRecords = primaryPagedResults.TotalNumberOfRecords,
                NextPageUrl = primaryPagedResults.NextPageUrl,
                PreviousPageUrl = primaryPagedResults.PreviousPageUrl
            };
            
        }
        
        private PagedResults<TReturn> BuildPagedResults<TReturn>(
            int page,
            int pageSize,
            string urlLink,
            int totalNumberOfRecords,
            List<TReturn> results)
        {
            // Ceiling division: 45 records at pageSize 20 gives 2 + 1 = 3 pages. pageSize must be
            // non-zero, or this throws DivideByZeroException.
            int remainder = totalNumberOfRecords % pageSize;
            int totalNumberOfPages = totalNumberOfRecords / pageSize + (remainder == 0 ? 0 : 1);
            // There is no next link on the last page or on an empty page. Previous needs page > 1
            // and data, so a page past the end gets neither link.
            string nextPageUrl = (results.Count > 0 && page != totalNumberOfPages) ? PageUrl(page + 1, pageSize, urlLink) : null;
            string previousPageUrl = (results.Count > 0 && page > 1) ? PageUrl(page - 1, pageSize, urlLink) : null;

            return new PagedResults<TReturn>()
            {
                Data = results,
                PageNumber = page,
                PageSize = results.Count,
                TotalNumberOfPages = totalNumberOfPages,
                TotalNumberOfRecords = totalNumberOfRecords,
                NextPageUrl = nextPageUrl,
                PreviousPageUrl = previousPageUrl
            };
        }

        private static string PageUrl(int page, int pageSize, string urlLink)
        {
            // SetQueryParam replaces any page or pageSize already on urlLink instead of adding
            // duplicates.
            return urlLink
                .SetQueryParam("page", page)
                .SetQueryParam("pageSize", pageSize);
        }
        
        private void AppendPathAndFragment(StringBuilder builder, string virtualPath, string fragment)
        {
            // PathBase has a value when the app is mounted under a sub-path.
            PathString pathBaseValue = this.HttpContext.Request.PathBase;

            if (!pathBaseValue.HasValue)
            {
                // Without a base, an empty path becomes "/". Otherwise exactly one "/" is ensured
                // before the path.
                if (virtualPath.Length == 0)
                {
                    builder.Append("/");
                }
                else
                {
                    if (!virtualPath.StartsWith("/", StringComparison.Ordinal))
                    {
                        builder.Append("/");
                    }

                    builder.Append(virtualPath);
                }
            }
            else if (virtualPath.Length == 0)
            {
                // With a base and an empty path, only the base is written.
                builder.Append(pathBaseValue.Value);
            }
            else
            {
                builder.Append(pathBaseValue.Value);

                // A trailing slash on the base is dropped, so "/api/" plus "x" becomes "/api/x"
                // and never "//".
                if (pathBaseValue.Value.EndsWith("/", StringComparison.Ordinal))
                {
                    builder.Length--;
                }
                if (!virtualPath.StartsWith("/", StringComparison.Ordinal))
                {
                    builder.Append("/");
                }
                builder.Append(virtualPath);
            }

            // "#" and the fragment are added only when the fragment is non-empty.
            if (!string.IsNullOrEmpty(fragment))
            {
                builder.Append("#")
                    .Append(fragment);
            }
        }

        [HttpPost]
        [Route("RenderPartial")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [NonAction]
        public IActionResult Partial(string view, [FromForm] IFormCollection data)
        {
            // Each posted form field is copied into ViewData under its own key. ViewBag reads the
            // same data, so the partial can use the fields by name.
            foreach (var key in data
                         .Keys)
            {
                ViewData[key] = data[key];
            }

            return PartialView(view, ViewBag);
        }

        [HttpPost]
        [Route("RenderPartial/{location}/{view}")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [NonAction]
        public IActionResult Partial(string location, string view, [FromForm] IFormCollection data)
        {
            foreach (var key in data
                         .Keys)
            {
                ViewData[key] = data[key];
            }

            // The view path is "location/view", for example "Shared/_Row" from location "Shared"
            // and view "_Row".
            return PartialView($"{location}/{view}", ViewBag);
        }

        [HttpGet]
        [Route("RenderPartial/{location}/{view}")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [NonAction]
        public IActionResult Partial(string location, string view)
        {
            // The GET versions render with whatever ViewData already holds, without copying any
            // form values.
            return PartialView($"{location}/{view}", ViewBag);
        }

        [HttpGet]
        [Route("RenderPartial")]
        [ApiExplorerSettings(IgnoreApi = true)]
        [NonAction]
        public IActionResult Partial(string view)
        {
            return PartialView(view, ViewBag);
        }

       
    }
}
