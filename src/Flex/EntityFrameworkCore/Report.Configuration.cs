/*
 * Maps reports onto a dbo table keyed by a GUID that the database can generate. Each report
 * belongs to one operator through OperatorKey and owns sharing rows that point back to it through
 * their Report column; FlexV2ReportsSharingConfiguration declares that second relationship again
 * from its own side. Name is required and capped at 50 characters, while Data and Shared may be
 * null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2ReportConfiguration : IEntityTypeConfiguration<FlexV2Report>
    {
        public void Configure(EntityTypeBuilder<FlexV2Report> builder)
        {
            builder.ToTable("FlexV2.Reports", "dbo");

            // With newid() as the default and generation on add, the database supplies the key
            // when the application leaves it unset.
            _ = builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("newid()")
                .IsRequired()
                .ValueGeneratedOnAdd();

            _ = builder.Property(x => x.OperatorKey)
                .HasColumnName("OperatorKey")
                .HasColumnType("uniqueidentifier")
                .HasDefaultValueSql("newid()")
                .IsRequired()
                .ValueGeneratedOnAdd();

            _ = builder.Property(x => x.Name)
                .HasColumnName("Name")
                .HasColumnType("nvarchar(50)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(50);

            _ = builder.Property(x => x.Data)
                .HasColumnName("Data")
                .HasColumnType("nvarchar(max)")
                .ValueGeneratedNever();

            _ = builder.Property(x => x.Shared)
                .HasColumnName("Shared")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            // EF always sends this value because it is never generated, so the SQL default of 0
            // applies only to rows inserted outside EF.
            _ = builder.Property(x => x.Type)
                .HasColumnName("Type")
                .HasColumnType("int")
                .HasDefaultValueSql("0")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            _ = builder.HasKey(new string[] { "UniqueKey" });

            // No OnDelete is set, so EF Core's default for a required relationship applies, which
            // is cascade.
            _ = builder.HasOne(x => x.OperatorRecord).WithMany(op => op.Reports).HasForeignKey(new string[] { "OperatorKey" }).IsRequired();
            _ = builder.HasMany(x => x.Sharing).WithOne(op => op.ReportRecord).HasForeignKey(new string[] { "Report" }).IsRequired();
        }
    }
}
