/*
 * Maps FlexV2XtraReport onto the dotted table name "FlexV2.XtraReports" in schema dbo. Each row is
 * keyed by UniqueKey and holds a display name and a varbinary(max) layout blob.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2XtraReportConfiguration : IEntityTypeConfiguration<FlexV2XtraReport>
    {
        public void Configure(EntityTypeBuilder<FlexV2XtraReport> builder)
        {
            builder.ToTable("FlexV2.XtraReports", "dbo");

            // The key is generated on add with newid(): the database supplies the value on insert,
            // and EF reads it back into the entity, so callers need not assign it.
            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasDefaultValueSql("newid()");

            builder.Property(x => x.DisplayName)
                .HasColumnName("DisplayName")
                .HasColumnType("nvarchar(256)")
                .ValueGeneratedNever()
                .HasMaxLength(256);

            builder.Property(x => x.LayoutData)
                .HasColumnName("LayoutData")
                .HasColumnType("varbinary(max)")
                .ValueGeneratedNever();

            builder.HasKey(x => new {
                x.UniqueKey
            });
        }
    }
}
