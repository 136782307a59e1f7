/*
 * Maps FlexOperatorProfilesCannotInvoke onto dbo.Flex.OperatorProfiles.CannotInvoke with an int
 * key generated on add. Rows relate to a profile only through the Profile text, and no
 * relationship is configured.
 */
using Flex.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexOperatorProfilesCannotInvokeConfiguration : IEntityTypeConfiguration<FlexOperatorProfilesCannotInvoke>
{
    public void Configure(EntityTypeBuilder<FlexOperatorProfilesCannotInvoke> builder)
    {
        builder.ToTable("Flex.OperatorProfiles.CannotInvoke", "dbo");

        // An int key generated on add becomes an identity column on SQL Server, so EF omits it on
        // insert and reads it back.
        builder.Property(x => x.UniqueKey)
            .HasColumnName(@"UniqueKey")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasPrecision(10, 0);

        // Profile is varchar, not nvarchar like the other text columns, so it stores non-Unicode
        // text and characters outside the column's code page are lost.
        builder.Property(x => x.Profile)
            .HasColumnName(@"Profile")
            .HasColumnType("varchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Name)
            .HasColumnName(@"Name")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Service)
            .HasColumnName(@"Service")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.HasKey("UniqueKey");
    }
}
