/*
 * Maps MacroDescription to dbo.MacroDescriptions, with MacroLink as the key and a required link to
 * a controller row through (Site, SSP). Most columns are ints or strings that EF writes exactly as
 * the entity holds them. Only UniqueKey is generated by the database on insert.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class MacroDescriptionConfiguration :  IEntityTypeConfiguration<MacroDescription>
{
    public void Configure(EntityTypeBuilder<MacroDescription> builder)
    {
        builder.ToTable("MacroDescriptions", "dbo");

        // MacroLink is the key but is never generated, so the caller must supply a value that is
        // unique across the table.
        builder.Property(x => x.MacroLink).HasColumnName("MacroLink").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.MacroID).HasColumnName("MacroID").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.Author).HasColumnName("Author").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        // smalldatetime stores time to the minute. EF inserts the property's value rather than
        // letting getdate() fill it, because the column is not marked as generated.
        builder.Property(x => x.CreationDate).HasColumnName("CreationDate").HasColumnType("smalldatetime").ValueGeneratedNever().HasDefaultValueSql("getdate()");
        builder.Property(x => x.ModifiedDate).HasColumnName("ModifiedDate").HasColumnType("smalldatetime").ValueGeneratedNever().HasDefaultValueSql("getdate()");
        builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
        // PackedAddress is int while PackedAddress1 is numeric(18), holding whole numbers of up to
        // 18 digits; they are separate columns.
        builder.Property(x => x.PackedAddress1).HasColumnName("PackedAddress1").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18, 0);
        builder.Property(x => x.DRARAVANAutoType).HasColumnName("DRARAVANAutoType").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        // The length matches ntext's character limit, so EF places no shorter cap on Notes.
        builder.Property(x => x.Notes).HasColumnName("Notes").HasColumnType("ntext").ValueGeneratedNever().HasMaxLength(1073741823);
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired(true).ValueGeneratedOnAdd().HasDefaultValueSql("newid()");

        builder.HasKey(new [] {"MacroLink"});

        // Required: Site and SSP must together match an existing controller row's key in that
        // order, and required relationships cascade deletes by default.
        builder.HasOne(x => x.Controller).WithMany(op => op.MacroDescriptions).HasForeignKey(new [] {"Site", "SSP"}).IsRequired(true);
    }

}
