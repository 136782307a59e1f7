/*
 * Reads cardholder records for the UI in two styles. DetailsAsync and BasicsAsync load one
 * cardholder with its company, groups and credentials under the operator's tenant filter, and turn
 * every failure into a StoreResult status with a localized message. The search methods each start
 * from a table-valued function keyed on the operator's profile name and keep only personnel whose
 * type bits map to a cardholder type. They then add optional group, company and tenant filters and
 * project to the Cardholder data object. The filtering options are read once per search call and
 * decide whether tenant rules apply at all.
 */
using System.Data.Common;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Hardware.Services.Abstractions;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.UI.DataObjects;
using Flex.UI.DataObjects.Search;
using Flex.UI.Stores.Abstraction;
using Gurock.SmartInspect;
using Humanizer;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Company = Flex.EntityFrameworkCore.Company;
using Personnel = Flex.EntityFrameworkCore.Personnel;
using Group = Flex.EntityFrameworkCore.Group;

namespace Flex.UI.Stores;

/// <summary>
/// Keeps no state between calls beyond the injected services; the operator's profile name and
/// username are read from _operatorRights each time a query is built.
/// </summary>
public class CardholderStore : ICardholderStore
{
    private readonly IFlexAudit _audit;
    /// <summary>
    /// The database context behind every query here; personnel and keycard reads use AsNoTracking,
    /// so the returned entities are not tracked for later saves.
    /// </summary>
    private readonly DraravanFusionModel _context;
    /// <summary>
    /// Builds localized text from a template key plus named arguments; error messages are both
    /// logged and returned in the StoreResult.
    /// </summary>
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    /// <summary>
    /// Receives the key on each BasicsAsync call and every caught exception.
    /// </summary>
    private readonly ISession<CardholderStore> _logger;
    /// <summary>
    /// Maps entities to the API data objects, and its ConfigurationProvider drives ProjectTo so
    /// that the search projections are built into the SQL.
    /// </summary>
    private readonly IMapper _mapper;
    /// <summary>
    /// Supplies the profile name for the tenant filter and the type-filter function, and the
    /// username that SearchMostRecent compares against.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;
    /// <summary>
    /// Reports instance-wide options; only TenantsEnabled is read here.
    /// </summary>
    private readonly IFiltering _filtering;


    /// <summary>
    /// Only stores the injected services, with no null checks, so a null argument fails when that
    /// member is first used.
    /// </summary>
    public CardholderStore(IFlexAudit audit, ISession<CardholderStore> logger, IMapper mapper,
        DraravanFusionModel context, ILiquidStringLocalizer liquidLocalizer,
        IOperatorRightsStore operatorRights, IFiltering filtering)
    {
        _audit = audit;

        _logger = logger;

        _mapper = mapper;

        _context = context;

        _liquidLocalizer = liquidLocalizer;

        _operatorRights = operatorRights;

        _filtering = filtering;
    }

