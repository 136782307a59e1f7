/*
 * Maps DSRAPFilter onto its dbo table in the same way as the other DSR mappings, but keys each row
 * on three integer columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class DSRAPFilterConfiguration : IEntityTypeConfiguration<DSRAPFilter>
    {
        public void Configure(EntityTypeBuilder<DSRAPFilter> builder)
        {
             // The dot belongs to the table name and is not a schema separator; the schema comes
             // from the second argument, so SQL Server sees [dbo].[DSR.APFilters].
             builder.ToTable("DSR.APFilters","dbo");

            builder.Property(x => x.AccessPointID)
                   .HasColumnType("int")
                   .HasColumnName("AccessPointID")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.Target)
                   .HasColumnType("int")
                   .HasColumnName("Target")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.Cmd)
                   .HasColumnType("int")
                   .HasColumnName("Cmd")
                   .HasPrecision(10,0)
                   .ValueGeneratedNever()
                   .IsRequired();

            builder.Property(x => x.UniqueKey)
                   .HasDefaultValueSql("newid()")
                   .HasColumnType("uniqueidentifier")
                   .HasColumnName("UniqueKey")
                   .ValueGeneratedOnAdd()
                   .IsRequired();

            // Three-part key means the same AccessPointID and Target may repeat once per Cmd, so
            // (5, 2, 1) and (5, 2, 3) can both exist, but (5, 2, 1) cannot exist twice.
            builder.HasKey(new string[] { "AccessPointID", "Target", "Cmd" });
        }
    }
}
