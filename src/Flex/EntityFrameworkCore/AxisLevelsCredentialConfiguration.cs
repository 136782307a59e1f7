/*
 * Maps the AxisLevelsCredential entity to the dbo table named Axis.Levels.Credentials, whose rows
 * pair an access level with a keycard. EF Core calls Configure while building the model. No column
 * is database-generated, so the application supplies UniqueKey, LevelKey and KeycardID itself.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class AxisLevelsCredentialConfiguration : IEntityTypeConfiguration<AxisLevelsCredential>
    {
        public void Configure(EntityTypeBuilder<AxisLevelsCredential> builder)
        {
            // The dots are part of the table name. SQL Server quotes it as one identifier, so dbo
            // stays the only schema.
            builder.ToTable("Axis.Levels.Credentials", "dbo");
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedNever();

            builder.Property(x => x.LevelKey).HasColumnName("LevelKey").HasColumnType("uniqueidentifier").ValueGeneratedNever();
            builder.Property(x => x.KeycardID).HasColumnName("KeycardID").HasColumnType("int").HasPrecision(10, 0).ValueGeneratedNever();


            // PK
            builder.HasKey(nameof(AxisLevelsCredential.UniqueKey));

            // Both links are optional, so a row may exist without a level or a keycard. Each
            // principal reaches its rows through its own collection: Credentials on the level,
            // AxisAccessLevels on the keycard.
            builder.HasOne(x => x.AxisLevel)
                .WithMany(op => op.Credentials)
                .HasForeignKey($"{nameof(AxisLevelsCredential.LevelKey)}")
                .IsRequired(false);

            builder.HasOne(x => x.Keycard)
                .WithMany(op => op.AxisAccessLevels)
                .HasForeignKey($"{nameof(AxisLevelsCredential.KeycardID)}")
                .IsRequired(false);

        }
    }
}
