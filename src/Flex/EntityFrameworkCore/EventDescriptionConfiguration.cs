/*
 * Maps EventDescription rows, keyed by an EventTypeIndex that the application assigns, and links
 * each row to one EventGroup through the Group column. EventGroupConfiguration declares the same
 * relationship from the group side. Both declarations name Group as the foreign key and mark the
 * relationship required, so the two must be kept in step.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EventDescriptionConfiguration : IEntityTypeConfiguration<EventDescription>
{
    public void Configure(EntityTypeBuilder<EventDescription> builder)
    {
        builder.ToTable("EventDescriptions", "dbo");
        // EventTypeIndex is never generated, so the caller supplies the key, and inserting an
        // index that already exists fails at the database.
        builder.Property(x => x.EventTypeIndex)
            .HasColumnName("EventTypeIndex")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.TransactionDescription)
            .HasColumnName("TransactionDescription")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever()
            .HasMaxLength(255);
        // Group holds the foreign key to EventGroup's primary key. EF Core quotes identifiers, so
        // a column named after an SQL keyword needs no special handling here.
        builder.Property(x => x.Group)
            .HasColumnName("Group")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.SubGroup)
            .HasColumnName("SubGroup")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.LOG)
            .HasColumnName("LOG")
            .HasColumnType("bit")
            .IsRequired()
            .ValueGeneratedNever();
        builder.Property(x => x.Display)
            .HasColumnName("Display")
            .HasColumnType("bit")
            .IsRequired()
            .ValueGeneratedNever();
        builder.Property(x => x.RTN)
            .HasColumnName("RTN")
            .HasColumnType("bit")
            .IsRequired()
            .ValueGeneratedNever();
        builder.Property(x => x.Alarm)
            .HasColumnName("Alarm")
            .HasColumnType("bit")
            .IsRequired()
            .ValueGeneratedNever();
        builder.Property(x => x.Priority)
            .HasColumnName("Priority")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.EventFlags)
            .HasColumnName("EventFlags")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        // ValueGeneratedNever makes EF always write SrcSystem, so the 0 default applies only to
        // rows inserted outside EF.
        builder.Property(x => x.SrcSystem)
            .HasColumnName("SrcSystem")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.HasKey(new[] { nameof(EventDescription.EventTypeIndex) });
        // The relationship is required, so every description needs an existing group. EF Core's
        // default delete behaviour for required relationships is cascade, so deleting a group
        // through EF also removes its descriptions.
        builder.HasOne(x => x.EventGroup)
            .WithMany(op => op.EventDescriptions)
            .HasForeignKey(nameof(EventDescription.Group))
            .IsRequired();
    }
}
