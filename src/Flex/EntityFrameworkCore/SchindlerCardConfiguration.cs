/*
 * Maps the card entity to a dbo table whose name contains dots. Each card is keyed by the pair of
 * card and user ids and is linked one-to-one to a keycard and to a personnel record, and
 * one-to-many to per-interface card profiles. Column types, lengths and defaults are stated
 * explicitly rather than left to EF's conventions. SchindlerCardsProfileConfiguration declares the
 * profile link from the other side, so both must name the same foreign key property.
 */
using Flex.EntityFrameworkCore.SelfIdentify;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class SchindlerCardConfiguration : IEntityTypeConfiguration<SchindlerCard>
    {
        public void Configure(EntityTypeBuilder<SchindlerCard> builder)
        {
            // EF quotes the name as one identifier, giving [dbo].[Schindler.Cards] rather than a
            // table Cards in a schema Schindler.
            builder.ToTable("Schindler.Cards", "dbo");

            // ValueGeneratedNever makes EF send the caller's values for both parts of the
            // composite key on insert, so the database generates neither.
            builder.Property(x => x.KeyCardId).HasColumnType("int").HasColumnName("KeyCardId").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.UserId).HasColumnType("int").HasColumnName("UserId").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.Status).HasColumnType("int").HasColumnName("Status").IsRequired().ValueGeneratedNever().HasPrecision(10);



            builder.Property(x => x.KeyNumber).HasColumnType("bigint").HasColumnName("KeyNumber").ValueGeneratedNever().HasPrecision(19);
            builder.Property(x => x.FacilityCode).HasColumnType("int").HasColumnName("FacilityCode").ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.Active).HasColumnType("bit").HasColumnName("Active").ValueGeneratedNever();

            builder.Property(x => x.LastName).HasColumnType("nvarchar(100)").HasColumnName("LastName").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.FirstName).HasColumnType("nvarchar(100)").HasColumnName("FirstName").ValueGeneratedNever().HasMaxLength(100);


            builder.Property(x => x.CredentialFormat).HasColumnType("int").HasColumnName("CredentialFormat").ValueGeneratedNever().HasPrecision(10);


            builder.Property(x => x.StartDate).HasColumnType("datetime").HasColumnName("StartDate").ValueGeneratedNever();
            builder.Property(x => x.StopDate).HasColumnType("datetime").HasColumnName("StopDate").ValueGeneratedNever();
            builder.Property(x => x.Department).HasColumnType("nvarchar(100)").HasColumnName("Department").ValueGeneratedNever().HasMaxLength(100);

            // With ValueGeneratedOnAdd, EF leaves the column out of the INSERT when the property
            // still holds its CLR default, so getdate() fills it. LastUpdateDate works the same
            // way and is not regenerated on update by this mapping.
            builder.Property(x => x.CreateDate).HasColumnType("datetime").HasColumnName("CreateDate").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            builder.Property(x => x.LastUpdateDate).HasColumnType("datetime").HasColumnName("LastUpdateDate").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            builder.HasKey("KeyCardId", "UserId");

            builder.HasOne(x => x.Keycard)
                   .WithOne(op => op.SchindlerCard)
                   .HasForeignKey(typeof(SchindlerCard), "KeyCardId")
                   .IsRequired();

            builder.HasOne(x => x.Personnel)
                   .WithOne(op => op.SchindlerCard)
                   .HasForeignKey(typeof(SchindlerCard), "UserId")
                   .IsRequired();

            // The card's primary key is composite, so naming KeyCardId as the principal key makes
            // EF add an alternate key on it. Each KeyCardId must then be unique among cards for a
            // profile to point at exactly one card.
            builder.HasMany(x => x.SchindlerCardsProfiles)
                   .WithOne(op => op.SchindlerCard)
                   .HasPrincipalKey("KeyCardId")
                   .HasForeignKey("KeycardId")
                   .IsRequired();

        }
    }
}