    /// <summary>
    /// Builds the full cardholder view: record, company, groups and credentials. Database failures
    /// map to SqlError and anything else maps to GeneralError. None of them are rethrown.
    /// </summary>
    public async Task<StoreResult<CardholderDetails?>> DetailsAsync(Guid uniqueKey)
    {
        // SqlException derives from DbException, so it has to be caught first to get its own
        // message; both end as SqlError.
        try
        {
            // The tenant filter is applied before the includes, so a cardholder outside the
            // operator's tenants comes back as not found rather than as an error.
            var person = await _context.Personnels
                .AsNoTracking()
                .Include(p => p.CompanyInformation)
                .Where(p => p.UniqueKey == uniqueKey)
                .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                .Include(p => p.UserGroups)
                .ThenInclude(p => p.Group)
                .Include(p => p.Keycards)
                .FirstOrDefaultAsync();

            // A missing key and a key hidden by the tenant filter both return ReferenceNotFound
            // with a localized message.
            if (person is null)
            {
                // The message names the record type and carries the key; this path is not logged,
                // unlike the catch blocks.
                var resourceIdentifier = _liquidLocalizer[Localize.NotFoundTemplate,
                    recordType => Localize.Cardholder,
                    param => new { uniqueKey }];
                // The data slot is null and the message is passed as the third argument.
                return new StoreResult<CardholderDetails?>(StoreOperationResult.ReferenceNotFound, null,
                    resourceIdentifier);
            }

            // The view the client reads (its DetailResult): the cardholder, its company, groups and
            // credentials as the API's data objects; the access level dictionaries stay empty.
            var result = new CardholderDetails
            {
                Cardholder = _mapper.Map<Flex.API.DataObjects.Cardholder>(person),
                Company = person.CompanyInformation is null ? null : _mapper.Map<Flex.API.DataObjects.Company>(person.CompanyInformation),
                PersonnelGroups = _mapper.Map<List<CardholderGroup>>(person.UserGroups.Select(p => p.Group)),
                Credentials = _mapper.Map<List<Flex.API.DataObjects.Credential>>(person.Keycards)
            };
            
            // Success carries the built view and no message.
            return new StoreResult<CardholderDetails?>(StoreOperationResult.Success, result);
        }
        catch (SqlException ex)
        {
            // The operation word and the exception go into the template, so the message describes
            // which read failed and why.
            var resourceIdentifier = _liquidLocalizer[Localize.SqlException,
                operation => Localize.Obtain,
                exception => ex,
                param => new { uniqueKey }];

            _logger.LogException(resourceIdentifier, ex);
            // The result carries only the SqlError status and the message, with no data.
            return new StoreResult<CardholderDetails?>(StoreOperationResult.SqlError, resourceIdentifier);
        }
        catch (DbException ex)
        {
            // Other provider-level database errors get their own template but the same SqlError
            // status.
            var resourceIdentifier = _liquidLocalizer[Localize.DbException,
                operation => Localize.Obtain,
                exception => ex,
                param => new { uniqueKey }];

            _logger.LogException(resourceIdentifier, ex);
            return new StoreResult<CardholderDetails?>(StoreOperationResult.SqlError, resourceIdentifier);
        }
        catch (Exception ex)
        {
            // Anything else, including a failure inside the mapper, ends as GeneralError.
            var resourceIdentifier = _liquidLocalizer[Localize.UnhandledException,
                operation => Localize.Obtain,
                exception => ex,
                param => new { uniqueKey }];

            _logger.LogException(resourceIdentifier, ex);
            return new StoreResult<CardholderDetails?>(StoreOperationResult.GeneralError, resourceIdentifier);
        }
    }

    /// <summary>
    /// Returns the short record: names, type, company, groups and credential numbers. Access is
    /// limited by the same tenant filter as DetailsAsync.
    /// </summary>
    public async Task<StoreResult<CardholderMinimal?>> BasicsAsync(Guid uniqueKey)
    {
        // The key is logged before the query, so it is recorded even when the read fails.
        _logger.LogGuid(Level.Message, "uniqueKey", uniqueKey);
        try
        {
            // Loads the same graph as DetailsAsync under the same tenant filter, but the result
            // below is filled by hand instead of through the mapper.
            var person = await _context.Personnels
                .AsNoTracking()
                .Include(p => p.CompanyInformation)
                .Where(p => p.UniqueKey == uniqueKey)
                .ApplyTenantFilter(_context, _operatorRights.ProfileName)
                .Include(p => p.UserGroups)
                .ThenInclude(p => p.Group)
                .Include(p => p.Keycards)
                .FirstOrDefaultAsync();
            // A key that does not exist and a key hidden by the tenant filter both land here.
            if (person is null)
            {
                var resourceIdentifier = _liquidLocalizer[Localize.NotFoundTemplate,
                    recordType => Localize.Cardholder,
                    param => new { uniqueKey }];
                return new StoreResult<CardholderMinimal?>(StoreOperationResult.ReferenceNotFound, null,
                    resourceIdentifier);
            }

            // ToDictionary throws on a repeated key, for example a cardholder linked twice to one
            // group; the general catch then reports that as GeneralError.
            var result = new CardholderMinimal
            {
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
               
                LastName = person.LastName,
                CardholderKey = person.UniqueKey,
                CardholderType = person.PersonnelType,
                CompanyId = person.Company,
                CardholderGroups = person.UserGroups.ToDictionary(p => p.Group.UniqueKey, p => p.Group.GroupName),
                Credentials = person.Keycards.ToDictionary(p => p.UniqueKey, p => p.KeyNumber.ToString())
            };
            // The short record is returned with Success and no message.
            return new StoreResult<CardholderMinimal?>(StoreOperationResult.Success, result);
        }
        catch (SqlException ex)
        {
            var resourceIdentifier = _liquidLocalizer[Localize.SqlException,
                operation => Localize.Obtain,
                exception => ex,
                param => new { uniqueKey }];

            // Logged and mapped exactly as in DetailsAsync.
            _logger.LogException(resourceIdentifier, ex);
            return new StoreResult<CardholderMinimal?>(StoreOperationResult.SqlError, resourceIdentifier);
        }
        catch (DbException ex)
        {
            var resourceIdentifier = _liquidLocalizer[Localize.DbException,
                operation => Localize.Obtain,
                exception => ex,
                param => new { uniqueKey }];

            _logger.LogException(resourceIdentifier, ex);
            return new StoreResult<CardholderMinimal?>(StoreOperationResult.SqlError, resourceIdentifier);
        }
        catch (Exception ex)
        {
            // Unexpected errors, including the ToDictionary failure above, end as GeneralError.
            var resourceIdentifier = _liquidLocalizer[Localize.UnhandledException,
                operation => Localize.Obtain,
                exception => ex,
                param => new { uniqueKey }];

            _logger.LogException(resourceIdentifier, ex);
            return new StoreResult<CardholderMinimal?>(StoreOperationResult.GeneralError, resourceIdentifier);
        }
    }

