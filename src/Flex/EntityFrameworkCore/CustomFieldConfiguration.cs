/*
 * Maps CustomField entities to the dbo.CustomFields table. Each row is keyed by a UserID the
 * caller supplies and has a TenantID not marked required, plus fifty text slots, CustomField0
 * through CustomField49. EF Core calls Configure while building the model, and the table and
 * columns named here must already exist or be created by migrations. All fifty slots share one
 * shape: nvarchar(50), not marked required, never generated. Besides the primary key, a unique
 * index named KEY1 covers UserID and TenantID together.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Implementing IEntityTypeConfiguration keeps this mapping out of the context class; it takes
    /// effect only when the context applies it for CustomField.
    /// </summary>
    public class CustomFieldConfiguration : IEntityTypeConfiguration<CustomField>
    {
        /// <summary>
        /// Each fluent call here overrides EF Core's conventions, so column names and SQL types
        /// come from these strings rather than being inferred from the properties.
        /// </summary>
        public void Configure(EntityTypeBuilder<CustomField> builder)
        {
            // Naming the "dbo" schema explicitly makes queries and migrations target
            // dbo.CustomFields, whatever the context's default schema is.
            builder.ToTable("CustomFields","dbo");
            // With ValueGeneratedNever, EF inserts whatever UserID the entity holds, including a
            // default one. A second row with the same UserID therefore fails the primary key on
            // insert.
            builder.Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10, 0);
            // TenantID is not marked required, so whether the column accepts NULL follows the
            // property's CLR type. If that type is nullable, a row may carry no tenant.
            builder.Property(x => x.TenantID).HasColumnName("TenantID").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
            // This and the slots through CustomField49 are configured the same way.
            // HasMaxLength(50) records the length in the model next to the explicit nvarchar(50)
            // type, and none is marked required here.
            builder.Property(x => x.CustomField0).HasColumnName("CustomField0").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField1).HasColumnName("CustomField1").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField2).HasColumnName("CustomField2").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField3).HasColumnName("CustomField3").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField4).HasColumnName("CustomField4").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField5).HasColumnName("CustomField5").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField6).HasColumnName("CustomField6").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField7).HasColumnName("CustomField7").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField8).HasColumnName("CustomField8").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField9).HasColumnName("CustomField9").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField10).HasColumnName("CustomField10").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField11).HasColumnName("CustomField11").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField12).HasColumnName("CustomField12").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField13).HasColumnName("CustomField13").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            // Each column name equals its property name. A property can therefore be renamed
            // without moving its data, as long as the string passed to HasColumnName stays the
            // same.
            builder.Property(x => x.CustomField14).HasColumnName("CustomField14").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField15).HasColumnName("CustomField15").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField16).HasColumnName("CustomField16").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField17).HasColumnName("CustomField17").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField18).HasColumnName("CustomField18").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField19).HasColumnName("CustomField19").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField20).HasColumnName("CustomField20").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField21).HasColumnName("CustomField21").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField22).HasColumnName("CustomField22").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField23).HasColumnName("CustomField23").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField24).HasColumnName("CustomField24").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField25).HasColumnName("CustomField25").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField26).HasColumnName("CustomField26").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField27).HasColumnName("CustomField27").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField28).HasColumnName("CustomField28").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField29).HasColumnName("CustomField29").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField30).HasColumnName("CustomField30").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField31).HasColumnName("CustomField31").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField32).HasColumnName("CustomField32").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField33).HasColumnName("CustomField33").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField34).HasColumnName("CustomField34").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField35).HasColumnName("CustomField35").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField36).HasColumnName("CustomField36").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField37).HasColumnName("CustomField37").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField38).HasColumnName("CustomField38").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField39).HasColumnName("CustomField39").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField40).HasColumnName("CustomField40").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField41).HasColumnName("CustomField41").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField42).HasColumnName("CustomField42").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField43).HasColumnName("CustomField43").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField44).HasColumnName("CustomField44").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField45).HasColumnName("CustomField45").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField46).HasColumnName("CustomField46").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField47).HasColumnName("CustomField47").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            builder.Property(x => x.CustomField48).HasColumnName("CustomField48").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            // Adding a slot needs a property, a line in this shape and a matching column. Without
            // a line here, convention would still map the property, but its column would get the
            // default string type instead of nvarchar(50).
            builder.Property(x => x.CustomField49).HasColumnName("CustomField49").HasColumnType("nvarchar(50)").ValueGeneratedNever().HasMaxLength(50);
            // The key is set by name, so this string must match the property name exactly. Because
            // UserID alone identifies a row, the table holds one CustomField row per user.
            builder.HasKey("UserID");
            // KEY1 is a unique index over UserID then TenantID. HasDatabaseName fixes the name
            // migrations emit for it, and saving a row that repeats an existing pair fails with a
            // unique violation.
            builder.HasIndex("UserID", "TenantID").IsUnique(true).HasDatabaseName("KEY1");
        }
    }
}
