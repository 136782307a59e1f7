/*
 * Stores operator profiles through the Entity Framework context: counting, lookup, listing as
 * queries that have not yet run, insert, update, delete, and the operators that belong to a
 * profile. Each profile's rights are kept as a packed bit array. Inserts and updates start from
 * the bytes of DefaultRightsArray, then write each supplied right into those bits through
 * SetRightValue and the SetValue overloads, guided by attributes on the UserRights members. The
 * injected IOperatorRightsStore supplies the caller's admin level, which caps the level a profile
 * may be given, and the caller's profile name for the one-argument RightsAsync. Not-found and
 * blocked cases come back as StoreResult codes.
 */
#nullable enable
using System.ComponentModel;
using System.Linq.DynamicLinq;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.DataObjects.MapperProfiles;
using Flex.API.Enumerations;
using Flex.API.Stores.Abstraction;
using Flex.Authorization;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges.Attributes;
using Flex.Privileges.Tree;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Localization;
using Flex.Privileges;
using Flex.Privileges.Extensions;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System.Data.Common;
using System.Collections;
using Microsoft.EntityFrameworkCore.Query;
using Z.EntityFramework.Plus;

namespace Flex.API.Stores;

public partial class OperatorProfileStore : IOperatorProfileStore
{
    private readonly DraravanFusionModel _context;
    private readonly ILiquidStringLocalizer _liquidLocalizer;
    private readonly ISession<OperatorProfileStore> _logger;
    private readonly IMapper _mapper;
    /// <summary>
    /// Describes the current caller. Its AdminLevel caps the level written by InsertAsync and
    /// UpdateAsync, and its ProfileName is the default profile for RightsAsync.
    /// </summary>
    private readonly IOperatorRightsStore _operatorRights;
    /// <summary>
    /// Handed to TreeBuilder in RightsTree. It is not used for anything else here.
    /// </summary>
    private readonly IServiceProvider _provider;

    public OperatorProfileStore(IServiceProvider provider, ISession<OperatorProfileStore> logger, DraravanFusionModel context, IMapper mapper, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer)
    {
        _provider = provider;
        _logger = logger;
        _context = context;
        _mapper = mapper;
        _logger.Level = Level.Message;
        _operatorRights = operatorRights;
        _liquidLocalizer = liquidLocalizer;
    }


    /// <summary>
    /// A null or empty where counts every profile. Any other text is parsed as Dynamic LINQ against
    /// the profile entity, so a text that does not parse surfaces as an exception from the query,
    /// not as a StoreResult code.
    /// </summary>
    public async Task<StoreResult<int>> CountAsync(string? where = default)
    {
        _logger.LogString(Level.Debug, "where", where);
        var count = string.IsNullOrEmpty(where)
                        ? await _context.DRARAVANOperatorProfiles.CountAsync()
                        : await _context.DRARAVANOperatorProfiles.Where(where)
                                  .CountAsync();
        return new StoreResult<int>(StoreOperationResult.Success, count);
    }

    public async Task<StoreResult<int>> MemberCountAsync(string profileName)
    {
        _logger.LogString(Level.Debug, "profileName", profileName);
        // Operators are loaded only so their count can be read in memory. An unknown name gives
        // ObjectNotFound rather than a count of 0, so callers can tell a missing profile from an
        // empty one.
        var entity = await _context.DRARAVANOperatorProfiles
                                   .Include(p => p.Operators)
                                   .FirstOrDefaultAsync(p => p.OperatorProfileName == profileName);

        return entity == null
                   ? new StoreResult<int>(StoreOperationResult.ObjectNotFound)
                   : new StoreResult<int>(StoreOperationResult.Success, entity.Operators.Count);
    }

