/*
 * Maps the Keycard entity onto the dbo.Keycards table for Entity Framework Core. Each scalar
 * property gets a column name, SQL type, precision or length, required flag, optional database
 * default and a value-generation rule, and then the key and seven relationships are declared.
 * Configure does all of this when EF builds its model and ends by calling CustomizeConfiguration,
 * which may replace the mappings of KeyNumber and HotStamp. That last step reads the optional
 * DraravanFusionModel given to the constructor. With no model, both columns stay numeric(18).
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Has two ways to be built: the parameterless constructor leaves _model null, and the other
    /// constructor supplies the model that decides the card-number column width.
    /// </summary>
    public class KeycardConfiguration : IEntityTypeConfiguration<Keycard>
    {
        /// <summary>
        /// Set only by the second constructor and read only by CustomizeConfiguration; null means
        /// the 18-digit columns are kept.
        /// </summary>
        private readonly DraravanFusionModel _model;

        /// <summary>
        /// Runs the property mappings first, then the key and relationships, and then the
        /// customization. EF applies fluent calls in order, so a later call on the same property
        /// replaces an earlier setting, and the widening step depends on running last.
        /// </summary>
        public void Configure(EntityTypeBuilder<Keycard> builder)
        {
            builder.ToTable("Keycards", "dbo");

            // The key column is generated by the database on insert, so EF leaves it out of the
            // INSERT and reads the new value back. Dependent rows in the relationships below use
            // that value as their foreign key.
            builder.Property(x => x.KeycardID).HasColumnName("KeycardID").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedOnAdd();
            // ValueGeneratedNever makes EF always send the entity's value in the INSERT, so the
            // caller must set TenantID.
            builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever();
            // Declared as 18 digits here, but CustomizeConfiguration may widen it to 20 digits
            // when the model allows larger card numbers; HotStamp follows the same rule.
            builder.Property(x => x.KeyNumber).HasColumnName("KeyNumber").HasColumnType("numeric(18)").HasPrecision(18,0).ValueGeneratedNever();
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.HotStamp).HasColumnName("HotStamp").HasColumnType("numeric(18)").HasPrecision(18,0).ValueGeneratedNever();
            builder.Property(x => x.FacilityCode).HasColumnName("FacilityCode").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.IssueCode).HasColumnName("IssueCode").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.PIN).HasColumnName("PIN").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.Cardtype).HasColumnName("Cardtype").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            // With ValueGeneratedOnAdd and a SQL default, EF leaves this column out of the INSERT
            // while the property still holds its CLR default, so the database fills in the literal
            // default date and EF reads it back. StopDate, VacationDate, UpgradeDate and the later
            // date columns set up this way behave the same.
            builder.Property(x => x.StartDate).HasColumnName("StartDate").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            builder.Property(x => x.StopDate).HasColumnName("StopDate").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            // Here the default comes with ValueGeneratedNever, so EF still sends the property
            // value on every insert. The SQL default only matters for inserts that leave out the
            // column, such as raw SQL. The same holds for every default paired with
            // ValueGeneratedNever in this list.
            builder.Property(x => x.APBMode).HasColumnName("APBMode").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            // Bit columns marked IsRequired cannot be NULL, so a missing value falls back to the
            // given 0 or 1 only through the database default.
            builder.Property(x => x.ADAMode).HasColumnName("ADAMode").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.DisabledReason).HasColumnName("DisabledReason").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.DisabledDescription).HasColumnName("DisabledDescription").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            // UseCount defaults to 255 in the database rather than 0, so a row inserted without
            // this column starts at 255.
            builder.Property(x => x.UseCount).HasColumnName("UseCount").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("255").ValueGeneratedNever();
            builder.Property(x => x.VacationDate).HasColumnName("VacationDate").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            builder.Property(x => x.UpgradeDate).HasColumnName("UpgradeDate").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 12:00:00'").ValueGeneratedOnAdd();
            builder.Property(x => x.VacationDuration).HasColumnName("VacationDuration").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.UpgradeDuration).HasColumnName("UpgradeDuration").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").HasDefaultValueSql("1").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.FreePass).HasColumnName("FreePass").HasColumnType("bit").HasDefaultValueSql("1").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.VIP).HasColumnName("VIP").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.DisableAPB).HasColumnName("DisableAPB").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.DisableUseCount).HasColumnName("DisableUseCount").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.PinExempt).HasColumnName("PinExempt").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.AssetGroup).HasColumnName("AssetGroup").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.TriggerCode).HasColumnName("TriggerCode").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.Flags).HasColumnName("Flags").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.FCMode).HasColumnName("FCMode").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").HasPrecision(10,0).HasDefaultValueSql("0").ValueGeneratedNever();
            // PIN2 is text of up to 20 characters, unlike the integer PIN column, and its SQL
            // default is the text "0".
            builder.Property(x => x.PIN2).HasColumnName("PIN2").HasColumnType("nvarchar(20)").HasMaxLength(20).HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.ThreatManager).HasColumnName("ThreatManager").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.LastUsedAddress).HasColumnName("LastUsedAddress").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.LastUsedTime).HasColumnName("LastUsedTime").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.EscortCode).HasColumnName("EscortCode").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.AutoFlags).HasColumnName("AutoFlags").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.DRARAVANReserved1).HasColumnName("DRARAVANReserved1").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.DRARAVANReserved2).HasColumnName("DRARAVANReserved2").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.LastChangeDate).HasColumnName("LastChangeDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.LastAccessDate).HasColumnName("LastAccessDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.LastAccessEvent).HasColumnName("LastAccessEvent").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.LastAccessAddr).HasColumnName("LastAccessAddr").HasColumnType("int").HasPrecision(10,0).ValueGeneratedNever();
            builder.Property(x => x.LastPrintDate).HasColumnName("LastPrintDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.ASSAFacCode).HasColumnName("ASSAFacCode").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.ASSACredentialFormat).HasColumnName("ASSACredentialFormat").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.Token).HasColumnName("Token").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.CardNumber).HasColumnName("CardNumber").HasColumnType("nvarchar(512)").HasMaxLength(512).ValueGeneratedNever();
            builder.Property(x => x.AgencyCode).HasColumnName("AgencyCode").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.SystemCode).HasColumnName("SystemCode").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.ISDownloadDate).HasColumnName("ISDownloadDate").HasColumnType("datetime").ValueGeneratedNever();
            builder.Property(x => x.LastOperator).HasColumnName("LastOperator").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.EFlag1).HasColumnName("EFlag1").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.EFlag2).HasColumnName("EFlag2").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.EFlag3).HasColumnName("EFlag3").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.EFlag4).HasColumnName("EFlag4").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.EFlag5).HasColumnName("EFlag5").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.EFlag6).HasColumnName("EFlag6").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.DefaultFloorType).HasColumnName("DefaultFloorType").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            // The database generates a new GUID on insert through newid(). EF omits the column
            // while the property is still an empty Guid and reads the generated value back.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.CredentialFormat).HasColumnName("CredentialFormat").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            // This bit column is generated on add, unlike the other flags. Its CLR default of
            // false makes EF skip it in the INSERT, and the database default of 0 then stores the
            // same value.
            builder.Property(x => x.OverrideCard).HasColumnName("OverrideCard").HasColumnType("bit").HasDefaultValueSql("0").IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.NonUseExclusionDate).HasColumnName("NonUseExclusionDate").HasColumnType("datetime").HasDefaultValueSql("'1/1/2000 00:00:00'").IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.LastAccessHdwaddr).HasColumnName("LastAccessHdwaddr").HasColumnType("varchar(20)").HasMaxLength(20).ValueGeneratedNever();
            builder.Property(x => x.StartDateGMT).HasColumnName("StartDateGMT").HasColumnType("datetime").HasDefaultValueSql("'1/1/1970 00:00:00'").IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.StopDateGMT).HasColumnName("StopDateGMT").HasColumnType("datetime").HasDefaultValueSql("'1/1/1970 00:00:00'").IsRequired().ValueGeneratedOnAdd();
            builder.Property(x => x.EVal1).HasColumnName("EVal1").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.EVal2).HasColumnName("EVal2").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.EVal3).HasColumnName("EVal3").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.EVal4).HasColumnName("EVal4").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.EVal5).HasColumnName("EVal5").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.MobileID).HasColumnName("MobileID").HasColumnType("varchar(36)").HasMaxLength(36).ValueGeneratedNever();
            builder.Property(x => x.CardFlags).HasColumnName("CardFlags").HasColumnType("int").HasPrecision(10,0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");

            // A single-column key on the identity value set up above.
            builder.HasKey(x => new { x.KeycardID });

            // Optional relationship: each AxisAccessLevels row points to at most one keycard
            // through KeycardID and may exist without one.
            builder.HasMany(x => x.AxisAccessLevels).WithOne(op => op.Keycard).HasForeignKey(x => new { x.KeycardID }).IsRequired(false);
            // The keycard is the dependent side here. UserID is its foreign key to Personnel, and
            // because the relationship is optional, a card can exist with no person assigned.
            builder.HasOne(x => x.Personnel).WithMany(op => op.Keycards).HasForeignKey(x => new { x.UserID }).IsRequired(false);
            // Required relationships: every GroupAccessLevels, AccessLevels and
            // ExternalSystemDownloads row must carry a keycard key. By EF convention, deleting a
            // tracked keycard cascades to them. Each uses its own spelling of the foreign key
            // property.
            builder.HasMany(x => x.GroupAccessLevels).WithOne(op => op.Keycard).HasForeignKey(x => new { x.KeyCardID }).IsRequired();
            builder.HasMany(x => x.AccessLevels).WithOne(op => op.Keycard).HasForeignKey(x => new { x.KeycardID }).IsRequired();
            builder.HasMany(x => x.ExternalSystemDownloads).WithOne(op => op.Keycard).HasForeignKey(x => new { x.KeycardId }).IsRequired();
            // One-to-one needs the dependent type named explicitly, so the foreign key is given by
            // type and property name on SchindlerCard. The link is optional.
            builder.HasOne(x => x.SchindlerCard).WithOne(op => op.Keycard).HasForeignKey(typeof(SchindlerCard), nameof(SchindlerCard.KeyCardId)).IsRequired(false);
            // EVal1 doubles as a required foreign key to ThyssenKruppFloor. A card saved with
            // EVal1 at its default of 0 refers to the floor whose key is 0.
            builder.HasOne(x => x.ThyssenKruppFloor).WithMany(op => op.Keycards).HasForeignKey(x => new { x.EVal1 }).IsRequired();

            // Must stay after the property list above, or the 18-digit mapping would overwrite the
            // widened one.
            CustomizeConfiguration(builder);
        }

        /// <summary>
        /// Widens KeyNumber and HotStamp only when a model is present and reports a card size that
        /// cannot fit in 18 digits. Otherwise it changes nothing.
        /// </summary>
        private void CustomizeConfiguration(EntityTypeBuilder<Keycard> builder)
        {
            // 999999999999999999 is the largest value with 18 digits, the capacity of numeric(18).
            // If MaxCardSize returns 1000000000000000000, the test passes and the columns widen.
            // If it returns exactly 999999999999999999, they stay as they are. The null check
            // comes first so MaxCardSize is never called on a missing model.
            if(_model != null && _model.MaxCardSize() > 999999999999999999ul)
            {
                // Repeats the full chain for the same property so the column type and precision
                // become 20 digits while the name and generation rule are unchanged.
                builder.Property(x => x.KeyNumber).HasColumnName("KeyNumber").HasColumnType("numeric(20)").HasPrecision(20, 0).ValueGeneratedNever();
                builder.Property(x => x.HotStamp).HasColumnName("HotStamp").HasColumnType("numeric(20)").HasPrecision(20, 0).ValueGeneratedNever();
            }
        }


        /// <summary>
        /// Leaves _model null, so Configure produces the 18-digit mapping.
        /// </summary>
        public KeycardConfiguration() { }

        /// <summary>
        /// Chains to the parameterless constructor and then stores the model that
        /// CustomizeConfiguration consults.
        /// </summary>
        public KeycardConfiguration(DraravanFusionModel model) : this() { _model = model; }
    }
}
