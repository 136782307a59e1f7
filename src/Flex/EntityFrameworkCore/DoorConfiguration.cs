/*
 * Maps the Door entity onto the dbo.Doors table for EF Core, setting each property's column name,
 * SQL type, nullability, size and database default. Rows are identified by the composite key Site,
 * SSP and DoorID. Every relationship below reuses all or part of that key as its foreign key, so a
 * door's controller, input points, readers, output points, MPGDetail and subcontroller are all
 * matched through the same leading values. Only CreateDate and UniqueKey are filled by the
 * database on insert; every other column takes whatever value the entity holds.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// EF applies this class while it builds the model. The class holds no state, so one instance
    /// can configure any number of models.
    /// </summary>
    public class DoorConfiguration : IEntityTypeConfiguration<Door>
    {
        /// <summary>
        /// Each call only records mappings on the builder it is given. Nothing is written to the
        /// database here; the table's shape changes only when migrations or database creation use
        /// the resulting model.
        /// </summary>
        public void Configure(EntityTypeBuilder<Door> builder)
        {
            // The schema is named explicitly, so the generated SQL targets dbo.Doors whatever the
            // connection's default schema is.
            builder.ToTable("Doors", "dbo");
            // Site and SSP are required and default to 0 in the schema. ValueGeneratedNever is set
            // explicitly, so EF always sends the entity's own value on insert. The SQL default
            // therefore only applies to rows inserted without these columns by other means. The
            // same holds for every later column that pairs ValueGeneratedNever with
            // HasDefaultValueSql.
            builder.Property(x => x.Site).HasColumnName("Site").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.SSP).HasColumnName("SSP").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            // DoorID has no default and is never generated, so the caller must assign it before
            // saving. Together with Site and SSP it must be unique, or the insert fails on the
            // primary key.
            builder.Property(x => x.DoorID).HasColumnName("DoorID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.Elevator).HasColumnName("Elevator").HasColumnType("bit").IsRequired().ValueGeneratedNever().HasDefaultValueSql("0");
            // The column type and HasMaxLength both state 20 characters, so schema generation and
            // parameter sizing agree. This mapping does not trim longer strings; SQL Server
            // rejects them when saving.
            builder.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(20)").ValueGeneratedNever().HasMaxLength(20);
            builder.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.DistributionMask).HasColumnName("DistributionMask").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0);
            // Columns without IsRequired are nullable only when their CLR property type allows
            // null. HasPrecision(10,0) matches the ten decimal digits an SQL int can hold.
            builder.Property(x => x.Configuration).HasColumnName("Configuration").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.PairReader).HasColumnName("PairReader").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.StrikeSIO).HasColumnName("StrikeSIO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.StrikeNumber).HasColumnName("StrikeNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.MinStrike).HasColumnName("MinStrike").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.MaxStrike).HasColumnName("MaxStrike").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.StrikeMode).HasColumnName("StrikeMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.ReaderSIO).HasColumnName("ReaderSIO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.ReaderNumber).HasColumnName("ReaderNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.DoorSIO).HasColumnName("DoorSIO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.DoorNumber).HasColumnName("DoorNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.DelayToClose).HasColumnName("DelayToClose").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.REX0SIO).HasColumnName("REX0SIO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.REX0Number).HasColumnName("REX0Number").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.REX1SIO).HasColumnName("REX1SIO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.REX1Number).HasColumnName("REX1Number").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.REX0Timezone).HasColumnName("REX0Timezone").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.REX1Timezone).HasColumnName("REX1Timezone").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.AltRdrSIO).HasColumnName("AltRdrSIO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.AltRdrNumber).HasColumnName("AltRdrNumber").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.AltRdrSpecification).HasColumnName("AltRdrSpecification").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            // A tinyint holds only 0 through 255, which is why the precision is 3 digits rather
            // than 10. Values outside that range cannot be stored in this column.
            builder.Property(x => x.CardDataFormat).HasColumnName("CardDataFormat").HasColumnType("tinyint").ValueGeneratedNever().HasPrecision(3,0).HasDefaultValueSql("0");
            builder.Property(x => x.AntiPassbackMode).HasColumnName("AntiPassbackMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.APBAreaIN).HasColumnName("APBAreaIN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.APBAreaTO).HasColumnName("APBAreaTO").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.Flags).HasColumnName("Flags").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.OfflineMode).HasColumnName("OfflineMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.DefaultMode).HasColumnName("DefaultMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.DefaultLEDMode).HasColumnName("DefaultLEDMode").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.PreAlarm).HasColumnName("PreAlarm").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.APBDelay).HasColumnName("APBDelay").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.ADAStrikeTime).HasColumnName("ADAStrikeTime").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.ADAStrikeHeld).HasColumnName("ADAStrikeHeld").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.HomePage).HasColumnName("HomePage").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.AlarmText).HasColumnName("AlarmText").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.Priority).HasColumnName("Priority").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.Camera).HasColumnName("Camera").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.DoorFlags).HasColumnName("DoorFlags").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.HostMacro).HasColumnName("HostMacro").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.CurrState).HasColumnName("CurrState").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.RightsMask).HasColumnName("RightsMask").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            // NotCommunicating defaults to 1 in the schema. Because the entity's value is always
            // sent, a new Door saved through EF with this property left false is stored as 0.
            builder.Property(x => x.NotCommunicating).HasColumnName("NotCommunicating").HasColumnType("bit").ValueGeneratedNever().HasDefaultValueSql("1");
            builder.Property(x => x.DenyCountFlags).HasColumnName("DenyCountFlags").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.DenyCountTime).HasColumnName("DenyCountTime").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.AlarmMedia).HasColumnName("AlarmMedia").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
            builder.Property(x => x.ThreatManager).HasColumnName("ThreatManager").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            // numeric(18) with scale 0 stores whole numbers of up to 18 digits. The same applies
            // to TSMacroID below.
            builder.Property(x => x.PackedAddress).HasColumnName("PackedAddress").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18,0);
            builder.Property(x => x.DNAUSN).HasColumnName("DNAUSN").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0);
            builder.Property(x => x.TSMacroID).HasColumnName("TSMacroID").HasColumnType("numeric(18)").ValueGeneratedNever().HasPrecision(18,0);
            builder.Property(x => x.ExtFlags).HasColumnName("ExtFlags").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.TSActivateTrigger).HasColumnName("TSActivateTrigger").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.TSDeactivateTrigger).HasColumnName("TSDeactivateTrigger").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.ExtendedMode).HasColumnName("ExtendedMode").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.SerialNumber).HasColumnName("SerialNumber").HasColumnType("nvarchar(35)").ValueGeneratedNever().HasMaxLength(35);
            // CreateDate is ValueGeneratedOnAdd. When the property still holds its type's default
            // at insert, EF leaves the column out, so getdate() fills it from the server clock. EF
            // then reads the stored value back into the entity. A value set beforehand is sent as
            // is.
            builder.Property(x => x.CreateDate).HasColumnName("CreateDate").HasColumnType("datetime").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            builder.Property(x => x.TSFBActivateTrigger).HasColumnName("TSFBActivateTrigger").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.TSFBDeActivateTrigger).HasColumnName("TSFBDeActivateTrigger").HasColumnType("int").ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.Octet1).HasColumnName("Octet1").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.Octet2).HasColumnName("Octet2").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.Octet3).HasColumnName("Octet3").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.Octet4).HasColumnName("Octet4").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            // UniqueKey, like CreateDate, is generated by the database on insert: SQL Server's newid()
            // fills it, and EF reads it back after saving. It is separate from the primary key and
            // takes no part in any relationship here.
            builder.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedOnAdd().HasDefaultValueSql("newid()");
            // ntext stores up to 2^30 − 1 characters, which is exactly the max length given here.
            builder.Property(x => x.Notes).HasColumnName("Notes").HasColumnType("ntext").ValueGeneratedNever().HasMaxLength(1073741823);
            builder.Property(x => x.NDEDoorType).HasColumnName("NDEDoorType").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.PIVModes).HasColumnName("PIVModes").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            // This and several following required columns default to 1 rather than 0 in the
            // schema. As with the other defaults, that value only reaches rows inserted outside
            // this mapping.
            builder.Property(x => x.SecurityAccessCtrlrID).HasColumnName("SecurityAccessCtrlrID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("1");
            builder.Property(x => x.OperatorDsplCtrlrID).HasColumnName("OperatorDsplCtrlrID").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("1");
            builder.Property(x => x.FloorOffset).HasColumnName("FloorOffset").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("0");
            builder.Property(x => x.VerificationLoc).HasColumnName("VerificationLoc").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("1");
            builder.Property(x => x.BoardingFR).HasColumnName("BoardingFR").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("1");
            builder.Property(x => x.BoardingFloor).HasColumnName("BoardingFloor").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("1");
            builder.Property(x => x.CardReaderNumber).HasColumnName("CardReaderNumber").HasColumnType("int").IsRequired().ValueGeneratedNever().HasPrecision(10,0).HasDefaultValueSql("1");
            // SQL Server's real is float(24), a four-byte float, hence precision 24. It keeps
            // about seven significant digits.
            builder.Property(x => x.BattVoltage).HasColumnName("BattVoltage").HasColumnType("real").ValueGeneratedNever().HasPrecision(24);
            builder.Property(x => x.DoorUdf).HasColumnName("DoorUdf").HasColumnType("nvarchar(100)").ValueGeneratedNever().HasMaxLength(100);

            // The key parts are named as strings in the order Site, SSP, DoorID. EF pairs
            // principal and foreign key parts by position, so the foreign keys below depend on
            // this order.
            builder.HasKey("Site", "SSP", "DoorID");

            // A controller is matched by Site and SSP, the first two parts of the door's own key.
            // A door therefore cannot point to a controller with other values without changing its
            // own identity.
            builder.HasOne(x => x.ControllerRecord).WithMany(op => op.Doors).HasForeignKey("Site", "SSP").IsRequired();
            // Input points call the door's SSP column Controller. Their Site, Controller and
            // DoorID are paired by position with Site, SSP and DoorID. For example, door (Site 1,
            // SSP 5, DoorID 3) owns the input points whose values are 1, 5 and 3. Because the
            // relationship is required, each input point must belong to a door.
            builder.HasMany(x => x.InputPoints).WithOne(op => op.Door).HasForeignKey("Site", "Controller", "DoorID").IsRequired();
            // Readers, and output points on the next line, follow the same pattern: each
            // dependent's Controller column carries the door's SSP value.
            builder.HasMany(x => x.Readers).WithOne(op => op.Door).HasForeignKey("Site", "Controller", "DoorID").IsRequired();
            builder.HasMany(x => x.OutputPoints).WithOne(op => op.Door).HasForeignKey("Site", "Controller", "DoorID").IsRequired();
            // Here Door is the dependent: its whole primary key also serves as the foreign key to
            // MPGDetail's principal key Site, Controller, DeviceID. Door (1, 5, 3) therefore needs
            // an MPGDetail with Site 1, Controller 5 and DeviceID 3. Since the foreign key is also
            // the door's primary key, each MPGDetail row can have at most one door.
            builder.HasOne(x => x.MPGDetail).WithOne(op => op.Door).HasPrincipalKey(typeof(MPGDetail),"Site", "Controller", "DeviceID").HasForeignKey(typeof(Door),"Site", "SSP", "DoorID").IsRequired();

            // The subcontroller is found from the door's Site and SSP plus its ReaderSIO value.
            // With Site 1, SSP 5 and ReaderSIO 2, the door links to the subcontroller keyed 1, 5,
            // 2. The link is optional and is absent when a foreign key part is null. Site and SSP
            // belong to the primary key, so only ReaderSIO could be null.
            builder.HasOne(x => x.Subcontroller).WithMany(op => op.Doors).HasForeignKey("Site", "SSP", "ReaderSIO").IsRequired(false);

        }
    }
}
