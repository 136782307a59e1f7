/*
 * Reads input point records through the Entity Framework context and returns them as mapped data
 * objects in three forms: a counted total, a single record looked up by key, or composable queries
 * for listing and trace history. Counting and lookup run at once. They turn database errors into
 * failed store results that carry a localized message, which is also logged. GetAll and
 * TraceHistory return deferred queries that run, and can throw, only when the caller enumerates
 * them. Caller-supplied filter and sort strings are applied through the mapper configuration, so
 * they address the data object shape while the query runs on entity rows.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.Audit;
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

public class InputPointStore : IInputPointStore
{
    readonly IMapper _mapper;
    readonly IFlexAudit _audit;
    readonly IMediator _mediator;
    readonly DraravanFusionModel _context;
    readonly ISession<InputPointStore> _logger;
    readonly IOperatorRightsStore _operatorRights;
    readonly ILiquidStringLocalizer _liquidLocalizer;

    public InputPointStore(ISession<InputPointStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        _logger.Level = Level.Message;
        _audit = audit;
    }

    /// <summary>
    /// Counts input points, optionally limited to one subcontroller; a null or Guid.Empty key
    /// counts every input point that passes the filter. The dynamic filter and the subcontroller
    /// restriction are combined with AND, so their order does not change the total.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(Guid? subControllerKey, string where = null)
    {
        _logger.LogGuid(nameof(subControllerKey), subControllerKey);
        _logger.LogString(Level.Message, nameof(where), where);

        try
        {
            var result = _context.InputPoints.AsNoTracking();

            if (!string.IsNullOrEmpty(where))
                result = result.Where<Flex.EntityFrameworkCore.InputPoint, Data.InputPoint>(_mapper.ConfigurationProvider, where);

            if (subControllerKey.HasValue && subControllerKey != Guid.Empty)
                result = result
                    .Include(p => p.ControllerRecord)
                    .Include(p => p.SubcontrollerRecord)
                    .Where(p => p.SubcontrollerRecord.UniqueKey == subControllerKey);

            // Everything from applying the filter string to this count sits inside the try, so a
            // malformed filter or a connection failure ends in a failed result instead of an
            // exception.
            var total = await result.CountAsync();

            return new StoreResult<int>(StoreOperationResult.Succeeded, total);
        }
        catch (SqlException ex)
        {
            var result = _liquidLocalizer[Localize._673, operation => StoreOperations.Read, exception => ex, param => new
            {
                subControllerKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<int>(StoreOperationResult.Failed, result);
        }
        catch (DbException ex)
        {
            var result = _liquidLocalizer[Localize._638, operation => StoreOperations.Read, exception => ex, param => new
            {
                subControllerKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<int>(StoreOperationResult.Failed, result);
        }
        catch (Exception ex)
        {
            var result = _liquidLocalizer[Localize._640, operation => StoreOperations.Read, exception => ex, param => new
            {
                subControllerKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<int>(StoreOperationResult.Exception, result);
        }
    }

    /// <summary>
    /// Builds the listing query but does not run it, so errors surface when the caller enumerates
    /// the returned IQueryable. Without an orderBy string, rows are sorted by Description.
    /// </summary>
    public IQueryable<Data.InputPoint> GetAll(Guid? subControllerKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, nameof(subControllerKey), subControllerKey);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        var result = _context.InputPoints.Include(p => p.ControllerRecord).Include(p => p.SubcontrollerRecord).AsNoTracking();

        if (subControllerKey.HasValue && subControllerKey != Guid.Empty)
            result = result.Where(p => p.SubcontrollerRecord.UniqueKey == subControllerKey);

        if (!string.IsNullOrEmpty(where))
            result = result.Where<Flex.EntityFrameworkCore.InputPoint, Data.InputPoint>(_mapper.ConfigurationProvider, where);

        if (!string.IsNullOrEmpty(orderBy))
            result = result.OrderBy<Flex.EntityFrameworkCore.InputPoint, Data.InputPoint>(_mapper.ConfigurationProvider, orderBy);
        else
            result = result.OrderBy(p => p.Description);

        // Projection comes last, so the filter and sort above still work on the entity query, and
        // the selected columns follow the mapper profile.
        return result.ProjectTo<Data.InputPoint>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// Looks up one input point by its unique key. An absent key yields NotFound with a null value
    /// and a localized message naming the record type and key, instead of an exception or an error
    /// log entry.
    /// </summary>
    public async Task<StoreResult<Data.InputPoint>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);

        try
        {
            var result = await _context.InputPoints.Include(p => p.ControllerRecord).Include(p => p.SubcontrollerRecord)
                .AsNoTracking()
                .Where(p => p.UniqueKey == uniqueKey)
                .ProjectTo<Data.InputPoint>(_mapper.ConfigurationProvider)
                .FirstOrDefaultAsync();

            if (result is null)
            {
                var message = _liquidLocalizer[Localize._915, recordType => Localize._621, recordId => uniqueKey];

                return new StoreResult<Data.InputPoint>(StoreOperationResult.NotFound, null, message);
            }

            return new StoreResult<Data.InputPoint>(StoreOperationResult.Succeeded, result);
        }
        catch (SqlException ex)
        {
            // Same catch order as in CountAsync. Here the message names the lookup operation and
            // carries the requested key.
            var result = _liquidLocalizer[Localize._673, operation => Localize._915, exception => ex, param => new
            {
                uniqueKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<Data.InputPoint>(StoreOperationResult.Failed, result);
        }
        catch (DbException ex)
        {
            var result = _liquidLocalizer[Localize._638, operation => Localize._915, exception => ex, param => new
            {
                uniqueKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<Data.InputPoint>(StoreOperationResult.Failed, result);
        }
        catch (Exception ex)
        {
            var result = _liquidLocalizer[Localize._640, operation => Localize._915, exception => ex, param => new
            {
                uniqueKey
            }];

            _logger.LogException(result, ex);

            return new StoreResult<Data.InputPoint>(StoreOperationResult.Exception, result);
        }
    }

    public IQueryable<TraceHistory> TraceHistory(Guid? inputPointKey, string where = null, string orderBy = null)
    {
        _logger.LogGuid(Level.Message, nameof(inputPointKey), inputPointKey);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        // This runs immediately, unlike the rest of the method. If no input point has the key,
        // inputPoint is null and the returned query yields no rows.
        var inputPoint = _context.InputPoints.SingleOrDefault(p => p.UniqueKey == inputPointKey);

        // A null PackedAddress becomes 0 before formatting. decimal.ToInt32 drops any fraction and
        // throws OverflowException outside the Int32 range. This line runs eagerly, so that
        // exception reaches the caller directly.
        var hardwareAddress = inputPoint is null ? null : PackedAddress.ToString(decimal.ToInt32(inputPoint.PackedAddress.GetValueOrDefault()));

        // FromSqlInterpolated sends the operator's profile name as a SQL parameter rather than
        // text spliced into the statement. The function's rows are then kept only for this point's
        // hardware address and point type 7.
        var result = _context.TraceHistoryTransactions.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})")
            .Where(t => hardwareAddress != null && t.HardwareAddress == hardwareAddress && t.PointType == 7)
            .AsNoTracking();

        if (!string.IsNullOrEmpty(where))
            result = result.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, where);

        // Default ordering is newest event first.
        result = string.IsNullOrEmpty(orderBy) ? result.OrderByDescending(p => p.EventDateTime) : result.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, orderBy);

        return result.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
    }
}
