/*
 * Maps card format definitions to dbo.ExtCardFormats with a key generated by the database. Most
 * columns have explicit store types. CredentialType, MaxCardValue and MaxFacValue give no column
 * type, so EF Core derives their SQL types from the CLR property types by convention. No
 * relationships are configured here, so these rows stand alone in the model.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class ExtendedCardFormatsConfiguration : IEntityTypeConfiguration<ExtendedCardFormats>
{
    public void Configure(EntityTypeBuilder<ExtendedCardFormats> builder)
    {
        builder.ToTable("ExtCardFormats", "dbo");
        // On SQL Server, an int key marked ValueGeneratedOnAdd becomes an IDENTITY column. New
        // rows should leave ID at 0, and EF reads the generated value back after SaveChanges.
        builder.Property(x => x.ID)
            .HasColumnName("ID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);
        builder.Property(x => x.CredentialType)
            .HasColumnName("CredentialType")
            .IsRequired()
            .ValueGeneratedNever();
        // Description is required and limited to 35 characters. EF does not check the length
        // itself, so longer text is rejected by SQL Server only when the row is written.
        builder.Property(x => x.Description)
            .HasColumnName("Description")
            .HasColumnType("nvarchar(35)")
            .IsRequired()
            .ValueGeneratedNever()
            .HasMaxLength(35);
        builder.Property(x => x.MaxCardValue)
            .HasColumnName("MaxCardValue")
            .IsRequired()
            .ValueGeneratedNever();
        builder.Property(x => x.MaxFacValue)
            .HasColumnName("MaxFacValue")
            .IsRequired()
            .ValueGeneratedNever();
        // DefFacCode, ReverseBytes and ReverseBits each carry a 0 SQL default. With
        // ValueGeneratedNever, EF always sends the property value, so the default matters only for
        // inserts made outside EF.
        builder.Property(x => x.DefFacCode)
            .HasColumnName("DefFacCode")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        // CardMask and the six ParityMask columns are all optional strings of up to 128
        // characters. None of them has a default, so a mask left unset is stored as NULL.
        builder.Property(x => x.CardMask)
            .HasColumnName("CardMask")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.ParityMask1)
            .HasColumnName("ParityMask1")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.ParityMask2)
            .HasColumnName("ParityMask2")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.ParityMask3)
            .HasColumnName("ParityMask3")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.ReverseBytes)
            .HasColumnName("ReverseBytes")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.Property(x => x.ReverseBits)
            .HasColumnName("ReverseBits")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.Property(x => x.ParityMask4)
            .HasColumnName("ParityMask4")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.ParityMask5)
            .HasColumnName("ParityMask5")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.Property(x => x.ParityMask6)
            .HasColumnName("ParityMask6")
            .HasColumnType("nvarchar(128)")
            .ValueGeneratedNever()
            .HasMaxLength(128);
        builder.HasKey(new[] { nameof(ExtendedCardFormats.ID) });
    }
}
