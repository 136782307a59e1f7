/*
 * Loads ASSA card formats from the database as AssaCardFormat objects. GetAll orders rows by
 * description without change tracking, optionally narrows them with a caller-supplied where text,
 * projects them through the AutoMapper configuration and puts a "None" entry with Id 0 at the top.
 * Failures are not thrown: each is logged and returned as a StoreResult carrying a localized
 * message, with Error for database faults and Exception for anything else.
 */
using System.Data.Common;
using System.Linq.DynamicLinq;
using Flex.Hardware.Assa.DataObjects;
using Flex.Hardware.Assa.Stores.Abstraction;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Flex.Localization;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
namespace Flex.Hardware.Assa.Stores;

// Inside the namespace, so that it is not hidden by the namespace Flex.Hardware.Extensions.
using Extensions = AutoMapper.QueryableExtensions.Extensions;

public class CardFormatStore : ICardFormatStore
{
    private readonly IMapper _mapper;
    private readonly EntityFrameworkCore.DraravanFusionModel _context;
    private readonly ISession<CardFormatStore> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly IOperatorRightsStore _operatorRights;


    public CardFormatStore(
        ISession<CardFormatStore> logger
        , EntityFrameworkCore.DraravanFusionModel context
        , IMapper mapper
        , ILiquidStringLocalizer liquidLocalizer
        , IOperatorRightsStore operatorRights)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _logger.Level = Level.Message;
        _liquidLocalizer = liquidLocalizer;
        _operatorRights = operatorRights;
    }

    public async Task<StoreResult<List<AssaCardFormat>>> GetAll(string? where)
    {
        try
        {
            var query = _context.DSRCardFormats
                .OrderBy(p => p.Description).AsNoTracking();

            // A null or empty where returns every format.
            if (!string.IsNullOrEmpty(where))
            {
                query = query.Where<EntityFrameworkCore.DSRCardFormat, AssaCardFormat>(_mapper.ConfigurationProvider, where);
            }

            // ProjectTo is called through the Extensions alias; the projection follows
            // AssaCardFormatMap, so Id comes from DSRCredentialType.
            var collection = await Extensions.ProjectTo<AssaCardFormat>(query, _mapper.ConfigurationProvider).ToListAsync();

            // Added after the query, so the where text never removes it and an empty table still
            // yields this single entry; its numeric limits stay 0.
            collection.Insert(0, new AssaCardFormat {Id = 0, Description = "None"});

            return new StoreResult<List<AssaCardFormat>>(StoreOperationResult.Ok, collection);
        }
        catch (SqlException ex)
        {
            // SqlException has to be caught before DbException, from which it derives; the message
            // carries the operation name, the exception and the where text.
            var error = _liquidLocalizer[
                Localize.Error_DatabaseTransaction,
                operation => Localize.CardFormat_Collections,
                exception => ex,
                param => new { where }];
            _logger.LogException(error, ex);
            return new StoreResult<List<AssaCardFormat>>(StoreOperationResult.Error, error);
        }
        catch (DbException ex)
        {
            var error = _liquidLocalizer[
                Localize.Error_Database,
                operation => Localize.CardFormat_Collections,
                exception => ex,
                param => new { where }];
            _logger.LogException(error, ex);
            return new StoreResult<List<AssaCardFormat>>(StoreOperationResult.Error, error);
        }
        catch (Exception ex)
        {
            // Non-database failures get the Exception status rather than Error, letting callers
            // tell them apart.
            var error = _liquidLocalizer[
                Localize.Error_GeneralInternal,
                operation => Localize.CardFormat_Collections,
                exception => ex,
                param => new { where }];
            _logger.LogException(error, ex);
            return new StoreResult<List<AssaCardFormat>>(StoreOperationResult.Exception, error);
        }
    }
}
