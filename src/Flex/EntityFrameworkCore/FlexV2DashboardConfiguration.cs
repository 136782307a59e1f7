/*
 * Maps dashboard widget rows to dbo.[FlexV2.Dashboard] for Entity Framework Core, keyed by a GUID
 * the database can fill with newid(). Each row names a widget in up to 50 characters, holds
 * optional free-form data and is tied to an operator record through OperatorKey.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexV2DashboardConfiguration : IEntityTypeConfiguration<FlexV2Dashboard>
{
    public void Configure(EntityTypeBuilder<FlexV2Dashboard> builder)
    {
        builder.ToTable("FlexV2.Dashboard", "dbo");

        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
        builder.Property(x => x.OperatorKey).HasColumnName("OperatorKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
        builder.Property(x => x.Widget).HasColumnName("Widget").HasColumnType("nvarchar(50)").IsRequired().ValueGeneratedNever().HasMaxLength(50);
        // Data is non-Unicode varchar(max), unlike the nvarchar Widget column.
        builder.Property(x => x.Data).HasColumnName("Data").HasColumnType("varchar(max)").ValueGeneratedNever();

        builder.HasKey("UniqueKey");

        builder.HasOne(x => x.OperatorRecord).WithMany(op => op.Dashboards).HasForeignKey("OperatorKey").IsRequired();

    }
}
