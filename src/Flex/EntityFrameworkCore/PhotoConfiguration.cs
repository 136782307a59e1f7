/*
 * Maps Photo onto dbo.Photos, setting column names, SQL types, lengths and defaults, and ties each
 * photo to its owning Personnel record.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Photo Entity Configuration
    /// </summary>
    public class PhotoConfiguration : IEntityTypeConfiguration<Photo>
    {
        /// <summary>
        /// Configures the Photo Entity
        /// </summary>
        /// <param name="builder"> Entity Type Builder</param>
        public void Configure(EntityTypeBuilder<Photo> builder)
        {
            builder.ToTable("Photos", "dbo");
            builder.Property(x => x.PhotoID).HasColumnName("PhotoID").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.PhotoIndex).HasColumnName("PhotoIndex").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // PhotoName and Description are Unicode nvarchar columns capped at 255 characters.
            builder.Property(x => x.PhotoName).HasColumnName("PhotoName").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            // Flags and RightsMask are nullable in the model but carry a column default of 0.
            builder.Property(x => x.Flags).HasColumnName("Flags").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10, 0);
            builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasDefaultValueSql("0").HasPrecision(10, 0);
            // UniqueKey is generated on add, so when it is left unset it takes the value that
            // newid() produces in the database, and EF reads it back after the insert.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            builder.HasKey(x => new { x.PhotoID });
            // UserID is the foreign key to Personnel and the relationship is required, so every
            // photo needs a matching person; Personnel.Photos is the inverse collection.
            builder.HasOne(x => x.Personnel).WithMany(op => op.Photos).HasForeignKey(d => d.UserID).IsRequired();
        }
    }
}
