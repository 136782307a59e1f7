/*
 * Maps each panel's descriptive and alarm fields, capacity counts, firmware and network details
 * and timestamps onto a SQL Server table keyed by site and panel ID. Every column is marked never
 * generated, so EF writes each value from the entity on insert and update. The SQL defaults shape
 * the table and fill only rows inserted without those columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class BoschPanelConfiguration : IEntityTypeConfiguration<BoschPanel>
    {
        public void Configure(EntityTypeBuilder<BoschPanel> builder)
        {
            builder.ToTable("Bosch.Panel", "dbo");
            // Site defaults to 1 in SQL, but an entity saved through EF with Site unset stores 0,
            // and that 0 becomes part of the key.
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("1");
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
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
            // PanelType, like FirmwareVersion and OptionFlag below, has no IsRequired call, so
            // whether the column accepts NULL follows the property's CLR type.
            builder.Property(x => x.PanelType).HasColumnName("PanelType").HasColumnType("int").HasPrecision(10, 0).ValueGeneratedNever();
            // The five counts are required and default to 0 in SQL; this mapping sets no range, so
            // any int, negative included, is stored.
            builder.Property(x => x.AreaCount).HasColumnName("AreaCount").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.PointCount).HasColumnName("PointCount").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.RelayCount).HasColumnName("RelayCount").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.KeypadCount).HasColumnName("KeypadCount").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.UserCount).HasColumnName("UserCount").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            builder.Property(x => x.FirmwareVersion).HasColumnName("FirmwareVersion").HasColumnType("int").HasPrecision(10, 0).ValueGeneratedNever();
            builder.Property(x => x.OptionFlag).HasColumnName("OptionFlag").HasColumnType("int").HasPrecision(10, 0).ValueGeneratedNever();
            // IPAddress and HostName are varchar, so they hold non-Unicode text; a dotted IPv4
            // address needs at most 15 of the 20 characters.
            builder.Property(x => x.IPAddress).HasColumnName("IPAddress").HasColumnType("varchar(20)").HasMaxLength(20).ValueGeneratedNever();
            builder.Property(x => x.HostName).HasColumnName("HostName").HasColumnType("varchar(30)").HasMaxLength(30).ValueGeneratedNever();
            builder.Property(x => x.LastEventID).HasColumnName("LastEventID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            // An unset DateTime is year 1, outside the datetime range that starts in 1753, so
            // saves through EF must set both dates; getdate() fills them only for inserts that
            // omit these columns.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            builder.Property(x => x.LastChangeDate).HasColumnName("LastChangeDate").HasColumnType("datetime").IsRequired().ValueGeneratedNever().HasDefaultValueSql("getdate()");
            // LastOnline has neither a SQL default nor an IsRequired call, so its nullability
            // follows its CLR type.
            builder.Property(x => x.LastOnline).HasColumnName("LastOnline").HasColumnType("datetime").ValueGeneratedNever();
            // CommandWaitTime is the only int column here whose SQL default is 5 rather than 0 or
            // 1.
            builder.Property(x => x.CommandWaitTime).HasColumnName("CommandWaitTime").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever().HasDefaultValueSql("5");
            // The composite key is Site then ID, so one ID may exist once per site, for example ID
            // 7 in both site 1 and site 2.
            builder.HasKey(new[] { "Site", "ID" });
        }
    }
}
