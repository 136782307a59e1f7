using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;


namespace Flex.Reports
{
    /// <summary>
    /// Model managed by Entity Framework Code First 
    /// to access the database table <strong>FlexV2_Composite_Photos</strong> in <strong>Reporting tables</strong>.
    /// </summary>
    public class Photo
    {

        /// <summary>
        /// There are no collections to set up. Cardholder stays null until it is loaded or
        /// assigned.
        /// </summary>
        public Photo()
        {
        }

        /// <summary>
        /// Database column <c>Badge</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Int32 Badge { get; set; }

        /// <summary>
        /// Database column <c>Biometric</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Int32 Biometric { get; set; }

        /// <summary>
        /// Database column <c>CardholderKey</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Guid CardholderKey { get; set; }

        /// <summary>
        /// Database column <c>Default</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Int32 Default { get; set; }

        /// <summary>
        /// Database column <c>Display</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Int32 Display { get; set; }

        /// <summary>
        /// Database column <c>Index</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Int32 Index { get; set; }

        /// <summary>
        /// Database column <c>Signature</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.Int32 Signature { get; set; }

        /// <summary>
        /// Database column <c>UniqueKey</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table. This property is also the entity's primary key.        /// </summary>
        public virtual System.Guid UniqueKey { get; set; }

        /// <summary>
        /// Database column <c>Url</c> maps to its namesake in <c>FlexV2_Composite_Photos</c> table.        /// </summary>
        public virtual System.String Url { get; set; }

        /// <summary>
        /// The foreign-key account property for the <see cref="Cardholder"/> object, meaning there is a foreign-key named "CardholderKey" on the table that stores <see cref="Cardholder"/> rows.        /// </summary>
        public virtual Flex.Reports.Cardholder Cardholder { get; set; }

        /// <summary>
        /// Entity Framework Code First method which maps the <c>Photo</c> class to table <c>FlexV2_Composite_Photos</c>.
        /// </summary>
        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<Photo>(b =>
            {
                b.ToTable("FlexV2_Composite_Photos", "dbo");
                b.Property(x => x.Badge).HasColumnName("Badge").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                b.Property(x => x.Biometric).HasColumnName("Biometric").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                // Required foreign key to Cardholder's UniqueKey, so every photo row must point at
                // an existing cardholder.
                b.Property(x => x.CardholderKey).HasColumnName("CardholderKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedNever(); // Unique Identifier
                // Default is a T-SQL reserved word. EF quotes the column name, but hand-written
                // SQL must bracket it.
                b.Property(x => x.Default).HasColumnName("Default").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                // Display is an int here, unlike the bit Display column of EventDescription, so it
                // maps to int and not bool.
                b.Property(x => x.Display).HasColumnName("Display").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                // Index is also a reserved word and needs brackets in raw SQL.
                b.Property(x => x.Index).HasColumnName("Index").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                b.Property(x => x.Signature).HasColumnName("Signature").HasColumnType("int").IsRequired().ValueGeneratedNever(); // Number
                // ValueGeneratedNever stops EF from generating Guid keys on insert, so each new
                // Photo must be given a UniqueKey before saving.
                b.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedNever(); // Unique Identifier
                // Nullable and at most 64 characters. Longer values are rejected by the column on
                // save.
                b.Property(x => x.Url).HasColumnName("Url").HasColumnType("nvarchar(64)").HasMaxLength(64).ValueGeneratedNever(); // Text
                b.HasKey("UniqueKey");
            });
        }

        /// <summary>
        /// Entity Framework Code First method which adds relationships to the <c>Photo</c> class.
        /// </summary>
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder)
        {
            // The principal side is named by string, so Cardholder must keep a property called
            // UniqueKey, and WithMany needs Cardholder.Photos to exist.
            return modelBuilder.Entity<Photo>(b =>
            {
                // Relationship defined in Photo
                b.HasOne(x => x.Cardholder).WithMany(op => op.Photos).HasPrincipalKey("UniqueKey").HasForeignKey("CardholderKey").IsRequired();
            });
        }
    }
}
