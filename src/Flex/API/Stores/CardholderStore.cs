using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.DynamicLinq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.Messages;
using Flex.API.Services;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Liquid;
using Flex.Localization;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using LinqKit;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using HasAccessTo = Flex.API.DataObjects.HasAccessTo;
using Personnel = Flex.EntityFrameworkCore.Personnel;
using Photo = Flex.API.DataObjects.Photo;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;
using TraceHistory = Flex.API.DataObjects.TraceHistory;

namespace Flex.API.Stores;

public partial class CardholderStore : ICardholderStore
{
    private readonly IFlexAudit _audit;
    private readonly DraravanFusionModel _context;
    private readonly ICredentialStore _credentialStore;
    private readonly ILiquidTemplateRender _liquid;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly ISession<CardholderStore> _logger;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ISettingsService _settings;

    public CardholderStore(ISession<CardholderStore> logger, DraravanFusionModel context, IMapper mapper, IMediator mediator,
        IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer, IFlexAudit audit,
        ILiquidTemplateRender  liquid, ISettingsService settings, ICredentialStore credentialStore)
    {
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _mediator = mediator;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
        // Raises the session level to Message so the LogGuid, LogString and LogObject calls below
        // are emitted for every store operation.
        _logger.Level = Level.Message;
        _audit = audit;
        _liquid = liquid;
        _settings = settings;
        _credentialStore = credentialStore;
    }
    
    /// <summary>
    /// Current count of the personnel
    /// </summary>
    /// <param name="where">Where clause or other filtering</param>
    /// <returns>The total record count</returns>
    public async Task<StoreResult<int>> CountAsync(string where = null)
    {
        // An empty or null filter counts every personnel row, archived ones included, because no
        // archive condition is applied here.
        return new StoreResult<int>(StoreOperationResult.Success, await _context.Personnels.ApplyRequestFiltering(_mapper.ConfigurationProvider, where).CountAsync());
    }

