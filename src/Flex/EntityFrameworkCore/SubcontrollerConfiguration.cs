/*
 * Maps the Subcontroller entity onto the dbo.Subcontrollers table for Entity Framework Core,
 * fixing each column's name, SQL type, nullability, precision and database default. EF Core calls
 * Configure while it builds the model. The column settings, a three-part composite key and the
 * links to the parent controller, input points, output points, readers and doors all feed into
 * that model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class SubcontrollerConfiguration : IEntityTypeConfiguration<Subcontroller>
{
    public void Configure(EntityTypeBuilder<Subcontroller> builder)
    {
        builder.ToTable("Subcontrollers", "dbo");

        // Site, Controller and Subcontroller1 make up the composite primary key declared below.
        // ValueGeneratedNever means the application must supply all three values, because the
        // database does not assign them.
        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // The property Subcontroller1 maps to the column "Subcontroller". The key below refers to
        // it by its property name, while the child foreign keys use "Subcontroller", which names
        // the property on those child entities.
        builder.Property(x => x.Subcontroller1).HasColumnName("Subcontroller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.Model).HasColumnName("Model").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SerialNumber).HasColumnName("SerialNumber").HasColumnType("nvarchar(16)").ValueGeneratedNever().HasMaxLength(16);
        builder.Property(x => x.MSP1Port).HasColumnName("MSP1Port").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.OutChannel).HasColumnName("OutChannel").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.InChannel).HasColumnName("InChannel").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // DistributionMask is required and has a database default of 255. ValueGeneratedNever
        // comes after HasDefaultValueSql, so EF Core includes the property's CLR value in its own
        // INSERTs. The default therefore applies only to rows inserted without this column. The
        // same holds for every other defaulted column here except UniqueKey.
        builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").HasDefaultValueSql("255").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.HomePage).HasColumnName("HomePage").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.AlarmText).HasColumnName("AlarmText").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        // Enabled is a smallint with precision 5, not an int, and defaults to 1 in the database.
        builder.Property(x => x.Enabled).HasColumnName("Enabled").HasColumnType("smallint").HasDefaultValueSql("1").ValueGeneratedNever().HasPrecision(5, 0);
        builder.Property(x => x.Flags).HasColumnName("Flags").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Address).HasColumnName("Address").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.EMax).HasColumnName("EMax").HasColumnType("int").HasDefaultValueSql("3").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SIONextIn).HasColumnName("SIONextIn").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SIONextOut).HasColumnName("SIONextOut").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SIONextRdr).HasColumnName("SIONextRdr").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.AltMsg1).HasColumnName("AltMsg1").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.AltMsg2).HasColumnName("AltMsg2").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.CurrState).HasColumnName("CurrState").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.CurrTampers).HasColumnName("CurrTampers").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        // NotCommunicating has no default and no IsRequired, so whether it is nullable follows the
        // CLR property type.
        builder.Property(x => x.NotCommunicating).HasColumnName("NotCommunicating").HasColumnType("bit").ValueGeneratedNever();
        builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().HasPrecision(10, 0);
        // PackedAddress and TSMacroID are numeric(18) with scale 0, so they hold whole numbers of
        // up to 18 digits.
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.TSMacroID).HasColumnName("TSMacroID").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        builder.Property(x => x.ReverseInputPolling).HasColumnName("ReverseInputPolling").HasColumnType("bit").ValueGeneratedNever();
        builder.Property(x => x.IPAddress).HasColumnName("IPAddress").HasColumnType("nvarchar(20)").ValueGeneratedNever().HasMaxLength(20);
        builder.Property(x => x.MACAddress).HasColumnName("MACAddress").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.AddrMode).HasColumnName("AddrMode").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.MasterSlave).HasColumnName("MasterSlave").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // UniqueKey is the only column in this entity marked ValueGeneratedOnAdd. When the
        // property still holds its CLR default, EF Core omits it from the INSERT, lets newid()
        // fill it, and reads the generated value back.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").IsRequired().ValueGeneratedOnAdd();
        builder.Property(x => x.HardwareID).HasColumnName("HardwareID").HasColumnType("int").HasDefaultValueSql("0").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);

        // The key is named by property, in the order Site, Controller, Subcontroller1. For
        // example, site 1, controller 4, subcontroller 2 identifies one row, and a second row with
        // that same triple would violate the key.
        builder.HasKey("Site", "Controller", "Subcontroller1");

        // Every subcontroller must belong to a controller. The first two key columns, Site and
        // Controller, also serve as the foreign key, so they must line up in order with the
        // controller's key.
        builder.HasOne(x => x.ControllerRecord).WithMany(op => op.Subcontrollers).HasForeignKey("Site", "Controller").IsRequired();
        // Input points, output points and readers each refer to one subcontroller through a
        // required three-part key. That key matches this entity's primary key position by
        // position: Site, Controller, then Subcontroller.
        builder.HasMany(x => x.InputPoints).WithOne(op => op.SubcontrollerRecord).HasForeignKey("Site", "Controller", "Subcontroller").IsRequired();
        builder.HasMany(x => x.OutputPoints).WithOne(op => op.SubcontrollerRecord).HasForeignKey("Site", "Controller", "Subcontroller").IsRequired();
        builder.HasMany(x => x.Readers).WithOne(op => op.SubcontrollerRecord).HasForeignKey("Site", "Controller", "Subcontroller").IsRequired();
        // Doors point to a subcontroller through their own Site, SSP and ReaderSIO columns,
        // matched by position to Site, Controller and Subcontroller1. The link is optional, so a
        // door whose foreign key values are null has no subcontroller.
        builder.HasMany(x => x.Doors).WithOne(op => op.Subcontroller).HasForeignKey("Site", "SSP", "ReaderSIO").IsRequired(false);
    }
}
