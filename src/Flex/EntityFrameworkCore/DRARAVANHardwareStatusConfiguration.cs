/*
 * Tells EF Core how the DRARAVANHardwareStatus entity maps onto the dbo.DRARAVANHardwareStatus
 * table. Configure gives each property a fixed column name and SQL type, then makes Address the
 * primary key. The class keeps no state, and no column is marked as database-generated, so every
 * value, including the key, must be set by the application before a row is inserted.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Maps the DRARAVANHardwareStatus table, one row per hardware address holding its last reported
    /// door and alarm state.
    /// </summary>
    public class DRARAVANHardwareStatusConfiguration : IEntityTypeConfiguration<DRARAVANHardwareStatus>
    {
        public void Configure(EntityTypeBuilder<DRARAVANHardwareStatus> builder)
        {
            builder.ToTable("DRARAVANHardwareStatus", "dbo");

            // The key column. Because of ValueGeneratedNever, the caller supplies the address, and
            // a second row with the same address breaks the key. A precision of 19 matches the
            // digit count of long.MaxValue (9,223,372,036,854,775,807).
            builder.Property(x => x.Address)
                .HasColumnName("Address")
                .HasColumnType("bigint")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(19,0);

            // The bit columns are not marked IsRequired, so EF Core's nullability comes from the
            // CLR property type, as it does for the other non-key columns.
            builder.Property(x => x.Online)
                .HasColumnName("Online")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.Masked)
                .HasColumnName("Masked")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            // A precision of 10 matches the digit count of int.MaxValue (2,147,483,647). The same
            // holds for every int column in this mapping.
            builder.Property(x => x.LastTranCode)
                .HasColumnName("LastTranCode")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.DoorMode)
                .HasColumnName("DoorMode")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.Alarm)
                .HasColumnName("Alarm")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.ForcedOpen)
                .HasColumnName("ForcedOpen")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.HeldOpen)
                .HasColumnName("HeldOpen")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.ForcedMasked)
                .HasColumnName("ForcedMasked")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.HeldMasked)
                .HasColumnName("HeldMasked")
                .HasColumnType("bit")
                .ValueGeneratedNever();

            builder.Property(x => x.AlarmState)
                .HasColumnName("AlarmState")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            builder.Property(x => x.Fault)
                .HasColumnName("Fault")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10,0);

            // SQL Server datetime stores times in steps of about 3.33 ms and cannot hold dates
            // before 1753, so a DateTime saved here can come back slightly rounded.
            builder.Property(x => x.LastUpdate)
                .HasColumnName("LastUpdate")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            // The anonymous type has a single member, so the result is a one-column key on
            // Address.
            builder.HasKey(x => new { x.Address });
        }
    }
}
