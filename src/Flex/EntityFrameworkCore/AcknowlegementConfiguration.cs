/*
 * Maps the Acknowlegement entity onto dbo.Acknowlegements, a lookup of numbered texts up to 500
 * characters long.
 */
using Flex.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AcknowlegementConfiguration : IEntityTypeConfiguration<Acknowlegement>
    {
        public void Configure(EntityTypeBuilder<Acknowlegement> builder)
        {
            builder.ToTable("Acknowlegements", "dbo");

            builder.Property(x => x.AcknowlegementIndex).HasColumnName("AcknowlegementIndex").HasColumnType("int")
                .IsRequired().HasDefaultValueSql("0")
                .ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.AcknowlegementText).HasColumnName("AcknowlegementText")
                .HasColumnType("nvarchar(500)").ValueGeneratedNever().HasMaxLength(500);


            // Because AcknowlegementIndex is ValueGeneratedNever, the database does not generate
            // this single int key, so callers must assign each index themselves.
            builder.HasKey(new[] { "AcknowlegementIndex" });
        }
    }
}
