/*
 * Maps AxisAction onto the dbo table named Axis.Actions, keyed by a uniqueidentifier, and links
 * each action to its parameter rows.
 */
using Flex.Model.DependencyInjection.Entities.Actions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Flex.EntityFrameworkCore
{
    public class AxisActionConfiguration : IEntityTypeConfiguration<AxisAction>
    {
        public void Configure(EntityTypeBuilder<AxisAction> builder)
        {
            builder.ToTable("Axis.Actions", "dbo");

            // Because of ValueGeneratedNever, EF Core inserts do not use the newid() default, so
            // the application supplies UniqueKey.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.ActionID).HasColumnName("ActionID").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.TemplateToken).HasColumnName("TemplateToken").HasColumnType("nvarchar(100)").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);

            builder.HasKey(k => new { k.UniqueKey });

            // AxisActionParameter.Action is the foreign key back to this key, and its column is
            // mapped in AxisActionParameterConfiguration. WithOne() gives no inverse navigation,
            // and IsRequired(false) allows parameters that belong to no action.
            builder.HasMany(x => x.Parameters).WithOne().HasForeignKey(k => k.Action).IsRequired(false);
        }
    }
}
