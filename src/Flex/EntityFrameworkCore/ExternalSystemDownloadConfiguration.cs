/*
 * Maps ExternalSystemDownload rows. Each row ties one Keycard and one Group to a source system and
 * an operation code. The database assigns both the key and the creation time. Processed defaults
 * to 0, and ProcessedDate has no default, so it stays empty unless it is set.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class ExternalSystemDownloadConfiguration : IEntityTypeConfiguration<ExternalSystemDownload>
{
    public void Configure(EntityTypeBuilder<ExternalSystemDownload> builder)
    {
        builder.ToTable("ExternalSystemDownload", "dbo");
        // UniqueKey is an int key generated on add, so it becomes an IDENTITY column. New rows
        // leave it at 0 and receive the value after saving.
        builder.Property(x => x.UniqueKey)
            .HasColumnName("UniqueKey")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);
        builder.Property(x => x.SrcSystem)
            .HasColumnName("SrcSystem")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.KeycardId)
            .HasColumnName("KeycardId")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        // If CreateDate is left at its CLR default, EF omits it, SQL Server stamps it with
        // getdate() from the server clock, and EF reads the value back. A date set explicitly is
        // written as given.
        builder.Property(x => x.CreateDate)
            .HasColumnName("CreateDate")
            .HasColumnType("datetime")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("getdate()");
        builder.Property(x => x.ProcessedDate)
            .HasColumnName("ProcessedDate")
            .HasColumnType("datetime")
            .ValueGeneratedNever();
        builder.Property(x => x.Operation)
            .HasColumnName("Operation")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        // GroupId is always sent by EF, so its 0 default only applies outside EF. The required
        // relationship below expects GroupId to name an existing group.
        builder.Property(x => x.GroupId)
            .HasColumnName("GroupId")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.Property(x => x.Processed)
            .HasColumnName("Processed")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.HasKey(new[] { nameof(ExternalSystemDownload.UniqueKey) });
        // Both relationships are required, so EF Core's default cascade delete applies. Removing a
        // Group or a Keycard through EF also deletes its download rows.
        builder.HasOne(x => x.Group)
            .WithMany(op => op.ExternalSystemDownloads)
            .HasForeignKey(nameof(ExternalSystemDownload.GroupId))
            .IsRequired();
        builder.HasOne(x => x.Keycard)
            .WithMany(op => op.ExternalSystemDownloads)
            .HasForeignKey(nameof(ExternalSystemDownload.KeycardId))
            .IsRequired();
    }
}
