/*
 * Maps the AxisDoor entity onto the SQL Server table [Axis.Doors] in the dbo schema for Entity
 * Framework Core, setting the type, length, default and value generation of each column. Configure
 * declares the scalar columns first, then the UniqueKey primary key, then the relationships, which
 * name their foreign keys by those column strings. Most relationships reach AxisIoInfo rows, each
 * through its own nullable Guid column. One reaches AxisController, and two collections of
 * dependents refer back to the door through a column on their side.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisDoorConfiguration : IEntityTypeConfiguration<AxisDoor>
    {
        public void Configure(EntityTypeBuilder<AxisDoor> builder)
        {


            // The dot is part of the table name, not a schema, so the table is [dbo].[Axis.Doors]
            // and raw SQL must quote it as one identifier.
            builder.ToTable("Axis.Doors", "dbo");
            // ValueGeneratedNever makes EF send whatever Guid the entity carries, so callers must
            // assign UniqueKey before adding a door.
            builder.Property<System.Guid>(x => x.UniqueKey).HasColumnType("uniqueidentifier").HasColumnName(@"UniqueKey").IsRequired().ValueGeneratedNever();
            // No IsRequired here, so Name and Description are nullable; the 50 in the column type
            // is kept equal to HasMaxLength so the model and the column agree.
            builder.Property<string>(x => x.Name).HasColumnType("nvarchar(50)").HasColumnName(@"Name").ValueGeneratedNever().HasMaxLength(50);
            builder.Property<string>(x => x.Description).HasColumnType("nvarchar(50)").HasColumnName(@"Description").ValueGeneratedNever().HasMaxLength(50);
            // These nullable Guid columns hold foreign keys: the relationships below bind
            // Controller to AxisController and the others to AxisIoInfo.
            builder.Property<System.Nullable<System.Guid>>(x => x.Controller).HasColumnType("uniqueidentifier").HasColumnName(@"Controller").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.Reader).HasColumnType("uniqueidentifier").HasColumnName(@"Reader").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.Contact).HasColumnType("uniqueidentifier").HasColumnName(@"Contact").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.Rex).HasColumnType("uniqueidentifier").HasColumnName(@"Rex").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.Strike).HasColumnType("uniqueidentifier").HasColumnName(@"Strike").ValueGeneratedNever();
            // ID is nullable and generated on add, so when it is null EF leaves it out of the
            // INSERT and reads back the server default, abs(checksum(newid())) modulo 65535, which
            // falls between 0 and 65534; for example, a checksum of -70000 gives 70000 % 65535 =
            // 4465.
            builder.Property<System.Nullable<int>>(x => x.ID).HasColumnType("int").HasColumnName(@"ID").ValueGeneratedOnAdd().HasPrecision(10, 0).HasDefaultValueSql("abs(checksum(newid()))%(65535)");
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderBeeper).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderBeeper").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderLedSingle).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderLedSingle").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderTampering).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderTampering").ValueGeneratedNever();
            builder.Property<string>(x => x.HomePage).HasColumnType("nvarchar(255)").HasColumnName(@"HomePage").ValueGeneratedNever().HasMaxLength(255);
            builder.Property<string>(x => x.AlarmText).HasColumnType("nvarchar(255)").HasColumnName(@"AlarmText").ValueGeneratedNever().HasMaxLength(255);
            builder.Property<string>(x => x.AlarmMedia).HasColumnType("nvarchar(255)").HasColumnName(@"AlarmMedia").ValueGeneratedNever().HasMaxLength(255);
            // ValueGeneratedNever makes EF always write the int property, so the SQL default of 0
            // only serves inserts that leave the column out; through EF an unset field is stored
            // as the CLR default 0.
            builder.Property<int>(x => x.SecLevel).HasColumnType("int").HasColumnName(@"SecLevel").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<int>(x => x.Priority).HasColumnType("int").HasColumnName(@"Priority").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<int>(x => x.HostMacro).HasColumnType("int").HasColumnName(@"HostMacro").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<int>(x => x.Camera).HasColumnType("int").HasColumnName(@"Camera").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<int>(x => x.LocalAlarm).HasColumnType("int").HasColumnName(@"LocalAlarm").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<int>(x => x.NoLoadAlarmPage).HasColumnType("int").HasColumnName(@"NoLoadAlarmPage").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderOutLedSingle).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderOutLedSingle").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderOutBeeper).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderOutBeeper").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.ContactSecondary).HasColumnType("uniqueidentifier").HasColumnName(@"ContactSecondary").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderOut).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderOut").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.StrikeSecondary).HasColumnType("uniqueidentifier").HasColumnName(@"StrikeSecondary").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.RexSecondary).HasColumnType("uniqueidentifier").HasColumnName(@"RexSecondary").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.ReaderOutTampering).HasColumnType("uniqueidentifier").HasColumnName(@"ReaderOutTampering").ValueGeneratedNever();
            builder.Property<int>(x => x.ExcludeFromAlarm).HasColumnType("int").HasColumnName(@"ExcludeFromAlarm").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property<int>(x => x.NoLoadHomePage).HasColumnType("int").HasColumnName(@"NoLoadHomePage").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            // Each IsRequired(false) below makes its link optional, so a door, or a dependent row,
            // can be saved without the related row.
            builder.HasKey(@"UniqueKey");
            // Foreign keys
            builder.HasOne<AxisIoInfo>(x => x.DoorContact).WithMany().HasForeignKey(@"Contact").IsRequired(false);
            // WithMany() without an argument gives AxisIoInfo no navigation back to doors, and
            // each role uses its own column, so one AxisIoInfo row can be referenced by several
            // doors or several roles at once.
            builder.HasOne<AxisIoInfo>(x => x.DoorReader).WithMany().HasForeignKey(@"Reader").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.AxisIoInfo_Rex).WithMany().HasForeignKey(@"Rex").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorStrike).WithMany().HasForeignKey(@"Strike").IsRequired(false);
            // This link runs both ways: AxisController.Doors lists the doors whose Controller
            // column points at that controller.
            builder.HasOne<AxisController>(x => x.DoorController).WithMany(op => op.Doors).HasForeignKey(@"Controller").IsRequired(false);
            // Dependents refer to the door through their Point column and have no back-navigation;
            // AxisIoInfoConfiguration maps its Configurations collection through a column with the
            // same name.
            builder.HasMany(x => x.Configurations).WithOne().HasForeignKey(@"Point").IsRequired(false);
            // Each access level refers to its door through its DoorKey column and exposes the door
            // as Door.
            builder.HasMany(x => x.AccessLevels).WithOne(op => op.Door).HasForeignKey(@"DoorKey").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderTampering).WithMany().HasForeignKey(@"ReaderTampering").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderLedSingle).WithMany().HasForeignKey(@"ReaderLedSingle").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderBeeper).WithMany().HasForeignKey(@"ReaderBeeper").IsRequired(false);
            // The Secondary and Out-prefixed links repeat the same optional AxisIoInfo pattern,
            // each with its own column and navigation.
            builder.HasOne<AxisIoInfo>(x => x.DoorStrikeSecondary).WithMany().HasForeignKey(@"StrikeSecondary").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorRexSecondary).WithMany().HasForeignKey(@"RexSecondary").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderOutTampering).WithMany().HasForeignKey(@"ReaderOutTampering").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderOutLedSingle).WithMany().HasForeignKey(@"ReaderOutLedSingle").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderOutBeeper).WithMany().HasForeignKey(@"ReaderOutBeeper").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorReaderOut).WithMany().HasForeignKey(@"ReaderOut").IsRequired(false);
            builder.HasOne<AxisIoInfo>(x => x.DoorContactSecondary).WithMany().HasForeignKey(@"ContactSecondary").IsRequired(false);
        }
    }
}
