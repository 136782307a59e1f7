using System;
using System.Collections.Generic;
using System.Linq;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;

namespace Flex.Hardware.Services;

/// <summary>
/// Provides all AccessLevelPersonnelCredentialList related functionality.
/// </summary>
public class AccessLevelPersonnelCredentialListServiceExecutor
{
#region Member Variables
    private readonly IEnumerable<IAccessLevelPersonnelCredentialListService> _services;
#endregion
    
    /// <summary>
    /// Constructor. Injects Depenency Services.
    /// </summary>
    /// <param name="services"></param>
    public AccessLevelPersonnelCredentialListServiceExecutor(IEnumerable<IAccessLevelPersonnelCredentialListService> services)
    {
        _services = services;
    }

    /// <summary>
    /// Returns all an Access Level Personnel Credential List Item for an access level group
    /// </summary>
    /// <returns>IEnumerable</returns>
    public IEnumerable<AccessLevelPersonnelCredentialItem> GetItems(Guid groupKey)
    {
        var exceptions = new List<Exception>();
        var result = new List<AccessLevelPersonnelCredentialItem>();
        
        // No license filter is applied here, so every registered module is asked, in ascending
        // Order.
        foreach (var service in _services.OrderBy(p => p.Order))
        {
            try
            {
                var ret = service.GetItems(groupKey);

                if (ret != null && ret.Any()) {
                    result.AddRange(ret);
                }
            }
            catch (NotImplementedException)
            {
                // A module without this lookup is skipped.
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }
        }

        if (exceptions.Any())
        {
            // Nothing is logged here; all failures reach the caller only through this
            // AggregateException, and any items already gathered are discarded.
            throw new AggregateException(exceptions);
        }

        return result;
    }
}
