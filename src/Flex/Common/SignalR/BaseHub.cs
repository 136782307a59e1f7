/*
 * Base SignalR hubs that turn store results into JSend responses, page queries, and build URLs
 * from the connection's HTTP request. CreateResult maps a StoreResult status to a JSend status.
 * Both paging methods count the whole query, fetch one page and pass both to BuildPagedResults for
 * the page totals. GenerateUrl reads the scheme, host and PathBase of the current request, and
 * AppendPathAndFragment joins PathBase to the path. BaseHub<T> adds strongly typed clients, built
 * by reflection over the untyped base clients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Flex.Common.JSend.Responses;
using Flex.Common.JSend.SignalR;
using Flex.Common.Stores;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;

namespace Flex.Common.SignalR;

public abstract class BaseHub : JSendHub
{
    /// <summary>
    /// Success and NotModified both return OK with ReturnValue. Failed, OperationError and
    /// InternalError all become bad request with Message, and NotFound becomes not found. Any other
    /// status falls to an internal server error that carries no message.
    /// </summary>
    protected IJSendResponse CreateResult<T>(StoreResult<T> result)
    {
        switch (result.Result)
        {
            case StoreOperationResult.Success:
                return JSendOk(result.ReturnValue);
            case StoreOperationResult.NotModified:
                return JSendOk(result.ReturnValue);
            case StoreOperationResult.Failed:
                return JSendBadRequest(result.Message);
            case StoreOperationResult.NotFound:
                return JSendNotFound(result.Message);
            case StoreOperationResult.OperationError:
            case StoreOperationResult.InternalError:
                return JSendBadRequest(result.Message);
            default:
                return JSendInternalServerError();
        }
    }

    [NonAction]
    protected async Task<PagedResults<TReturn>> CreatePagedResultsAsync<TReturn>(IQueryable<TReturn> queryable, int page, int pageSize)
    {
        // Pages are 1-based: page 1 skips nothing, and page 3 with pageSize 20 skips 40 rows.
        var skip = pageSize * (page - 1);

        var projection = queryable.Skip(skip).Take(pageSize);

        // The count runs on the unpaged query, so the total covers every matching record; it is a
        // separate round trip from the page fetch.
        var totalNumberOfRecords = await queryable.CountAsync();

        var results = await projection.ToListAsync();

        return BuildPagedResults(page, pageSize, totalNumberOfRecords, results);
    }

    /// <summary>
    /// This is the synchronous twin of CreatePagedResultsAsync, with the same skip arithmetic and
    /// the same totals.
    /// </summary>
    protected PagedResults<TReturn> CreatePagedResults<TReturn>(IQueryable<TReturn> queryable, int page, int pageSize)
    {
        var skip = pageSize * (page - 1);

        var projection = queryable.Skip(skip).Take(pageSize);

        var totalNumberOfRecords = queryable.Count();

        var results = projection.ToList();

        return BuildPagedResults(page, pageSize, totalNumberOfRecords, results);
    }

    protected string GenerateUrl(string virtualPath, string fragment = null)
    {
        var httpContext = Context.GetHttpContext();

        var protocol = httpContext.Request.Scheme;
        
        // ToUriComponent returns the host in URI form, so internationalized host names come back
        // punycode-encoded.
        var host = httpContext.Request.Host.ToUriComponent();
        
        return GenerateUrl(protocol, host, virtualPath, fragment);
    }
    
    protected string GenerateUrl(string protocol, string host, string virtualPath, string fragment = null)
    {
        var httpContext = Context.GetHttpContext();

        var uriBuilder = new StringBuilder();

        try
        {
            if (string.IsNullOrEmpty(protocol) && string.IsNullOrEmpty(host))
            {
                AppendPathAndFragment(uriBuilder, virtualPath, fragment);
                
                if (uriBuilder.Length == 0 || uriBuilder[0] != '/')
                {
                    uriBuilder.Insert(0, '/');
                }
            }
            else
            {
                protocol = string.IsNullOrEmpty(protocol) ? "http" : protocol;
                uriBuilder.Append(protocol);
                uriBuilder.Append("://");

                host = string.IsNullOrEmpty(host) ? httpContext.Request.Host.Value : host;
                uriBuilder.Append(host);

                AppendPathAndFragment(uriBuilder, virtualPath, fragment);
            }

            return uriBuilder.ToString();
        }
        finally
        {
            // The finally block runs after ToString has produced the return value, so clearing the
            // builder does not change the returned string.
            uriBuilder.Clear();
        }
    }

    /// <summary>
    /// An empty task id yields a bad request. Otherwise the result carries the id and an absolute
    /// URL to that task's job details page.
    /// </summary>
    protected IJSendResponse CreateTaskResult(string taskId)
    {
        if (string.IsNullOrEmpty(taskId))
        {
            return JSendBadRequest<string>("Unable to execute command");
        }
        
        return JSendOk(new TaskResult
        {
            Id = taskId,
            Url = GenerateUrl($"/tasks/jobs/details/{taskId}")
        });
    }

    private PagedResults<TReturn> BuildPagedResults<TReturn>(int page, int pageSize, int totalNumberOfRecords, List<TReturn> results)
    {
        // This computes ceiling division: 45 records with pageSize 20 give 45 / 20 = 2, plus 1 for
        // the remainder 5, so 3 pages. A pageSize of 0 throws DivideByZeroException here.
        var remainder = totalNumberOfRecords % pageSize;
        var calcTotalPages = totalNumberOfRecords / pageSize + (remainder == 0 ? 0 : 1);
        
        return new PagedResults<TReturn>
        {
            Data = results,
            PageNumber = page,
            PageSize = results.Count,
            TotalNumberOfPages = calcTotalPages,
            TotalNumberOfRecords = totalNumberOfRecords
        };
    }

    /// <summary>
    /// Appends PathBase and virtualPath with one slash between them, then "#fragment" if a fragment
    /// is given. With an empty virtualPath, the result is "/" when there is no PathBase, or
    /// PathBase alone when there is one. A null virtualPath throws at its Length check.
    /// </summary>
    private void AppendPathAndFragment(StringBuilder builder, string virtualPath, string fragment)
    {
        var httpContext = Context.GetHttpContext();
        var pathBase = httpContext.Request.PathBase;
        if (!pathBase.HasValue)
        {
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
        else
        {
            if (virtualPath.Length == 0)
            {
                builder.Append(pathBase.Value);
            }
            else
            {
                builder.Append(pathBase.Value);
                if (pathBase.Value.EndsWith("/", StringComparison.Ordinal))
                {
                    // Dropping PathBase's trailing slash keeps the join from producing "//" when
                    // the slash is added back below.
                    builder.Length--;
                }

                if (!virtualPath.StartsWith("/", StringComparison.Ordinal))
                {
                    builder.Append("/");
                }

                builder.Append(virtualPath);
            }
        }

        if (!string.IsNullOrEmpty(fragment))
        {
            builder.Append("#").Append(fragment);
        }
    }
}

public abstract class BaseHub<T> : BaseHub where T : class
{
    private IHubCallerClients<T> _clients;

    /// <summary>
    /// Hides the base Clients. On first read it wraps base.Clients in SignalR's internal
    /// TypedHubClients&lt;T&gt;, found by its type name, and caches the wrapper per hub instance.
    /// If that type name is missing from the SignalR assembly, MakeGenericType is called on null
    /// and throws.
    /// </summary>
    public new IHubCallerClients<T> Clients
    {
        get
        {
            if (_clients == null)
            {
                var typeHubClients = typeof(Hub).Assembly.GetType("Microsoft.AspNetCore.SignalR.Internal.TypedHubClients`1").MakeGenericType(typeof(T));
                _clients = Activator.CreateInstance(typeHubClients, base.Clients) as IHubCallerClients<T>;
            }

            return _clients;

        }
        // Assigning a value replaces the cached wrapper and skips the reflection path.
        set => _clients = value;
    }
}