    /// <summary>
    /// Decodes the embedded Base64 constant into a new array on every call. Callers may wrap or
    /// change the result without affecting later calls. InsertAsync and UpdateAsync use it as the
    /// starting bits before applying supplied rights.
    /// </summary>
    public byte[] DefaultRightsArray()
    {
        var encodedValue = "/v8/AAAA8P///////////////////////z8AAAAAAAAAAAAAAADAZwAAAAAA7///9q/uP/7///////f//////wAAAAAAAP//AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD///9/BwCAwX9VVVVVVQDw/P//////jyQBAMAAAAAAAAAAAAAAAOD/7wYA/P//////////AP8YwP//n///PwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA+L/v/z/+//////8DAAAAAAAAAA==";
        return Convert.FromBase64String(encodedValue);
    }

    public StoreResult<IEnumerable<OperatorRight>> DefaultRights()
    {
        // OperatorProfileMap.Rights turns the packed bytes into OperatorRight items, the same form
        // that LookupAsync returns for a stored profile.
        var rightsValue = DefaultRightsArray();
        var defaultRights = OperatorProfileMap.Rights(rightsValue);
        return new StoreResult<IEnumerable<OperatorRight>>(StoreOperationResult.Success, defaultRights);
    }

    public async Task<StoreResult<OperatorProfile>> DeleteAsync(string profileName)
    {
        _logger.LogString(Level.Debug, "profileName", profileName);
        var entity = await _context.DRARAVANOperatorProfiles
                                   .Include(p => p.Tenants)
                                   .FirstOrDefaultAsync(p => p.OperatorProfileName == profileName);

        if (entity == null)
        {
            return new StoreResult<OperatorProfile>(StoreOperationResult.ObjectNotFound);
        }

        // Membership is checked with a count on the operators table by profile name. The Include
        // on the profile loads only its tenants, not its operators.
        var hasMembers = await _context.DRARAVANOperators.CountAsync(op => op.OperatorProfileName == profileName)
                             > 0;
        if (hasMembers)
        {
            // A profile that still has operators is not removed. The caller gets InvalidOperation
            // with the message key "OPR:0001", and nothing is saved.
            return new StoreResult<OperatorProfile>(StoreOperationResult.InvalidOperation, "OPR:0001");
        }

        _context.DRARAVANOperatorProfiles.Remove(entity);
        await _context.SaveChangesAsync();
        return new StoreResult<OperatorProfile>(StoreOperationResult.Success);
    }

    public async Task<StoreResult<OperatorProfile>> InsertAsync(OperatorProfile profile)
    {
        // The null check runs before the try block, so ArgumentNullException reaches the caller
        // instead of becoming a StoreResult.
        if (profile == null)
        {
            throw new ArgumentNullException(nameof(profile));
        }

        try
        {
            if (profile.AdminLevel.HasValue)
            {
                // Caps the requested level at the caller's own level. For example, a caller at
                // level 2 asking for level 5 stores level 2. Levels at or below the caller's, and
                // a null level, pass through unchanged.
                if ((int) profile.AdminLevel.Value > _operatorRights.AdminLevel)
                {
                    profile.AdminLevel = (AdministratorLevel) _operatorRights.AdminLevel;
                }
            }

            var entity = _mapper.Map<DRARAVANOperatorProfile>(profile);
            // The entity is tracked before its tenants are attached. The tenant rows added to its
            // collection below are saved in the same SaveChangesAsync call.
            _context.Add(entity);

            if (profile.Tenants?.Any() == true)
            {
                foreach (var tenant in profile.Tenants)
                {
                    entity.Tenants.Add(new DRARAVANOperatorTenant
                    {
                        OperatorProfileName = entity.OperatorProfileName,
                        OperatorTenant = tenant,
                        OperatorRights = default
                    });
                }
            }

            // Rights always start from the default bits, and only the rights listed in
            // profile.Rights are overwritten. When Rights is null, the stored bits equal the
            // default bytes exactly.
            var operatorRights = new BitArray(DefaultRightsArray());

            profile.Rights?.ForEach(p =>
            {
                SetRightValue(operatorRights, p);
            });

            entity.OperatorRights = operatorRights.ToByteArray();

            await _context.SaveChangesAsync();
            // Mapping back from the saved entity means the returned profile shows what was stored,
            // including a capped admin level and the packed rights.
            var operatorProfile = _mapper.Map<OperatorProfile>(entity);
            return new StoreResult<OperatorProfile>(StoreOperationResult.Success, operatorProfile);
        }
        catch (DbUpdateException ex)
        {
            var localized = _liquidLocalizer[Localize.GeneralErrorEntityFrameworkInsert, operation => Localize.OperatorProfile, exception => ex, param => new { profile }];
            _logger.LogException(localized, ex);
            return new StoreResult<OperatorProfile>(StoreOperationResult.IntegrityViolation, localized);
        }
        catch (SqlException ex)
        {
            var localized = _liquidLocalizer[Localize.GeneralErrorSqlException, operation => Localize.OperatorProfile, exception => ex, param => new { profile }];
            _logger.LogException(localized, ex);
            return new StoreResult<OperatorProfile>(StoreOperationResult.IntegrityViolation, localized);
        }
        catch (DbException ex)
        {
            var localized = _liquidLocalizer[Localize.GeneralErrorSystemException, operation => Localize.OperatorProfile, exception => ex, param => new { profile }];
            _logger.LogException(localized, ex);
            return new StoreResult<OperatorProfile>(StoreOperationResult.IntegrityViolation, localized);
        }
        catch (Exception ex)
        {
            var localized = _liquidLocalizer[Localize.GeneralErrorUnhandledException, operation => Localize.OperatorProfile, exception => ex, param => new { profile }];
            _logger.LogException(localized, ex);
            return new StoreResult<OperatorProfile>(StoreOperationResult.Error, localized);
        }
    }

