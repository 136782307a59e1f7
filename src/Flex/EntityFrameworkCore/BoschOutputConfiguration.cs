/*
 * Maps output records onto a SQL Server table keyed by site, output ID and panel, so the same ID
 * may recur on other panels or sites. The integer flags carry SQL defaults, but every column is
 * marked never generated. EF therefore sends the entity's values on each insert, and those
 * defaults fill only rows written without the column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class BoschOutputConfiguration : IEntityTypeConfiguration<BoschOutput>
    {
        public void Configure(EntityTypeBuilder<BoschOutput> builder)
        {
            builder.ToTable("Bosch.Output", "dbo");
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("1");
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.PanelId).HasColumnName("PanelId").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            // These text columns have no IsRequired call, so their nullability follows the
            // property's CLR type; the length in the column type and HasMaxLength must stay equal.
            builder.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(50)").HasMaxLength(50).ValueGeneratedNever();
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.HomePage).HasColumnName("HomePage").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.AlarmText).HasColumnName("AlarmText").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.AlarmMedia).HasColumnName("AlarmMedia").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.SecLevel).HasColumnName("SecLevel").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.Priority).HasColumnName("Priority").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.Camera).HasColumnName("Camera").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.ExcludeFromAlarm).HasColumnName("ExcludeFromAlarm").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.NoLoadHomePage).HasColumnName("NoLoadHomePage").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            // An unset DateTime is year 1, below the datetime column's 1753 lower limit, so
            // callers saving through EF must set both dates. The getdate() defaults cover only
            // inserts that omit the column, and nothing in this mapping refreshes LastChangeDate
            // on update.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            builder.Property(x => x.LastChangeDate).HasColumnName("LastChangeDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            // Key order Site, ID, PanelId fixes the key column order; for example, ID 3 on panel 1
            // and ID 3 on panel 2 of site 1 are separate rows.
            builder.HasKey(new[] { "Site", "ID", "PanelId" });
        }
    }
}
