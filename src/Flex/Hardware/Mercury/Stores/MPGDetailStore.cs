/*
 * Reads MPG detail rows and returns either a counted total or a deferred, projected query, each
 * optionally limited to the details of one MPG identified by its unique key. Counting runs
 * immediately. It maps SQL, provider and other exceptions to failed or exception results with a
 * logged localized message. The listing query is only built here and runs when it is enumerated.
 * Filter and sort strings go through the mapper configuration, so they address the data object
 * shape.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Data = Flex.Hardware.Mercury.DataObjects;

namespace Flex.Hardware.Mercury.Stores;

public class MPGDetailStore : IMPGDetailStore
{
    readonly IMapper _mapper;
    readonly IMediator _mediator;
    readonly DraravanFusionModel _context;
    readonly ISession<MPGDetailStore> _logger;
    readonly IOperatorRightsStore _operatorRights;
    readonly ILiquidStringLocalizer _liquidLocalizer;

    public MPGDetailStore(ISession<MPGDetailStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights,
        ILiquidStringLocalizer liquidLocalizer)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        _logger.Level = Level.Message;
    }

    /// <summary>
    /// A null or Guid.Empty key counts all details that match the filter. Otherwise the MPG
    /// navigation is joined, and only rows whose MPG has the given key are counted.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(Guid? mpgKey, string where = null)
    {
        _logger.LogGuid(nameof(mpgKey), mpgKey);
        _logger.LogString(Level.Message, nameof(where), where);

        try
        {
            var result = _context.MPGDetails.AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                result = result.Where<Flex.EntityFrameworkCore.MPGDetail, Data.MPGDetail>(_mapper.ConfigurationProvider, where);

            if (mpgKey is not null && mpgKey != Guid.Empty)
                result = result.Include(p => p.MPG).Where(p => p.MPG.UniqueKey == mpgKey);

            var total = await result.CountAsync();

            return new StoreResult<int>(StoreOperationResult.Succeeded, total);
        }
        catch (SqlException ex)
        {
            var result = _liquidLocalizer[Localize._673, operation => StoreOperations.Read, exception => ex, param => new
            {
                MPGKey = mpgKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<int>(StoreOperationResult.Failed, result);
        }
        catch (DbException ex)
        {
            var result = _liquidLocalizer[Localize._638, operation => StoreOperations.Read, exception => ex, param => new
            {
                MPGKey = mpgKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<int>(StoreOperationResult.Failed, result);
        }
        catch (Exception ex)
        {
            var result = _liquidLocalizer[Localize._640, operation => StoreOperations.Read, exception => ex, param => new
            {
                MPGKey = mpgKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<int>(StoreOperationResult.Exception, result);
        }
    }

    /// <summary>
    /// Returns an unexecuted query with no try around it, so exceptions from the database or from a
    /// malformed filter or sort string surface in the caller.
    /// </summary>
    public IQueryable<Data.MPGDetail> GetAll(Guid? mpgKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, nameof(mpgKey), mpgKey);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        var result = _context.MPGDetails.Include(p => p.MPG).AsNoTracking();

        if (mpgKey is not null && mpgKey != Guid.Empty)
            result = result.Where(p => p.MPG.UniqueKey == mpgKey);

        if (!string.IsNullOrEmpty(where))
            result = result.Where<Flex.EntityFrameworkCore.MPGDetail, Data.MPGDetail>(_mapper.ConfigurationProvider, where);

        // Without an orderBy string, details are sorted by Site and then by Controller, so the
        // rows for one site stay together.
        result = string.IsNullOrEmpty(orderBy) ? result.OrderBy(p => p.Site).ThenBy(p => p.Controller) : result.OrderBy<Flex.EntityFrameworkCore.MPGDetail, Data.MPGDetail>(_mapper.ConfigurationProvider, orderBy);

        return result.ProjectTo<Data.MPGDetail>(_mapper.ConfigurationProvider);
    }
}
