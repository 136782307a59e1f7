/*
 * Maps AxisHostBasedCommand to [dbo].[Axis.HostBasedCommands] with a Guid key and integer command
 * fields. No relationships are configured, so Controller and Door are plain nullable Guid columns
 * in this model.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisHostBasedCommandConfiguration : IEntityTypeConfiguration<AxisHostBasedCommand>
    {
        public void Configure(EntityTypeBuilder<AxisHostBasedCommand> builder)
        {


            builder.ToTable("Axis.HostBasedCommands", "dbo");
            // Unlike the door and I/O keys, UniqueKey is filled by the database with newid() when
            // EF does not send a value, and EF reads it back after the insert.
            builder.Property<System.Guid>(x => x.UniqueKey).HasColumnType("uniqueidentifier").HasColumnName(@"UniqueKey").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            builder.Property<System.Nullable<System.Guid>>(x => x.Controller).HasColumnType("uniqueidentifier").HasColumnName(@"Controller").ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.Door).HasColumnType("uniqueidentifier").HasColumnName(@"Door").ValueGeneratedNever();
            builder.Property<int>(x => x.MacroID).HasColumnType("int").HasColumnName(@"MacroID").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property<int>(x => x.MacroActionID).HasColumnType("int").HasColumnName(@"MacroActionID").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property<int>(x => x.AxisCommand).HasColumnType("int").HasColumnName(@"AxisCommand").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // ValueGeneratedNever makes EF always write this property, so the SQL default of 0
            // only applies to inserts made outside EF.
            builder.Property<int>(x => x.AxisCommandParam).HasColumnType("int").HasColumnName(@"AxisCommandParam").IsRequired().ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.HasKey(@"UniqueKey");
        }
    }
}