    /// <summary>
    /// Returns the credentials of a cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to find</param>
    public async Task<StoreResult<IEnumerable<Credential>>> CredentialsAsync(Guid uniqueKey)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);

        // FirstOrDefaultAsync yields 0 when no cardholder matches, so a UserID of 0 doubles as the
        // not-found signal.
        var userId = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey).Select(p => p.UserID).FirstOrDefaultAsync();

        if (userId == 0)
        {
            var notFoundMessage = _liquidLocalizer[Localize.Credential_Not_Found_Validator_Message];
            
            _logger.LogInt("userId", userId);
            _logger.LogError(notFoundMessage);
            
            return new StoreResult<IEnumerable<Credential>>(StoreOperationResult.RecordNotFound, notFoundMessage);
        }

        var results = await _context.Keycards.Where(p => p.UserID == userId).AsNoTracking()
            .ProjectTo<Credential>(_mapper.ConfigurationProvider).ToListAsync();

        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);
        return new StoreResult<IEnumerable<Credential>>(StoreOperationResult.Success, results);
    }

    /// <summary>
    /// Returns the credentials of a deleted cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to find</param>
    public async Task<StoreResult<IEnumerable<Credential>>> DeletedCredentialsAsync(Guid uniqueKey)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);

        // As in CredentialsAsync, a UserID of 0 means no cardholder matches. A deleted cardholder
        // keeps its row (archived) and its UserID, by which its cards were archived.
        var userId = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey).Select(p => p.UserID).FirstOrDefaultAsync();

        if (userId == 0)
            return new StoreResult<IEnumerable<Credential>>(StoreOperationResult.RecordNotFound, _liquidLocalizer[Localize.Credential_Not_Found_Validator_Message]);

        var results = await _context.DeletedKeycards.Where(p => p.UserID == userId).AsNoTracking()
            .ProjectTo<Credential>(_mapper.ConfigurationProvider).ToListAsync();

        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);
        return new StoreResult<IEnumerable<Credential>>(StoreOperationResult.Success, results);
    }

    /// <summary>
    /// Deletes a cardholder and their credentials (if any)
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to delete</param>
    public async Task<StoreResult<Cardholder>> DeleteAsync(Guid uniqueKey)
    {
        // The cardholder and its credentials are read before the cleanup runs, because the cleanup
        // removes the keycards and these values are still needed for the audit afterwards.
        var existing = await _mapper.ProjectTo<Cardholder>(_context.Personnels.Where(p => p.UniqueKey == uniqueKey)).FirstOrDefaultAsync();
        var credentials = await _context.Keycards.Where(p => p.Personnel.UniqueKey == uniqueKey).AsNoTracking()
            .ProjectTo<Credential>(_mapper.ConfigurationProvider).ToListAsync();
        var deleteResult =  await CleanupPersonnelAndChildrenAsync(uniqueKey);

        // Audit entries are added only when the cardholder existed, yet the cleanup result is
        // returned either way, so an unknown key still comes back as RecordNotFound.
        if (existing != null)
        {
            _audit.AddTenant(existing.TenantId);
            // Falls back to the requested key when the projected record carries no UniqueKey.
            _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, existing.UniqueKey ?? uniqueKey);
        }

        foreach (var credential in credentials)
        {
            _audit.AddKeyItem(AuditKey.KeycardKey, credential.UniqueKey ?? Guid.Empty);
        }

        return deleteResult;
    }

    /// <summary>
    /// Inserts a new cardholder into the store. Returns a new instance of the cardholder object containing the data
    /// </summary>
    /// <param name="person">The cardholder data to insert</param>
    /// <returns>The cardholder data from the store</returns>
    public async Task<StoreResult<Cardholder>> InsertAsync(Cardholder person)
    {
        if (person == null)
        {
            throw new ArgumentNullException(nameof(person));
        }

        try
        {
            // CreateDate uses local server time, not UTC.
            var record = _mapper.Map<Personnel>(person);
            record.CreateDate = DateTime.Now;
            record.LastOperator = _operatorRights.Username;
            _context.Personnels.Add(record);

            // Saving first lets the database fill generated values such as the key before the
            // record is mapped back for the response and audit.
            await _context.SaveChangesAsync();
            var cardholder = _mapper.Map<Cardholder>(record);
            _audit.AddTenant(cardholder.TenantId);
            _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, cardholder.UniqueKey ?? record.UniqueKey);
            return new StoreResult<Cardholder>(StoreOperationResult.Success, cardholder);
        }
        catch (DbUpdateException dbUpdateException)
        {
            // The innermost exception usually carries the database's own constraint text, which is
            // more useful to the caller than the wrapper message.
            var error = dbUpdateException.GetBaseException().Message;
            var message = _liquidLocalizer[Localize.Cardholder_Insert_Could_Not_Insert, operation => Localize.Insert, exception => error, param => new { person }];
            _logger.LogException(message, dbUpdateException);

            return new StoreResult<Cardholder>(StoreOperationResult.RecordValidationError, message);
        }
        catch (SqlException ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Insert_SQL_Update_Transaction_Failed, operation => Localize.Insert, exception => ex, param => new { person }];
            _logger.LogException(message, ex);
            return new StoreResult<Cardholder>(StoreOperationResult.RecordValidationError, message);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Insert_DB_Update_Transaction_Failed, operation => Localize.Insert, exception => ex, param => new { person }];
            _logger.LogException(message, ex);
            return new StoreResult<Cardholder>(StoreOperationResult.RecordValidationError, message);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Insert_Cardholder_Could_Not_Insert, operation => Localize.Insert, exception => ex, param => new { person }];
            _logger.LogException(message, ex);
            return new StoreResult<Cardholder>(StoreOperationResult.RecordCreationFailure, message);
        }
    }

    /// <summary>
    /// Inserts a new credential for a cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to update</param>
    /// <param name="credential">The credential to insert</param>
    /// <param name="addDefaultAccessLevels">Optional setting to include adding default access levels of the cardholder's groups</param>
    public async Task<StoreResult<Credential>> InsertAsync(Guid uniqueKey, Credential credential,
        bool addDefaultAccessLevels)
    {
        var person = await _context.Personnels
            .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

        if (person is null)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Not_Found_Validator_Message, operation => Localize.Insert, exception => uniqueKey];
            _logger.LogError(message);
            return new StoreResult<Credential>(StoreOperationResult.RecordNotFound, message);
        }

        // The credential is tied to the cardholder by the cardholder's UserID.
        var credentialEF = _mapper.Map<Keycard>(credential);
        credentialEF.LastOperator = _operatorRights.Username;

        // The cardholder's UserID is refreshed before it is copied to the credential, so both
        // records hold the same value when saved.
        person.UserID = await CreateUserIdAsync(person.UserID);
        credentialEF.UserID = person.UserID;

        try
        {
            // The new card must be saved before default access levels are applied, because
            // ApplyAccessLevelGroupsAsync reloads the cardholder's keycards from the database and
            // would not see an unsaved card.
            _context.Keycards.Add(credentialEF);

            await _context.SaveChangesAsync();

            var result  = _mapper.Map<Credential>(credentialEF);

            if (addDefaultAccessLevels)
            {
                // Distinct stops a group from being processed twice when a membership row is
                // duplicated.
                var groupIds = await _context.UserGroups
                    .Where(p => p.UserID == person.UserID)
                    .Select(p => p.GroupID).Distinct().ToListAsync();

                var groupKeys = await _context.Groups
                    .Where(p => groupIds.Contains(p.GroupID))
                    .Select(p => p.UniqueKey).ToListAsync();

                foreach (var groupKey in groupKeys)
                {
                    // Only groups marked as access level groups yield levels; for other groups the
                    // list is empty and nothing is applied.
                    var accessLevelGroups = await DefaultAccessLevelGroups(groupKey);

                    if (accessLevelGroups.Any())
                    {
                        // Levels are applied to every card the cardholder holds, not just the new
                        // one. A failure result here is not checked, so the insert still reports
                        // Success.
                        await ApplyAccessLevelGroupsAsync(uniqueKey,
                            accessLevelGroups.Select(p => p.UniqueKey).ToList());
                    }
                }
            }

            // The notification goes out only after the card is saved and any default levels are
            // applied; if a handler throws, the card stays saved but the caller receives
            // RecordCreationFailure.
            await _mediator.Publish(new CardholderCredentialInserted
            {
                Cardholder = _mapper.Map<Cardholder>(person),
                Credential = result
            });

            return new StoreResult<Credential>(StoreOperationResult.Success, result);
        }
        catch (DbException ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Insert_SQL_Update_Transaction_Failed, operation => Localize.Insert, exception => ex, param => new { credential }];
            _logger.LogException(message, ex);
            return new StoreResult<Credential>(StoreOperationResult.RecordValidationError, message);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Insert_Cardholder_Could_Not_Insert, operation => Localize.Insert, exception => ex, param => new { credential }];
            _logger.LogException(message, ex);
            return new StoreResult<Credential>(StoreOperationResult.RecordCreationFailure, message);
        }
    }

    /// <summary>
    /// Returns the cardholder record for the provided cardholder uniqueKey
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to find</param>
    /// <returns>StoreResult with Cardholder</returns>
    public async Task<StoreResult<Cardholder>> LookupAsync(Guid uniqueKey)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);

        // Projection reads without tracking the entity, so the returned Cardholder is detached
        // from the context.
        var cardholder = await _mapper.ProjectTo<Cardholder>(_context.Personnels.Where(p => p.UniqueKey == uniqueKey)).FirstOrDefaultAsync();

        if (cardholder == null)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Not_Found_Validator_Message, operation => Localize.Lookup, exception => uniqueKey];
            _logger.LogError(message);
            return new StoreResult<Cardholder>(StoreOperationResult.RecordNotFound, message);
        }

        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);

        return new StoreResult<Cardholder>(StoreOperationResult.Success, cardholder);
    }

    /// <summary>
    /// Returns the access levels granted to the provided cardholder uniqueKey
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to find</param>
    /// <returns>Queryable of HasAccessTo</returns>
    public IQueryable<HasAccessTo> HasAccessTo(Guid uniqueKey, string where = null, string orderBy = null)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);
        _logger.LogString("where", where);
        _logger.LogString("orderBy", orderBy);

        // FromSqlInterpolated sends the profile name and key as SQL parameters rather than
        // splicing them into the text. The function is scoped by the operator's profile, so
        // results vary with the caller's rights.
        var hasAccessTo = _context.HasAccessTo.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_HasAccessToByPersonnel]({_operatorRights.ProfileName}, {uniqueKey})").AsNoTracking();
        
        // The where and orderBy strings are dynamic LINQ expressions written against the
        // HasAccessTo data object's properties and translated to the composite entity through the
        // mapper configuration.
        if (!string.IsNullOrEmpty(where))
        {
            hasAccessTo = hasAccessTo.Where<Flex.EntityFrameworkCore.Composites.HasAccessTo, HasAccessTo>(_mapper.ConfigurationProvider, where);
        }

        // Without an explicit order the rows are sorted by KeyCardID, giving a stable order for
        // paging.
        hasAccessTo = !string.IsNullOrEmpty(orderBy) ? hasAccessTo.OrderBy<Flex.EntityFrameworkCore.Composites.HasAccessTo, HasAccessTo>(_mapper.ConfigurationProvider, orderBy) : hasAccessTo.OrderBy(p => p.KeyCardID);
        
        // The audit entry is recorded when the query is built, before the caller enumerates it, so
        // it is logged even if the query is never run.
        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);
        // _liquid and _settings are passed as projection parameters because the mapping profile
        // renders values with them during projection.
        return hasAccessTo.ProjectTo<HasAccessTo>(_mapper.ConfigurationProvider, new { _liquid, _settings });
    }

    /// <summary>
    /// Returns the group membership list
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey</param>
    public async Task<StoreResult<IEnumerable<CardholderGroup>>> MemberOfAsync(Guid uniqueKey)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);

        // An unknown cardholder gives a UserId of 0, and the method then returns Success with the
        // memberships matching that id rather than RecordNotFound.
        var UserId = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey).Select(p => p.UserID)
            .FirstOrDefaultAsync();

        var results = await _context.UserGroups.Where(p => p.UserID == UserId).Select(p => p.Group).AsNoTracking()
            .ProjectTo<CardholderGroup>(_mapper.ConfigurationProvider).ToListAsync();
        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);
        return new StoreResult<IEnumerable<CardholderGroup>>(StoreOperationResult.Success, results);
    }

    /// <summary>
    /// Returns the photos assigned to a cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey</param>
    /// <param name="url">The url helper used to build the photo links</param>
    public async Task<StoreResult<IEnumerable<Photo>>> PhotosAsync(Guid uniqueKey, IUrlHelper url)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);

        var userId = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey).Select(p => p.UserID).FirstOrDefaultAsync();

       // The url helper is passed as a projection parameter so the mapping can build photo links.
       // As above, an unknown cardholder is not reported as missing.
       var photos = await _context.Photos.Where(p => p.UserID == userId).AsNoTracking().ProjectTo<Photo>(_mapper.ConfigurationProvider, new { urlHelper = url }).ToListAsync();

        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);
        return new StoreResult<IEnumerable<Photo>>(StoreOperationResult.Success, photos);
    }

    /// <summary>
    /// Updates an existing cardholder in the store.
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to update</param>
    /// <param name="cardholder">The cardholder data to update</param>
    /// <returns>The cardholder data from the store</returns>
    public async Task<StoreResult<Cardholder>> UpdateAsync(Guid uniqueKey, Cardholder cardholder)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);
        _logger.LogObject("cardholder", cardholder);

        var record = await _context.Personnels
            .FirstOrDefaultAsync(d => d.UniqueKey == uniqueKey);

        if (record == null)
        {
            var notFoundMessage = _liquidLocalizer[Localize.Cardholder_Not_Found_Validator_Message, operation => Localize.Update, exception => uniqueKey];
            _logger.LogError(notFoundMessage);
            return new StoreResult<Cardholder>(StoreOperationResult.RecordNotFound, notFoundMessage);
        }
        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, record.UniqueKey);
        // When the payload carries a different key than the route, both keys are audited so the
        // change can be traced from either one.
        if(record.UniqueKey != cardholder.UniqueKey) {
        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, cardholder.UniqueKey ?? uniqueKey);
        }

        try
        {
            // Mapping onto the tracked entity lets EF detect only the changed columns; any key
            // field the mapping copies from the payload overwrites the stored value.
            _mapper.Map(cardholder, record);

            record.LastOperator = _operatorRights.Username;

            await _context.SaveChangesAsync();

            // The response is the caller's input, not a re-read of the stored row, so values set
            // by the database or by the mapping are not reflected.
            return new StoreResult<Cardholder>(StoreOperationResult.Success, cardholder);
        }
        catch (DbUpdateException dbUpdateException)
        {
            var error = dbUpdateException.GetBaseException().Message;
            var message = _liquidLocalizer[Localize.Cardholder_Update_Cardholder_Could_Not_Be_Updated, operation => Localize.Update, exception => error, param => new { uniqueKey, cardholder }];
            _logger.LogException(message, dbUpdateException);

            return new StoreResult<Cardholder>(StoreOperationResult.RecordValidationError, message);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Update_Cardholder_Could_Not_Be_Updated, operation => Localize.Update, exception => ex, param => new { uniqueKey, cardholder }];
            _logger.LogException(message, ex);

            return new StoreResult<Cardholder>(StoreOperationResult.RecordValidationError, message);
        }
    }

    /// <summary>
    /// Returns the tracing history of the given cardholder uniqueKey
    /// </summary>
    /// <param name="uniqueKey">The cardholder uniqueKey to read</param>
    /// <returns>Queryable of TraceHistory</returns>
    public IQueryable<TraceHistory> TraceHistory(Guid uniqueKey, string where = null, string orderBy = null)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);
        _logger.LogString("where", where);
        _logger.LogString("orderBy", orderBy);

        _audit.AddKeyItem(AuditKey.PersonnelUniqueKey, uniqueKey);

        // The history function takes only the operator profile; the cardholder filter is applied
        // on top of it as a query condition.
        var traceHistory = _context.TraceHistoryTransactions.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({_operatorRights.ProfileName})").Where(t => t.PersonnelKey == uniqueKey).AsNoTracking();

        if (!string.IsNullOrEmpty(where))
        {
            traceHistory = traceHistory.Where<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, where);
        }

        // The default order is newest event first.
        traceHistory = !string.IsNullOrEmpty(orderBy)
            ? traceHistory.OrderBy<Flex.EntityFrameworkCore.Composites.TraceHistory, TraceHistory>(_mapper.ConfigurationProvider, orderBy)
            : traceHistory
                .OrderByDescending(p => p.EventDateTime);

        return traceHistory.ProjectTo<TraceHistory>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// Apply the access level groups to the cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="groupKeys">The group unique keys to apply</param>
    public async Task<StoreResult<bool>> ApplyAccessLevelGroupsAsync(Guid uniqueKey, List<Guid> groupKeys)
    {
        // Include loads the cards as an empty collection for a cardholder with none, so Keycards
        // is null only when the cardholder is not found; a cardholder without cards returns
        // Success.
        var person = _context.Personnels.Include(kc => kc.Keycards).FirstOrDefault(p => p.UniqueKey == uniqueKey);
        
        if (person?.Keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        // Cards are processed one by one and the loop stops at the first failure, so cards already
        // processed keep their new levels; there is no rollback.
        foreach (var card in person.Keycards)
        {
            var result = await _credentialStore.ApplyAccessLevelGroupsAsync(card.UniqueKey, groupKeys);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            // The localized text is used only when the credential store returned no message of its
            // own; an existing message is passed through unchanged.
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Access_Level_Groups_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Apply the bulk access levels to the cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="bulkAccessLevel">The bulk access level item to apply</param>
    public async Task<StoreResult<bool>> ApplyBulkAccessLevelsAsync(Guid uniqueKey, BulkAccessLevels bulkAccessLevel)
    {
        // Same rules as ApplyAccessLevelGroupsAsync: RecordNotFound only for an unknown
        // cardholder, and processing stops at the first failing card.
        var person = _context.Personnels.Include(kc => kc.Keycards).FirstOrDefault(p => p.UniqueKey == uniqueKey);
        
        if (person?.Keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        foreach (var card in person.Keycards)
        {
            var result = await _credentialStore.ApplyBulkAccessLevelsAsync(card.UniqueKey, bulkAccessLevel);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Access_Level_Bulk_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Apply the precision access levels to the cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="doorKeys">The door unqueKeys to apply to the cardholder's credentials</param>
    /// <param name="timeScheduleId">The time schedule id to apply</param>
    public async Task<StoreResult<bool>> ApplyPrecisionAccessLevelsAsync(Guid uniqueKey, List<Guid> doorKeys, int timeScheduleId)
    {
        // Same rules as ApplyAccessLevelGroupsAsync. The time schedule id is passed through
        // unchanged to each card.
        var person = _context.Personnels.Include(kc => kc.Keycards).FirstOrDefault(p => p.UniqueKey == uniqueKey);
        
        if (person?.Keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        foreach (var card in person.Keycards)
        {
            var result = await _credentialStore.ApplyPrecisionAccessLevelsAsync(card.UniqueKey, doorKeys, timeScheduleId);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Precision_Access_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Apply the access levels to the cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="accessLevelKeys">The access level unqueKeys to apply to the cardholder's credentials</param>
    public async Task<StoreResult<bool>> ApplyAccessLevelsAsync(Guid uniqueKey, List<Guid> accessLevelKeys)
    {
        // Same rules as ApplyAccessLevelGroupsAsync. With an empty key list each card is still
        // visited; the effect depends on the credential store.
        var person = _context.Personnels.Include(kc => kc.Keycards).FirstOrDefault(p => p.UniqueKey == uniqueKey);
        
        if (person?.Keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        foreach (var card in person.Keycards)
        {
            var result = await _credentialStore.ApplyAccessLevelsAsync(card.UniqueKey, accessLevelKeys);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Access_Level_Access_Level_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey,
                    accessLevelUniqueKeys = accessLevelKeys
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Apply the access levels to all cardholders
    /// </summary>
    /// <param name="accessLevelKeys">The access level unqueKeys to apply to the cardholder's credentials</param>
    public async Task<StoreResult<bool>> ApplyAccessLevelsToAllAsync(List<Guid> accessLevelKeys)
    {
        // Cardholders without a UniqueKey are skipped, because every per-person call needs one.
        var persons = _context.Personnels.Where(p=> p.UniqueKey != null)
            .Select(p=> p.UniqueKey);
        
        // The key query is enumerated while each person is processed, and the first failing
        // cardholder stops the whole run; earlier cardholders keep their changes.
        foreach (var person in persons)
        {
            var result = await ApplyAccessLevelsAsync(person, accessLevelKeys);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Access_Levels_To_All_Failed_Access_Level_Key_Error,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = person,
                    accessLevelUniqueKeys = accessLevelKeys
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Apply the precision access levels to all cardholders
    /// </summary>
    /// <param name="doorKeys">The door unqueKeys to apply to the cardholder's credentials</param>
    /// <param name="timeScheduleId">The time schedule id to apply</param>
    public async Task<StoreResult<bool>> ApplyPrecisionAccessLevelsToAllAsync(List<Guid> doorKeys, int timeScheduleId)
    {
        // Same rules as ApplyAccessLevelsToAllAsync: cardholders without a UniqueKey are skipped
        // and the run stops at the first failure.
        var persons = _context.Personnels.Where(p=> p.UniqueKey != null)
            .Select(p=> p.UniqueKey);
        
        foreach (var person in persons)
        {
            var result = await ApplyPrecisionAccessLevelsAsync(person, doorKeys, timeScheduleId);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Precision_Access_Levels_To_All_Failed_Door_Key_Error,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = person,
                    doorUniqueKeys = doorKeys
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Removes all access levels from an cardholder
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    public async Task<StoreResult<bool>> RemoveAllAccessLevelsAsync(Guid uniqueKey)
    {
        // Projecting the card keys into a list gives null only for an unknown cardholder and an
        // empty list for one with no cards, which then returns Success.
        var keycards = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey)
            .Select(p => p.Keycards.Select(k => k.UniqueKey).ToList()).FirstOrDefaultAsync();
        
        if (keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        foreach (var keycard in keycards)
        {
            var result = await _credentialStore.RemoveAllAccessLevelsAsync(keycard);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Remove_All_Access_Levels_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Remove all access from all cardholders
    /// </summary>
    public async Task<StoreResult<bool>> RemoveAllAccessFromAllAsync()
    {
        // The full key list is read before the loop, so the per-person queries below run after
        // this reader has closed.
        var persons = await _context.Personnels.Where(p=> p.UniqueKey != null)
            .Select(p=> p.UniqueKey)
            .ToListAsync();
        
        // Stops at the first cardholder that fails; cardholders handled earlier have already lost
        // their access.
        foreach (var person in persons)
        {
            var result = await RemoveAllAccessLevelsAsync(person);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Remove_All_Access_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = person
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// This method accepts an optional cardholder unique key and will mark the cardholder as deleted (Archived), delete all credentials, delete all access levels, remove the user account from Fusion
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    private async Task<StoreResult<Cardholder>> CleanupPersonnelAndChildrenAsync(Guid? uniqueKey)
    {
        _logger.LogGuid("uniqueKey", uniqueKey);

        // The parameter is nullable, but a null key matches no row here and ends as
        // RecordNotFound.
        var person = await _context.Personnels.FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

        if (person == null)
        {
            var notFoundMessage = _liquidLocalizer[Localize.Cardholder_Not_Found_Validator_Message, operation => Localize.Delete, exception => uniqueKey];
            _logger.LogError(notFoundMessage);
            return new StoreResult<Cardholder>(StoreOperationResult.RecordNotFound, notFoundMessage);
        }

        // The UserID is read separately because person.UserID is replaced further down, and the
        // child rows must be removed by the original id.
        var userId = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey)
            .Select(p => p.UserID).FirstOrDefaultAsync();

        var personnelAccessLevels = _context.PersonnelAccessLevels.Where(p => p.Keycard.Personnel.UniqueKey == uniqueKey);
        var keycards = _context.Keycards.Where(p => p.Personnel.UniqueKey == uniqueKey);

        // The removals below are only staged; nothing reaches the database until the single
        // SaveChangesAsync, so the whole cleanup succeeds or fails together.
        _context.UserGroups.RemoveRange(await _context.UserGroups.Where(p => p.UserID == userId).ToListAsync());
        _context.PersonnelCustomFields.RemoveRange(await _context.PersonnelCustomFields.Where(p => p.UserID == userId).ToListAsync());
        _context.Photos.RemoveRange(await _context.Photos.Where(p => p.UserID == userId).ToListAsync());
        _context.FlaggedCards.RemoveRange(await _context.FlaggedCards.Where(p => p.UserID == userId).ToListAsync());
        
        // Archive rows are built from the live queries before the source rows are staged for
        // removal, each a copy of a removed access level (its archive map stamps DateDeleted).
        var removedAccessLevels = await personnelAccessLevels.ToListAsync();
        var deletedPersonnelAccessLevels = _mapper.Map<List<DeletedPersonnelAccessLevel>>(removedAccessLevels);
        deletedPersonnelAccessLevels.ForEach(p => p.LastOperator = _operatorRights.Username);

        _context.DeletedPersonnelAccessLevels.AddRange(deletedPersonnelAccessLevels);
        _context.PersonnelAccessLevels.RemoveRange(removedAccessLevels);
        
        // Each removed keycard likewise gets an archive row, a copy of the keycard, which
        // DeletedCredentialsAsync later reads back.
        var removedKeycards = await keycards.ToListAsync();
        var deletedKeycards = _mapper.Map<List<DeletedKeycard>>(removedKeycards);
        deletedKeycards.ForEach(p => p.LastOperator = _operatorRights.Username);

        _context.DeletedKeycards.AddRange(deletedKeycards);
        _context.Keycards.RemoveRange(removedKeycards);

        // The cardholder row itself is kept and marked Archived rather than deleted.
        person.Archived = true;
        person.LastOperator = _operatorRights.Username;
        // The cardholder is given a UserID through CreateUserIdAsync, based on the one just
        // cleaned up, before the save.
        person.UserID = await CreateUserIdAsync(userId);

        var result = await _context.SaveChangesAsync();

        // A save that writes no rows is reported as Failed, with the cardholder's key as the
        // message.
        return result switch
        {
            > 0 => new StoreResult<Cardholder>(StoreOperationResult.Success, _mapper.Map<Cardholder>(person)),
            _ => new StoreResult<Cardholder>(StoreOperationResult.Failed, person.UniqueKey.ToString())
        };
    }

    /// <summary>
    /// Returns the user identifier of the given personnel
    /// </summary>
    /// <param name="personnelKey">The personnel key to read the user identifier from</param>
    /// <returns>The user identifier</returns>
    public async Task<int> GetPersonnelUserIdAsync(Guid personnelKey)
    {
        // The null-forgiving operator does not guard anything: an unknown key raises a
        // NullReferenceException.
        var person = await _context.Personnels
            .FirstOrDefaultAsync(p => p.UniqueKey == personnelKey);
        return person!.UserID;
    }

    /// <summary>
    /// Returns the access levels and their schedules of each credential of the given personnel uniqueKey
    /// </summary>
    /// <param name="uniqueKey">The personnel unique key</param>
    /// <returns>StoreResult with the access level details keyed by credential unique key</returns>
    public async Task<StoreResult<Dictionary<Guid, CredentialAccessLevelDetails>>> GetAccessLevelsAsync(Guid uniqueKey)
    {
        var resultDictionary = new Dictionary<Guid, CredentialAccessLevelDetails>();   
        // The result is null only for an unknown cardholder; a cardholder with no cards gets
        // Success with an empty dictionary.
        var keycards = await _context.Personnels.Where(p=> p.UniqueKey == uniqueKey).Include(kc => kc.Keycards)
            .Select(p=> p.Keycards.Select(k=> k.UniqueKey).ToList()).FirstOrDefaultAsync();

        if (keycards == null)
        {
            return new StoreResult<Dictionary<Guid, CredentialAccessLevelDetails>>(StoreOperationResult.RecordNotFound,
                resultDictionary);
        }
        
        // Any failing card aborts the call, and results already gathered for other cards are
        // discarded.
        foreach (var keycard in keycards)
        {
            var result = await _credentialStore.AccessLevelsAsync(keycard);

            if (result.Result != StoreOperationResult.Success)
            {
                return new StoreResult<Dictionary<Guid, CredentialAccessLevelDetails>>(result.Result, result.Message);
            }
            
            // Dictionary.Add throws if the same card key appears twice.
            resultDictionary.Add(keycard, result.ReturnValue);
            
        }

        return new StoreResult<Dictionary<Guid, CredentialAccessLevelDetails>>(StoreOperationResult.Success, resultDictionary);
    }

    /// <summary>
    /// Removes the list of given access levels if the given the cardholder uniqueKey has them assigned
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="accessLevelKeys">A list of access level unique keys to remove from the credential</param>
    /// <returns>StoreResult of bool</returns>
    public async Task<StoreResult<bool>> RemoveAccessLevelsAsync(Guid uniqueKey, List<Guid> accessLevelKeys)
    {
        // Same lookup rules as RemoveAllAccessLevelsAsync: null means unknown cardholder, an empty
        // list means no cards and Success.
        var keycards = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey)
            .Select(p => p.Keycards.Select(k => k.UniqueKey).ToList()).FirstOrDefaultAsync();
        
        if (keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        // Stops at the first card that fails; levels already removed from earlier cards stay
        // removed.
        foreach (var keycard in keycards)
        {
            var result = await _credentialStore.RemoveAccessLevelsAsync(keycard, accessLevelKeys);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Access_Level_Access_Level_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Removes the list of given precision access if the given the cardholder uniqueKey has them assigned
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="doorKeys">A list of door unique keys to remove from the credential</param>
    /// <returns>StoreResult of bool</returns>
    public async Task<StoreResult<bool>> RemovePrecisionAccessLevelsAsync(Guid uniqueKey, List<Guid> doorKeys)
    {
        // Same lookup and stop-at-first-failure rules as RemoveAccessLevelsAsync.
        var keycards = await _context.Personnels.Where(p => p.UniqueKey == uniqueKey)
            .Select(p => p.Keycards.Select(k => k.UniqueKey).ToList()).FirstOrDefaultAsync();
        
        if (keycards == null)
        {
            return new StoreResult<bool>(StoreOperationResult.RecordNotFound, false);
        }

        foreach (var keycard in keycards)
        {
            var result = await _credentialStore.RemovePrecisionAccessLevelsAsync(keycard, doorKeys);

            if (result.Result == StoreOperationResult.Success)
            {
                continue;
            }
            
            result.Message ??= _liquidLocalizer[Localize.Cardholder_Apply_Access_Level_Access_Level_Failed,
                exception => result.Message,
                param => new
                {
                    cardholderUniqueKey = uniqueKey
                }];
            
            _logger.LogWarning(result.Message);
            return new StoreResult<bool>(result.Result, result.Message);
        }

        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Set the personnel use limit
    /// </summary>
    /// <param name="personnelKey">The personnel unique key</param>
    /// <param name="useLimit">The use limit value</param>
    /// <returns>StoreResult of bool</returns>
    public async Task<StoreResult<bool>> SetUseLimitAsync(Guid personnelKey, int useLimit)
    {
        _logger.LogGuid("personnelKey", personnelKey);
        _logger.LogInt("useLimit", useLimit);

        try
        {
            // The store writes nothing itself. Success only means the notification handlers
            // finished without throwing; a handler exception is reported as RecordCreationFailure.
            await _mediator.Publish(new PersonnelSetUseLimit
            {
                PersonnelKey = personnelKey,
                UseLimit = useLimit
            });
            return new StoreResult<bool>(StoreOperationResult.Success, true);
        }
        catch (Exception ex)
        {
            var message = _liquidLocalizer[Localize.Cardholder_Insert_Cardholder_Could_Not_Insert, operation => Localize.UpdateUseLimit, exception => ex];
            _logger.LogException(message, ex);
            return new StoreResult<bool>(StoreOperationResult.RecordCreationFailure, message);
        }
    }

    /// <summary>
    /// Find the default access level groups based on primary group
    /// </summary>
    /// <param name="groupKey">The group unique key</param>
    /// <returns>The access level groups of the group</returns>
    private async Task<List<AccessLevelGroup>> DefaultAccessLevelGroups(Guid groupKey)
    {
        // Only groups flagged as access level groups count; any other key yields an empty list.
        var group = await _context.Groups
            .Where(p => p.IsAccessLevelGroup && p.UniqueKey == groupKey)
            .FirstOrDefaultAsync();

        if (group == null)
        {
            return new List<AccessLevelGroup>();
        }

        var levels = _context.Members.Where(g => g.GroupID == group.GroupID).Select(m => m.SecurityLevelID);
        
        // The parent's levels are added only when the group inherits and has a real parent (id
        // above 0); only one level of parent is followed.
        if (group is { Inherit: true, ParentGroupID: > 0})
        {
            levels = levels.Concat(_context.Members.Where(g => g.GroupID == group.ParentGroupID).Select(m => m.SecurityLevelID));
        }

        // Filtering SecurityLevels by Contains returns each level once even when it appears in
        // both the group and its parent, e.g. levels {3,5} and parent {5,7} give 3, 5 and 7.
        return await _context.SecurityLevels
            .Where(s => levels.Contains(s.SecurityLevelID))
            .Select(s => new AccessLevelGroup
            {
                UniqueKey = s.UniqueKey
            }).ToListAsync();
    }

    /// <summary>
    /// Deactivate a cardholder and publish the deactivation along with the cardholder's credentials
    /// </summary>
    /// <param name="uniqueKey">The cardholder unique key</param>
    /// <param name="data">The deactivate cardholder details</param>
    public async Task<StoreResult<bool>> DeactivateCardholderAsync(Guid uniqueKey, DeactivateCardholder data)
    {
        // Records with a VisitKey are excluded, so visitors are not deactivated by this call.
        var person = await _context.Personnels
            .Where(p => p.UniqueKey == uniqueKey && p.VisitKey == null)
            .FirstOrDefaultAsync();

        var credentialList = new List<Credential>();
        
        if (person != null)
        {
            // Credentials are captured before the save so the notification carries the cards the
            // cardholder held at deactivation. Cards are not removed; only the status changes.
            var keycards = await _context.Keycards.Where(p => p.Personnel.UniqueKey == uniqueKey).ToListAsync();
            credentialList.AddRange(_mapper.Map<List<Credential>>(keycards));

            person.LastOperator = _operatorRights.Username;
            person.Status = (int) CardholderStatus.Inactive;
            // The status is saved before publishing, so handlers see the cardholder already
            // inactive.
            await _context.SaveChangesAsync();

            await _mediator.Publish(new CardholderDeactivated
            {
                UniqueKey = uniqueKey,
                Data = data,
                Credentials = credentialList
            });
        }
        
        // Success is returned even when no matching cardholder was found and nothing changed.
        return new StoreResult<bool>(StoreOperationResult.Success, true);
    }

    /// <summary>
    /// Returns a filtered, ordered projection of every cardholder that is not deleted (archived).
    /// The filter and ordering name Cardholder members; without an ordering the last and first
    /// names decide.
    /// </summary>
    public IQueryable<Cardholder> GetAll(string where = null, string orderBy = null)
    {
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);

        IQueryable<Personnel> records = _context.Personnels.AsNoTracking().Where(p => !p.Archived);

        if (!string.IsNullOrEmpty(where))
            records = records.Where<Personnel, Cardholder>(_mapper.ConfigurationProvider, where);

        records = string.IsNullOrEmpty(orderBy)
            ? records.OrderBy(p => p.LastName).ThenBy(p => p.FirstName)
            : records.OrderBy<Personnel, Cardholder>(_mapper.ConfigurationProvider, orderBy);

        return records.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// The user id a cardholder keeps: the given one when it is set, else the next free one.
    /// </summary>
    private async Task<int> CreateUserIdAsync(int userId)
    {
        if (userId > 0)
            return userId;

        return (await _context.Personnels.MaxAsync(p => (int?)p.UserID) ?? 0) + 1;
    }
}
