/*
 * Maps a floor lookup table with an int key assigned by the application, an optional description
 * and a GUID that the database fills on insert.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneFloorConfiguration : IEntityTypeConfiguration<KoneFloor>
    {
        public void Configure(EntityTypeBuilder<KoneFloor> builder)
        {
            builder.ToTable("Kone.Floors", "dbo");
            // ValueGeneratedNever stops EF Core from treating this single int key as an identity
            // column, so each new floor must be given its Id before saving.
            builder.Property(x => x.Id).IsRequired(true).HasColumnType("int").HasColumnName("Id").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Description).HasMaxLength(50).HasColumnType("nvarchar(50)").HasColumnName("Description").ValueGeneratedNever();
            builder.Property(x => x.UniqueKey).IsRequired(true).HasColumnType("uniqueidentifier").HasColumnName("UniqueKey").ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            builder.HasKey(new string[]{"Id"});
        }
    }
}
