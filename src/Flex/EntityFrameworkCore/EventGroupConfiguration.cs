/*
 * Maps EventGroup rows, keyed by an application-assigned Group number, and exposes the
 * descriptions that reference them. This is the principal side of the relationship that
 * EventDescriptionConfiguration declares from the other end. EF merges the two declarations into
 * one relationship.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EventGroupConfiguration : IEntityTypeConfiguration<EventGroup>
{
    public void Configure(EntityTypeBuilder<EventGroup> builder)
    {
        builder.ToTable("EventGroups", "dbo");
        builder.Property(x => x.Group)
            .HasColumnName("Group")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.GroupDescription)
            .HasColumnName("GroupDescription")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);
        builder.Property(x => x.IconUsed)
            .HasColumnName("IconUsed")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);
        builder.Property(x => x.SrcSystem)
            .HasColumnName("SrcSystem")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasDefaultValueSql("0")
            .HasPrecision(10, 0);
        builder.HasKey(new[] { nameof(EventGroup.Group) });
        // The foreign key and requiredness here match the description-side declaration. An edit to
        // either side has to be repeated on the other, or the model describes two different
        // relationships.
        builder.HasMany(x => x.EventDescriptions)
            .WithOne(op => op.EventGroup)
            .HasForeignKey(nameof(EventDescription.Group))
            .IsRequired();
    }
}
