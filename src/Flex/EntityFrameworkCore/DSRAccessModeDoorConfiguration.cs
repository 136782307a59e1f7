/*
 * Maps the DSRAccessModeDoor entity to the dbo table DSR.AccessModeDoors, a link row keyed jointly
 * by an access mode ID and an access point ID; EF Core applies Configure when it builds the model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

#nullable disable
namespace Flex.EntityFrameworkCore;

public class DSRAccessModeDoorConfiguration : IEntityTypeConfiguration<DSRAccessModeDoor>
{
    public void Configure(EntityTypeBuilder<DSRAccessModeDoor> builder)
    {
        builder.ToTable("DSR.AccessModeDoors", "dbo");
        builder.Property(x => x.AccessModeID).HasColumnName("AccessModeID").HasColumnType("int").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.AccessPointID).HasColumnName("AccessPointID").HasColumnType("int").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").HasDefaultValueSql("getdate()").ValueGeneratedNever().IsRequired();
        builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").HasDefaultValueSql("getdate()").ValueGeneratedNever().IsRequired();
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").ValueGeneratedOnAdd().IsRequired();
        // Composite key in the order AccessModeID, AccessPointID; both IDs are
        // ValueGeneratedNever, so the caller must set them before the row is inserted.
        builder.HasKey(new[] {"AccessModeID", "AccessPointID" });
    }
}
