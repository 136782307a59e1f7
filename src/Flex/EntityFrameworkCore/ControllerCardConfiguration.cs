/*
 * Maps ControllerCard entities to the dbo.ControllerCards table as four int columns with a
 * database-generated key. It also sets up two required links: one to a controller record through
 * the Site and Controller pair, and one to a card format through CardFormatID.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class ControllerCardConfiguration : IEntityTypeConfiguration<ControllerCard>
    {
        public void Configure(EntityTypeBuilder<ControllerCard> builder)
        {
            builder.ToTable("ControllerCards","dbo");
            // The database assigns UniqueKey on insert, so new entities should leave it unset.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("int").IsRequired().ValueGeneratedOnAdd().HasPrecision(10, 0);
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Controller).HasColumnName("Controller").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.CardFormatID).HasColumnName("CardFormatID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            builder.HasKey("UniqueKey");
            // Site and Controller are paired, in that order, with the parts of the controller
            // record's primary key.
            builder.HasOne(x => x.ControllerRecord).WithMany(op => op.CardFormats).HasForeignKey(nameof(ControllerCard.Site), nameof(ControllerCard.Controller)).IsRequired();
            builder.HasOne(x => x.CardFormat).WithMany(op => op.ControllerCards).HasForeignKey(nameof(ControllerCard.CardFormatID)).IsRequired();
        }
    }
}
