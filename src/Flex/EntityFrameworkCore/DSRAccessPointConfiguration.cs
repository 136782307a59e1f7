/*
 * Maps the DSRAccessPoint entity onto the dbo table DSR.AccessPoint, fixing each column's name,
 * SQL Server type, length and default, and linking every row to one parent through DSRID. EF Core
 * calls Configure while building the model, and the result decides which columns INSERT and UPDATE
 * statements send and which values are read back. Only ID and UniqueKey are left for the database
 * to generate; every other column is written from the entity.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

#nullable disable
namespace Flex.EntityFrameworkCore;

public class DSRAccessPointConfiguration : IEntityTypeConfiguration<DSRAccessPoint>
{
    public void Configure(EntityTypeBuilder<DSRAccessPoint> builder)
    {
        // The dot belongs to the table name, not a schema separator: the schema is dbo, and the
        // SQL Server provider delimits the name so it is sent as one identifier.
        builder.ToTable("DSR.AccessPoint", "dbo");
        // ValueGeneratedOnAdd leaves ID out of the INSERT so the database supplies it, and EF
        // reads the new value back into the entity.
        builder.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").ValueGeneratedOnAdd().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.DSRID).HasColumnName("DSRID").HasColumnType("int").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.DSRUniqueKey).HasColumnName("DSRUniqueKey").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);
        // Under ValueGeneratedNever EF always sends the entity's value on INSERT, so the SQL
        // default of 0 here and on the other defaulted int columns only fills rows inserted by
        // other means; an EF insert stores whatever the property holds.
        builder.Property(x => x.Status).HasColumnName("Status").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.SerialNumber).HasColumnName("SerialNumber").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.DoorType).HasColumnName("DoorType").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("varchar(60)").ValueGeneratedNever().HasMaxLength(60);
        builder.Property(x => x.Confirmed).HasColumnName("Confirmed").HasColumnType("int").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.SyncStatus).HasColumnName("SyncStatus").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
        builder.Property(x => x.LastSeen).HasColumnName("LastSeen").HasColumnType("datetime").ValueGeneratedNever();
        builder.Property(x => x.LastCommError).HasColumnName("LastCommError").HasColumnType("datetime").ValueGeneratedNever();
        builder.Property(x => x.CryptoAlgorithm).HasColumnName("CryptoAlgorithm").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.SecretKey).HasColumnName("SecretKey").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.KeyLifeSpan).HasColumnName("KeyLifeSpan").HasColumnType("int").ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property(x => x.LockState).HasColumnName("LockState").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.DoorState).HasColumnName("DoorState").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.FirmwareVersion).HasColumnName("FirmwareVersion").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.BatteryStatus).HasColumnName("BatteryStatus").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.BatteryLevel).HasColumnName("BatteryLevel").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.FirmwareTampered).HasColumnName("FirmwareTampered").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.DoorMode).HasColumnName("DoorMode").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.OnLine).HasColumnName("OnLine").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.LockStateMask).HasColumnName("LockStateMask").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.DoorStateMask).HasColumnName("DoorStateMask").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.SyncStatusMask).HasColumnName("SyncStatusMask").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        // As with the int defaults, getdate() does not apply to EF inserts here; CreateDate and
        // LastChange are saved from the property values, and nothing in this mapping changes
        // LastChange on later saves.
        builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").HasDefaultValueSql("getdate()").ValueGeneratedNever().IsRequired();
        builder.Property(x => x.CreateUser).HasColumnName("CreateUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.LastChange).HasColumnName("LastChange").HasColumnType("datetime").HasDefaultValueSql("getdate()").ValueGeneratedNever().IsRequired();
        builder.Property(x => x.LastChangeUser).HasColumnName("LastChangeUser").HasColumnType("varchar(30)").ValueGeneratedNever().HasMaxLength(30);
        builder.Property(x => x.SecurityLevel).HasColumnName("SecurityLevel").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.ExcludeFromAlarmProcessing).HasColumnName("ExcludeFromAlarmProcessing").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.AlternatePriority).HasColumnName("AlternatePriority").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.AlarmText).HasColumnName("AlarmText").HasColumnType("varchar(255)").ValueGeneratedNever().HasMaxLength(255);
        builder.Property(x => x.HostMacroID).HasColumnName("HostMacroID").HasColumnType("int").HasDefaultValueSql("0").ValueGeneratedNever().IsRequired().HasPrecision(10, 0);
        builder.Property(x => x.CoinCellVoltage).HasColumnName("CoinCellVoltage").HasColumnType("varchar(20)").ValueGeneratedNever().HasMaxLength(20);
        builder.Property(x => x.DCVoltage).HasColumnName("DCVoltage").HasColumnType("varchar(20)").ValueGeneratedNever().HasMaxLength(20);
        builder.Property(x => x.ExpectedDrainDate).HasColumnName("ExpectedDrainDate").HasColumnType("datetime").ValueGeneratedNever();
        // Unlike the other defaulted columns, UniqueKey is ValueGeneratedOnAdd: while the property
        // holds its CLR default EF leaves it out of the INSERT so newid() fills it, then reads the
        // generated value back.
        builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").HasDefaultValueSql("newid()").ValueGeneratedOnAdd().IsRequired();
        // HomePage is the only nvarchar column here, so it holds Unicode text while the varchar
        // columns are non-Unicode.
        builder.Property(x => x.HomePage).HasColumnName("HomePage").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        // Single-column key on the generated ID; string property names are checked only when the
        // model is built, so renaming the property fails at runtime rather than at compile time.
        builder.HasKey(new[] {"ID" });

        // Required many-to-one link: each access point belongs to exactly one DSRDSR, which lists
        // it in DSRAccessPoints, through the non-null DSRID column; EF Core's default delete
        // behavior for a required relationship is cascade.
        builder.HasOne(x => x.DSRDSR).WithMany(op => op.DSRAccessPoints).HasForeignKey(new[] { "DSRID" }).IsRequired(true);
    }
}
