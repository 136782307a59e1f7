/*
 * Reads tenants from the database for the API, always leaving out the row with TenantID 1.
 * CountAsync counts tenants with an optional string filter, and GetAllAsync returns them sorted by
 * name as Tenant data objects. Each call runs inside a SmartInspect method-tracking scope. Any
 * exception becomes a logged Failure result with a localized message instead of being thrown.
 */
using System.Linq.Expressions;
using System.Linq.DynamicLinq;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.Stores;

public class TenantStore : Abstraction.ITenantStore
{
    private readonly ISession<TenantStore> _logger;
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IOperatorRightsStore _operatorRights;

    public TenantStore(ISession<TenantStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        // The logger's level is set to Message when the store is built, the same level the
        // tracking scopes use.
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
        _operatorRights = operatorRights;
    }

    public async Task<StoreResult<int>> CountAsync(string? where = default)
    {
        try
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                var query = _context.Tenants
                    .Where(p => p.TenantID != 1)
                    .AsExpandable();
                // where is a Dynamic LINQ text predicate applied after the TenantID filter, so it
                // can only narrow the count; a null filter counts every tenant except TenantID 1.
                if (where != null)
                {
                    query = query.Where(where);
                }
                var result = await query.CountAsync();
                return new StoreResult<int>(StoreOperationResult.Success, result);
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // A bad filter string or a database error yields a count of 0 with Failure, so callers
            // must check the result code before trusting the number.
            return new StoreResult<int>(StoreOperationResult.Failure, 0, _liquidLocalizer[Localize.StoreOperationFailed]);
        }
    }

    public async Task<StoreResult<IEnumerable<DataObjects.Tenant>>> GetAllAsync()
    {
        try
        {
            using (_logger.TrackMethod(Level.Message, this))
            {
                var result = await _context.Tenants.Where(p => p.TenantID != 1)
                    .OrderBy(p => p.TenantName)
                    .ProjectTo<DataObjects.Tenant>(_mapper.ConfigurationProvider)
                    .ToListAsync();
                return new StoreResult<IEnumerable<DataObjects.Tenant>>(StoreOperationResult.Success, result);
            }
            
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            // Failure returns an empty sequence, not null.
            return new StoreResult<IEnumerable<DataObjects.Tenant>>(StoreOperationResult.Failure, Enumerable.Empty<DataObjects.Tenant>(), _liquidLocalizer[Localize.StoreOperationFailed]);
        }
    }
}
