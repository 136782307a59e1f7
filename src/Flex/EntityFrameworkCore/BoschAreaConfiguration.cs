/*
 * Maps BoschArea to the dbo table Bosch.Area. A row is identified by Site, ID and PanelId
 * together, and it carries text fields, integer settings and two audit timestamps. Most integer
 * columns have SQL defaults, but the date columns are the only ones EF treats as database-filled
 * on insert.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class BoschAreaConfiguration : IEntityTypeConfiguration<BoschArea>
    {
        public void Configure(EntityTypeBuilder<BoschArea> builder)
        {
            builder.ToTable("Bosch.Area", "dbo");
            // ValueGeneratedNever overrides the generation that HasDefaultValueSql would normally
            // imply. As a result, EF always sends Site's CLR value, so an unset int is written as
            // 0. The SQL default of 1 only fills rows inserted without this column.
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("1").ValueGeneratedNever();
            // ID is unique only together with Site and PanelId, which form the composite primary
            // key. For example, area 3 can exist on both panel 1 and panel 2.
            builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.PanelId).HasColumnName("PanelId").HasColumnType("int").HasPrecision(10, 0).IsRequired().ValueGeneratedNever();
            builder.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(50)").HasMaxLength(50).ValueGeneratedNever();
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.HomePage).HasColumnName("HomePage").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.AlarmText).HasColumnName("AlarmText").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            builder.Property(x => x.AlarmMedia).HasColumnName("AlarmMedia").HasColumnType("nvarchar(255)").HasMaxLength(255).ValueGeneratedNever();
            // These integer columns also carry SQL defaults of 0. Because they are
            // ValueGeneratedNever, EF always writes the entity's value, and the defaults matter
            // only for inserts made outside EF.
            builder.Property(x => x.SecLevel).HasColumnName("SecLevel").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.Priority).HasColumnName("Priority").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.Camera).HasColumnName("Camera").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.ExcludeFromAlarm).HasColumnName("ExcludeFromAlarm").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("0").ValueGeneratedNever();
            builder.Property(x => x.NoLoadHomePage).HasColumnName("NoLoadHomePage").HasColumnType("int").HasPrecision(10, 0).IsRequired().HasDefaultValueSql("0").ValueGeneratedNever();
            // When CreateDate still holds default(DateTime), EF omits it on insert and getdate()
            // fills it in. A set value is sent as-is. The same applies to LastChangeDate, which
            // this mapping does not refresh on updates.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().HasDefaultValueSql("getdate()").ValueGeneratedOnAdd();
            builder.Property(x => x.LastChangeDate).HasColumnName("LastChangeDate").HasColumnType("datetime").IsRequired().HasDefaultValueSql("getdate()").ValueGeneratedOnAdd();

            // composite PK
            builder.HasKey(nameof(BoschArea.Site), nameof(BoschArea.ID), nameof(BoschArea.PanelId));
        }
    }
}
