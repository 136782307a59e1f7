/*
 * Reads and writes application settings stored as rows of DRARAVANSettings, covering the global
 * scope, a named station, the signed-in operator and the tenants that operator may see. Read paths
 * query those rows through the Z.EntityFramework.Plus query cache and pass them to a
 * SettingsLoader built from the service provider. They then append lookup lists from other tables,
 * and each list entry's CanAssign flag comes from the operator's rights. The write path stages all
 * edits on the tracked context, commits them with one SaveChangesAsync, and then expires the whole
 * query cache. Exceptions raised inside each try block become a Transient StoreResult for database
 * errors and an Error result otherwise, with the localized message logged.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Settings.Helpers;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.Stores.Abstraction;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common;
using Flex.Common.Stores;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using LinqKit;
using MediatR;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Acknowlegement = Flex.EntityFrameworkCore.Acknowlegement;
using Tenant = Flex.API.DataObjects.Settings.Tenant;
using SiteDriver = Flex.API.DataObjects.Settings.Station.SiteDriver;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Z.EntityFramework.Plus;
using static System.StringExtension;

namespace Flex.API.Stores
{
    /// <summary>
    /// Store for settings: it loads typed settings objects from the key/value rows and writes edits
    /// back, with the operator's rights deciding what each list exposes and which tenants can be
    /// touched.
    /// </summary>
    public class SettingStore : ISettingStore
    {
        private readonly DraravanFusionModel _context;
        private readonly IServiceProvider _provider;
        private readonly IMapper _mapper;
        private readonly IMediator _mediator;
        private readonly ILiquidStringLocalizer _liquidLocalizer;
        private readonly ISession<CardholderStore> _logger;
        private readonly IOperatorRightsStore _operatorRights;
        private readonly IFlexAudit _flexAudit;
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Every dependency is injected; _provider is kept only so that a fresh SettingsLoader can
        /// be built per call or per tenant with ActivatorUtilities.
        /// </summary>
        public SettingStore(ISession<CardholderStore> logger, DraravanFusionModel context, IServiceProvider provider, IMapper mapper,
            IMediator mediator, ILiquidStringLocalizer liquidLocalizer,
            IOperatorRightsStore operatorRights, IFlexAudit flexAudit, IConfiguration configuration)
        {
            _logger = logger;
            _context = context;
            _provider = provider;
            _mapper = mapper;
            _mediator = mediator;
            _logger.Level = Level.Message;
            _liquidLocalizer = liquidLocalizer;
            _operatorRights = operatorRights;
            _flexAudit = flexAudit;
            _configuration = configuration;
        }

        /// <summary>
        /// Builds OperatorSettings from the rows owned by the current user, whatever their station
        /// name.
        /// </summary>
        public async Task<StoreResult<OperatorSettings>> OperatorSettingsAsync()
        {
            try
            {
                // Filters only on OperatorKey, so every row keyed to this user is cached and
                // loaded, with no global or station rows mixed in.
                var draravanSettings = await _context.DRARAVANSettings.AsNoTracking().Where(p => p.OperatorKey == _operatorRights.UserId)
                    .FromCacheAsync();

                // ActivatorUtilities fills the loader's constructor from the container, so each
                // call gets its own loader instance.
                var loader = ActivatorUtilities.CreateInstance<SettingsLoader>(_provider);
                var result = await loader.Execute<OperatorSettings>(draravanSettings);

                return new StoreResult<OperatorSettings>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                // SqlException derives from DbException, so this catch must stay ahead of the
                // DbException one; both database cases are reported as Transient so callers can
                // retry, unlike the general Error case.
                var error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException, operation => Localize.Fetch,
                    exception => ex, param => new {UserId = _operatorRights.UserId}];
                _logger.LogException(error, ex);
                return new StoreResult<OperatorSettings>(StoreOperationResult.Transient, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseException, operation => Localize.Fetch,
                    exception => ex, param => new {UserId = _operatorRights.UserId}];
                _logger.LogException(error, ex);
                return new StoreResult<OperatorSettings>(StoreOperationResult.Transient, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_Exception, operation => Localize.Fetch,
                    exception => ex, param => new {UserId = _operatorRights.UserId}];
                _logger.LogException(error, ex);
                return new StoreResult<OperatorSettings>(StoreOperationResult.Error, error);
            }
        }

        /// <summary>
        /// Picks the rows for the requested scopes and delegates the mapping to the overload below;
        /// this query runs outside any try block, so its failures reach the caller as exceptions
        /// rather than a StoreResult.
        /// </summary>
        public async Task<StoreResult<Settings>> SettingsAsync(string station = null, Guid? operatorKey = null)
        {
            // The builder starts with no condition, and each Or widens the filter by one scope.
            var builder = PredicateBuilder.New<DRARAVANSetting>();

            // With a station, global rows and that station's rows are both taken (only
            // non-operator rows); for example, station "Lobby" selects rows named GLOBALDNA in any
            // letter case plus rows named exactly "Lobby".
            if (station.IsNotNullOrWhiteSpace())
                builder = builder.Or(p => p.OperatorKey == null &&
                                          (p.StationName.ToUpper() == "GLOBALDNA" || p.StationName == station));
            else
                builder = builder.Or(p => p.OperatorKey == null && p.StationName.ToUpper() == "GLOBALDNA");

            // Operator rows are marked by the station name "!OPERATOR" and are added only when a
            // key is given, so a call without a key never returns operator-specific values.
            if (operatorKey.HasValue)
                builder = builder.Or(p => p.OperatorKey == operatorKey && p.StationName.ToUpper() == "!OPERATOR");

            // The station and the key are passed as cache tags alongside the query itself.
            var draravanSettings = await _context.DRARAVANSettings.AsNoTracking().Where(builder)
                .FromCacheAsync(station, operatorKey.ToString());

            return await SettingsAsync(draravanSettings, station, operatorKey);
        }

        /// <summary>
        /// Maps already-fetched rows into a full Settings object, then adds tenants, cardholder
        /// types, credential types, disable reasons and acknowledgments in that order.
        /// </summary>
        public async Task<StoreResult<Settings>> SettingsAsync(IEnumerable<DRARAVANSetting> draravanSettings,
            string station = null, Guid? operatorKey = null)
        {
            _logger.LogString(Level.Message, nameof(station), station);
            _logger.LogGuid(Level.Message, nameof(operatorKey), operatorKey);

            try
            {
                var settings = new Settings();
                var loader = ActivatorUtilities.CreateInstance<SettingsLoader>(_provider);

                // A blank station or a missing operator key drops that section from the result
                // entirely, so callers get null instead of an empty object.
                if (station.IsNullOrWhiteSpace())
                    settings.Station = null;

                if (!operatorKey.HasValue)
                    settings.Operator = null;

                // Read from configuration on every call, not from the settings rows.
                settings.AuthorityUrl = _configuration["authority:url"];

                settings.MaxCardSize = _context.MaxCardSize();

                await loader.ExecuteAsync(draravanSettings, settings, station);
                // Tenants use the same rows as the loader, so only tenant rows that were part of
                // draravanSettings are applied.
                await LoadTenantsAsync(draravanSettings, settings.Tenants);
                // Reuses the loader that filled the main settings, so the custom cardholder type
                // names come from the same rows.
                await LoadCardholderTypesAsync(draravanSettings, loader, settings.CardholderTypes);
                // The last three lists come from their own tables and do not depend on
                // draravanSettings, the station or the operator key.
                await LoadCredentialTypesAsync(settings.CredentialTypes);
                await LoadDisableReasonsAsync(settings.DisableReasons);
                await LoadAcknowledgmentsAsync(settings.Acknowledgments);

                return new StoreResult<Settings>(StoreOperationResult.Success, settings);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException, operation => Localize.Fetch,
                    exception => ex, param => new {station}];
                _logger.LogException(error, ex);
                return new StoreResult<Settings>(StoreOperationResult.Transient, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseException, operation => Localize.Fetch,
                    exception => ex, param => new {station}];
                _logger.LogException(error, ex);
                return new StoreResult<Settings>(StoreOperationResult.Transient, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_Exception, operation => Localize.Fetch,
                    exception => ex, param => new {station}];
                _logger.LogException(error, ex);
                return new StoreResult<Settings>(StoreOperationResult.Error, error);
            }
        }

        /// <summary>
        /// Builds the SiteDriver for one station from the global rows plus the rows whose station
        /// name equals name exactly; there is no operator filter here.
        /// </summary>
        public async Task<StoreResult<SiteDriver>> SiteSettingsAsync(string name)
        {
            _logger.LogString(Level.Message, nameof(name), name);

            try
            {
                var draravanSettings = await _context.DRARAVANSettings.AsNoTracking()
                    .Where(q => q.StationName.ToUpper() == "GLOBALDNA" || q.StationName == name)
                    .FromCacheAsync();

                var loader = ActivatorUtilities.CreateInstance<SettingsLoader>(_provider);
                // The name is passed on so the loader can tell the station's own rows from the
                // global ones.
                var result = await loader.Execute<SiteDriver>(draravanSettings, name);

                return new StoreResult<SiteDriver>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException, operation => Localize.Fetch,
                    exception => ex, param => new {name}];
                _logger.LogException(error, ex);
                return new StoreResult<SiteDriver>(StoreOperationResult.Transient, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseException, operation => Localize.Fetch,
                    exception => ex, param => new {name}];
                _logger.LogException(error, ex);
                return new StoreResult<SiteDriver>(StoreOperationResult.Transient, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_Exception, operation => Localize.Fetch,
                    exception => ex, param => new {name}];
                _logger.LogException(error, ex);
                return new StoreResult<SiteDriver>(StoreOperationResult.Error, error);
            }
        }

        /// <summary>
        /// Writes a Settings object back and returns the number of rows affected by the single
        /// save, or a failed StoreResult.
        /// </summary>
        public async Task<StoreResult<int>> UpdateSettingsAsync(Settings sourceSettings, string station = null,
            Guid? operatorKey = null)
        {
            _logger.LogString(Level.Message, nameof(station), station);
            _logger.LogGuid(Level.Message, nameof(operatorKey), operatorKey);

            // Checked before the try, so a null argument throws to the caller rather than becoming
            // an Error result.
            if (sourceSettings == null)
                throw new ArgumentNullException(nameof(sourceSettings));
            try
            {
                // The updater changes tracked DRARAVANSettings entities for the station and
                // operator scopes; nothing is written until SaveChangesAsync below.
                var updater = new SettingsUpdater(_flexAudit);
                updater.Execute(_context.DRARAVANSettings, sourceSettings, station, operatorKey: operatorKey);

                // Tenant and disable-reason handling only stage changes or log warnings; the two
                // awaited helpers run a lookup query per item, so all edits are already tracked
                // before the one save.
                UpdateTenants(sourceSettings, station);
                UpdateDisableReasons(sourceSettings);

                await UpdateCardTypesAsync(sourceSettings);
                await UpdateAcknowledgmentsAsync(sourceSettings);
                // One save commits the settings, tenant, card type and acknowledgment edits
                // together. If it throws, the cache expiry after it is skipped.
                var result = await _context.SaveChangesAsync();
                // The settings rows are read from the query cache; what was saved is read from now on.
                QueryCacheManager.ExpireAll();
                return new StoreResult<int>(StoreOperationResult.Success, result);
            }
            catch (SqlException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseSqlException, operation => Localize.Update,
                    exception => ex, param => new {sourceSettings, station}];
                _logger.LogException(error, ex);
                return new StoreResult<int>(StoreOperationResult.Transient, error);
            }
            catch (DbException ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_DatabaseException, operation => Localize.Update,
                    exception => ex, param => new {sourceSettings, station}];
                _logger.LogException(error, ex);
                return new StoreResult<int>(StoreOperationResult.Transient, error);
            }
            catch (Exception ex)
            {
                var error = _liquidLocalizer[Localize.API_Error_Exception, operation => Localize.Update,
                    exception => ex, param => new {sourceSettings, station}];
                _logger.LogException(error, ex);
                return new StoreResult<int>(StoreOperationResult.Error, error);
            }
        }

        /// <summary>
        /// Disable reasons are read-only through this store: a non-empty list only produces a
        /// warning, and no rows change.
        /// </summary>
        private void UpdateDisableReasons(Settings sourceSettings)
        {
            if (sourceSettings.DisableReasons.Count > 0)
                _logger.LogString(Level.Warning, "UpdateSetting", "Operator cannot update DisableReasons");
        }

        /// <summary>
        /// Applies tenant-scoped settings only for tenants the operator may see; each rejected
        /// tenant key is logged and skipped. When segregation is off, OperatorsValidTenants yields
        /// nothing, so every tenant entry is skipped.
        /// </summary>
        private void UpdateTenants(Settings sourceSettings, string station)
        {
            var updater = new SettingsUpdater(_flexAudit);
            if (sourceSettings.Tenants.Count > 0)
            {
                foreach (var tenant in sourceSettings.Tenants
                    .Where(a =>
                    {
                        // Each tenant entry runs its own database query against
                        // OperatorsValidTenants.
                        var valid = OperatorsValidTenants.Any(o => o.TenantID == a.Key);
                        if (!valid) _logger.LogString(Level.Warning, "UpdateSetting", $"Operator cannot update tenant {a.Key}");
                        return valid;
                    }))
                {
                    // The tenant key is passed so that the updater writes the rows for that tenant
                    // scope.
                    updater.Execute(_context.DRARAVANSettings, tenant, station, tenant.Key);
                }
            }
        }

        /// <summary>
        /// Updates existing card type rows from the submitted credential types. IDs 0 to 5 are
        /// excluded in the query, so for example UniqueId 3 matches nothing and is logged as not
        /// found, while an existing UniqueId 7 is overwritten through AutoMapper.
        /// </summary>
        private async Task UpdateCardTypesAsync(Settings sourceSettings)
        {
            var defaultCardTypes = new List<int> {0, 1, 2, 3, 4, 5};
            foreach (var item in sourceSettings.CredentialTypes)
            {
                // SingleOrDefaultAsync throws if two rows share an ID, and that failure ends in
                // the general Error branch of UpdateSettingsAsync.
                var cardType = await _context.DRARAVANCardTypes.SingleOrDefaultAsync(p => p.ID == item.UniqueId && !defaultCardTypes.Contains(p.ID));
                if(cardType != null)
                    _mapper.Map(item, cardType);
                else
                    _logger.LogString(Level.Warning, "UpdateSetting", $"Operator cannot update CardType: {item.UniqueId}. Not found.");
            }
        }

        /// <summary>
        /// Syncs acknowledgments by index. An existing row with blank text is deleted, an existing
        /// row with text is overwritten, a new index with text is inserted, and a new index with
        /// blank text is ignored.
        /// </summary>
        private async Task UpdateAcknowledgmentsAsync(Settings sourceSettings)
        {
            foreach (var item in sourceSettings.Acknowledgments)
            {
                var update = await _context.Acknowlegements.SingleOrDefaultAsync(p => p.AcknowlegementIndex == item.UniqueKey);
                if (update != null)
                {
                    if (item.AcknowledgmentText.IsNullOrWhiteSpace())
                        _context.Acknowlegements.Remove(update);
                    else
                        _mapper.Map(item, update);
                }
                else
                {
                    if (!item.AcknowledgmentText.IsNullOrWhiteSpace())
                    {
                        var add = _mapper.Map<Acknowlegement>(item);
                        _context.Acknowlegements.Add(add);
                    }
                }
            }
        }

        /// <summary>
        /// Each tenant gets its own loader and a fresh Tenant. A null station means only the
        /// tenant-scoped rows in draravanSettings apply.
        /// </summary>
        private async Task<(int, Tenant)> LoadTenantAsync(IEnumerable<DRARAVANSetting> draravanSettings, int tenantId)
        {
            var loader = ActivatorUtilities.CreateInstance<SettingsLoader>(_provider);
            var tenant = new Tenant();
            // No station is passed, and the tenant id selects which rows the loader applies to
            // this Tenant.
            await loader.ExecuteAsync(draravanSettings, tenant, null, tenantId);
            return (tenantId, tenant);
        }

        /// <summary>
        /// Fills the given dictionary with one Tenant per tenant the operator may see, loading them
        /// one after another; a null dictionary returns at once, and the finally block still logs
        /// the method exit.
        /// </summary>
        private async Task LoadTenantsAsync(IEnumerable<DRARAVANSetting> draravanSettings, IDictionary<int, Tenant> tenants)
        {
            _logger.EnterMethod(Level.Debug, this, nameof(LoadTenantsAsync));
            try
            {
                _logger.LogObject(Level.Debug, nameof(tenants), tenants);

                if (tenants == null) return;

                // Materialized first so that the per-tenant loads run after this query has
                // finished.
                var items = await OperatorsValidTenants.Select(p => p.TenantID).ToListAsync();
                foreach (var id in items)
                {
                    var (key, tenant) = await LoadTenantAsync(draravanSettings, id);
                    // The dictionary is appended to, not cleared, so keys already present in the
                    // caller's dictionary would clash with these.
                    tenants.Add(key, tenant);
                }
            }
            finally
            {
                _logger.LeaveMethod(Level.Debug, this, nameof(LoadTenantsAsync));
            }
        }

        /// <summary>
        /// Appends all acknowledgments ordered by index; the mapping projects them in the query,
        /// and the result is served from the cache.
        /// </summary>
        private async Task LoadAcknowledgmentsAsync(List<DataObjects.Acknowledgments> acknowledgments)
        {
            if (acknowledgments == null) return;

            var source = await _context.Acknowlegements.OrderBy(q => q.AcknowlegementIndex).ProjectTo<DataObjects.Acknowledgments>(_mapper.ConfigurationProvider).FromCacheAsync();
            acknowledgments.AddRange(source);
        }

        /// <summary>
        /// Appends disable reasons ordered by ID, leaving the list untouched when the table is
        /// empty.
        /// </summary>
        private async Task LoadDisableReasonsAsync(List<DataObjects.DisabledReason> disableReasons)
        {
            if (disableReasons == null) return;

            var source = await _context.DisabledReasons.OrderBy(q => q.ID).ProjectTo<DataObjects.DisabledReason>(_mapper.ConfigurationProvider).FromCacheAsync();
            if (source.Any())
                disableReasons.AddRange(source);
        }

        /// <summary>
        /// Always appends eleven entries with IDs 0 to 10: six fixed types with built-in names,
        /// then five custom types whose names come from the settings rows.
        /// </summary>
        private async Task LoadCardholderTypesAsync(IEnumerable<DRARAVANSetting> source, SettingsLoader loader, List<CardholderType> cardholderTypes)
        {
            if (cardholderTypes == null) return;

            var settings = new CardholderTypeSettings();
            // Only the CustomPersonType0 to CustomPersonType4 names are read from the filled
            // settings, for entries 6 to 10.
            await loader.ExecuteAsync(source, settings);

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 0,
                Description = "Normal",
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_Normal].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 1,
                Description = "Visitor",
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_Visitor].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 2,
                Description = "Temporary",
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_Temporary].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 3,
                Description = "Disabled",
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_Disabled].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 4,
                Description = "Contractor",
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_Contractor].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 5,
                Description = "Vendor",
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_Vendor].HasPermission()
            });

            // A custom entry is added even when its name was not set in the rows, so the list
            // length stays fixed at eleven.
            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 6, Description = settings.CustomPersonType0,
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_CustomType0].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 7,
                Description = settings.CustomPersonType1,
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_CustomType1].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 8,
                Description = settings.CustomPersonType2,
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_CustomType2].HasPermission()
            });

            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 9,
                Description = settings.CustomPersonType3,
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_CustomType3].HasPermission()
            });
            cardholderTypes.Add(new CardholderType
            {
                UniqueId = 10,
                Description = settings.CustomPersonType4,
                CanAssign = _operatorRights[UserRights.Privilege_CardholderType_CustomType4].HasPermission()
            });
        }

        /// <summary>
        /// Appends the card types ordered by ID and sets each one's CanAssign from the matching
        /// credential privilege.
        /// </summary>
        private async Task LoadCredentialTypesAsync(List<CredentialType> cardTypes)
        {
            if (cardTypes == null) return;

            var source = await _context.DRARAVANCardTypes.OrderBy(q => q.ID)
                .ProjectTo<DataObjects.CredentialType>(_mapper.ConfigurationProvider)
                .FromCacheAsync();

            // Materialized so that each projected item can be changed before it is added.
            var types = source.ToArray();
            foreach (var item in types)
            {
                // IDs 0 to 11 each map to one privilege; any other ID is assignable by default.
                // For example, UniqueId 2 uses the PIN privilege, while a UniqueId of 12 gives
                // true.
                item.CanAssign = item.UniqueId switch
                {
                    0 => _operatorRights[UserRights.Privilege_AccessCredential_Barcode]
                        .HasPermission(),
                    1 => _operatorRights[UserRights.Privilege_AccessCredential_ISO26]
                        .HasPermission(),
                    2 => _operatorRights[UserRights.Privilege_AccessCredential_PIN]
                        .HasPermission(),
                    3 => _operatorRights[UserRights.Privilege_AccessCredential_SmartCard]
                        .HasPermission(),
                    4 => _operatorRights[UserRights.Privilege_AccessCredential_VehicleLPN]
                        .HasPermission(),
                    5 => _operatorRights[UserRights.Privilege_AccessCredential_WEGAND]
                        .HasPermission(),
                    6 => _operatorRights[UserRights.Privilege_AccessCredential_VisitorPass]
                        .HasPermission(),
                    7 => _operatorRights[UserRights.Privilege_AccessCredential_WatchListPass]
                        .HasPermission(),
                    8 => _operatorRights[UserRights.Privilege_AccessCredential_ExcessOccupancyPass]
                        .HasPermission(),
                    9 => _operatorRights[UserRights.Privilege_AccessCredential_ManagerOverridePass]
                        .HasPermission(),
                    10 => _operatorRights[UserRights.Privilege_AccessCredential_ManuallyEnteredPass]
                        .HasPermission(),
                    11 => _operatorRights[UserRights.Privilege_AccessCredential_SmartSwitch]
                        .HasPermission(),
                    _ => true
                };

                cardTypes.Add(item);
            }
        }

        /// <summary>
        /// Tenants the current operator may use. A tenant qualifies only when the global "Uses
        /// Segregation" row has ValueSetting1 equal to 1 and the operator's profile lists that
        /// tenant; with segregation off, the set is empty.
        /// </summary>
        private IQueryable<Flex.EntityFrameworkCore.Tenant> OperatorsValidTenants
        {
            get
            {
                // Read into a local so that the query gets the profile name as a plain value; each
                // access builds a new query that is not cached.
                var profileName = _operatorRights.ProfileName;
                return _context.Tenants.Where(source => _context.DRARAVANSettings.Any(p =>
                       p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 1)
                   && _context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                   .Select(p => p.OperatorTenant)
                   .Contains(source.TenantID));
            }
        }

    }
}
