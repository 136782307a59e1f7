/*
 * Maps the EngageDoor entity onto one SQL Server table for Entity Framework Core, fixing each
 * property's column name, store type, length, required flag and any database default. The key is
 * UniqueKey, a GUID the database can fill with newid() on insert. Most columns are written only
 * from the entity's own values, and only three take values from the database. Two optional
 * relationships then tie a door to a site through SiteReference, and to a gateway through
 * SiteReference together with GatewayID, so the one SiteReference column serves both foreign keys.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

/// <summary>
/// Holds mapping only and no data, so its effect depends on being applied to the model builder when
/// the context's model is created.
/// </summary>
public class EngageDoorConfiguration : IEntityTypeConfiguration<EngageDoor>
{
    /// <summary>
    /// Runs while the model is built, not per query or save. Changes here alter the model that
    /// migrations compare against, so a renamed column or changed length shows up as a schema
    /// change.
    /// </summary>
    public void Configure(EntityTypeBuilder<EngageDoor> builder)
    {
        // The dot is part of one table name, so the table is [dbo].[Engage.Door], not a table
        // named Door in a schema called Engage.
        builder.ToTable("Engage.Door", "dbo");

        // On insert, if UniqueKey still holds its CLR default, EF Core leaves the column out so
        // that newid() supplies the key, then reads the new value back into the entity. A value
        // the code sets itself is sent as is.
        builder.Property(e => e.UniqueKey)
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("newid()")
            .HasColumnType("uniqueidentifier")
            .HasColumnName("UniqueKey");
        // ValueGeneratedNever means EF Core always writes the entity's own value. HasPrecision on
        // an int column adds nothing to storage, because the explicit int column type decides
        // that.
        builder.Property(e => e.Site)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("Site");
        // Required here, but also the second half of the gateway foreign key configured at the end
        // of this method, so its type has to match the gateway's ID.
        builder.Property(e => e.GatewayID)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("GatewayID");
        builder.Property(e => e.DeviceID)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("DeviceID");
        // The explicit ValueGeneratedNever takes precedence over the default's usual
        // store-generated setting, so EF Core always sends the property's value. An unset property
        // is written as 0 by EF Core itself, and the SQL default of 0 only covers inserts made
        // outside EF Core.
        builder.Property(e => e.DoorId)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("DoorId");
        // With no IsRequired call, whether the column allows NULL follows the property's CLR type.
        // HasMaxLength matches the length in the column type so validation and parameter sizes
        // agree with the table.
        builder.Property(e => e.Description)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("Description");
        builder.Property(e => e.Name)
            .ValueGeneratedNever()
            .HasMaxLength(50)
            .HasColumnType("nvarchar(50)")
            .HasColumnName("Name");
        builder.Property(e => e.HomePage)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("HomePage");
        builder.Property(e => e.AlarmText)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("AlarmText");
        builder.Property(e => e.AlarmMedia)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("AlarmMedia");
        // SecLevel, Priority, HostMacro, Camera, NoLoadHomePage and TimeScheduleSet all follow the
        // same pattern as DoorId: the default of 0 exists in the table, but EF Core inserts the
        // entity's current value.
        builder.Property(e => e.SecLevel)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("SecLevel");
        builder.Property(e => e.Priority)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("Priority");
        builder.Property(e => e.HostMacro)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("HostMacro");
        builder.Property(e => e.Camera)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("Camera");
        builder.Property(e => e.NoLoadHomePage)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("NoLoadHomePage");
        builder.Property(e => e.TimeScheduleSet)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("TimeScheduleSet");
        // Unlike Name and Description, this is varchar and not nvarchar, so characters outside the
        // column's code page can be lost on save.
        builder.Property(e => e.TimeZoneId)
            .ValueGeneratedNever()
            .HasMaxLength(50)
            .HasColumnType("varchar(50)")
            .HasColumnName("TimeZoneId");
        // Required with no SQL default, so an insert from outside EF Core must supply ExtendedMode
        // or it fails.
        builder.Property(e => e.ExtendedMode)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("ExtendedMode");
        // MaxStrike, StrikeMode, DelayToClose and ADAStrikeHeld have no IsRequired call, so they
        // are nullable only if their CLR types are.
        builder.Property(e => e.MaxStrike)
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("MaxStrike");
        builder.Property(e => e.StrikeMode)
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("StrikeMode");
        builder.Property(e => e.DelayToClose)
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("DelayToClose");
        builder.Property(e => e.ADAStrikeHeld)
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("ADAStrikeHeld");
        // From here on, several column names are snake_case while the properties are PascalCase.
        // HasColumnName is the only link between them, so a rename on either side needs this
        // mapping kept in step.
        builder.Property(e => e.FirstManIn)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("first_man_in");
        // Stored as int rather than bit, so it can hold more than two states, unlike the bit flags
        // around it.
        builder.Property(e => e.BattFailState)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("batt_fail_state");
        builder.Property(e => e.BlinkIntLedLocked)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("blink_int_led_locked");
        builder.Property(e => e.PrivacyRapidBlink)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("privacy_rapid_blink");
        builder.Property(e => e.DaylightSavings)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("DaylightSavings");
        builder.Property(e => e.WifiAlertEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("wifi_alert_enable");
        builder.Property(e => e.WifiAlertSelection)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("wifi_alert_selection");
        builder.Property(e => e.DposEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("dpos_enable");
        builder.Property(e => e.ReaderSensitivity)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("reader_sensitivity");
        builder.Property(e => e.BeeperEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("beeper_enable");
        builder.Property(e => e.HidEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("hid_enable");
        builder.Property(e => e.CasiEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("casi_enable");
        builder.Property(e => e.Ge4001Enable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("ge4001_enable");
        builder.Property(e => e.Ge4002Enable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("ge4002_enable");
        builder.Property(e => e.AwidEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("awid_enable");
        builder.Property(e => e.MifareUidEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("mifare_uid_enable");
        builder.Property(e => e.MifareEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("mifare_enable");
        builder.Property(e => e.MifarePlusEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("mifare_plus_enable");
        builder.Property(e => e.MifareNocEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("mifare_noc_enable");
        builder.Property(e => e.IclassUidEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("iclass_uid_enable");
        builder.Property(e => e.IclassUid40bitEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("iclass_uid40bit_enable");
        // Mapped to an int column, unlike the neighbouring enable flags, which are bit. Its
        // property has to convert to int, not bool.
        builder.Property(e => e.Iclass64bitCSNEnable)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasColumnType("int")
            .HasColumnName("iclass_64bitCSN_enable");
        // Serves as the foreign key for both relationships below. Its varchar(37) type must stay
        // compatible with the SiteReference keys of the site and gateway tables.
        builder.Property(e => e.SiteReference)
            .ValueGeneratedNever()
            .HasMaxLength(37)
            .HasColumnType("varchar(37)")
            .HasColumnName("SiteReference");
        builder.Property(e => e.GatewayReference)
            .ValueGeneratedNever()
            .HasMaxLength(37)
            .HasColumnType("varchar(37)")
            .HasColumnName("GatewayReference");
        builder.Property(e => e.DeviceReference)
            .ValueGeneratedNever()
            .HasMaxLength(37)
            .HasColumnType("varchar(37)")
            .HasColumnName("DeviceReference");
        builder.Property(e => e.FriendlyName)
            .ValueGeneratedNever()
            .HasMaxLength(50)
            .HasColumnType("varchar(50)")
            .HasColumnName("FriendlyName");
        builder.Property(e => e.DeviceType)
            .ValueGeneratedNever()
            .HasMaxLength(16)
            .HasColumnType("varchar(16)")
            .HasColumnName("DeviceType");
        builder.Property(e => e.SerialNumberShort)
            .ValueGeneratedNever()
            .HasMaxLength(16)
            .HasColumnType("varchar(16)")
            .HasColumnName("SerialNumberShort");
        builder.Property(e => e.SerialNumberLong)
            .ValueGeneratedNever()
            .HasMaxLength(32)
            .HasColumnType("varchar(32)")
            .HasColumnName("SerialNumberLong");
        // LinkID and the device detail columns that follow are optional varchar strings with no
        // defaults. EF Core writes NULL for them when the property is null.
        builder.Property(e => e.LinkID)
            .ValueGeneratedNever()
            .HasMaxLength(10)
            .HasColumnType("varchar(10)")
            .HasColumnName("LinkID");
        builder.Property(e => e.UnlockTZ)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("UnlockTZ");
        builder.Property(e => e.DatabaseUnsorted)
            .IsRequired()
            .ValueGeneratedNever()
            .HasColumnType("bit")
            .HasColumnName("DatabaseUnsorted");
        builder.Property(e => e.MacAddress)
            .ValueGeneratedNever()
            .HasMaxLength(17)
            .HasColumnType("varchar(17)")
            .HasColumnName("MacAddress");
        builder.Property(e => e.Lockmfgdt)
            .ValueGeneratedNever()
            .HasMaxLength(10)
            .HasColumnType("varchar(10)")
            .HasColumnName("Lockmfgdt");
        builder.Property(e => e.Lockhwver)
            .ValueGeneratedNever()
            .HasMaxLength(5)
            .HasColumnType("varchar(5)")
            .HasColumnName("Lockhwver");
        builder.Property(e => e.Lockfw)
            .ValueGeneratedNever()
            .HasMaxLength(15)
            .HasColumnType("varchar(15)")
            .HasColumnName("Lockfw");
        builder.Property(e => e.Rdrmfgdt)
            .ValueGeneratedNever()
            .HasMaxLength(15)
            .HasColumnType("varchar(15)")
            .HasColumnName("Rdrmfgdt");
        builder.Property(e => e.Rdrhwver)
            .ValueGeneratedNever()
            .HasMaxLength(5)
            .HasColumnType("varchar(5)")
            .HasColumnName("Rdrhwver");
        builder.Property(e => e.Rdrfw)
            .ValueGeneratedNever()
            .HasMaxLength(15)
            .HasColumnType("varchar(15)")
            .HasColumnName("Rdrfw");
        builder.Property(e => e.BatteryVoltage)
            .ValueGeneratedNever()
            .HasMaxLength(10)
            .HasColumnType("varchar(10)")
            .HasColumnName("BatteryVoltage");
        // Unlike the flags above, ValueGeneratedOnAdd lets the database fill this on insert. A new
        // door left at false sends no value, the default stores 0, and EF Core reads it back. A
        // door set to true sends 1.
        builder.Property(e => e.Wifi)
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("0")
            .HasColumnType("bit")
            .HasColumnName("Wifi");
        // ConfirmedWifi behaves the same way as Wifi: it is omitted on insert while it holds
        // false, and filled by the database default.
        builder.Property(e => e.ConfirmedWifi)
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("0")
            .HasColumnType("bit")
            .HasColumnName("ConfirmedWifi");
        builder.Property(e => e.SSIDName)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("SSIDName");
        // Because generation is Never, the default of 24 applies only to rows inserted outside EF
        // Core. A new entity whose property was never set is inserted with 0 unless the entity
        // itself starts it at 24.
        builder.Property(e => e.WifiCallBackFrequency)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("24")
            .HasColumnType("int")
            .HasColumnName("WifiCallBackFrequency");
        builder.Property(e => e.WifiUserName)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("varchar(255)")
            .HasColumnName("WifiUserName");
        builder.Property(e => e.WifiPassword)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("varchar(255)")
            .HasColumnName("WifiPassword");
        // The security setting follows the DoorId pattern: a 0 default exists in the table, but EF
        // Core always writes the entity's value.
        builder.Property(e => e.WifiSecurity)
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0")
            .HasColumnType("int")
            .HasColumnName("WifiSecurity");
        // The SQL Server datetime type stores times in steps of about 3.33 ms and only from the
        // year 1753 on. A time ending in .001 seconds comes back as .000, so exact comparisons
        // with the in-memory value can fail after a round trip.
        builder.Property(e => e.WifiUpdateStartTime)
            .ValueGeneratedNever()
            .HasColumnType("datetime")
            .HasColumnName("WifiUpdateStartTime");
        builder.Property(e => e.LastSeen)
            .ValueGeneratedNever()
            .HasColumnType("datetime")
            .HasColumnName("LastSeen");
        builder.Property(e => e.NextConnectTime)
            .ValueGeneratedNever()
            .HasColumnType("datetime")
            .HasColumnName("NextConnectTime");
        // The column name starts with a lowercase letter while the property does not. The mapping
        // here is what keeps the two linked.
        builder.Property(e => e.FwUrlOverride)
            .ValueGeneratedNever()
            .HasMaxLength(255)
            .HasColumnType("varchar(255)")
            .HasColumnName("fwUrlOverride");
        builder.Property(e => e.FwNextUpdate)
            .ValueGeneratedNever()
            .HasColumnType("datetime")
            .HasColumnName("fwNextUpdate");
        // Names the key property by string, so renaming the UniqueKey property without changing
        // this text breaks the model build.
        builder.HasKey("UniqueKey");

        // The principal side is the site's SiteReference, not its primary key, so EF Core treats
        // that column as an alternate key that must be unique among sites. IsRequired(false) lets
        // a door have a null SiteReference and no site. As an optional relationship, its default
        // delete behavior is ClientSetNull.
        builder.HasOne(d => d.EngageSite)
            .WithMany(p => p.EngageDoors)
            .HasPrincipalKey(p => p.SiteReference)
            .HasForeignKey(d => d.SiteReference)
            .IsRequired(false);

        // The two anonymous types are matched by position: SiteReference pairs with SiteReference,
        // and GatewayID pairs with the gateway's ID. Swapping the order would pair the wrong
        // columns. EF Core treats the composite key as absent when any part is null, so a door
        // with SiteReference null has no gateway even though GatewayID is required. Changing
        // SiteReference moves the door to another site and another gateway at once.
        builder.HasOne(d => d.EngageGateway)
            .WithMany(p => p.EngageDoors)
            .HasPrincipalKey(p => new { p.SiteReference, p.ID })
            .HasForeignKey(d => new { d.SiteReference, d.GatewayID })
            .IsRequired(false);
    }
}
