/*
 * Maps the Controller entity onto the dbo.Controllers table for Entity Framework Core and connects
 * it to the rest of the model. Configure receives the entity's builder while the model is being
 * built. It first sets each property's column name, SQL type, nullability and database default.
 * Then it declares the composite key of Site and Controller1. Finally it declares the
 * relationships: a controller is the principal for many per-controller tables and the dependent of
 * a site, a channel and a time-schedule set. Dependent tables point back through two-column
 * foreign keys whose parts pair with the key in order, Site first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

/// <summary>
/// FluentAPI configuration for the Controller table using (Entity FrameworkCore)
/// </summary>
public class ControllerConfiguration: IEntityTypeConfiguration<Controller>
{
  /// <summary>
  /// EF Core builds and caches the model, so everything configured here is fixed schema shared by
  /// all context instances. A change only works at runtime if the database has the same shape, for
  /// example through a migration.
  /// </summary>
  public void Configure(EntityTypeBuilder<Controller> builder)
  {
    // Names the dbo schema explicitly, so SQL is emitted against [dbo].[Controllers] whatever
    // default schema the context uses.
    builder.ToTable("Controllers", "dbo");
    // Site is the first part of the primary key and also the foreign key to the site record.
    // ValueGeneratedNever means EF sends whatever value the entity holds, so callers must set Site
    // before saving.
    builder.Property(x => x.Site)
      .HasColumnName("Site")     
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // The property is named Controller1 but is stored in the column Controller. Dependents that
    // refer to this key through a property called Controller or SSP match it by position in the
    // key, not by this property's name.
    builder.Property(x => x.Controller1)
      .HasColumnName("Controller")    
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // Here and below, a property without IsRequired takes its nullability from its CLR type: a
    // nullable int becomes a NULL-able column, and a plain int stays NOT NULL.
    builder.Property(x => x.PhysicalAddress)
      .HasColumnName("PhysicalAddress")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.ControllerType)
      .HasColumnName("ControllerType")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // ValueGeneratedNever together with HasDefaultValueSql makes EF write the property's current
    // value on every insert. The SQL default therefore only fills rows inserted without this
    // column, such as by hand-written SQL. A value left at its CLR default is stored as that
    // value, not replaced by the default.
    builder.Property(x => x.Description)
      .HasColumnName("Description")
      .HasColumnType("nvarchar(255)")
      .ValueGeneratedNever()
      .HasMaxLength(255)
      .HasDefaultValueSql("0");
    builder.Property(x => x.BaudRate)
      .HasColumnName("BaudRate")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.ChannelID)
      .HasColumnName("ChannelID")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.ConnectionType)
      .HasColumnName("ConnectionType")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // NOT NULL with a default of 0. For inserts through EF the default changes nothing, because an
    // unset int property is already 0 and is sent as 0.
    builder.Property(x => x.RetryCount)
      .HasColumnName("RetryCount")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.PollDelay)
      .HasColumnName("PollDelay")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // Stored as nvarchar(50). EF does not check string length before saving, so a longer value
    // fails at the database when SaveChanges runs; the same holds for the nvarchar(255) and
    // nvarchar(20) columns.
    builder.Property(x => x.Password)
      .HasColumnName("Password")
      .HasColumnType("nvarchar(50)")
      .ValueGeneratedNever()
      .HasMaxLength(50);
    builder.Property(x => x.GMToffset)
      .HasColumnName("GMToffset")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.DaylightSavings)
      .HasColumnName("DaylightSavings")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.OfflineTime)
      .HasColumnName("OfflineTime")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.ControllerFlags)
      .HasColumnName("ControllerFlags")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.PrecisionQty)
      .HasColumnName("PrecisionQty")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.PinDigits)
      .HasColumnName("PinDigits")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("6");
    // The capacity columns from here on each have their own SQL default. For example, a row
    // inserted without QtyTransactions gets 5000, without QtySIOs 32, and without QtyMP 512.
    builder.Property(x => x.QtyTransactions)
      .HasColumnName("QtyTransactions")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("5000");
    builder.Property(x => x.QtySIOs)
      .HasColumnName("QtySIOs")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("32");
    builder.Property(x => x.QtyMP)
      .HasColumnName("QtyMP")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("512");
    builder.Property(x => x.QtyCP)
      .HasColumnName("QtyCP")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("512");
    builder.Property(x => x.QtyACR)
      .HasColumnName("QtyACR")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("64");
    builder.Property(x => x.QtyACLevels)
      .HasColumnName("QtyACLevels")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("255");
    builder.Property(x => x.QtyTriggers)
      .HasColumnName("QtyTriggers")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("128");
    builder.Property(x => x.QtyProcedures)
      .HasColumnName("QtyProcedures")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("128");
    // QtyTimezones is also the foreign key to the time-schedule set declared below. A row inserted
    // without it gets 50, so it refers to the set whose key is 50, and that set must exist for the
    // required relationship to hold.
    builder.Property(x => x.QtyTimezones)
      .HasColumnName("QtyTimezones")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("50");
    builder.Property(x => x.QtyMSP1)
      .HasColumnName("QtyMSP1")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("1");
    builder.Property(x => x.QtyHolidays)
      .HasColumnName("QtyHolidays")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("100");
    builder.Property(x => x.QtyCards)
      .HasColumnName("QtyCards")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("5000");
    builder.Property(x => x.QtyMonitorPtGrps)
      .HasColumnName("QtyMonitorPtGrps")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("32");
    builder.Property(x => x.QtyElevatorFloors)
      .HasColumnName("QtyElevatorFloors")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.QtyElevatorAccessLevels)
      .HasColumnName("QtyElevatorAccessLevels")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.UnreportedTrans)
      .HasColumnName("UnreportedTrans")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("50000");
    builder.Property(x => x.CommString)
      .HasColumnName("CommString")
      .HasColumnType("nvarchar(255)")
      .ValueGeneratedNever()
      .HasMaxLength(255)
      .HasDefaultValueSql("0");
    // The bit columns map to bool, so the default 0 means false.
    builder.Property(x => x.AltPortsEnable)
      .HasColumnName("AltPortsEnable")
      .HasColumnType("bit")
      .IsRequired()
      .ValueGeneratedNever()
      .HasDefaultValueSql("0");
    builder.Property(x => x.AltConnectionType)
      .HasColumnName("AltConnectionType")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.AltPortRetryCount)
      .HasColumnName("AltPortRetryCount")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.AltPortPollDelay)
      .HasColumnName("AltPortPollDelay")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.AltPortCommString)
      .HasColumnName("AltPortCommString")
      .HasColumnType("nvarchar(255)")
      .ValueGeneratedNever()
      .HasMaxLength(255)
      .HasDefaultValueSql("0");
    builder.Property(x => x.DistributionMask)
      .HasColumnName("DistributionMask")
      .HasColumnType("int")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("255");
    builder.Property(x => x.HomePage)
      .HasColumnName("HomePage")
      .HasColumnType("nvarchar(255)")
      .ValueGeneratedNever()
      .HasMaxLength(255)
      .HasDefaultValueSql("0");
    builder.Property(x => x.AlarmText)
      .HasColumnName("AlarmText")
      .HasColumnType("nvarchar(255)")
      .ValueGeneratedNever()
      .HasMaxLength(255)
      .HasDefaultValueSql("0");
    builder.Property(x => x.Port1Baud)
      .HasColumnName("Port1Baud")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("38400");
    builder.Property(x => x.Port2Baud)
      .HasColumnName("Port2Baud")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("38400");
    builder.Property(x => x.CurrState)
      .HasColumnName("CurrState")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.CurrTampers)
      .HasColumnName("CurrTampers")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    builder.Property(x => x.RightsMask)
      .HasColumnName("RightsMask")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    // Unlike AltPortsEnable, this bit column has no IsRequired, so whether it accepts NULL follows
    // the property's CLR type.
    builder.Property(x => x.NotCommunicating)
      .HasColumnName("NotCommunicating")
      .HasColumnType("bit")
      .ValueGeneratedNever()
      .HasDefaultValueSql("0");
    builder.Property(x => x.HostMacro)
      .HasColumnName("HostMacro")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0)
      .HasDefaultValueSql("0");
    // numeric(18) with precision 18 and scale 0 holds whole numbers of up to 18 digits. That
    // exceeds the range of the int columns above; TSMacroID below has the same range.
    builder.Property(x => x.PackedAddress)
      .HasColumnName("PackedAddress")
      .HasColumnType("numeric(18)")
      .ValueGeneratedNever()
      .HasPrecision(18, 0);
    builder.Property(x => x.DNAUSN)
      .HasColumnName("DNAUSN")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.TSMacroID)
      .HasColumnName("TSMacroID")
      .HasColumnType("numeric(18)")
      .ValueGeneratedNever()
      .HasPrecision(18, 0);
    builder.Property(x => x.ConnectSSP)
      .HasColumnName("ConnectSSP")
      .HasColumnType("int")
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // From here the default is set before IsRequired. Each fluent call sets a separate facet, so
    // the order of the calls does not change the result.
    builder.Property(x => x.QtyALPerCard)
      .HasColumnName("QtyALPerCard")
      .HasColumnType("int")
      .HasDefaultValueSql("32")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.FirmwareVerMin)
      .HasColumnName("FirmwareVerMin")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.FirmwareVerMaj)
      .HasColumnName("FirmwareVerMaj")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.MacAddress)
      .HasColumnName("MacAddress")
      .HasColumnType("nvarchar(20)")
      .ValueGeneratedNever()
      .HasMaxLength(20);
    builder.Property(x => x.LargeCardBytes)
      .HasColumnName("LargeCardBytes")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.FloorOffset)
      .HasColumnName("FloorOffset")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.FloorFlags)
      .HasColumnName("FloorFlags")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.SrvcType)
      .HasColumnName("SrvcType")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // Generated on add. When the entity's Guid is left at Guid.Empty, EF omits it from the INSERT,
    // lets newid() create it, and reads the new value back into the entity. A non-empty Guid set
    // by the caller is sent unchanged.
    builder.Property(x => x.UniqueKey)
      .HasColumnName("UniqueKey")
      .HasColumnType("uniqueidentifier")
      .HasDefaultValueSql("newid()")
      .ValueGeneratedOnAdd()
      .IsRequired();
    builder.Property(x => x.ProductID)
      .HasColumnName("ProductID")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.SerialNumber)
      .HasColumnName("SerialNumber")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.ForceLPidentity)
      .HasColumnName("ForceLPidentity")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.DipSwitch)
      .HasColumnName("DipSwitch")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.EscortTimeout)
      .HasColumnName("EscortTimeout")
      .HasColumnType("int")
      .HasDefaultValueSql("15")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.MulticardTimeout)
      .HasColumnName("MulticardTimeout")
      .HasColumnType("int")
      .HasDefaultValueSql("15")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    // Also generated on add, but its CLR default is false. A false value is left out of the INSERT
    // and the default 0 stores false anyway, while true is sent explicitly, so the stored value
    // matches the entity either way.
    builder.Property(x => x.RetLowestEscort)
      .HasColumnName("RetLowestEscort")
      .HasColumnType("bit")
      .HasDefaultValueSql("0")
      .ValueGeneratedOnAdd()
      .IsRequired();
    builder.Property(x => x.ElSrvcType)
      .HasColumnName("ElSrvcType")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);
    builder.Property(x => x.AperioTLS)
      .HasColumnName("AperioTLS")
      .HasColumnType("int")
      .HasDefaultValueSql("0")
      .IsRequired()
      .ValueGeneratedNever()
      .HasPrecision(10, 0);

    // Every two-column foreign key below targets this key. Their property lists must keep Site
    // first and the controller number second, because EF pairs foreign-key and key properties by
    // position.
    builder.HasKey(u => new { u.Site, u.Controller1 });

    // Relations
    builder
        .HasMany(x => x.Subcontrollers)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired();

    // Doors, Floors, Triggers, the access-level tables, the macro descriptions and the floor
    // groups call their controller column SSP. It pairs with Controller1 by position: Site to
    // Site, SSP to Controller1. With IsRequired, EF's default delete behavior is cascade, so
    // deleting a controller through EF also deletes its tracked dependents.
    builder.HasMany(x => x.Doors)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "SSP")
        .IsRequired();

    // Optional, so an MPGs row may exist without a matching controller. EF's default for an
    // optional relationship does not delete these rows when their controller is deleted.
    builder.HasMany(x => x.MPGs)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired(false);

    // The navigation back from Floors is named Controller rather than ControllerRecord, as it is
    // for Triggers and MacroDescriptions. The key pairing is the same Site and SSP.
    builder.HasMany(x => x.Floors)
        .WithOne(op => op.Controller)
        .HasForeignKey("Site", "SSP")
        .IsRequired();

    // Here the controller is the dependent. Its own QtyTimezones value holds the single-column key
    // of a time-schedule set, and each set lists its controllers through MercuryControllers. For
    // example, a controller with QtyTimezones 50 loads the set whose key is 50. Being required,
    // EF's default lets deleting a set cascade to its controllers.
    builder.HasOne(x => x.TimeSchedulesSet)
        .WithMany(op => op.MercuryControllers)
        .HasForeignKey("QtyTimezones")
        .IsRequired();

    builder.HasMany(x => x.Triggers)
        .WithOne(op => op.Controller)
        .HasForeignKey("Site", "SSP")
        .IsRequired();

    builder.HasMany(c => c.CardFormats)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired();

    // Site is both part of this table's key and the foreign key to the site. A controller
    // therefore cannot exist without its site, and moving it to another site changes its identity.
    builder.HasOne(x => x.SiteRecord)
      .WithMany(x => x.ControllerRecords)
      .HasForeignKey("Site")
      .IsRequired();

    // The channel is matched by position: ChannelID to Channel1, and Site to Site. If that pair is
    // not the channel's primary key, EF adds it as an alternate key, which must be unique across
    // channels. Because the relationship is optional, a controller with a null ChannelID simply
    // has no channel.
    builder.HasOne(x => x.ChannelRecord)
        .WithMany(op => op.ControllerRecords)
        .HasForeignKey("ChannelID", "Site")
        .HasPrincipalKey("Channel1", "Site")
        .IsRequired(false);

    builder.HasMany(x => x.InputPoints)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired();

    builder.HasMany(r => r.Readers)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired();

    builder.HasMany(x => x.OutputPoints)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired();

    // Optional like MPGs: access areas may exist without a matching controller and are not deleted
    // with it under EF's defaults.
    builder.HasMany(x => x.AccessAreas)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "Controller")
        .IsRequired(false);

    // AccessLevelGroups and AccessLevelDescriptions both point to the controller through Site and
    // SSP. They are separate collections, each with its own required relationship and cascade
    // default.
    builder.HasMany(x => x.AccessLevelGroups)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "SSP")
        .IsRequired();

    builder.HasMany(x => x.AccessLevelDescriptions)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "SSP")
        .IsRequired();

    builder.HasMany(r => r.MacroDescriptions)
        .WithOne(op => op.Controller)
        .HasForeignKey("Site", "SSP")
        .IsRequired();

    // No delete behavior is configured anywhere in this method. EF's defaults apply: cascade for
    // each required relationship, and no delete for the optional MPGs, AccessAreas and
    // ChannelRecord links.
    builder.HasMany(r => r.FloorGroups)
        .WithOne(op => op.ControllerRecord)
        .HasForeignKey("Site", "SSP")
        .IsRequired();
    }
}
