/*
 * Reads drivers from the SiteDrivers set without change tracking and projects them to Driver
 * objects through the AutoMapper configuration. Filter and sort strings are written against Driver
 * members and translated to SiteDriver columns through that mapping before running. CountAsync and
 * LookupAsync turn failures into StoreResult values carrying localized messages. GetAll returns a
 * deferred query instead, so its errors surface only when the caller enumerates it.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Mercury.Stores;

public class DriverStore : IDriverStore
{
    private readonly ISession<DriverStore> _logger;
    /// <summary>
    /// Each method reads only SiteDrivers from this context, and always with AsNoTracking.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IFlexAudit _audit;

    public DriverStore(
        ISession<DriverStore> logger,
        DraravanFusionModel context,
        IMapper mapper,
        IMediator mediator,
        IOperatorRightsStore operatorRights,  
        ILiquidStringLocalizer liquidLocalizer,
        IFlexAudit audit)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        // Sets the session level to Verbose, the same level at which each method below logs its
        // arguments.
        _logger.Level = Level.Verbose;
        _liquidLocalizer = liquidLocalizer;
        _audit = audit;
    }

    /// <summary>
    /// A null or empty where counts every SiteDriver row.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(string where = null) 
    {
        _logger.LogString(Level.Verbose, nameof(where), where);
        try 
        {
            IQueryable<SiteDriver> baseQuery = _context.SiteDrivers.AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                // The where text names Driver members and is translated to the matching SiteDriver
                // members through the mapper configuration before the count runs.
                baseQuery = baseQuery.Where<SiteDriver, Driver>
                               (_mapper.ConfigurationProvider, where);
            }

            var total = await baseQuery.CountAsync();  
            return new StoreResult<int>(StoreOperationResult.Success, total);
        } 
        catch (SqlException ex)
        {
            // SqlException derives from DbException, so this clause must come before the
            // DbException one to get its own message key. Both clauses still report
            // StoreOperationResult.SqlException.
            string message = _liquidLocalizer[Localize.A0AB, operation => Localize.A000C, exception => ex];
            _logger.LogException(message, ex);
            return new StoreResult<int>(StoreOperationResult.SqlException, message);
        }
        catch (DbException ex)
        {
            string message = _liquidLocalizer[Localize.A0A2, operation => Localize.A000C, exception => ex];
            _logger.LogException(message, ex);
            return new StoreResult<int>(StoreOperationResult.SqlException, message);
        } 
        catch (Exception ex)
        {
            // Any other failure is reported as GeneralException, so no exception leaves
            // CountAsync.
            string message = _liquidLocalizer[Localize.A0AD, operation => Localize.A000C, exception => ex];
            _logger.LogException(message, ex);
            return new StoreResult<int>(StoreOperationResult.GeneralException, message);
        }
    }

    /// <summary>
    /// There is no try/catch here because nothing runs until the returned query is enumerated.
    /// Errors then reach the caller as exceptions, not as a StoreResult.
    /// </summary>
    public IQueryable<Driver> GetAll(string where, string orderBy)
    {
        _logger.LogString(Level.Verbose, nameof(where), where);
        _logger.LogString(Level.Verbose, nameof(orderBy), orderBy);
        IQueryable<SiteDriver> baseQuery = _context.SiteDrivers.AsNoTracking();

        if (!string.IsNullOrEmpty(where))
        {
            baseQuery = baseQuery.Where<SiteDriver, Driver>
                            (_mapper.ConfigurationProvider, where);
        }

        // When orderBy is empty, the query falls back to ordering by Site, so it is always
        // ordered.
        baseQuery = !string.IsNullOrEmpty(orderBy) ? baseQuery.OrderBy<SiteDriver, Driver>(_mapper.ConfigurationProvider, orderBy) : baseQuery.OrderBy(p => p.Site);

        // The projection becomes part of the query, so only the columns the Driver mapping needs
        // are selected.
        return baseQuery.ProjectTo<Driver>(_mapper.ConfigurationProvider);
    }

    public async Task<StoreResult<Driver>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Verbose, nameof(uniqueKey), uniqueKey);
        try 
        {
            // If no row has this key, FirstOrDefaultAsync yields null and the result is still
            // Success with null data.
            var data = await _context.SiteDrivers.AsNoTracking()
                                        .Where(p => p.UniqueKey == uniqueKey)
                                        .ProjectTo<Driver>(_mapper.ConfigurationProvider)
                                        .FirstOrDefaultAsync();

            return new StoreResult<Driver>(StoreOperationResult.Success, data);
        } 
        catch (SqlException ex)
        {
            // The param object passes uniqueKey to the message template, so the logged and
            // returned text identifies the lookup that failed.
            string message = _liquidLocalizer[Localize.A0AB, operation => Localize.A000D, exception => ex, param => new { uniqueKey } ];
            _logger.LogException(message, ex);
            return new StoreResult<Driver>(StoreOperationResult.SqlException, message);
        }
        catch (DbException ex)
        {
            string message = _liquidLocalizer[Localize.A0A2, operation => Localize.A000D, exception => ex, param => new { uniqueKey } ];
            _logger.LogException(message, ex);
            return new StoreResult<Driver>(StoreOperationResult.SqlException, message);
        } 
        catch (Exception ex)
        {
            string message = _liquidLocalizer[Localize.A0AD, operation => Localize.A000D, exception => ex, param => new { uniqueKey } ];
            _logger.LogException(message, ex);
            return new StoreResult<Driver>(StoreOperationResult.GeneralException, message);
        }
    }
}
