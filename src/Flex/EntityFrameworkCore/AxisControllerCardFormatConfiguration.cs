/*
 * Maps the card-format link entity to the dbo table Axis.Controller.CardFormats and ties it into
 * the model from both ends. Each row belongs to one controller through its Controller column, and
 * it is also the principal for dependents that share its CardFormatID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;
public class AxisControllerCardFormatConfiguration : IEntityTypeConfiguration<AxisControllerCardFormat>
{

    public void Configure(EntityTypeBuilder<AxisControllerCardFormat> builder)
    {
        builder.ToTable("Axis.Controller.CardFormats", "dbo");

        builder.Property(x => x.UniqueKey)
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .ValueGeneratedNever()
            .HasDefaultValueSql("newid()")
            .IsRequired();

        builder.Property(x => x.Controller)
            .HasColumnName("Controller")
            .HasColumnType("uniqueidentifier")
            .ValueGeneratedNever()
            .IsRequired();

        builder.Property(x => x.CardFormatID)
            .HasColumnName("CardFormatID")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .IsRequired();

        builder.HasKey("UniqueKey");


        builder.HasOne(x => x.AxisController)
            .WithMany(op => op.CardFormats)
            .HasForeignKey("Controller")
            .IsRequired(true);

        // HasPrincipalKey on a non-primary column makes EF Core treat CardFormatID as an alternate
        // key, so its values must be unique across rows for each dependent to resolve to a single
        // format.
        builder.HasMany(x => x.CardFormats)
            .WithOne(op => op.AxisControllerCardFormat)
            .HasPrincipalKey("CardFormatID")
            .HasForeignKey("CardFormatID")
            .IsRequired(true);


    }
}
