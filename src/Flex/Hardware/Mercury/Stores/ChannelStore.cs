/*
 * Reads channel records from the Entity Framework context without change tracking and returns them
 * as mapped Channel objects. Counting, listing and single lookup share two optional filters: a
 * driver key matched against the related site driver, and a caller-supplied where string applied
 * through the AutoMapper configuration. CountAsync and LookupAsync catch every exception and
 * return a StoreResult whose status and localized message describe the failure, which is logged.
 * GetAll only builds a query and returns it unexecuted.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.EntityFrameworkCore;
using Flex.Common;
using Flex.Common.Stores;
using Flex.Hardware.Mercury.DataObjects;
using Flex.Hardware.Mercury.Stores.Abstraction;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using System.Data.Common;
using System.Linq.DynamicLinq;
using static Microsoft.EntityFrameworkCore.EntityFrameworkQueryableExtensions;
using LocalizedString = Microsoft.Extensions.Localization.LocalizedString;
using SqlClient = Microsoft.Data.SqlClient;
using Channel = Flex.Hardware.Mercury.DataObjects.Channel;

namespace Flex.Hardware.Mercury.Stores;
public class ChannelStore : IChannelStore
{
    private readonly IMapper _mapper;
    private readonly DraravanFusionModel _context;
    private readonly ISession<ChannelStore> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    public ChannelStore(ISession<ChannelStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _liquidLocalizer = liquidLocalizer;

        // Sets the session level to Message, the same level the methods use to log their
        // parameters.
        _logger.Level = Level.Message;
    }

    /// <summary>
    /// The where string is applied before the driver filter. A null or Guid.Empty driver key counts
    /// channels of every driver.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(Guid? driverKey, string where)
    {
        _logger.LogString(Level.Message, nameof(where), where);

        try
        {

            var query = _context.Channels.AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                query = query.Where<Flex.EntityFrameworkCore.Channel, Channel>(_mapper.ConfigurationProvider, where);
            }

            if (driverKey != null && driverKey != Guid.Empty)
            {
                query = query
                    .Include(p => p.SiteDriver)
                    .Where(p => p.SiteDriver.UniqueKey == driverKey);
            }

            // Only this await reaches the database, so the catch blocks below handle errors raised
            // here.
            var count = await query.CountAsync();

            return new StoreResult<int>(StoreOperationResult.Success, count);
        }
        catch (SqlClient::SqlException ex)
        {
            // SqlException derives from DbException, so this handler must precede the DbException
            // one, or the more general catch would take SQL errors first. Each handler logs the
            // driver key with the localized message and returns no count.
            var msg = _liquidLocalizer[Localize.Operation_encountered_a_SQL_error, operation => Localize.Count_call, exception => ex, param => new { driver = driverKey }];
            _logger.LogException(msg, ex);

            return new StoreResult<int>(StoreOperationResult.Misc_Storage_Exception, msg);
        }
        catch (DbException ex)
        {
            var msg = _liquidLocalizer[Localize.Operation_encountered_a_database_error, operation => Localize.Count_call, exception => ex, param => new { driver = driverKey }];
            _logger.LogException(msg, ex);

            return new StoreResult<int>(StoreOperationResult.Misc_Storage_Exception, msg);
        }
        catch (Exception ex)
        {
            var msg = _liquidLocalizer[Localize.Operation_encountered_an_unknown_error, operation => Localize.Count_call, exception => ex, param => new { driver = driverKey }];
            _logger.LogException(msg, ex);

            return new StoreResult<int>(StoreOperationResult.Unknown_Exception, msg);
        }

    }

    /// <summary>
    /// Nothing runs against the database here. The query executes, and any database error is
    /// thrown, wherever the caller enumerates it, outside any catch in this class.
    /// </summary>
    public IQueryable<Channel> GetAll(Guid? driverKey, string where, string orderBy)
    {
        _logger.LogGuid(Level.Message, nameof(driverKey), driverKey);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

		var query = _context.Channels
            .Include(p => p.SiteDriver)
            .AsNoTracking();

        // As in CountAsync, a null or Guid.Empty key leaves the driver unfiltered.
        if (driverKey != null && driverKey != Guid.Empty)
        {
			query = query.Where(p => p.SiteDriver.UniqueKey == driverKey);
		}

        if (!string.IsNullOrEmpty(where))
        {
			query = query.Where<Flex.EntityFrameworkCore.Channel, Channel>(_mapper.ConfigurationProvider, where);
		}

        // With no orderBy string, results are sorted by Description. Otherwise the string is
        // applied through the mapper configuration in place of that default.
        query = string.IsNullOrEmpty(orderBy) ? query.OrderBy(p => p.Description) : query.OrderBy<Flex.EntityFrameworkCore.Channel, Channel>(_mapper.ConfigurationProvider, orderBy);

        // The projection is added last, so filters and ordering run against the entity type before
        // mapping to Channel.
        return query.ProjectTo<Channel>(_mapper.ConfigurationProvider);
    }
    /// <summary>
    /// Finds one channel by its unique key. Guid.Empty is not treated specially; it is looked up
    /// like any other key.
    /// </summary>
    public async Task<StoreResult<Channel>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid(Level.Message, nameof(uniqueKey), uniqueKey);
        try
        {

            var result = await _context.Channels
                .Include(p => p.SiteDriver)
                .AsNoTracking()
                .Where(p => p.UniqueKey == uniqueKey)
                .ProjectTo<Channel>(_mapper.ConfigurationProvider)
                .FirstOrDefaultAsync();

            // A missing record is returned as Not_Found with a localized message naming the key,
            // and, unlike the error cases, nothing is logged.
            if (result == null)
            {
                var msg = _liquidLocalizer[Localize.System_was_unable_locate_a_0_record_A_record_with_identifier_1_was_not_found, recordType => Localize.Channel_maintenance, recordId => uniqueKey];

                return new StoreResult<Channel>(StoreOperationResult.Not_Found, null, msg);
            }

            return new StoreResult<Channel>(StoreOperationResult.Success, result);
        }
        catch (SqlClient::SqlException ex)
        {
            var msg = _liquidLocalizer[Localize.Operation_encountered_a_SQL_error, operation => Localize.Lookup_call, exception => ex, param => new { uniqueKey = uniqueKey }];
            _logger.LogException(msg, ex);

            return new StoreResult<Channel>(StoreOperationResult.Misc_Storage_Exception, msg);
        }
        catch (DbException ex)
        {
            var msg = _liquidLocalizer[Localize.Operation_encountered_a_database_error, operation => Localize.Lookup_call, exception => ex, param => new { uniqueKey = uniqueKey }];
            _logger.LogException(msg, ex);

            return new StoreResult<Channel>(StoreOperationResult.Misc_Storage_Exception, msg);
        }
        catch (Exception ex)
        {
            var msg = _liquidLocalizer[Localize.Operation_encountered_an_unknown_error, operation => Localize.Lookup_call, exception => ex, param => new { uniqueKey = uniqueKey }];
            _logger.LogException(msg, ex);

            return new StoreResult<Channel>(StoreOperationResult.Unknown_Exception, msg);
        }
    }
 }
