/*
 * Maps the EngageAuditData entity onto a lookup-style table keyed by an eight-character event
 * code, setting each column's SQL type, length and default.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class EngageAuditDataConfiguration : IEntityTypeConfiguration<EngageAuditData>
    {
        public void Configure(EntityTypeBuilder<EngageAuditData> builder)
        {
            builder.ToTable("Engage.AuditData", "dbo");

            // char(8) is fixed length, so SQL Server pads shorter keys with trailing spaces; the
            // key is never generated and must be supplied.
            builder.Property(x => x.EventKey).HasColumnName("EventKey").HasColumnType("char(8)").IsRequired().ValueGeneratedNever().HasMaxLength(8);
            // Because this column is ValueGeneratedOnAdd, a null Description is left out of the
            // INSERT and the NULL default applies instead.
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(120)").ValueGeneratedOnAdd().HasMaxLength(120).HasDefaultValueSql("NULL");
            builder.Property(x => x.AuditType).HasColumnName("AuditType").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // This default of 0 is used only by inserts that skip the column, since EF always
            // sends the property's value.
            builder.Property(x => x.EventTypeIndex).HasColumnName("EventTypeIndex").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            
            builder.HasKey(new[] {
                "EventKey"
            });
        }
    }
}
