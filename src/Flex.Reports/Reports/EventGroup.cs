using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Collections.Generic;

namespace Flex.Reports
{
    /// <summary>
    /// Model managed by Entity Framework Code First 
    /// to access the database table <strong>FlexV2_Composite_EventGroups</strong> in <strong>Reporting tables</strong>.
    /// </summary>
    public class EventGroup
    {
        
        public EventGroup()
        {
            // Starts with an empty list, so a new group's EventDescriptions is never null before
            // EF loads any rows.
            this.EventDescriptions = new List<EventDescription>();
        }
        
        /// <summary>
        /// Database column <c>Description</c> maps to its namesake in <c>FlexV2_Composite_EventGroups</c> table.        /// </summary>
        public virtual System.String Description { get; set; }
        
        /// <summary>
        /// Database column <c>SourceSystem</c> maps to its namesake in <c>FlexV2_Composite_EventGroups</c> table.        /// </summary>
        public virtual System.Int32 SourceSystem { get; set; }
        
        /// <summary>
        /// Database column <c>UniqueId</c> maps to its namesake in <c>FlexV2_Composite_EventGroups</c> table. This property is also the entity's primary key.        /// </summary>
        public virtual System.Int32 UniqueId { get; set; }

        /// <summary>
        /// The foreign-key account property for the <see cref="EventDescriptions"/> collection, meaning there is a foreign-key named "GroupId" on the table that stores <see cref="EventDescription"/> rows.
        /// </summary>
        public virtual IList<Flex.Reports.EventDescription> EventDescriptions { get; set; }

        /// <summary>
        /// Entity Framework Code First method which maps the <c>EventGroup</c> class to table <c>FlexV2_Composite_EventGroups</c>.
        /// </summary>
        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<EventGroup>(b => 
            {
                b.ToTable("FlexV2_Composite_EventGroups", "dbo");
                // Nullable text limited to 50 characters, tighter than the 255 allowed for
                // EventDescription.Description.
                b.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(50)").HasMaxLength(50).ValueGeneratedNever(); // Text
                b.Property(x => x.SourceSystem).HasColumnName("SourceSystem").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                // ValueGeneratedNever means the database does not assign UniqueId, so each new
                // group needs an explicit value.
                b.Property(x => x.UniqueId).HasColumnName("UniqueId").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                b.HasKey("UniqueId");
            });
        }

        /// <summary>
        /// Entity Framework Code First method which adds relationships to the <c>EventGroup</c> class.
        /// </summary>
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder)
        {
            // Mirrors the link in EventDescription.RelationshipsMapping. For a required link, EF
            // Core's default delete behaviour is cascade, so deleting a group also deletes its
            // descriptions.
            return modelBuilder.Entity<EventGroup>(b => 
            {
                // Relationship defined in EventGroup
                b.HasMany(x => x.EventDescriptions).WithOne(op => op.EventGroup).HasPrincipalKey("UniqueId").HasForeignKey("GroupId").IsRequired();
            });
        }
    }
}
