/*
 * Builds the hardware tree for the current HTTP request by running every registered
 * ITreeBuilderService in ascending Order and concatenating what each one returns. Query parameters
 * are read once. Each service receives lower-case filter values, a flatten flag, a lower-case
 * type, a unique key and the full query. It needs a current HttpContext, since the query comes
 * from there.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Flex.Hardware.Services
{
    public class TreeBuilderServiceExecutor
    {
        private readonly IEnumerable<ITreeBuilderService> _services;
        private readonly IHttpContextAccessor _contextAccessor;

        public TreeBuilderServiceExecutor(IEnumerable<ITreeBuilderService> services, IHttpContextAccessor contextAccessor)
        {
            _services = services;
            _contextAccessor = contextAccessor;
        }

        public async Task<IEnumerable<HardwareTreeItem>> BuildTreeAsync()
        {
            var exceptions = new List<Exception>();
            var result = new List<HardwareTreeItem>();

            var queryList = _contextAccessor.HttpContext.Request.Query.ToDictionary(p => p.Key, p => p.Value);
            var query = new QueryCollection(queryList);

            // A missing parameter gives empty values, so filter becomes an empty set and flatten
            // false; flatten is true when any flatten value equals "true" ignoring case.
            var filter = query["filter"].Select(p => p.ToLower()).ToHashSet();
            var flatten = query["flatten"].Any(p => p.ToLower() == "true");
            // StringValues.ToString joins repeated values with commas before lower-casing; for
            // example, ?type=Door&type=Panel gives "door,panel".
            var type = query["type"].ToString().ToLower();
            // A missing or malformed uniqueKey leaves Guid.Empty.
            Guid.TryParse(query["uniqueKey"], out var uniqueKey);

            // Services run one after another, and a failing service does not stop the later ones.
            foreach (var service in _services.OrderBy(p => p.Order))
            {
                try
                {
                    var tmp = await service.BuildTreeAsync(filter, flatten, type, uniqueKey, query);
                    if (tmp != null && tmp.Any())
                        result.AddRange(tmp);
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // If any service failed, all collected items are dropped and every failure is thrown
            // together in one AggregateException.
            if (exceptions.Any())
                throw new AggregateException(exceptions);

            return result;
        }
    }
}
