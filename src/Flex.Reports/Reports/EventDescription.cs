using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System.Collections.Generic;

namespace Flex.Reports
{
    /// <summary>
    /// Model managed by Entity Framework Code First 
    /// to access the database table <strong>FlexV2_Composite_EventDescriptions</strong> in <strong>Reporting tables</strong>.
    /// </summary>
    public class EventDescription
    {
        
        public EventDescription()
        {
            // Starts Events as an empty list so code adding to or looping over a new description
            // never meets a null collection.
            this.Events = new List<Event>();
        }
        
        /// <summary>
        /// Database column <c>Description</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table.        /// </summary>
        public virtual System.String Description { get; set; }
        
        /// <summary>
        /// Database column <c>Display</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table.        /// </summary>
        public virtual System.Boolean Display { get; set; }
        
        /// <summary>
        /// Database column <c>GroupId</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table.        /// </summary>
        public virtual System.Int32 GroupId { get; set; }
        
        /// <summary>
        /// Database column <c>IsAlarm</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table.        /// </summary>
        public virtual System.Boolean IsAlarm { get; set; }
        
        /// <summary>
        /// Database column <c>Priority</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table.        /// </summary>
        public virtual System.Int32? Priority { get; set; }
        
        /// <summary>
        /// Database column <c>ReturnToNormal</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table.        /// </summary>
        public virtual System.Boolean ReturnToNormal { get; set; }
        
        /// <summary>
        /// Database column <c>UniqueId</c> maps to its namesake in <c>FlexV2_Composite_EventDescriptions</c> table. This property is also the entity's primary key.        /// </summary>
        public virtual System.Int32 UniqueId { get; set; }

        /// <summary>
        /// The foreign-key account property for the <see cref="Events"/> collection, meaning there is a foreign-key named "DescriptionId" on the table that stores <see cref="Event"/> rows.
        /// </summary>
        public virtual IList<Flex.Reports.Event> Events { get; set; }

        /// <summary>
        /// The foreign-key account property for the <see cref="EventGroup"/> object, meaning there is a foreign-key named "GroupId" on the table that stores <see cref="EventGroup"/> rows.
        /// </summary>
        public virtual Flex.Reports.EventGroup EventGroup { get; set; }

        /// <summary>
        /// Entity Framework Code First method which maps the <c>EventDescription</c> class to table <c>FlexV2_Composite_EventDescriptions</c>.
        /// </summary>
        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            // Entity<T>(Action) returns the same ModelBuilder, so callers can chain this with the
            // other entity mappings.
            return modelBuilder.Entity<EventDescription>(b => 
            {
                b.ToTable("FlexV2_Composite_EventDescriptions", "dbo");
                // Without IsRequired, Description may be null. The 255 limit matches the
                // nvarchar(255) column.
                b.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever(); // Text
                b.Property(x => x.Display).HasColumnName("Display").HasColumnType("bit").IsRequired().ValueGeneratedNever(); // Boolean
                b.Property(x => x.GroupId).HasColumnName("GroupId").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                b.Property(x => x.IsAlarm).HasColumnName("IsAlarm").HasColumnType("bit").IsRequired().ValueGeneratedNever(); // Boolean
                // Priority is the only nullable number in this table, so rows may carry no
                // priority value.
                b.Property(x => x.Priority).HasColumnName("Priority").HasColumnType("int").ValueGeneratedNever(); // Number
                b.Property(x => x.ReturnToNormal).HasColumnName("ReturnToNormal").HasColumnType("bit").IsRequired().ValueGeneratedNever(); // Boolean
                // ValueGeneratedNever stops EF from treating this int key as an identity column,
                // so every new row must be given its UniqueId before saving.
                b.Property(x => x.UniqueId).HasColumnName("UniqueId").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                // The key is named by string, so renaming the UniqueId property breaks the model
                // when it is built, not at compile time.
                b.HasKey("UniqueId");
            });
        }

        /// <summary>
        /// Entity Framework Code First method which adds relationships to the <c>EventDescription</c> class.
        /// </summary>
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder)
        {
            // Events links through DescriptionId without IsRequired, so an Event may have no
            // description.
            return modelBuilder.Entity<EventDescription>(b => 
            {
                // Relationship defined in EventDescription
                b.HasMany(x => x.Events).WithOne(op => op.EventDescription).HasPrincipalKey("UniqueId").HasForeignKey("DescriptionId");
                // EventGroup.RelationshipsMapping configures this same link. Keep the principal
                // key, foreign key and IsRequired identical in both places.
                b.HasOne(x => x.EventGroup).WithMany(op => op.EventDescriptions).HasPrincipalKey("UniqueId").HasForeignKey("GroupId").IsRequired();
            });
        }
    }
}