    /// <summary>
    /// The search methods return an unexecuted query. Filters are composed here and run only when
    /// the caller enumerates the result. orderBy is accepted but not applied by these methods.
    /// </summary>
    public async Task<IQueryable<Cardholder>> SearchByCardNumberAsync(string value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        // This is the only await, so the rest of the method only composes the query and nothing
        // runs against the database here. The join key p.Flags / 2097152 & 31 divides first and
        // then masks, taking bits 21 to 25 of a non-negative Flags as a number from 0 to 31; for
        // Flags 6291461 that is 3 & 31 = 3, matched against the function's Id. value must parse as
        // a ulong, so letters or spaces make ulong.Parse throw FormatException. Rows come from
        // matching keycards, so one cardholder owning two keycards with the same number appears
        // twice.
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // The table-valued function is passed the operator's profile name as a parameter, not
        // spliced into the SQL text. Only credentials whose owner type is allowed for the profile
        // as a cardholder survive the join.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Keycards.AsNoTracking()
                    .Include(p => p.Personnel)
                    .Where(p => p.KeyNumber == ulong.Parse(value)),
                fp => (int?)fp.Id, p => (int?)(p.Flags / 2097152 & 31), (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p.Personnel);

        // The empty Guid, which is the default, skips group filtering entirely.
        if (groupId != Guid.Empty)
        {
            // With inverse, the query keeps cardholders not in the group. An unknown groupId makes
            // the inner lookup yield no group, so inverse keeps everyone and the normal branch
            // keeps no one.
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        // Zero means no company filter. -1 selects cardholders with no company, stored either as
        // null or as 0. Other negative values add no filter.
        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        // Tenant rules apply only when the instance has tenants enabled. An explicit tenantId
        // narrows the result further, but the operator's tenant filter is applied in every case.
        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        // ProjectTo selects only the members the Cardholder mapping needs, inside the SQL that
        // runs when the caller enumerates.
        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    public async Task<IQueryable<Cardholder>> SearchByDepartmentAsync(string value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {       
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Contains becomes a substring match, so Sales also finds Presales. A null Flags gives a
        // null join key, so such personnel match no filter type and never appear.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Personnels.AsNoTracking().Where(p => p.Department!.Contains(value!)),
                fp => (int?)fp.Id, p => p.Flags / 2097152 & 31, (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p);

        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        // For companyId 7 only company 7 remains; for -5 the company filter is skipped and every
        // company stays.
        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        // Projected the same way as the card number search.
        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    public async Task<IQueryable<Cardholder>> SearchByFullnameAsync(string value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Each name part is tested on its own, so Ann finds a first name Ann or a last name
        // Hannah, while Ann Lee matches only when a single part contains the whole text.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Personnels.AsNoTracking().Where(p => p.FirstName!.Contains(value!) || p.MiddleName!.Contains(value!) || p.LastName!.Contains(value!)),
                fp => (int?)fp.Id, p => p.Flags / 2097152 & 31, (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p);

        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    public async Task<IQueryable<Cardholder>> SearchByFirstNameAsync(string value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Same pipeline as the full-name search, with only FirstName tested.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Personnels.AsNoTracking().Where(p => p.FirstName!.Contains(value!)),
                fp => (int?)fp.Id, p => p.Flags / 2097152 & 31, (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p);

        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    public async Task<IQueryable<Cardholder>> SearchByLastNameAsync(string value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Only LastName is tested; a null LastName never matches.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Personnels.AsNoTracking().Where(p => p.LastName!.Contains(value!)),
                fp => (int?)fp.Id, p => p.Flags / 2097152 & 31, (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p);

        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    public async Task<IQueryable<Cardholder>> SearchByLocationAsync(string value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Location is matched as a substring; group, company and tenant filters follow as in the
        // other searches.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Personnels.AsNoTracking().Where(p => p.Location!.Contains(value!)),
                fp => (int?)fp.Id, p => p.Flags / 2097152 & 31, (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p);

        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    public async Task<IQueryable<Cardholder>> SearchByExpirationAsync(DateTime value, string? orderBy = null,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Matches a cardholder when any of its keycards has a StopDate exactly equal to value,
        // time of day included, so a value at midnight misses a stop date stored with a later time
        // on the same day. Any keeps one row per cardholder however many keycards match.
        var query = _context.FilterTypes.FromSqlRaw(
                "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
            .Join(_context.Personnels.AsNoTracking().Where(p => p.Keycards.Any(k => k.StopDate == value)),
                fp => (int?)fp.Id, p => p.Flags / 2097152 & 31, (fp, p) => new { p, fp })
            .Where(p => p.fp.Cardholder)
            .Select(p => p.p);

        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups.Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID && u.UserID == p.UserID));
        }

        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1) query = query.Where(p => p.Company == null || p.Company == 0);

        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }


        // The expiration search returns its projection unordered, like the other value searches.
        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }

    /// <summary>
    /// At least one of added or updated must be true. Otherwise the method returns null instead of
    /// a query, and callers must check for it.
    /// </summary>
    public async Task<IQueryable<Cardholder>> SearchMostRecent(bool added, bool updated, bool byOperator,
        Guid groupId = default, int companyId = 0, int tenantId = 0, bool inverse = false)
    {
        var instanceFiltering = await _filtering.RetrieveOptionsAsync();
        // Declared as IQueryable so that each branch below can start from its own ordered query.
        IQueryable<Personnel> query;
        // When both are set, the order is by last change and then by creation date. Filters added
        // later keep this ordering because they are only Where clauses.
        if (added && updated)
            query = _context.Personnels.AsNoTracking().OrderByDescending(p => p.LastChangeDate)
                .ThenByDescending(p => p.CreateDate);
        else if (added && !updated)
            query = _context.Personnels.AsNoTracking().OrderByDescending(p => p.CreateDate);
        else if (!added && updated)
            query = _context.Personnels.AsNoTracking().OrderByDescending(p => p.LastChangeDate);
        else
            return null!;

        // Same cardholder-type join as the other searches, written in query syntax; Id is cast to
        // int? so it matches the nullable Flags key.
        query = from p in query
            join fp in _context.FilterTypes.FromSqlRaw(
                    "SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", _operatorRights.ProfileName)
                on p.Flags / 2097152 & 31 equals (int?)fp.Id
            where fp.Cardholder
            select p;

        // This compares LastOperator with the operator's Username. DetailsAsync parses the same
        // field as a Guid, so both forms have to match whatever is stored.
        if (byOperator)
            query = query.Where(p => p.LastOperator == _operatorRights.Username);

        // Group filtering works as in the value searches, including the inverse case.
        if (groupId != Guid.Empty)
        {
            query = inverse
                ? query.Where(p => !_context.UserGroups
                    .Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID &&
                              u.UserID == p.UserID))
                : query.Where(p => _context.UserGroups
                    .Any(u => u.GroupID == _context.Groups.FirstOrDefault(g => g.UniqueKey == groupId)!.GroupID &&
                              u.UserID == p.UserID));
        }

        // Company rules match the value searches: above zero filters to that company, -1 keeps
        // cardholders with none.
        if (companyId > 0)
            query = query.Where(p => p.Company == companyId);
        else if (companyId == -1)
            query = query.Where(p => p.Company == null || p.Company == 0);

        // As elsewhere, tenant rules are skipped entirely when the instance has tenants turned
        // off.
        if (instanceFiltering.TenantsEnabled)
        {
            if (tenantId > 0) query = query.Where(p => p.TenantID == tenantId);

            query = query.ApplyTenantFilter(_context, _operatorRights.ProfileName);
        }

        // No Take is applied, so the caller decides how many of the most recent rows to read.
        return query.ProjectTo<Cardholder>(_mapper.ConfigurationProvider);
    }
}
