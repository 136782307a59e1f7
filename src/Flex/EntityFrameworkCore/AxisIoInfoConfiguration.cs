/*
 * Maps AxisIoInfo to [dbo].[Axis.IoInfo] with a Guid key that the application assigns, three
 * nullable text columns of up to 50 characters, an optional link to an AxisController, and a
 * collection of dependents joined on their Point column.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisIoInfoConfiguration : IEntityTypeConfiguration<AxisIoInfo>
    {
        public void Configure(EntityTypeBuilder<AxisIoInfo> builder)
        {


            builder.ToTable("Axis.IoInfo", "dbo");
            builder.Property<System.Guid>(x => x.UniqueKey).HasColumnType("uniqueidentifier").HasColumnName(@"UniqueKey").IsRequired().ValueGeneratedNever();
            builder.Property<System.Nullable<System.Guid>>(x => x.Controller).HasColumnType("uniqueidentifier").HasColumnName(@"Controller").ValueGeneratedNever();
            builder.Property<string>(x => x.Name).HasColumnType("nvarchar(50)").HasColumnName(@"Name").ValueGeneratedNever().HasMaxLength(50);
            builder.Property<string>(x => x.Description).HasColumnType("nvarchar(50)").HasColumnName(@"Description").ValueGeneratedNever().HasMaxLength(50);
            builder.Property<string>(x => x.FriendlyName).HasColumnType("nvarchar(50)").HasColumnName(@"FriendlyName").ValueGeneratedNever().HasMaxLength(50);
            // The Controller link below is the inverse of AxisController.Peripherals and is
            // optional, which matches the nullable Controller column.
            builder.HasKey(@"UniqueKey");
            // Foreign keys
            builder.HasOne<AxisController>(x => x.AxisController).WithMany(op => op.Peripherals).HasForeignKey(@"Controller").IsRequired(false);
            // Dependents refer back through Point without a navigation; AxisDoorConfiguration maps
            // its Configurations collection through a column with the same name.
            builder.HasMany(x => x.Configurations).WithOne().HasForeignKey(@"Point").IsRequired(false);
        }
    }
}