    public async Task<StoreResult<OperatorProfile>> LookupAsync(string profileName)
    {
        _logger.LogString(Level.Debug, nameof(profileName), profileName);
        // Loads both tenants and operators so that the mapped OperatorProfile has its related
        // collections filled.
        var entity = await _context.DRARAVANOperatorProfiles.Include(p => p.Tenants)
                                   .Include(p => p.Operators)
                                   .FirstOrDefaultAsync(p => p.OperatorProfileName == profileName);

        if (entity == null)
        {
            _logger.LogString(Level.Debug, nameof(profileName), $"profileName not found: {profileName}");
            return new StoreResult<OperatorProfile>(StoreOperationResult.ObjectNotFound);
        }

        var operatorProfile = _mapper.Map<OperatorProfile>(entity);
        return new StoreResult<OperatorProfile>(StoreOperationResult.Success, operatorProfile);
    }

    /// <summary>
    /// Returns a query that has not yet run. It runs without change tracking and is limited to
    /// operators whose profile name matches. Filtering, ordering and projection are composed onto
    /// it, so the database work happens when the caller enumerates the result.
    /// </summary>
    public IQueryable<Operator> LookupMembers(string operatorProfile, string? where = default, string? orderBy = default)
    {
        _logger.LogString(Level.Message, nameof(operatorProfile), operatorProfile);
        _logger.LogString(Level.Message, nameof(where), where);
        _logger.LogString(Level.Message, nameof(orderBy), orderBy);
        IQueryable<DRARAVANOperator> query = _context.DRARAVANOperators.AsNoTracking()
                                                .Where(p => p.OperatorProfileName == operatorProfile);

        if (!string.IsNullOrEmpty(where))
        {
            // The filter text is passed along with the mapper configuration and both the entity
            // and DTO types, rather than through the plain Dynamic LINQ Where used in CountAsync.
            query = query.Where<DRARAVANOperator, Operator>(_mapper.ConfigurationProvider, where);
        }

        if (string.IsNullOrEmpty(orderBy))
        {
            // Without an order text, members are sorted by user name so that the result order is
            // stable.
            query = query.OrderBy(p => p.OperatorUserName);
        }
        else
        {
            query = query.OrderBy<DRARAVANOperator, Operator>(_mapper.ConfigurationProvider, orderBy);
        }

        return query.ProjectTo<Operator>(_mapper.ConfigurationProvider);
    }

    public Task<IEnumerable<OperatorRight>> RightsAsync(params UserRights[] rights)
    {
        // Uses the caller's own profile, as given by the rights store.
        return RightsAsync(_operatorRights.ProfileName, rights);
    }

