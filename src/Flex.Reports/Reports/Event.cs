using Microsoft.EntityFrameworkCore;

namespace Flex.Reports
{
    /// <summary>
    /// Maps FlexV2_Composite_Events for report reads: one event (transaction) with its description
    /// (the relationship is set up by EventDescription).
    /// </summary>
    public class Event
    {
        public virtual int UniqueId { get; set; }

        public virtual int? DescriptionId { get; set; }

        public virtual EventDescription EventDescription { get; set; }

        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<Event>(b =>
            {
                b.ToTable("FlexV2_Composite_Events", "dbo");
                b.Property(x => x.UniqueId).HasColumnName("UniqueId").HasColumnType("int").IsRequired().ValueGeneratedNever();
                b.Property(x => x.DescriptionId).HasColumnName("DescriptionId").HasColumnType("int").ValueGeneratedNever();
                b.HasKey("UniqueId");
            });
        }
    }
}
