/*
 * Maps profiles to their dbo table with a database-generated Id and links each profile to one
 * interface setting and to exactly one group. Because the group link is one-to-one, EF treats
 * GroupId as unique, so at most one profile can point to a given group.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Flex.EntityFrameworkCore
{
    public class SchindlerProfileConfiguration : IEntityTypeConfiguration<SchindlerProfile>
    {
        public void Configure(EntityTypeBuilder<SchindlerProfile> builder)
        {
            builder.ToTable("Schindler.Profiles", "dbo");

            // For an int key, ValueGeneratedOnAdd is mapped by EF's SQL Server provider as an
            // identity column. Callers leave Id at 0 on insert and read the new value back after
            // saving.
            builder.Property(x => x.Id).HasColumnType("int").HasColumnName("Id").ValueGeneratedOnAdd().HasPrecision(10).IsRequired();
            builder.Property(x => x.GroupId).HasColumnType("int").HasColumnName("GroupId").IsRequired().ValueGeneratedNever().HasPrecision(10);
            builder.Property(x => x.ProfileName).HasColumnType("nvarchar(80)").HasColumnName("ProfileName").IsRequired().ValueGeneratedNever().HasMaxLength(80);

            builder.Property(x => x.CreateDate).HasColumnType("datetime").HasColumnName("CreateDate").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            builder.Property(x => x.LastUpdateDate).HasColumnType("datetime").HasColumnName("LastUpdateDate").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");

            // With ValueGeneratedNever, the default of 1 only covers inserts made outside EF. EF
            // sends the property's value, including 0 if it was never set, and that value must
            // match an existing setting.
            builder.Property(x => x.InterfaceId).HasDefaultValueSql("1").HasColumnType("int").HasColumnName("InterfaceId").IsRequired().ValueGeneratedNever().HasPrecision(10);


            builder.HasKey("Id");

            builder.HasOne(x => x.SchindlerSetting)
                   .WithMany(op => op.SchindlerProfiles)
                   .HasForeignKey("InterfaceId")
                   .IsRequired();

            // Here the group is the principal: this profile's GroupId refers to Group.GroupID, as
            // GroupConfiguration maps it. A profile requires its group, while a group may have no
            // profile.
            builder.HasOne(x => x.Group)
              .WithOne(op => op.SchindlerProfile)
              .HasPrincipalKey(typeof(Group), "GroupID")
              .HasForeignKey(typeof(SchindlerProfile), "GroupId")
              .IsRequired();
        }
    }
}
