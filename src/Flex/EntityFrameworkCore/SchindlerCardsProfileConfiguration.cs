/*
 * Maps card profiles, one row per keycard and interface pair, to their dbo table and ties each row
 * to an interface setting, a master group and a card. All three links are required, so a row can't
 * be saved without matching values in InterfaceId, MasterGroup and KeycardId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Flex.EntityFrameworkCore
{
    public class SchindlerCardsProfileConfiguration : IEntityTypeConfiguration<SchindlerCardsProfile>
    {
        public void Configure(EntityTypeBuilder<SchindlerCardsProfile> builder)
        {
            builder.ToTable("Schindler.Cards.Profiles", "dbo");

            builder.Property(x => x.KeycardId).HasColumnType("int").HasColumnName("KeycardId").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.InterfaceId).HasColumnType("int").HasColumnName("InterfaceId").IsRequired().ValueGeneratedNever().HasPrecision(10);
            // ValueGeneratedNever makes EF always write the property's value, so the database
            // default of 0 here and on LastMasterGroup only applies to rows inserted outside EF.
            builder.Property(x => x.MasterGroup).HasDefaultValueSql("0").HasColumnType("int").HasColumnName("MasterGroup").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.LastMasterGroup).HasDefaultValueSql("0").HasColumnType("int").HasColumnName("LastMasterGroup").IsRequired().ValueGeneratedNever().HasPrecision(10);


            builder.Property(x => x.ProfileName).HasColumnType("nvarchar(100)").HasColumnName("ProfileName").ValueGeneratedNever().HasMaxLength(100);
            builder.Property(x => x.Status).HasColumnType("int").HasColumnName("Status").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.LastDownloadDate).HasColumnType("datetime").HasColumnName("LastDownloadDate").ValueGeneratedNever();

            builder.HasKey("KeycardId", "InterfaceId");

            builder.HasOne(x => x.SchindlerSetting)
                   .WithMany(op => op.SchindlerCardsProfiles)
                   .HasForeignKey("InterfaceId")
                   .IsRequired();
            builder.HasOne(x => x.SchindlerMasterGroup)
                   .WithMany(op => op.SchindlerCardsProfiles)
                   .HasForeignKey("MasterGroup")
                   .IsRequired();

            // SchindlerCardConfiguration sets KeyCardId as this link's principal key. The string
            // here must match the KeycardId property spelled above, otherwise EF adds a shadow
            // property instead of using it.
            builder.HasOne(x => x.SchindlerCard)
                  .WithMany(op => op.SchindlerCardsProfiles)
                  .HasForeignKey("KeycardId")
                  .IsRequired();
        }
    }
}
