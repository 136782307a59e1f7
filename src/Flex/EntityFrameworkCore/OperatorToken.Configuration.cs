/*
 * Maps operator tokens onto a dbo table, giving each column an explicit name and SQL type. Rows
 * are keyed on operator, login provider and token name together, so an operator holds at most one
 * token of a given name per provider. Each token depends on its operator and is deleted with it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2OperatorTokenConfiguration : IEntityTypeConfiguration<FlexV2OperatorToken>
    {
        public void Configure(EntityTypeBuilder<FlexV2OperatorToken> builder)
        {
            builder.ToTable("FlexV2.OperatorTokens", "dbo");

            _ = builder.Property(x => x.OperatorId)
                .HasColumnName("OperatorId")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(32);

            _ = builder.Property(x => x.LoginProvider)
                .HasColumnName("LoginProvider")
                .HasColumnType("varchar(418)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(418);

            _ = builder.Property(x => x.Name)
                .HasColumnName("Name")
                .HasColumnType("varchar(418)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(418);

            _ = builder.Property(x => x.Value)
                .HasColumnName("Value")
                .HasColumnType("nvarchar(max)")
                .ValueGeneratedNever();

            // All three key parts are required and none is generated, so the caller must set each
            // one before saving.
            _ = builder.HasKey(new string[] { "OperatorId", "LoginProvider", "Name" });

            _ = builder.HasOne(x => x.OperatorRecord).WithMany(op => op.Tokens).OnDelete(DeleteBehavior.Cascade).HasForeignKey(new string[] { "OperatorId" }).IsRequired();
        }
    }
}