    public async Task<IEnumerable<OperatorRight>> RightsAsync(string operatorProfile, params UserRights[] rights)
    {
        // An unknown profile gives an empty sequence, not an error. An empty rights array also
        // gives an empty sequence, because Contains never matches.
        var profileResult = await LookupAsync(operatorProfile);
        return profileResult.Result == StoreOperationResult.Success
                                                ? profileResult.ReturnValue.Rights.Where(p => rights.Contains(p.Right))
                                                : Array.Empty<OperatorRight>();
    }

    public StoreResult<IEnumerable<TreeData>> RightsTree()
    {
        // The tree is built from the service provider alone and reads nothing from the database.
        var builder = new TreeBuilder();
        var rights = builder.BuildTreeData(_provider);
        return new StoreResult<IEnumerable<TreeData>>(StoreOperationResult.Success, rights);
    }

    public async Task<StoreResult<OperatorProfile>> UpdateAsync(string profileName, OperatorProfile operatorProfile)
    {

        _logger.LogString(Level.Debug, nameof(profileName), profileName);
        _logger.LogString(Level.Debug, nameof(OperatorProfile.Name), operatorProfile.Name);
        _logger.LogString(Level.Debug, nameof(OperatorProfile.CategoryName), operatorProfile.CategoryName);
        _logger.LogString(Level.Debug, nameof(operatorProfile.Description), operatorProfile.Description);
        _logger.LogString(Level.Debug, nameof(operatorProfile.HomeServer), operatorProfile.HomeServer);

        _logger.LogString(Level.Debug, nameof(operatorProfile.AdminLevel), operatorProfile.AdminLevel.ToString());

        _logger.LogString(Level.Debug, nameof(operatorProfile.ActionOnFull), operatorProfile.ActionOnFull.ToString());
        _logger.LogString(Level.Debug, nameof(operatorProfile.DefaultSortFilter), operatorProfile.DefaultSortFilter);

        _logger.LogString(Level.Debug, nameof(operatorProfile.Inactive), operatorProfile.Inactive.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.OverrideExportSettings), operatorProfile.OverrideExportSettings.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.AllowReadOnlyExport), operatorProfile.AllowReadOnlyExport.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.BatchEmails), operatorProfile.BatchEmails.ToString()!);

        _logger.LogString(Level.Debug, nameof(operatorProfile.BatchTimeOut), operatorProfile.BatchTimeOut.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.PpsTraceFileCacheTimeout), operatorProfile.PpsTraceFileCacheTimeout.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.ProcessingTraceFileCacheTimeout), operatorProfile.ProcessingTraceFileCacheTimeout.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.MaxRowCount), operatorProfile.MaxRowCount.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.ReportPageSize), operatorProfile.ReportPageSize.ToString()!);
        _logger.LogString(Level.Debug, nameof(operatorProfile.BackupLocation), operatorProfile.BackupLocation);

        _logger.LogString(Level.Debug, nameof(operatorProfile.Rights), operatorProfile.Rights?.MapToJson(Formatting.None)!, "application/json");
        _logger.LogString(Level.Debug, nameof(operatorProfile.Tenants), operatorProfile.Tenants?.MapToJson(Formatting.None)!, "application/json");

        // Tenants are included because the tenant synchronisation below compares against and edits
        // the loaded collection.
        var entity = await _context.DRARAVANOperatorProfiles.Include(p => p.Tenants)
                                   .FirstOrDefaultAsync(p => p.OperatorProfileName == profileName);

        if (entity == null)
        {
            return new StoreResult<OperatorProfile>(StoreOperationResult.ObjectNotFound);
        }

        if (operatorProfile.AdminLevel.HasValue)
        {
            // Same cap as in InsertAsync. The request can never give a profile a higher admin
            // level than the caller's.
            if ((int) operatorProfile.AdminLevel.Value > _operatorRights.AdminLevel)
            {
                operatorProfile.AdminLevel = (AdministratorLevel) _operatorRights.AdminLevel;
            }
        }

        // A null incoming value leaves the stored field as it is, so these fields cannot be
        // cleared to null through an update. Fields whose value equals the stored one are not
        // written, which keeps the entity from being marked as changed for them.
        UpdateIfChanged(() => operatorProfile.Name, v => entity.OperatorName = v, () => entity.OperatorName);
        UpdateIfChanged(() => operatorProfile.CategoryName, v => entity.CategoryName = v, () => entity.CategoryName);
        UpdateIfChanged(() => operatorProfile.Description, v => entity.Description = v, () => entity.Description);
        UpdateIfChanged(() => operatorProfile.HomeServer, v => entity.HomeServer = v, () => entity.HomeServer);
        UpdateIfChanged(() => operatorProfile.OverrideExportSettings, v => entity.OverrideExportSettings = v, () => entity.OverrideExportSettings);
        UpdateIfChanged(() => operatorProfile.BackupLocation, v => entity.BackupLocation = v, () => entity.BackupLocation);

        // This overload compares values of different types numerically, through Same. For example,
        // an AdminLevel enum value of 2 against a stored byte of 2 counts as unchanged.
        UpdateIfChanged(operatorProfile.MaxRowCount, () => entity.MaxRowCount, v => entity.MaxRowCount = v);
        UpdateIfChanged(operatorProfile.BatchTimeOut, () => entity.BatchTimeOut, v => entity.BatchTimeOut = v);
        UpdateIfChanged(operatorProfile.PpsTraceFileCacheTimeout, () => entity.PpsTraceFileCacheTimeout, v => entity.PpsTraceFileCacheTimeout = v);
        UpdateIfChanged(operatorProfile.AllowReadOnlyExport, () => entity.AllowReadOnlyExport, v => entity.AllowReadOnlyExport = v);
        UpdateIfChanged(operatorProfile.ProcessingTraceFileCacheTimeout, () => entity.ProcessingTraceFileCacheTimeout, v => entity.ProcessingTraceFileCacheTimeout = v);
        UpdateIfChanged(operatorProfile.ReportPageSize, () => entity.ReportPageSize, v => entity.ReportPageSize = v);

        UpdateIfChanged(operatorProfile.Inactive, () => entity.Inactive, v => entity.Inactive = v);
        UpdateIfChanged(operatorProfile.AdminLevel, () => entity.AdminLevel, v => entity.AdminLevel = (byte?) v);
        UpdateIfChanged(operatorProfile.BatchEmails, () => entity.BatchEmails, v => entity.BatchEmails = v);
        UpdateIfChanged(operatorProfile.ActionOnFull, () => entity.ActionOnFull, v => entity.ActionOnFull = (ActionOnFull?) v);
        UpdateIfChanged(operatorProfile.DefaultSortFilter, () => entity.DefaultSortFilter, v => entity.DefaultSortFilter = v);

        // A null Tenants list leaves the tenants untouched. An empty list removes every tenant.
        // Otherwise the stored set is brought into line: tenants missing from the request are
        // removed first, then those not yet stored are added.
        if (operatorProfile.Tenants is not null)
        {
            // ToList copies the rows to remove before any are removed, so the collection is not
            // changed while it is being enumerated.
            var removeList = entity.Tenants.Where(p => !operatorProfile.Tenants.Contains(p.OperatorTenant))
                                   .ToList();
            removeList.ForEach(p =>
            {
                entity.Tenants.Remove(p);
            });

            // addList is lazy, so each check sees tenants already added by this loop. For example,
            // an incoming list ["A","A"] against no stored tenants adds "A" once, and the second
            // "A" finds it and is skipped.
            var addList = operatorProfile.Tenants.Where(p => !entity.Tenants.Any(rr => rr.OperatorTenant == p));
            foreach (var tenant in addList)
            {
                entity.Tenants.Add(new DRARAVANOperatorTenant
                {
                    OperatorProfileName = entity.OperatorProfileName,
                    OperatorTenant = tenant,
                    OperatorRights = default
                });
            }
        }

        if (operatorProfile.Rights is not null)
        {
            // The stored bits are not reused: rights are rebuilt from the default bytes. Any right
            // left out of the list reverts to its default value, not to its previous stored value.
            var operatorRights = new BitArray(DefaultRightsArray());
            operatorProfile.Rights.ForEach(p =>
            {
                SetRightValue(operatorRights, p);
            });

            entity.OperatorRights = operatorRights.ToByteArray();
        }


        // Unlike InsertAsync, this call has no try block, so database errors here reach the caller
        // as exceptions.
        await _context.SaveChangesAsync();
        var profile = _mapper.Map<OperatorProfile>(entity);
        return new StoreResult<OperatorProfile>(StoreOperationResult.Success, profile);
    }

    /// <summary>
    /// A right is applied only if its UserRights member has both a Tree and a Description attribute
    /// and no Ignore attribute. Any other right is silently skipped and keeps its default bits.
    /// </summary>
    private static void SetRightValue(BitArray operatorRights, OperatorRight item)
    {
        var attributes = item.Right.GetAttributes<Attribute>();
        var description = attributes.FirstOrDefault(p => p is DescriptionAttribute) as DescriptionAttribute;
        var tree = attributes.FirstOrDefault(p => p is TreeAttribute) as TreeAttribute;
        var ignore = attributes.FirstOrDefault(p => p is IgnoreAttribute);
        if (ignore is not null)
        {
            return;
        }

        if (tree is null || description is null)
        {
            return;
        }

        SetRightValue(operatorRights, item.Right, item.Value);
    }

    /// <summary>
    /// Writes one right's value into the bit array. A right that has AvailableValues and no
    /// Secondary attribute first takes an int, or a string that parses as an int, as a direct
    /// index. The switch below then still runs for every value.
    /// </summary>
    private static void SetRightValue(BitArray operatorRights, UserRights userRight, object? value)
    {
        var attributes = userRight.GetAttributes<Attribute>();
        var secondary = attributes.FirstOrDefault(p => p is SecondaryAttribute) as SecondaryAttribute;
        var availableValues = attributes.FirstOrDefault(p => p is AvailableValuesAttribute);
        if ((secondary == null) && availableValues != null)
        {
            switch (value)
            {
                case int availableValue:
                    userRight.SetValue(availableValue, operatorRights);
                    break;
                case string availableValue when int.TryParse(availableValue, out var index):
                    userRight.SetValue(index, operatorRights);
                    break;
            }
        }

        // For values already handled above, this pass agrees with the first or changes nothing.
        // For example, int 2 writes 2 again through SetValue, and int 5 or string "2" match no
        // case there. A value of any other type, including null, leaves the bits unchanged.
        switch (value)
        {
            case bool bValue:
                // A bool is written as 1 or 0 into the right's own field.
                userRight.SetValue(bValue ? 1 : 0, operatorRights);
                break;
            case int intValue:
                SetValue(operatorRights, userRight, secondary, intValue);
                break;
            case ReadWriteState readWriteState:
                SetValue(operatorRights, userRight, secondary, readWriteState);
                break;
            case string v:
                SetValue(operatorRights, userRight, secondary, v);
                break;
        }
    }

    /// <summary>
    /// Encodes the three access states. Without a Secondary attribute, the right's own field gets
    /// None=1, ReadOnly=2 and ReadWrite=3. With one, the own field and the bits that the Secondary
    /// attribute's Offset and BitCount give get None 0/0, ReadOnly 0/1 and ReadWrite 1/1. Any other
    /// enum value writes nothing.
    /// </summary>
    private static void SetValue(BitArray operatorRights, UserRights userRight, SecondaryAttribute? secondary, ReadWriteState value)
    {
        switch (value)
        {
            case ReadWriteState.None:
                if (secondary == null)
                {
                    userRight.SetValue(0x01, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x00, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0);
                }

                break;
            case ReadWriteState.ReadOnly:
                if (secondary == null)
                {
                    userRight.SetValue(0x02, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x00, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0x01);
                }

                break;
            case ReadWriteState.ReadWrite:
                if (secondary == null)
                {
                    userRight.SetValue(0x03, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x01, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0x01);
                }

                break;
        }
    }

    /// <summary>
    /// Same encoding as the ReadWriteState overload, with 1, 2 and 3 standing for None, ReadOnly
    /// and ReadWrite. Any other int, such as 0 or 4, leaves the bits unchanged.
    /// </summary>
    private static void SetValue(BitArray operatorRights, UserRights userRight, SecondaryAttribute? secondary, int value)
    {
        switch (value)
        {
            case 0x01:
                if (secondary == null)
                {
                    userRight.SetValue(0x01, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x00, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0);
                }

                break;
            case 0x02:
                if (secondary == null)
                {
                    userRight.SetValue(0x02, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x00, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0x01);
                }

                break;

            case 0x03:
                if (secondary == null)
                {
                    userRight.SetValue(0x03, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x01, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0x01);
                }

                break;
        }
    }

    /// <summary>
    /// Same encoding, keyed by exact, case-sensitive text. "none", "readOnly" and "readWrite"
    /// match, while for example "ReadOnly" or "readwrite" match nothing and change no bits.
    /// </summary>
    private static void SetValue(BitArray operatorRights, UserRights userRight, SecondaryAttribute? secondary, string value)
    {
        switch (value)
        {
            case "none":
                if (secondary == null)
                {
                    userRight.SetValue(0x01, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x00, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0);
                }

                break;
            case "readOnly":
                if (secondary == null)
                {
                    userRight.SetValue(0x02, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x00, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0x01);
                }

                break;
            case "readWrite":
                if (secondary == null)
                {
                    userRight.SetValue(0x03, operatorRights);
                }
                else
                {
                    userRight.SetValue(0x01, operatorRights);
                    operatorRights.SetBits(secondary.Offset, secondary.BitCount, 0x01);
                }

                break;
        }
    }

    /// <summary>
    /// Writes the incoming value when there is one and it differs from the stored one.
    /// </summary>
    private static void UpdateIfChanged<T>(Func<T> source, Action<T> setter, Func<T> current)
    {
        // The source is read once, and the stored value is read only when the incoming one is not
        // null.
        var value = source();
        if (value is not null && !Same(value, current()))
            setter(value);
    }

    /// <summary>
    /// Writes the incoming value when there is one and it differs from the stored one, which may be
    /// held in another type (a number for an enumeration).
    /// </summary>
    private static void UpdateIfChanged<TValue, TStored>(TValue value, Func<TStored> current, Action<TValue> setter)
    {
        if (value is not null && !Same(value, current()))
            setter(value);
    }

    /// <summary>
    /// Strings and nulls compare with Equals. Any other pair is converted to decimal, so numbers
    /// and enums of different types compare by value. For example, an int 5 and a stored short 5
    /// are the same. A value that cannot be converted to decimal throws.
    /// </summary>
    private static bool Same(object value, object stored) =>
        value is null || stored is null || value is string || stored is string
            ? Equals(value, stored)
            : Convert.ToDecimal(value) == Convert.ToDecimal(stored);

    /// <summary>
    /// Returns a query that has not yet run of every profile. As for CountAsync, the where and
    /// orderBy texts are Dynamic LINQ against the profile entity; without an order the names decide.
    /// The rights are left empty when excludeRights is set.
    /// </summary>
    public IQueryable<OperatorProfile> GetAll(string? where = default, string? orderBy = default, bool excludeRights = false)
    {
        _logger.LogString(Level.Debug, nameof(where), where);
        _logger.LogString(Level.Debug, nameof(orderBy), orderBy);

        IQueryable<DRARAVANOperatorProfile> query = _context.DRARAVANOperatorProfiles.AsNoTracking();

        if (!string.IsNullOrEmpty(where))
            query = query.Where(where);

        // Sorts by profile name when no order text is given, so paging over the query stays
        // stable.
        query = string.IsNullOrEmpty(orderBy) ? query.OrderBy(p => p.OperatorProfileName) : query.OrderBy(orderBy);

        // Under AutoMapper's parameterised projection, the anonymous object's property name must
        // match the parameter name declared in the mapping profile, or the flag has no effect.
        return query.ProjectTo<OperatorProfile>(_mapper.ConfigurationProvider, new { excludeRights });
    }
}
