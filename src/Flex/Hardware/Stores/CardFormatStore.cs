/*
 * Reads card formats from the ExtendedCardFormats set through Entity Framework. It can narrow them
 * with a caller-supplied dynamic filter string, and it projects each row to CardFormat with
 * AutoMapper. On success a synthetic "None" entry is put at the head of the list. Any exception is
 * caught, logged with a localized message and returned as a failed StoreResult rather than thrown.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using EnumsNET;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using System.Data.Common;
using System.Linq.DynamicLinq;
using static Flex.Common.Globals;
using static Flex.Localization.Localize;
using CardFormat = Flex.Hardware.DataObjects.CardFormat;

namespace Flex.Hardware.Stores;

public class CardFormatStore : Abstraction.ICardFormatStore
{
    private readonly IMapper _mapper;
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ISession<CardFormatStore> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public CardFormatStore(ISession<CardFormatStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights)
    {
        _mapper = mapper;
        _logger = logger;
        _context = context;
        _liquidLocalizer = liquidLocalizer;
        _operatorRights = operatorRights;
    }

    /// <summary>
    /// The where argument is a dynamic LINQ predicate applied through the mapper configuration.
    /// Null or empty skips filtering and returns every row. If no rows match, the result is a
    /// one-item list holding only the None entry.
    /// </summary>
    public async Task<StoreResult<List<CardFormat>>> GetAll(string where)
    {
        try
        {
            // AsNoTracking fits here because the rows are only read and projected, never saved
            // back through this context.
            IQueryable<ExtendedCardFormats> iq = _context.ExtendedCardFormats
                                                         .OrderBy(q => q.Description)
                                                         .AsNoTracking();

            if (!string.IsNullOrEmpty(where))
            {
                iq = iq.Where<ExtendedCardFormats, CardFormat>(_mapper.ConfigurationProvider, where);
            }

            // ProjectTo builds the SELECT from the AutoMapper configuration, so only mapped
            // columns are queried. The ordering by Description set above carries through to the
            // list.
            var list = await iq.ProjectTo<CardFormat>(_mapper.ConfigurationProvider).ToListAsync();

            // Add the option for no card format
            list.Insert(0, new CardFormat
                               {
                                   Id = 0,
                                   CredentialType = 0,
                                   Description = "None",
                               });
            return new StoreResult<List<CardFormat>>(StoreOperationResult.Success, list);
        }
        catch (Microsoft.Data.SqlClient.SqlException sqlException)
        {
            // SqlException derives from DbException, so its catch must come first or it would
            // never be reached. Both map to DataAccessError, while any other exception maps to
            // Failure.
            var msg = _liquidLocalizer[RetrieveListFailed,
                                       operation => RecordType.CardFormat,
                                       exception => sqlException];
            _logger.LogException(msg, sqlException);
            return new StoreResult<List<CardFormat>>(StoreOperationResult.DataAccessError, msg);
        }
        catch (DbException dbException)
        {
            var msg = _liquidLocalizer[DatabaseError,
                                       operation => RecordType.CardFormat,
                                       exception => dbException];
            _logger.LogException(msg, dbException);
            return new StoreResult<List<CardFormat>>(StoreOperationResult.DataAccessError, msg);
        }
        catch (Exception ex)
        {
            var msg = _liquidLocalizer[OperationFailed,
                                       operation => RecordType.CardFormat,
                                       exception => ex];

            _logger.LogException(msg, ex);
            return new StoreResult<List<CardFormat>>(StoreOperationResult.Failure, msg);
        }
    }
}
