/*
 * Maps sharing rows that grant a report to an operator profile, each keyed by a UniqueKey the
 * application supplies. Each row points at its report through Report. Its OperatorProfile text is
 * matched by profile records whose OperatorProfileName column holds the same value.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2ReportsSharingConfiguration : IEntityTypeConfiguration<FlexV2ReportsSharing>
    {
        public void Configure(EntityTypeBuilder<FlexV2ReportsSharing> builder)
        {
            builder.ToTable("FlexV2.Reports.Sharing", "dbo");

            _ = builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedNever();

            _ = builder.Property(x => x.Report)
                .HasColumnName("Report")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedNever();

            _ = builder.Property(x => x.OperatorProfile)
                .HasColumnName("OperatorProfile")
                .HasColumnType("varchar(50)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(50);

            // If CanEdit is false, EF omits it on insert and the database default of 0 stores
            // false, so the result is the same either way.
            _ = builder.Property(x => x.CanEdit)
                .HasColumnName("CanEdit")
                .HasColumnType("bit")
                .HasDefaultValueSql("0")
                .ValueGeneratedOnAdd();

            _ = builder.HasKey("UniqueKey");

            // Making OperatorProfile the principal key turns it into an alternate key, so its
            // values must be unique across sharing rows.
            _ = builder.HasMany(x => x.OperatorProfiles).WithOne(op => op.ReportsSharing).HasPrincipalKey(x => x.OperatorProfile).HasForeignKey("OperatorProfileName").IsRequired();
            _ = builder.HasOne(x => x.ReportRecord).WithMany(op => op.Sharing).HasForeignKey(new string[] { "Report" }).IsRequired();
        }
    }
}
