/*
 * Extension methods that narrow Entity Framework Core queries for an operator profile. The tenant
 * filters read two shared tables through the passed context: DRARAVANSettings for the global
 * segregation switch and DRARAVANOperatorTenants for the profile's tenant list. The cardholder and
 * credential filters instead join against rows returned by the FlexV2_FilterTypes database
 * function. Every method returns a still-unexecuted IQueryable, so callers can chain several
 * filters onto one query, and the whole chain translates into a single SQL statement that runs
 * only when enumerated.
 */
using EntityFramework.Exceptions.Common;
using Flex.EntityFrameworkCore.Composites;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Each filter returns the query unchanged when profileName is null or empty, so an empty name
    /// applies no restriction. Each tenant filter passes every row when the GLOBALDNA "Uses
    /// Segregation" setting is missing or its ValueSetting1 is 0. Otherwise it keeps only rows
    /// whose tenant is one of the profile's DRARAVANOperatorTenants rows.
    /// </summary>
    public static partial class DraravanFusionModelExtensions
    {
        #region DbSet Tenant Filters
        /// <summary>
        /// Deleted keycards carry no tenant of their own, so an inner join on UserID borrows it
        /// from Personnels. A keycard with no matching Personnel row drops out even when
        /// segregation is off. A UserID matching several Personnel rows yields the keycard once per
        /// match. The final Select projects back to the keycard alone.
        /// </summary>
        public static IQueryable<DeletedKeycard> ApplyTenantFilter(this IQueryable<DeletedKeycard> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Join(context.Personnels, k => k.UserID, p => p.UserID, (k, p) => new { k, p })
                           .Where(h => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation" && s.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(t => t.OperatorProfileName == profileName).Select(t => t.OperatorTenant).Contains(h.p.TenantID.Value))
                           .Select(h => h.k);
        }

        /// <summary>
        /// The TenantID == null clause comes first, so a deleted person without a tenant passes
        /// whatever the segregation setting or the profile's tenant list holds.
        /// </summary>
        public static IQueryable<DeletedPersonnel> ApplyTenantFilter(this IQueryable<DeletedPersonnel> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => source.TenantID == null
                            || !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains((int)source.TenantID));
        }

        /// <summary>
        /// Rows are tested by the tenant they name, not by the profile they belong to. Example: the
        /// caller's profile owns tenants 1 and 2. Another profile's row for tenant 2 is kept, while
        /// its row for tenant 3 is dropped.
        /// </summary>
        public static IQueryable<DRARAVANOperatorTenant> ApplyTenantFilter(this IQueryable<DRARAVANOperatorTenant> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains(source.OperatorTenant));
        }

        /// <summary>
        /// GroupRestrictions is compared as a tenant id. A group with no restriction (null) passes
        /// for every profile, like a person with no tenant in the Personnel filter.
        /// </summary>
        public static IQueryable<Group> ApplyTenantFilter(this IQueryable<Group> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => source.GroupRestrictions == null
                            || !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains((int)source.GroupRestrictions));
        }

        /// <summary>
        /// Uses the same UserID join to Personnels as the deleted-keycard filter. The same rules
        /// hold: keycards without a personnel match disappear, and duplicate matches repeat rows.
        /// </summary>
        public static IQueryable<Keycard> ApplyTenantFilter(this IQueryable<Keycard> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Join(context.Personnels, k => k.UserID, p => p.UserID, (k, p) => new { k, p })
                           .Where(h => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation" && s.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(t => t.OperatorProfileName == profileName).Select(t => t.OperatorTenant).Contains(h.p.TenantID.Value))
                           .Select(h => h.k);
        }

        /// <summary>
        /// Photos take their tenant from the person with the same UserID via an inner join. A photo
        /// whose UserID matches no Personnel row is therefore never returned once a profile name is
        /// given.
        /// </summary>
        public static IQueryable<Photo> ApplyTenantFilter(this IQueryable<Photo> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Join(context.Personnels, k => k.UserID, p => p.UserID, (k, p) => new { k, p })
                           .Where(h => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation" && s.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(t => t.OperatorProfileName == profileName).Select(t => t.OperatorTenant).Contains(h.p.TenantID.Value))
                           .Select(h => h.k);
        }

        /// <summary>
        /// A person with a null TenantID always passes. Otherwise the person is visible only when
        /// segregation is off or their tenant is in the profile's DRARAVANOperatorTenants list.
        /// </summary>
        public static IQueryable<Personnel> ApplyTenantFilter(this IQueryable<Personnel> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => source.TenantID == null
                            || !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains((int)source.TenantID));
        }
        #endregion

        #region Cardholder Filters
        /// <summary>
        /// Keeps only people whose type id matches a FlexV2_FilterTypes row for this profile that
        /// has Cardholder set. FromSqlRaw sends profileName as a parameter for the {0} placeholder,
        /// and the LINQ join is composed around that raw SELECT.
        /// </summary>
        public static IQueryable<Personnel> ApplyCardholderTypeFilter(this IQueryable<Personnel> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            // The type id is read from Flags: dividing by 2097152 (2^21) drops the low 21 bits,
            // and & 31 keeps the next five, giving 0 to 31. Example: Flags = 10485760 gives 5.
            // Flags = 69206016 gives 33 & 31 = 1.
            return self.Join(context.FilterTypes.FromSqlRaw("SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", profileName),
                p => (p.Flags / 2097152) & 31,
                fp => fp.Id,
                (p, fp) => new { p, fp })
                .Where(fp => fp.fp.Cardholder)
                .Select(p => p.p);
        }
        #endregion

        #region Credential Filters

        /// <summary>
        /// Card types above 10 all collapse to id 11 before joining with the profile's filter
        /// types. Example: Cardtype 7 joins on 7, while 14 and 200 both join on 11. Only types
        /// whose row has Credential set survive.
        /// </summary>
        public static IQueryable<Keycard> ApplyCredentialTypeFilter(this IQueryable<Keycard> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Join(context.FilterTypes.FromSqlRaw("SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", profileName),
                k => k.Cardtype > 10 ? 11 : k.Cardtype,
                fc => fc.Id,
                (k, fp) => new { k, fc = fp })
                .Where(fp => fp.fc.Credential)
                .Select(k => k.k);
        }

        /// <summary>
        /// Applies the same card-type mapping and Credential check as the Keycard version to
        /// deleted keycards.
        /// </summary>
        public static IQueryable<DeletedKeycard> ApplyCredentialTypeFilter(this IQueryable<DeletedKeycard> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Join(context.FilterTypes.FromSqlRaw("SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", profileName),
                k => k.Cardtype > 10 ? 11 : k.Cardtype,
                fc => fc.Id,
                (k, fp) => new { k, fc = fp })
                .Where(fp => fp.fc.Credential)
                .Select(k => k.k);
        }

        #endregion

        #region Admin Level Filters

        /// <summary>
        /// Unlike the other filters, this one takes no profile name and never skips filtering.
        /// </summary>
        public static IQueryable<DRARAVANOperatorProfile> ApplyAdminLevelFilter(this IQueryable<DRARAVANOperatorProfile> self, int adminLevel)
        {
            // Stored levels 1 and 3 are swapped before the comparison, and every other level is
            // compared as stored. Example: adminLevel 2 keeps profiles stored at 3 (mapped to 1)
            // and at 2, but drops those stored at 1 (mapped to 3).
            return self.Where(p => adminLevel >= (p.OperatorAdminLevel == 1 ? 3 : p.OperatorAdminLevel == 3 ? 1 : p.OperatorAdminLevel));
        }

        #endregion

        #region New Core Filter

        /// <summary>
        /// There is no null-tenant clause here. With segregation on, an access-level row passes
        /// only when its TenantID is in the profile's tenant list.
        /// </summary>
        public static IQueryable<PersonnelAccessLevel> ApplyTenantFilter(this IQueryable<PersonnelAccessLevel> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains(source.TenantID));
        }

        /// <summary>
        /// Narrows the tenant list itself to the tenants assigned to the profile, unless
        /// segregation is off.
        /// </summary>
        public static IQueryable<Tenant> ApplyTenantFilter(this IQueryable<Tenant> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains(source.TenantID));
        }

        /// <summary>
        /// User groups are matched by TenantID against the profile's tenant list, with no
        /// null-tenant exception.
        /// </summary>
        public static IQueryable<UserGroup> ApplyTenantFilter(this IQueryable<UserGroup> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains(source.TenantID));
        }

        /// <summary>
        /// TenantID is cast to int for the membership test. Unlike the Personnel filter, there is
        /// no clause admitting rows without a tenant.
        /// </summary>
        public static IQueryable<CustomField> ApplyTenantFilter(this IQueryable<CustomField> self, DraravanFusionModel context, string profileName)
        {
            if (string.IsNullOrEmpty(profileName)) return self;
            return self.Where(source => !context.DRARAVANSettings.Any(s => s.StationName == "GLOBALDNA" && s.SettingName == "Uses Segregation")
                            || context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 0)
                            || context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == profileName)
                                                         .Select(p => p.OperatorTenant).Contains((int)source.TenantID));
        }

        #endregion

        #region FlexFields

        /// <summary>
        /// Fills the Hardware set from the Flex_Hardware database object rather than from its
        /// mapped table. The result stays composable, so callers can add Where or Select clauses
        /// that EF applies around the raw SELECT.
        /// </summary>
        public static IQueryable<Composites.Hardware> FlexHardware(this DraravanFusionModel self)
        {
            return self.Hardware.FromSqlRaw("SELECT * FROM [dbo].[Flex_Hardware]");
        }

        #endregion FlexFields
    }
}
