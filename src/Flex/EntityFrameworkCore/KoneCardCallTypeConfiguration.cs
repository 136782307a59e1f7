/*
 * Maps a pure link table between key cards and call types: two int columns that together form the
 * key, so a card holds a given call type at most once.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KoneCardCallTypeConfiguration : IEntityTypeConfiguration<KoneCardCallType>
    {
        public void Configure(EntityTypeBuilder<KoneCardCallType> builder)
        {
            builder.ToTable("Kone.CardCallTypes", "dbo");
            builder.Property(x => x.KeyCardId).IsRequired(true).HasColumnType("int").HasColumnName("KeyCardId").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.CallType).IsRequired(true).HasColumnType("int").HasColumnName("CallType").ValueGeneratedNever().HasPrecision(10, 0);

            // Key order is KeyCardId first, then CallType.
            builder.HasKey(new string[]{"KeyCardId", "CallType"});
        }
    }
}
