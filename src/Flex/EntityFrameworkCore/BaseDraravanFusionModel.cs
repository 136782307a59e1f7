/*
 * Defines the Entity Framework Core context shared by the DRARAVAN models: table-backed entity
 * sets, keyless sets that only raw SQL or a view fills, and dbo scalar functions usable inside
 * LINQ. OnModelCreating builds the model in three passes. It first applies, in a fixed order,
 * every entity configuration class in this namespace. It then marks the raw-SQL result types as
 * keyless and without a table, maps Hardware to a view and registers the functions. HasChanges,
 * StateOfEntry and Rollback read or reset the change tracker, so a store can test for and discard
 * pending edits before SaveChanges.
 */
using System;
using System.Linq;
using System.Reflection;
using Flex.EntityFrameworkCore.Composites;
using Microsoft.EntityFrameworkCore;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Model of the DRARAVAN database shared by DraravanFusionModel and AuditDraravanFusionModel:
    /// the entity sets, the keyless result sets read through raw SQL, and the database functions.
    /// </summary>
    public abstract class BaseDraravanFusionModel : DbContext
    {
        /// <summary>
        /// Protected because the class is abstract. Derived models pass in the options (provider,
        /// connection and so on) they were built with.
        /// </summary>
        protected BaseDraravanFusionModel(DbContextOptions options) : base(options)
        {
        }

        #region Entity sets

        /// <summary>
        /// DbContext fills each of these settable DbSet properties when the context is built. The
        /// mapping for each comes from EF conventions plus any IEntityTypeConfiguration in this
        /// namespace that OnModelCreating applies.
        /// </summary>
        public virtual DbSet<AccessArea> AccessAreas { get; set; }
        public virtual DbSet<AccessLevelDescription> AccessLevelDescriptions { get; set; }
        public virtual DbSet<AccessLevelGroup> AccessLevelGroups { get; set; }
        public virtual DbSet<AccessLevel> AccessLevels { get; set; }
        public virtual DbSet<Acknowlegement> Acknowlegements { get; set; }
        public virtual DbSet<Alarm> Alarms { get; set; }
        public virtual DbSet<AxisConfig> AxisConfigs { get; set; }
        public virtual DbSet<AxisControllerCardFormat> AxisControllerCardFormats { get; set; }
        public virtual DbSet<AxisController> AxisControllers { get; set; }
        public virtual DbSet<AxisDoor> AxisDoors { get; set; }
        public virtual DbSet<AxisHostBasedCommand> AxisHostBasedCommands { get; set; }
        public virtual DbSet<AxisIoInfo> AxisIoInfos { get; set; }
        public virtual DbSet<AxisLevel> AxisLevels { get; set; }
        public virtual DbSet<AxisLevelsDoor> AxisLevelsDoors { get; set; }
        public virtual DbSet<CardFormat> CardFormats { get; set; }
        public virtual DbSet<Channel> Channels { get; set; }
        public virtual DbSet<Company> Companies { get; set; }
        public virtual DbSet<Controller> Controllers { get; set; }
        public virtual DbSet<DeletedKeycard> DeletedKeycards { get; set; }
        public virtual DbSet<DeletedPersonnelAccessLevel> DeletedPersonnelAccessLevels { get; set; }
        public virtual DbSet<DisabledReason> DisabledReasons { get; set; }
        public virtual DbSet<Door> Doors { get; set; }
        public virtual DbSet<DRARAVANCardType> DRARAVANCardTypes { get; set; }
        public virtual DbSet<DRARAVANDirectCommand> DRARAVANDirectCommands { get; set; }
        public virtual DbSet<DRARAVANEntry> DRARAVANEntries { get; set; }
        public virtual DbSet<DRARAVANHardwareControl> DRARAVANHardwareControls { get; set; }
        public virtual DbSet<DRARAVANIssueCommand> DRARAVANIssueCommands { get; set; }
        /// <summary>
        /// Profile rows also carry the API's extra columns, such as OperatorName, HomeServer,
        /// ReportPageSize and ActionOnFull. Most are nullable, so an unset column reads back as
        /// null.
        /// </summary>
        public virtual DbSet<DRARAVANOperatorProfile> DRARAVANOperatorProfiles { get; set; }
        public virtual DbSet<DRARAVANOperatorRoute> DRARAVANOperatorRoutes { get; set; }
        public virtual DbSet<DRARAVANOperator> DRARAVANOperators { get; set; }
        public virtual DbSet<DRARAVANOperatorSSP> DRARAVANOperatorSSPs { get; set; }
        public virtual DbSet<DRARAVANOperatorTenant> DRARAVANOperatorTenants { get; set; }
        public virtual DbSet<DRARAVANPendingAlarm> DRARAVANPendingAlarms { get; set; }
        public virtual DbSet<DRARAVANSetting> DRARAVANSettings { get; set; }
        public virtual DbSet<DSRAccessPoint> DSRAccessPoints { get; set; }
        public virtual DbSet<DSRCardFormat> DSRCardFormats { get; set; }
        public virtual DbSet<EngageDoor> EngageDoors { get; set; }
        public virtual DbSet<EngageGateway> EngageGateways { get; set; }
        public virtual DbSet<EngageLevel> EngageLevels { get; set; }
        public virtual DbSet<EngageLevelsDoor> EngageLevelsDoors { get; set; }
        public virtual DbSet<EventDescription> EventDescriptions { get; set; }
        public virtual DbSet<EventGroup> EventGroups { get; set; }
        public virtual DbSet<ExtendedCardFormats> ExtendedCardFormats { get; set; }
        public virtual DbSet<ExternalSystemDownload> ExternalSystemDownloads { get; set; }
        public virtual DbSet<FlaggedCard> FlaggedCards { get; set; }
        public virtual DbSet<FlexV2Alarm> FlexV2Alarms { get; set; }
        public virtual DbSet<FlexV2AuditDetail> FlexV2AuditDetails { get; set; }
        public virtual DbSet<FlexV2AuditField> FlexV2AuditFields { get; set; }
        public virtual DbSet<FlexV2Audit> FlexV2Audits { get; set; }
        public virtual DbSet<FlexV2Client> FlexV2Clients { get; set; }
        public virtual DbSet<FlexV2Dashboard> FlexV2Dashboards { get; set; }
        public virtual DbSet<FlexV2OperatorClaim> FlexV2OperatorClaims { get; set; }
        public virtual DbSet<FlexV2ProviderLogin> FlexV2ProviderLogins { get; set; }
        public virtual DbSet<FlexV2Report> FlexV2Reports { get; set; }
        public virtual DbSet<FlexV2ReportsSharing> FlexV2ReportsSharings { get; set; }
        public virtual DbSet<FlexV2Transaction> FlexV2Transactions { get; set; }
        public virtual DbSet<FloorGroup> FloorGroups { get; set; }
        public virtual DbSet<Floor> Floors { get; set; }
        public virtual DbSet<GroupDefaultAccessLevel> GroupDefaultAccessLevels { get; set; }
        public virtual DbSet<Group> Groups { get; set; }
        public virtual DbSet<HolidaySet> HolidaySets { get; set; }
        public virtual DbSet<HostBasedMacro> HostBasedMacros { get; set; }
        public virtual DbSet<InputPoint> InputPoints { get; set; }
        public virtual DbSet<IsonasController> IsonasControllers { get; set; }
        public virtual DbSet<IsonasLevel> IsonasLevels { get; set; }
        public virtual DbSet<IsonasLevelsDoor> IsonasLevelsDoors { get; set; }
        public virtual DbSet<Keycard> Keycards { get; set; }
        public virtual DbSet<KoneCallType> KoneCallTypes { get; set; }
        public virtual DbSet<KoneCardCallType> KoneCardCallTypes { get; set; }
        public virtual DbSet<KoneDOP> KoneDOPs { get; set; }
        public virtual DbSet<KoneFloorGroup> KoneFloorGroups { get; set; }
        public virtual DbSet<KoneAccessLevel> KoneAccessLevels { get; set; }
        public virtual DbSet<KoneLevelFloorGroup> KoneLevelFloorGroups { get; set; }
        public virtual DbSet<MPGDetail> MPGDetails { get; set; }
        public virtual DbSet<MPG> MPGs { get; set; }
        public virtual DbSet<OutputPoint> OutputPoints { get; set; }
        /// <summary>
        /// Second name of Personnels, as some stores call it.
        /// </summary>
        public virtual DbSet<Personnel> Personnel => Personnels;
        public virtual DbSet<PersonnelAccessLevel> PersonnelAccessLevels { get; set; }
        public virtual DbSet<PersonnelCustomField> PersonnelCustomFields { get; set; }
        public virtual DbSet<PersonnelGroupAccessLevel> PersonnelGroupAccessLevels { get; set; }
        /// <summary>
        /// The Personnel property above returns this same set. Queries through either name hit one
        /// table and share the context's tracking.
        /// </summary>
        public virtual DbSet<Personnel> Personnels { get; set; }
        public virtual DbSet<Photo> Photos { get; set; }
        public virtual DbSet<Reader> Readers { get; set; }
        public virtual DbSet<RouteDefinition> RouteDefinitions { get; set; }
        public virtual DbSet<RouteTenant> RouteTenants { get; set; }
        public virtual DbSet<RoutingTable> RoutingTables { get; set; }
        public virtual DbSet<SchindlerCard> SchindlerCards { get; set; }
        public virtual DbSet<SchindlerCardsProfile> SchindlerCardsProfiles { get; set; }
        public virtual DbSet<SchindlerMasterGroup> SchindlerMasterGroups { get; set; }
        public virtual DbSet<SchindlerSetting> SchindlerSettings { get; set; }
        public virtual DbSet<SiteDriver> SiteDrivers { get; set; }
        public virtual DbSet<Site> Sites { get; set; }
        public virtual DbSet<Subcontroller> Subcontrollers { get; set; }
        public virtual DbSet<TenantDetail> TenantDetails { get; set; }
        public virtual DbSet<Tenant> Tenants { get; set; }
        public virtual DbSet<TimeScheduleInterval> TimeScheduleIntervals { get; set; }
        public virtual DbSet<TimeSchedule> TimeSchedules { get; set; }
        public virtual DbSet<TimeScheduleSet> TimeScheduleSets { get; set; }
        public virtual DbSet<TKEFloorGroup> TKEFloorGroups { get; set; }
        public virtual DbSet<TKEFloor> TKEFloors { get; set; }
        public virtual DbSet<TKEKiosk> TKEKiosks { get; set; }
        public virtual DbSet<Transaction> Transactions { get; set; }
        public virtual DbSet<UserGroup> UserGroups { get; set; }
        // The API's group members and their access levels.
        public virtual DbSet<Member> Members { get; set; }
        /// <summary>
        /// SecurityLevelDescriptionConfiguration maps this set to dbo.SecurityLevels, keyed by
        /// SecurityLevelID with ValueGeneratedNever. A new row must therefore carry its own ID,
        /// since the database is not asked for one.
        /// </summary>
        public virtual DbSet<SecurityLevelDescription> SecurityLevels { get; set; }
        public virtual DbSet<SchindlerProfile> SchindlerProfiles { get; set; }
        public virtual DbSet<TriggerCode> TriggerCodes { get; set; }

        #endregion

        #region Keyless result sets

        /// <summary>
        /// Rows of the table function dbo.FlexV2_FilterTypes(profile), read through FromSqlRaw.
        /// </summary>
        public virtual DbSet<FilterType> FilterTypes { get; set; }

        /// <summary>
        /// Rows of the view dbo.Flex_Hardware, read through FromSqlRaw.
        /// </summary>
        public virtual DbSet<Composites.Hardware> Hardware { get; set; }

        /// <summary>
        /// The row of dbo.FlexV2_OperatorExplicitFilterSet(profile) / dbo.FlexV2_TenantExplicitFilterSet(profile),
        /// read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<ExplicitFilterSet> UseExplicitOperatorFiltering { get; set; }

        /// <summary>
        /// Holds the same keyless ExplicitFilterSet type as UseExplicitOperatorFiltering. Which
        /// function's row comes back depends only on the SQL passed to FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<ExplicitFilterSet> UseExplicitTenantFiltering { get; set; }

        /// <summary>
        /// Rows of dbo.FlexV2_AccessLevelsByGroupId(group), read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<AccessLevelGroupLevel> AccessLevelGroupLevels { get; set; }

        /// <summary>
        /// Rows of dbo.FlexV2_TraceHistory(profile), read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<TraceHistory> TraceHistoryTransactions { get; set; }

        /// <summary>
        /// Rows of dbo.FlexV2_HasAccessToByPersonnel / dbo.FlexV2_HasAccessToByCredential(profile, key), read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<HasAccessTo> HasAccessTo { get; set; }

        /// <summary>
        /// Rows of dbo.FlexV2_WhoHasAccessToDoor(key, profile), read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<DoorAccess> WhoHasAccessToDoor { get; set; }

        /// <summary>
        /// Rows of dbo.FlexV2_WhoDoesNotHaveAccessToDoor(key, profile), read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<DoorNoAccess> WhoDoesNotHaveAccessToDoor { get; set; }

        /// <summary>
        /// Rows of dbo.FlexV2_DoorAccessLevelUsage(key, profile), read through FromSqlInterpolated.
        /// </summary>
        public virtual DbSet<DoorAccessLevelUsage> DoorAccessLevelUsage { get; set; }

        // Rows of the dashboard's dbo.FlexV2_*Timeframe(hours, interval, start, key) functions.
        public virtual DbSet<AccessAreaTimeframe> AccessAreaTimeframe { get; set; }

        /// <summary>
        /// Like every timeframe set, this is keyless and has no table. Rows exist only when a query
        /// supplies the SQL, and they are never tracked or saved.
        /// </summary>
        public virtual DbSet<ControllerTimeframe> ControllerTimeframe { get; set; }

        public virtual DbSet<DoorTimeframe> DoorTimeframe { get; set; }

        public virtual DbSet<InputPointTimeframe> InputPointTimeframe { get; set; }

        public virtual DbSet<MacrosTimeframe> MacrosTimeframe { get; set; }

        public virtual DbSet<MonitorPointGroupTimeframe> MonitorPointGroupTimeframe { get; set; }

        public virtual DbSet<OutputPointTimeframe> OutputPointTimeframe { get; set; }

        public virtual DbSet<SubControllerTimeframe> SubControllerTimeframe { get; set; }

        /// <summary>
        /// Named in the plural, unlike the other timeframe sets. Callers must use this exact name.
        /// </summary>
        public virtual DbSet<TimeScheduleTimeframe> TimeScheduleTimeframes { get; set; }

        public virtual DbSet<TransactionTimeframe> TransactionTimeframe { get; set; }

        #endregion

        #region Database functions

        /// <summary>
        /// dbo.FlexV2_FilterTenantByPackedAddress: whether the hardware at the packed address
        /// belongs to one of the profile's tenants. Only usable inside a query.
        /// </summary>
        public static bool? FlexV2FilterTenantByPackedAddress(decimal? packedAddress, string profileName)
            => throw new NotSupportedException("FlexV2FilterTenantByPackedAddress can only be used in a query.");

        /// <summary>
        /// dbo.FlexV2_KeyCardAccessLevelCount: how many access levels the credential still holds on
        /// the controller. Called outside a query, it asks the database directly.
        /// </summary>
        public virtual int FlexV2KeyCardAccessLevelCount(Guid keyCardKey, int site, int controller)
            => Database.SqlQuery<int>($"SELECT [dbo].[FlexV2_KeyCardAccessLevelCount]({keyCardKey}, {site}, {controller}) AS [Value]").AsEnumerable().First();

        /// <summary>
        /// dbo.FlexV2_DatabaseSize: the size class of the database (small, medium, large, ...).
        /// Called outside a query, it asks the database directly.
        /// </summary>
        public virtual string FlexV2DatabaseSize()
            => Database.SqlQuery<string>($"SELECT [dbo].[FlexV2_DatabaseSize]() AS [Value]").AsEnumerable().FirstOrDefault();

        #endregion

        /// <summary>
        /// Reports only pending Added, Modified or Deleted entries; Unchanged and Detached entries
        /// are ignored.
        /// </summary>
        public virtual bool HasChanges() =>
            ChangeTracker.Entries().Any(e => e.State == EntityState.Modified || e.State == EntityState.Added || e.State == EntityState.Deleted);

        /// <summary>
        /// Calling Entry on an entity this context does not track returns Detached. It reports that
        /// state and does not start tracking the entity.
        /// </summary>
        public virtual EntityState StateOfEntry<T>(T value) where T : class => Entry(value).State;

        /// <summary>
        /// Drops the pending changes: added entities are detached, modified ones get their original
        /// values back and deleted ones are kept.
        /// </summary>
        public virtual void Rollback()
        {
            // ToList snapshots the entries first. Setting an entry to Detached removes it from the
            // tracker, which would break enumeration of the live collection.
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                switch (entry.State)
                {
                    // An added entity is no longer inserted on SaveChanges. The object itself
                    // keeps whatever values the caller set.
                    case EntityState.Added:
                        entry.State = EntityState.Detached;
                        break;
                    // Only scalar property values are copied back; navigation changes are not
                    // covered by OriginalValues. Setting Unchanged afterwards clears the modified
                    // flags, so SaveChanges sends no UPDATE for this entity.
                    case EntityState.Modified:
                        entry.CurrentValues.SetValues(entry.OriginalValues);
                        entry.State = EntityState.Unchanged;
                        break;
                    // The entity stays tracked as it was loaded, and no DELETE is sent. Unchanged
                    // and Detached entries fall through the switch untouched.
                    case EntityState.Deleted:
                        entry.State = EntityState.Unchanged;
                        break;
                }
            }
        }

        /// <summary>
        /// Configurations are applied before the keyless and function mappings below. Those later
        /// calls therefore win for any entity that both touch.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // The library holds other parts too, so only the configurations of this namespace are
            // applied, each made with its parameterless constructor.
            var configurations = typeof(BaseDraravanFusionModel).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(BaseDraravanFusionModel).Namespace && t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition
                            && t.GetConstructor(Type.EmptyTypes) != null
                            && t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntityTypeConfiguration<>)))
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            // Picks the generic ApplyConfiguration<TEntity>(IEntityTypeConfiguration<TEntity>)
            // overload. The name test runs first, so only ApplyConfiguration methods have their
            // parameters inspected. Single throws at model build if there is no match or more than
            // one.
            var applyConfiguration = typeof(ModelBuilder).GetMethods()
                .Single(m => m.Name == nameof(ModelBuilder.ApplyConfiguration) && m.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == typeof(IEntityTypeConfiguration<>));
            // The ordinal sort by full name keeps the order of application the same on every run.
            // This matters when two configurations touch one entity, because later builder calls
            // override earlier ones.
            foreach (var configurationType in configurations)
            {
                // A class may implement IEntityTypeConfiguration for several entity types, and
                // each one is applied separately. For example, MemberConfiguration yields Member,
                // so ApplyConfiguration<Member> maps Members to dbo.Members with the composite key
                // (GroupID, SecurityLevelID).
                foreach (var entityType in configurationType.GetInterfaces()
                             .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntityTypeConfiguration<>))
                             .Select(i => i.GetGenericArguments()[0]))
                {
                    // Each application uses a fresh instance of the configuration class. The
                    // classes therefore keep no state between entity types.
                    applyConfiguration.MakeGenericMethod(entityType).Invoke(modelBuilder, new[] { Activator.CreateInstance(configurationType) });
                }
            }

            // Result sets read only through raw SQL: no table of their own, and no key but the type
            // id of a filter type (one row a type), by which a query that joins it can project collections.
            modelBuilder.Entity<FilterType>().HasKey(p => p.Id);
            // A null table name leaves FilterType unmapped to any table. Schema creation makes no
            // table for it, and rows come only from FromSqlRaw over dbo.FlexV2_FilterTypes.
            modelBuilder.Entity<FilterType>().ToTable((string)null);
            // Keyless, so each returned IsSet row is read as is and never tracked.
            modelBuilder.Entity<ExplicitFilterSet>().HasNoKey().ToTable((string)null);
            // Every raw-SQL result type must be listed here. A type left out would be mapped like
            // an ordinary table entity, and a key and table would then be expected for it.
            foreach (var resultType in new[] { typeof(AccessLevelGroupLevel), typeof(TraceHistory), typeof(HasAccessTo), typeof(DoorAccess), typeof(DoorNoAccess), typeof(DoorAccessLevelUsage),
                         typeof(AccessAreaTimeframe), typeof(ControllerTimeframe), typeof(DoorTimeframe), typeof(InputPointTimeframe), typeof(MacrosTimeframe),
                         typeof(MonitorPointGroupTimeframe), typeof(OutputPointTimeframe), typeof(SubControllerTimeframe), typeof(TimeScheduleTimeframe), typeof(TransactionTimeframe) })
            {
                // HasNoKey makes these read-only: EF neither tracks nor saves them, and duplicate
                // rows stay as separate objects.
                var resultEntity = modelBuilder.Entity(resultType).HasNoKey().ToTable((string)null);
                // Card numbers and packed addresses are whole numbers of up to 20 digits.
                foreach (var property in resultType.GetProperties().Where(p => p.PropertyType == typeof(decimal?)))
                {
                    // Only decimal? properties are matched; a non-nullable decimal would keep the
                    // provider's default. Precision 20 with scale 0 lets a whole number such as
                    // 12345678901234567890 (20 digits) round-trip without a fraction. This applies
                    // to Packed, CardNumber and KeyNumber in the listed types.
                    resultEntity.Property(property.Name).HasPrecision(20, 0);
                }
            }
            // Unlike the raw-SQL sets, Hardware has a source mapped through ToView. Querying the
            // DbSet directly selects from dbo.Flex_Hardware without any FromSql call.
            modelBuilder.Entity<Composites.Hardware>().HasNoKey().ToView("Flex_Hardware", "dbo");

            // Inside a LINQ query, a call such as
            // BaseDraravanFusionModel.FlexV2FilterTenantByPackedAddress(x, profile) == true is
            // translated to dbo.FlexV2_FilterTenantByPackedAddress. Evaluated in memory, the
            // method body throws NotSupportedException.
            modelBuilder.HasDbFunction(typeof(BaseDraravanFusionModel).GetMethod(nameof(FlexV2FilterTenantByPackedAddress))!)
                .HasName("FlexV2_FilterTenantByPackedAddress").HasSchema("dbo");
            // Mapped from an instance method. Inside a query it becomes the SQL function call;
            // called directly, it runs a parameterized SELECT, and First throws if no row comes
            // back.
            modelBuilder.HasDbFunction(typeof(BaseDraravanFusionModel).GetMethod(nameof(FlexV2KeyCardAccessLevelCount))!)
                .HasName("FlexV2_KeyCardAccessLevelCount").HasSchema("dbo");
            // When called directly, FirstOrDefault returns null if the SELECT yields no row.
            modelBuilder.HasDbFunction(typeof(BaseDraravanFusionModel).GetMethod(nameof(FlexV2DatabaseSize))!)
                .HasName("FlexV2_DatabaseSize").HasSchema("dbo");
        }
    }
}
