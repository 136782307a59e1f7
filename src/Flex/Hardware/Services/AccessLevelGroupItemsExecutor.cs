/*
 * Runs each access-level-group item operation across every injected IAccessLevelGroupItemsService
 * whose LicenseCheck passes for the current DRARAVANFusion license, and joins their results into
 * one list. Every method follows the same path. It reads the license, filters the services and
 * sorts them by Order, then awaits them one at a time. Services that throw NotImplementedException
 * are skipped. Any other exception is logged and collected, and once the loop ends all collected
 * exceptions are thrown together as one AggregateException. AddItems, Delete, DeleteItems and
 * EditItems also expire the "AccessLevelGroupItemsServiceTimeSchedules" query cache tag before
 * that throw, so the cache is cleared even when some services fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Flex.API.DataObjects;
using Flex.Common;
using Flex.Common.License;
using Flex.Common.Services.Abstractions;
using Flex.Common.Validation;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Gurock.SmartInspect;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;
using DRARAVANFusion = Flex.Common.License.DRARAVANFusion;

namespace Flex.Hardware.Services;

/// <summary>
/// Provides all AccessLevelGroupItem related functionality.
/// </summary>
public class AccessLevelGroupItemsExecutor
{
#region Member Variables
    /// <summary>
    /// Filtered and sorted again on every call, so each call sees the full injected set and applies
    /// the license in force at that moment.
    /// </summary>
    private readonly IEnumerable<IAccessLevelGroupItemsService> _services;
    /// <summary>
    /// Opens a profiling scope around each public method and records every exception caught from a
    /// service.
    /// </summary>
    private readonly ISession _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly ILicenseService _licenseService;
#endregion
    
    /// <summary>
    /// Constructor. Injects Depenency Services.
    /// </summary>
    /// <param name="services"></param>
    public AccessLevelGroupItemsExecutor(ISession<AccessLevelGroupItemsExecutor> logger, IEnumerable<IAccessLevelGroupItemsService> services, DraravanFusionModel context, IMapper mapper,
        ILicenseService licenseService)
    {
        // The logger arrives typed to this class but is stored through the non-generic ISession
        // interface.
        _logger = logger;
        _services = services;
        _context = context;
        _mapper = mapper;
        _licenseService = licenseService;
    }

    /// <summary>
    /// Returns items that cannot be assigned
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupItem>> CannotAssign(IEnumerable<Guid> items)
    {
        // The using scope closes when the method leaves, including when the AggregateException
        // below is thrown.
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupItem>();
            
            // Read once per call and handed to every service's LicenseCheck, so all services in
            // this call are judged against the same license.
            var license = _licenseService.GetLicense<DRARAVANFusion>();

            // Ascending Order means a service with Order 1 runs before one with Order 5.
            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderBy(p => p.Order))
            {
                try
                {
                    // An empty items sequence skips every service, and the method returns an empty
                    // list. The sequence is enumerated again for each service and each callee, so
                    // a lazy query passed in is re-run each time.
                    if (items.Any())
                    {
                        // Every service receives the same item keys and reports the ones it cannot
                        // assign. The lists from all services are appended, so a key may appear
                        // more than once if several services reject it.
                        var ret = await service.CannotAssign(items);

                        // A null or empty answer contributes nothing rather than failing the call.
                        if (ret != null && ret.Any())
                        {
                            result.AddRange(ret);
                        }
                    }
                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    // Recording the failure instead of rethrowing lets the remaining services
                    // still run. For example, with three services where the second throws, the
                    // first and third still execute.
                    exceptions.Add(e);
                    _logger.LogException($"Error occured when executing service {service.GetType().FullName}.CannotAssign", e);
                }
            }

            if (exceptions.Any())
            {
                // In the three-service example, the caller receives one AggregateException holding
                // the second service's exception and never sees the items the other two returned.
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }
    
    /// <summary>
    /// Returns all availble items for an access level
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupAvailableItem>> GetAvailableItems()
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupAvailableItem>();
            
            var license = _licenseService.GetLicense<DRARAVANFusion>();

            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderBy(p => p.Order))
            {
                try
                {
                    // Takes no input, so every licensed service is asked, and the results are the
                    // concatenation of their lists in Order sequence.
                    var ret = await service.AvailableItems();

                    if (ret != null && ret.Any())
                    {
                        result.AddRange(ret);
                    }
                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.AvailableItems", e);
                }
            }

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }
    
    /// <summary>
    /// Returns change items for an access level group return type
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupItem>> GetItems(AccessLevelGroup group)
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupItem>();
            
            var license = _licenseService.GetLicense<DRARAVANFusion>();

            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderBy(p => p.Order))
            {
                try
                {
                    // Each service reports the items it holds for this group. A service that holds
                    // none may return null or an empty sequence.
                    var ret = await service.GetItems(group);

                    if (ret != null && ret.Any())
                    {
                        result.AddRange(ret);
                    }
                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.GetItems", e);
                }
            }

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }

    /// <summary>
    /// Adds items to an access level group
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupItem>> AddItems(AccessLevelGroup group, IEnumerable<AccessLevelGroupAddItem> items, bool force)
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupItem>();

            var license = _licenseService.GetLicense<DRARAVANFusion>();

            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderBy(p => p.Order))
            {                
                try
                {
                    // An empty items sequence means no service is called, and only the cache
                    // expiry below takes effect.
                    if (items.Any())
                    {
                        // The force flag is passed unchanged to every service, so this class
                        // leaves what it overrides to each service.
                        var ret = await service.AddItems(group, items, force);
                        
                        // The result is used without a null check here. A service that returns
                        // null causes a NullReferenceException, which the general catch then
                        // records as that service's failure.
                        if (ret.Any())
                        {
                            result.AddRange(ret);
                        }
                    }
                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.AddItems", e);
                }
            }
            
            // Remove cached query
            Z.EntityFramework.Plus.QueryCacheManager.ExpireTag("AccessLevelGroupItemsServiceTimeSchedules");

            // The cache tag has already expired by this point, so a failed add still makes later
            // time-schedule queries read fresh data. This class does not undo changes made by
            // services that succeeded before the failure.
            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }

    /// <summary>
    /// Deletes an access level group
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupItem>> Delete(AccessLevelGroup group)
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupItem>();
            
            var license = _licenseService.GetLicense<DRARAVANFusion>();

            // Descending Order reverses the add sequence. With Orders 1, 2 and 3, AddItems runs
            // them as 1, 2, 3 while Delete runs them as 3, 2, 1, so a service that depends on an
            // earlier one's data is cleared before that data.
            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderByDescending(p => p.Order))
            {
                try
                {
                    // Unlike the item-based methods, there is no input guard here, so every
                    // licensed service is always called for the group. A null return is handled
                    // the same way as in AddItems.
                    var ret = await service.Delete(group);

                    if (ret.Any())
                    {
                        result.AddRange(ret);
                    }

                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.Delete", e);
                }
            }
            
            // Remove cached query
            Z.EntityFramework.Plus.QueryCacheManager.ExpireTag("AccessLevelGroupItemsServiceTimeSchedules");

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }
    
    /// <summary>
    /// Deletes access level group items
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupItem>> DeleteItems(AccessLevelGroup group, IEnumerable<Guid> items)
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupItem>();
            
            var license = _licenseService.GetLicense<DRARAVANFusion>();

            // Uses the same reverse order as Delete, so removal mirrors the ascending order used
            // to add items.
            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderByDescending(p => p.Order))
            {    
                try
                {
                    // No service is called for an empty key list, but the cache tag is still
                    // expired below.
                    if (items.Any())
                    {
                        // Each service receives the same group and keys and returns the items it
                        // removed. The combined list therefore covers every service that handled
                        // any of the keys.
                        var ret = await service.DeleteItems(group, items);

                        if (ret.Any())
                        {
                            result.AddRange(ret);
                        }
                    }

                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.DeleteItems", e);
                }
            }
            
            // Remove cached query
            Z.EntityFramework.Plus.QueryCacheManager.ExpireTag("AccessLevelGroupItemsServiceTimeSchedules");
            // Expiry happens before this check, for the same reason as in AddItems.
            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }
    
    /// <summary>
    /// Edits access level group items
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<AccessLevelGroupItem>> EditItems(AccessLevelGroup group, IEnumerable<AccessLevelGroupAddItem> items)
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<AccessLevelGroupItem>();

            var license = _licenseService.GetLicense<DRARAVANFusion>();
            
            // Runs in ascending Order, the same as AddItems, because edits reuse the add item
            // shape.
            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderBy(p => p.Order))
            {
                try
                {
                    if (items.Any())
                    {
                        // The full set of edit items goes to every service, and each returns the
                        // items it changed. A null return is handled the same way as in AddItems.
                        var ret = await service.EditItems(group, items);

                        if (ret.Any())
                        {
                            result.AddRange(ret);
                        }
                    }

                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.EditItems", e);
                }
            }
            
            // Remove cached query
            Z.EntityFramework.Plus.QueryCacheManager.ExpireTag("AccessLevelGroupItemsServiceTimeSchedules");

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            return result;
        }
    }
    
    /// <summary>
    /// Validate time schedules
    /// </summary>
    /// <returns>IEnumerable</returns>
    public async Task<IEnumerable<ValidationFailure>> ValidateTimeSchedules(IEnumerable<AccessLevelGroupAddItem> items)
    {
        using (_logger.TrackMethod(Level.Profile, this))
        {
            var exceptions = new List<Exception>();
            var result = new List<ValidationFailure>();

            var license = _licenseService.GetLicense<DRARAVANFusion>();
            
            foreach (var service in _services.Where(p => p.LicenseCheck(license)).OrderBy(p => p.Order))
            {
                try
                {
                    // An empty items sequence gives an empty failure list. The caller cannot tell
                    // this apart from items that passed every service's validation.
                    if (items.Any())
                    {
                        // Only reads and validates. No cache tag is expired in this method,
                        // because nothing is changed.
                        var ret = await service.ValidateTimeSchedules(items);
                        // Failures from all licensed services are combined, so the caller sees
                        // every module's objections in one list rather than only the first
                        // service's.
                        result.SafeAddRange(ret);
                    }
                }
                catch (NotImplementedException)
                {
                    // doesnt contain any overrides, so can be ignored
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                    _logger.LogException($"Error occurred when executing service {service.GetType().FullName}.ValidateTimeSchedules", e);
                }
            }

            if (exceptions.Any())
            {
                throw new AggregateException(exceptions);
            }

            // A service that throws does not add its failures to this list. The method throws the
            // AggregateException instead of returning a partial list.
            return result;
        }
    }
}
