/*
 * Reads access level groups (group type AccessLevelGroup with sub-type Main or Assets) from the
 * database context, ordered by name and projected through AutoMapper into untracked DTOs. Each
 * public read wraps its query in a try/catch that turns failures into a StoreResult carrying a
 * localized, logged message rather than throwing. Assignable groups are built by joining the
 * operator-route and tenant-route groups and keeping one entry per unique key. When a credential
 * loses levels, commands for each affected site and controller are queued through the context,
 * using the operator rights store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using CodexMicroORM.Core;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Enumerations;
using Flex.API.Enumerations;
using Flex.API.Extensions;
using Flex.API.Services;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.Services.Abstractions;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.EntityFrameworkCore.Composites;
using Flex.Hardware.Services;
using Flex.Hardware.Stores.Abstraction;
using Flex.Localization.Liquid;
using Gurock.SmartInspect;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using LocalizeEnum = Flex.Localization.Localize;
using AccessLevelGroup = Flex.API.DataObjects.AccessLevelGroup;

namespace Flex.Hardware.Stores;

public partial class AccessLevelGroupStore : IAccessLevelGroupStore, IAccessLevelRemover
{
    private readonly IFlexAudit _audit;
    private readonly IMapper _mapper;
    /// <summary>
    /// Database context for every query and queued panel command in this class. It is injected, so
    /// its lifetime belongs to the container.
    /// </summary>
    private readonly DraravanFusionModel _context;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ISession<AccessLevelGroupStore> _logger;
    private readonly ISettingsService _settings;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly AccessLevelGroupItemsExecutor _itemsExecutor;
    private readonly IDatabaseSize _databaseSize;

    /// <summary>
    /// All dependencies arrive by injection. The constructor only stores them and does no I/O, so
    /// building the store cannot fail on database errors.
    /// </summary>
    public AccessLevelGroupStore(ISession<AccessLevelGroupStore> logger, DraravanFusionModel context, IMapper mapper, ILiquidStringLocalizer liquidLocalizer, IOperatorRightsStore operatorRights, ISettingsService settings, IFlexAudit audit, AccessLevelGroupItemsExecutor itemsExecutor, IDatabaseSize databaseSize)
    {
        _mapper = mapper;
        _logger = logger;
        _context = context;
        _liquidLocalizer = liquidLocalizer;
        _operatorRights = operatorRights;
        _settings = settings;
        _audit = audit;
        _itemsExecutor = itemsExecutor;
        _databaseSize = databaseSize;
    }

    /// <summary>
    /// Passed to GetAll as a delegate, so the query only runs inside GetAll's error handling.
    /// </summary>
    private Task<List<AccessLevelGroup>> AllAccessLevelsAsync()
    {
        // AsNoTracking means changes to the returned DTOs never write back through the context.
        return _context.Groups.Where(q => q.GroupType == (int)GroupType.AccessLevelGroup && (q.SubGroupType == (int)AccessLevelType.Main || q.SubGroupType == (int)AccessLevelType.Assets)).OrderBy(q => q.GroupName).ProjectTo<AccessLevelGroup>(_mapper.ConfigurationProvider).AsNoTracking().ToListAsync();
    }

    /// <summary>
    /// Takes a query factory rather than a list, so every loader shares one set of catch blocks.
    /// SqlException is caught before DbException because it derives from it. Swapping the two
    /// catches would not compile.
    /// </summary>
    private async Task<StoreResult<IEnumerable<AccessLevelGroup>>> GetAll(Func<Task<List<AccessLevelGroup>>> accessLevels, bool includeItems = false)
    {
        // The using declaration disposes the trace scope when the method returns, so in and out
        // are logged on every path, including the catch returns.
        using var task = _logger.TraceMethodInOut<IEnumerable<AccessLevelGroup>>();

        try
        {
            // Any failure comes back as a StoreResult, with Database for SQL or provider errors
            // and Exception for anything else, so callers must check the result instead of
            // catching.
            return await RetrieveByCriteria(accessLevels, includeItems);
        }
        catch (SqlException e)
        {
            // The localizer fills the message template from named lambdas. The parameter name is
            // the placeholder key and the return value is its content.
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromLicenseServer, o => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Database, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromSql, o => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Database, message);
        }
        catch (Exception e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CouldNotLoad, operation => "Retrieving All Access Levels",
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Exception, message);
        }
    }

    /// <summary>
    /// Lists every main and asset access level group, sorted by GroupName.
    /// </summary>
    public async Task<StoreResult<IEnumerable<AccessLevelGroup>>> GetAllAsync()
    {
        try
        {
            return await GetAll(AllAccessLevelsAsync);
        }
        catch (SqlException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromLicenseServer, operation => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Database, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromSql, operation => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Database, message);
        }
        catch (Exception e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CouldNotLoad, operation => "Retrieving All Access Levels",
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Exception, message);
        }
    }

    /// <summary>
    /// Finds one main or asset access level group by its unique key. If the key matches a group of
    /// another type or sub-type, FirstOrDefaultAsync gives null instead of that group.
    /// </summary>
    public async Task<StoreResult<AccessLevelGroup?>> GetAsync(Guid uniqueKey)
    {
        try
        {
            // Logs the key before the query, so it appears in the log even when the lookup fails.
            _logger.LogGuid(nameof(uniqueKey), uniqueKey);

            // The OrderBy only matters if more than one row shares the key. In that case the first
            // by name is returned.
            return await RetrieveByUniqueKey(() => (_context.Groups.Where(q => q.GroupType == (int)GroupType.AccessLevelGroup && q.UniqueKey == uniqueKey && (q.SubGroupType == (int)AccessLevelType.Main || q.SubGroupType == (int)AccessLevelType.Assets)).OrderBy(q => q.GroupName).ProjectTo<AccessLevelGroup>(_mapper.ConfigurationProvider)).AsNoTracking().FirstOrDefaultAsync());
        }
        catch (SqlException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromLicenseServer, operation => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<AccessLevelGroup?>(StoreOperationResult.Database, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromSql, operation => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<AccessLevelGroup?>(StoreOperationResult.Database, message);
        }
        catch (Exception e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CouldNotLoad, operation => "Retrieving Access Level",
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<AccessLevelGroup?>(StoreOperationResult.Exception, message);
        }
    }

    /// <summary>
    /// Lists the main and asset groups that the given credential belongs to, with the same error
    /// mapping as the unfiltered overload.
    /// </summary>
    public async Task<StoreResult<IEnumerable<AccessLevelGroup>>> GetAllAsync(Guid credentialKey)
    {
        try
        {
            // The key is added to the audit before loading, so it is recorded even if the query
            // fails.
            _audit.AddKeyItem(AuditKey.Key, credentialKey);

            // The lambda captures credentialKey, so the query is built only when GetAll invokes
            // it.
            return await GetAll(() => CredentialAccessLevelsAsync(credentialKey));
        }
        catch (SqlException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromLicenseServer, operation => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Database, message);
        }
        catch (DbException e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CannotLoadHardwareConfigurationFromSql, operation => LocalizeEnum.AccessLevel,
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Database, message);
        }
        catch (Exception e)
        {
            var message = _liquidLocalizer[LocalizeEnum.CouldNotLoad, operation => "Retrieving All Access Levels",
                exception => e];
            _logger.LogException(message, e);
            return new StoreResult<IEnumerable<AccessLevelGroup>>(StoreOperationResult.Exception, message);
        }
    }

    /// <summary>
    /// Returns a fresh list, so callers get a materialized collection that holds no lazy query.
    /// </summary>
    private async Task<IEnumerable<InternalGroups>> AssignableGroups()
    {
        var groups = await GetAssignableGroups();
        var list = new List<InternalGroups>();

        // Duplicates come from a group that both an operator route and a tenant route admit.
        list.AddRange(DistinctGroups(groups).ToList());

        return list;
    }

    /// <summary>
    /// The groups that the operator profile's own routes admit (AccessLevelGroupStore.OperatorRouteGroups).
    /// </summary>
    private Task<IEnumerable<InternalGroups>> OperatorExplicitGroups()
    {
        return GetOperatorRouteGroups();
    }

    /// <summary>
    /// The groups that the routes of the operator profile's tenants admit (AccessLevelGroupStore.TenantRouteGroups).
    /// </summary>
    private Task<IEnumerable<InternalGroups>> TenantExplicitGroups()
    {
        return GetTenantRouteGroups();
    }

    /// <summary>
    /// The groups that the segregation settings make assignable: those of the operator's routes and
    /// of its tenants' routes.
    /// </summary>
    private async Task<IEnumerable<InternalGroups>> GetAssignableGroups()
    {
        // The operator's groups come first in the sequence. DistinctBy therefore keeps the
        // operator's copy of a group that both sources return.
        return (await GetOperatorRouteGroups()).Concat(await GetTenantRouteGroups());
    }

    /// <summary>
    /// One entry a group, however many routes admit it.
    /// </summary>
    private static IEnumerable<InternalGroups> DistinctGroups(IEnumerable<InternalGroups> groups)
    {
        // DistinctBy keeps the first element for each key in the order given. For example, [A(op),
        // B, A(tenant)] yields [A(op), B].
        return groups.DistinctBy(p => p.UniqueKey);
    }

    /// <summary>
    /// The main and asset access level groups that the credential is a member of.
    /// </summary>
    private Task<List<AccessLevelGroup>> CredentialAccessLevelsAsync(Guid credentialKey)
    {
        // The Any subquery is translated into the SQL query, so only groups with a membership row
        // for this keycard are returned, and no membership rows are loaded into memory.
        return _context.Groups.Where(q => q.GroupType == (int)GroupType.AccessLevelGroup && (q.SubGroupType == (int)AccessLevelType.Main || q.SubGroupType == (int)AccessLevelType.Assets)
                && _context.PersonnelGroupAccessLevels.Any(p => p.GroupID == q.GroupID && p.Keycard.UniqueKey == credentialKey))
            .OrderBy(q => q.GroupName).ProjectTo<AccessLevelGroup>(_mapper.ConfigurationProvider).AsNoTracking().ToListAsync();
    }

    /// <summary>
    /// Runs the database function for one group id and returns its rows untracked.
    /// </summary>
    private Task<List<AccessLevelGroupLevel>> GetAccessLevelGroupLevelsAsync(int groupId)
    {
        // FromSqlInterpolated sends groupId as a SQL parameter rather than splicing it into the
        // text.
        return _context.AccessLevelGroupLevels.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_AccessLevelsByGroupId]({groupId})")
            .AsNoTracking()
            .ToListAsync();
    }

    /// <summary>
    /// For each distinct removed level on a real site and controller, chooses between removing the
    /// keycard from that controller and downloading the credential again.
    /// </summary>
    private async Task RemoveCredentialFromPanel(Keycard keycard, params RemovedLevels[] removedLevels)
    {
        // Entries with a zero or negative controller or site are skipped. Because OrderBy is
        // stable, DistinctBy keeps the first input entry per Packed value. For example, Packed
        // values [5, 3, 5] give one 3 and the first 5.
        var items = removedLevels.Where(p => p.Controller > 0 && p.Site > 0).OrderBy(p => p.Packed).DistinctBy(p => p.Packed);

        foreach (var rLevel in items)
        {
            string auditText;

            // The audit text depends on the kind of level: precision door, named group, or plain
            // numbered level.
            if (rLevel.IsPrecision)
            {
                auditText = $"Removed Precision Access for door {rLevel.Site}.{rLevel.Controller}.D{rLevel.Key}";
            }
            else if (rLevel.IsGroup)
            {
                auditText = $"Removed Access Level Group ({rLevel.Name}) from {rLevel.Site}.{rLevel.Controller}";
            }
            else
            {
                auditText = $"Removed Access Level {rLevel.Site}.{rLevel.Controller}.AL{rLevel.Key}";
            }

            // A count of zero means the keycard has no access levels left on this controller. In
            // that case the keycard is removed from the panel, rather than re-sent with its
            // remaining levels.
            if (_context.FlexV2KeyCardAccessLevelCount(keycard.UniqueKey, rLevel.Site, rLevel.Controller) == 0)
            {
                // The numeric arguments are passed through to the command exactly as written. Only
                // the site, the controller and the key number change with the input.
                await _context.AddDraravanDirectCommand(_operatorRights, auditText, rLevel.Site,
                    CommandCode.DraravanKit_KeyCardsMarkedAsDeletedBitRemoved, 2, rLevel.Controller, 0,
                    0, 0, 0, 0, 0, -1, 0, string.Empty, keycard.KeyNumber);

                // A null key number is sent as 0.
                await _context.AddDraravanIssueCommand(_operatorRights, auditText, rLevel.Site, rLevel.Controller,
                    keycard.KeyNumber ?? 0ul, keycard.KeycardID);
            }
            else
            {
                // The keycard still has levels on this controller, so the credential is queued for
                // download instead of being removed.
                await _context.AddCredentialDownload(_operatorRights, auditText, keycard, 0, 0);
            }
        }
    }
}
