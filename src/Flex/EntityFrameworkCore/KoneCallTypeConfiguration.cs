/*
 * Maps the call type entity to a lookup table with a single int key, an optional short description
 * and a GUID that the database fills on insert.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneCallTypeConfiguration : IEntityTypeConfiguration<KoneCallType>
    {
        public void Configure(EntityTypeBuilder<KoneCallType> builder)
        {
            // The dot is part of the table name, not a schema separator; the schema comes from the
            // second argument.
            builder.ToTable("Kone.CallTypes", "dbo");
            builder.Property(x => x.Id).IsRequired(true).HasColumnType("int").HasColumnName("Id").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Description).HasMaxLength(50).HasColumnType("nvarchar(50)").HasColumnName("Description").ValueGeneratedNever();
            builder.Property(x => x.UniqueKey).IsRequired(true).HasColumnType("uniqueidentifier").HasColumnName("UniqueKey").ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

            builder.HasKey(new string[]{"Id"});
        }
    }
}
