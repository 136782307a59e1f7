/*
 * Maps login rows onto a dbo table, each tying an operator to a provider name and subject id of at
 * most 450 characters. The integer Id is the key, filled by the database on insert, and deleting
 * the operator cascades to its logins. A login is also the principal for operator claims, whose
 * integer LoginProvider column refers to this Id and not to the text LoginProvider column here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2ProviderLoginConfiguration : IEntityTypeConfiguration<FlexV2ProviderLogin>
    {
        public void Configure(EntityTypeBuilder<FlexV2ProviderLogin> builder)
        {
            builder.ToTable("FlexV2.ProviderLogins", "dbo");

            _ = builder.Property(x => x.Id)
                .HasColumnName("Id")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasPrecision(10, 0);

            _ = builder.Property(x => x.LoginProvider)
                .HasColumnName("LoginProvider")
                .HasColumnType("nvarchar(450)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(450);

            _ = builder.Property(x => x.OperatorId)
                .HasColumnName("OperatorId")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(32);

            _ = builder.Property(x => x.SubjectId)
                .HasColumnName("SubjectId")
                .HasColumnType("nvarchar(450)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(450);

            _ = builder.HasKey(new string[] { "Id" });

            _ = builder.HasOne(x => x.OperatorRecord).WithMany(op => op.ExternalLogins).OnDelete(DeleteBehavior.Cascade).HasForeignKey(new string[] { "OperatorId" }).IsRequired();
            // No HasPrincipalKey is given, so the claims' foreign key targets this entity's
            // primary key Id; the claim configuration declares the same relationship and must
            // agree with it.
            _ = builder.HasMany(x => x.OperatorClaims).WithOne(op => op.Provider).HasForeignKey(new string[] { "LoginProvider" }).IsRequired();
        }
    }
}
