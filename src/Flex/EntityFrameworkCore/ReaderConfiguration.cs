/*
 * Maps the Reader entity onto the dbo.Readers table for Entity Framework Core. It fixes each
 * property's column name and SQL type, which columns are required and which carry database
 * defaults, and links each row to its door, controller and subcontroller. EF Core runs Configure
 * while it builds the model, not on each query. The four-part composite key and the three foreign
 * keys overlap, so Site and Controller are key columns and also part of every relationship.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class ReaderConfiguration : IEntityTypeConfiguration<Reader>
{
    public void Configure(EntityTypeBuilder<Reader> builder)
    {
        builder.ToTable("Readers", "dbo");
        // Site, Controller, Subcontroller and ReaderNumber are required, never generated and
        // together form the key, so the caller must set all four before inserting. Two readers can
        // share a ReaderNumber only under a different site, controller or subcontroller.
        builder.Property(x => x.Site)
            .HasColumnName("Site")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.Controller)
            .HasColumnName("Controller")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.Subcontroller)
            .HasColumnName("Subcontroller")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.ReaderNumber)
            .HasColumnName("ReaderNumber")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.PointType)
            .HasColumnName("PointType")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        // There is no IsRequired call here, so nullability follows the CLR type of Description.
        // HasMaxLength repeats the nvarchar(255) length so the model and the column type agree.
        builder.Property(x => x.Description)
            .HasColumnName("Description")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever()
            .HasMaxLength(255);
        builder.Property(x => x.DistributionMask)
            .HasColumnName("DistributionMask")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        // DoorID is required and is also the third column of the Door foreign key below, so
        // together with Site and Controller it must identify a door. The SQL default of 0 belongs
        // to the schema and is applied only by the database.
        builder.Property(x => x.DoorID)
            .HasColumnName("DoorID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        builder.Property(x => x.CardFormat)
            .HasColumnName("CardFormat")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.KeypadData)
            .HasColumnName("KeypadData")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.LEDDriveMode)
            .HasColumnName("LEDDriveMode")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.HomePage)
            .HasColumnName("HomePage")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever()
            .HasMaxLength(255);
        builder.Property(x => x.AlarmText)
            .HasColumnName("AlarmText")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever()
            .HasMaxLength(255);
        builder.Property(x => x.Priority)
            .HasColumnName("Priority")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        builder.Property(x => x.RdrType)
            .HasColumnName("RdrType")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        builder.Property(x => x.Camera)
            .HasColumnName("Camera")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        builder.Property(x => x.Flags)
            .HasColumnName("Flags")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        builder.Property(x => x.HostMacro)
            .HasColumnName("HostMacro")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        builder.Property(x => x.CurrState)
            .HasColumnName("CurrState")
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
        builder.Property(x => x.NotCommunicating)
            .HasColumnName("NotCommunicating")
            .HasColumnType("bit")
            .ValueGeneratedNever();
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
        // This is the only database default in this table that is 1 rather than 0.
        builder.Property(x => x.OSDPFlags)
            .HasColumnName("OSDPFlags")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("1");
        // Unlike every other property here, UniqueKey is generated on add, so the database fills
        // it with newid() on insert.
        builder.Property(x => x.UniqueKey)
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("newid()");
        builder.Property(x => x.MasterSlave)
            .HasColumnName("MasterSlave")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        // 1073741823 is 2^30 - 1, the largest number of characters an ntext column holds, so the
        // model sets no limit tighter than the column type.
        builder.Property(x => x.Notes)
            .HasColumnName("Notes")
            .HasColumnType("ntext")
            .ValueGeneratedNever()
            .HasMaxLength(1073741823);
        builder.Property(x => x.DeviceID)
            .HasColumnName("DeviceID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");
        // The key is named by column strings in the order Site, Controller, Subcontroller,
        // ReaderNumber, and that order is the key's column order.
        builder.HasKey("Site", "Controller", "Subcontroller", "ReaderNumber");
        // Without HasPrincipalKey, the foreign key (Site, Controller, DoorID) maps in order onto
        // Door's primary key, so Door's key must have three matching columns. Site and Controller
        // are also part of this entity's own key, so a reader can point only to doors under its
        // own site and controller.
        builder.HasOne<Door>(x => x.Door).WithMany(op => op.Readers).HasForeignKey("Site", "Controller", "DoorID").IsRequired();
        // The controller link reuses the first two key columns. Moving a reader to another
        // controller therefore means changing its key, which EF Core refuses on a tracked entity.
        builder.HasOne<Controller>(x => x.ControllerRecord).WithMany(op => op.Readers).HasForeignKey("Site", "Controller").IsRequired();
        // This relationship uses the first three key columns and is required, so each reader
        // belongs to exactly one subcontroller. It shares Site and Controller with the controller
        // link, so the two navigations always point under the same controller.
        builder.HasOne<Subcontroller>(x => x.SubcontrollerRecord).WithMany(op => op.Readers).HasForeignKey("Site", "Controller", "Subcontroller").IsRequired();
    }
}
