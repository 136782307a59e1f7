/*
 * Maps the InputPoint entity onto the dbo.InputPoints table for Entity Framework Core, setting
 * each column's name, SQL type, required flag, size and database default. Rows are identified by a
 * four-part composite key. The Site and Controller columns are also reused in the foreign keys to
 * the door, controller, subcontroller and MPGDetail records, so one value in them must satisfy all
 * four relationships at once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class InputPointConfiguration : IEntityTypeConfiguration<InputPoint>
{
    public void Configure(EntityTypeBuilder<InputPoint> builder)
    {
        builder.ToTable("InputPoints", "dbo");
        // ValueGeneratedNever on the key columns means the database generates none of Site,
        // Controller, Subcontroller or PointNumber, so the caller must set them before an insert.
        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Subcontroller).HasColumnName("Subcontroller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.PointNumber).HasColumnName("PointNumber").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.PointType).HasColumnName("PointType").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // Properties with no IsRequired call take their nullability from the CLR property type.
        // HasMaxLength(255) matches the nvarchar(255) column, so parameters are sized to the
        // column.
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Type).HasColumnName("Type").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Sensitivity).HasColumnName("Sensitivity").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.HoldTime).HasColumnName("HoldTime").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        // DoorID is part of the required foreign key to Door below, so together with Site and
        // Controller it must match an existing door. The SQL default of 0 applies only when an
        // insert leaves the column out.
        builder.Property(x => x.DoorID).HasColumnName("DoorID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.LogSpec).HasColumnName("LogSpec").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.LatchingMode).HasColumnName("LatchingMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.EntryDelay).HasColumnName("EntryDelay").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.ExitDelay).HasColumnName("ExitDelay").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.HomePage).HasColumnName("HomePage").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.AlarmText).HasColumnName("AlarmText").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.Priority).HasColumnName("Priority").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.BumpNow).HasColumnName("BumpNow").HasColumnType("bit").IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
        builder.Property(x => x.Camera).HasColumnName("Camera").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.Flags).HasColumnName("Flags").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.CurrState).HasColumnName("CurrState").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.NotCommunicating).HasColumnName("NotCommunicating").HasColumnType("bit").ValueGeneratedNever();
        builder.Property(x => x.AlarmMedia).HasColumnName("AlarmMedia").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.ThreatManager).HasColumnName("ThreatManager").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // numeric(18) with scale 0 holds whole numbers of up to 18 digits, which is wider than the
        // int columns.
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.TSMacroID).HasColumnName("TSMacroID").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        builder.Property(x => x.OutOfService).HasColumnName("OutOfService").HasColumnType("bit").IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
        builder.Property(x => x.OutOfServiceUntil).HasColumnName("OutOfServiceUntil").HasColumnType("datetime").ValueGeneratedNever();
        builder.Property(x => x.MonitorPoint).HasColumnName("MonitorPoint").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        // The database fills UniqueKey with newid() on insert. Because the property is
        // ValueGeneratedOnAdd, EF reads the generated GUID back into the entity after saving.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
        // 1073741823 is 2^30 − 1, the largest character count an ntext column holds.
        builder.Property(x => x.Notes).HasColumnName("Notes").HasColumnType("ntext").ValueGeneratedNever().HasMaxLength(1073741823);
        // The key is given by property names as strings, so renaming any of these four properties
        // means updating this call and the foreign-key lists below.
        builder.HasKey("Site", "Controller", "Subcontroller", "PointNumber");
        // Door is matched on Site, Controller and DoorID, so a point can reference only a door
        // under its own site and controller.
        builder.HasOne(x => x.Door).WithMany(op => op.InputPoints).HasForeignKey("Site", "Controller", "DoorID").IsRequired();
        builder.HasOne(x => x.ControllerRecord).WithMany(op => op.InputPoints).HasForeignKey("Site", "Controller").IsRequired();
        // This link reuses three of the four key columns, so a point always belongs to the
        // subcontroller that its own key names.
        builder.HasOne(x => x.SubcontrollerRecord).WithMany(op => op.InputPoints).HasForeignKey("Site", "Controller", "Subcontroller").IsRequired();
        // In this one-to-one link, MPGDetail is the principal through its (Site, Controller,
        // SubController, DeviceID) key, and InputPoint's whole primary key is the foreign key. For
        // example, point 5 on subcontroller 2 of controller 1 at site 3 requires an MPGDetail with
        // DeviceID 5 under that same site, controller and subcontroller.
        builder.HasOne(x => x.MPGDetail).WithOne(op => op.InputPoint).HasPrincipalKey(typeof(MPGDetail), "Site", "Controller", "SubController", "DeviceID").HasForeignKey(typeof(InputPoint), "Site", "Controller", "Subcontroller", "PointNumber").IsRequired();
    }
}
