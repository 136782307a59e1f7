/*
 * Maps operator claims onto a dbo table with EF Core's fluent API, which calls Configure while
 * building the model. Each property gets an explicit column name and SQL type, and the integer Id
 * is the key, filled by the database on insert. Each claim has two required parents: its operator,
 * whose deletion removes the claim, and a provider login row reached through the integer
 * LoginProvider column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2OperatorClaimConfiguration : IEntityTypeConfiguration<FlexV2OperatorClaim>
    {
        public void Configure(EntityTypeBuilder<FlexV2OperatorClaim> builder)
        {
            // The schema is passed separately, so the dot is part of the table name itself and raw
            // SQL must bracket the whole name.
            builder.ToTable("FlexV2.OperatorClaims", "dbo");

            _ = builder.Property(x => x.Id)
                .HasColumnName("Id")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasPrecision(10, 0);

            _ = builder.Property(x => x.ClaimType)
                .HasColumnName("ClaimType")
                .HasColumnType("nvarchar(max)")
                .ValueGeneratedNever();

            _ = builder.Property(x => x.ClaimValue)
                .HasColumnName("ClaimValue")
                .HasColumnType("nvarchar(max)")
                .ValueGeneratedNever();

            _ = builder.Property(x => x.OperatorId)
                .HasColumnName("OperatorId")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(32);

            _ = builder.Property(x => x.LoginProvider)
                .HasColumnName("LoginProvider")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            _ = builder.HasKey(new string[] { "Id" });

            _ = builder.HasOne(x => x.OperatorRecord).WithMany(op => op.Claims).OnDelete(DeleteBehavior.Cascade).HasForeignKey(new string[] { "OperatorId" }).IsRequired();
            // FlexV2ProviderLoginConfiguration declares this same relationship from the login
            // side, so the foreign key and requiredness must stay identical in both places.
            _ = builder.HasOne(x => x.Provider).WithMany(op => op.OperatorClaims).HasForeignKey(new string[] { "LoginProvider" }).IsRequired();
        }
    }
}
