/*
 * Maps FlaggedCard rows to dbo.FlaggedCards with an identity ID. UserID is a plain int with no
 * relationship configured, so nothing in this model checks it against another table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlaggedCardConfiguration : IEntityTypeConfiguration<FlaggedCard>
{
    public void Configure(EntityTypeBuilder<FlaggedCard> builder)
    {
        builder.ToTable("FlaggedCards", "dbo");
        builder.Property(x => x.ID)
            .HasColumnName("ID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);
        builder.Property(x => x.UserID)
            .HasColumnName("UserID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        // FlagType is not marked required, so whether it can be null depends on its CLR type. Like
        // UserID's default, its 0 default reaches only rows inserted outside EF.
        builder.Property(x => x.FlagType)
            .HasColumnName("FlagType")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.Property(x => x.Description)
            .HasColumnName("Description")
            .HasColumnType("nvarchar(1000)")
            .ValueGeneratedNever()
            .HasMaxLength(1000);
        builder.HasKey(new[] { nameof(FlaggedCard.ID) });
    }
}
