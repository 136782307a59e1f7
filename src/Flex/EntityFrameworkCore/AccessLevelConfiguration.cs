/*
 * Maps the AccessLevel entity onto the dbo.AccessLevels table: each row links an access level to
 * one door, with a time schedule, an elevator flag and a database-generated unique key. Rows are
 * identified by the pair of access level and door.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class AccessLevelConfiguration : IEntityTypeConfiguration<AccessLevel>
{
    public void Configure(EntityTypeBuilder<AccessLevel> builder)
    {
        builder.ToTable("AccessLevels", "dbo");

        // ValueGeneratedNever means the application must supply the ID; the SQL default of 0
        // applies only to inserts made outside this model.
        builder.Property(x => x.AccessLevelID).HasColumnName("AccessLevelID").HasColumnType("int").IsRequired(true)
            .ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.DoorID).HasColumnName("DoorID").HasColumnType("int").IsRequired(true)
            .ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.TimeSchedule).HasColumnName("TimeSchedule").HasColumnType("int").IsRequired(true)
            .ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.Elevator).HasColumnName("Elevator").HasColumnType("bit").IsRequired(true)
            .ValueGeneratedOnAdd().HasDefaultValueSql("0");
        // The database fills this on insert through newid(), so new entities need no value set in
        // code.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier")
            .ValueGeneratedOnAdd().IsRequired(true).HasDefaultValueSql("newid()");

        // With this composite key, one access level can appear once per door but on many doors.
        builder.HasKey(x => new { x.AccessLevelID, x.DoorID });
    }
}
