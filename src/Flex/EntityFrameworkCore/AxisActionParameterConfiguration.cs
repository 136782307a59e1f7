/*
 * Maps AxisActionParameter onto dbo's Axis.ActionParameters table as name and value rows. The
 * relationship that uses its Action column is declared from the parent side in
 * AxisActionConfiguration.
 */
using Flex.Model.DependencyInjection.Entities.Actions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Flex.EntityFrameworkCore
{
    public class AxisActionParameterConfiguration : IEntityTypeConfiguration<AxisActionParameter>
    {
        public void Configure(EntityTypeBuilder<AxisActionParameter> builder)
        {
            builder.ToTable("Axis.ActionParameters", "dbo");

            // As with the other Axis tables, ValueGeneratedNever makes EF Core send the caller's
            // UniqueKey, leaving newid() for inserts made outside it.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").IsRequired().ValueGeneratedNever();
            builder.Property(x => x.Action).HasColumnName("Action").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(100)").ValueGeneratedNever().HasMaxLength(100);
            // nvarchar(max) with no HasMaxLength, so values have no length limit, unlike the
            // 100-character Name.
            builder.Property(x => x.Value).HasColumnName("Value").HasColumnType("nvarchar(max)").ValueGeneratedNever();

            builder.HasKey(k => new { k.UniqueKey });
        }
    }
}
