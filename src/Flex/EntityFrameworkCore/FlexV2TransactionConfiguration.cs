/*
 * Maps the FlexV2Transaction entity onto the dbo.FlexV2_Transactions table for Entity Framework
 * Core, fixing each property's column name and SQL Server type. EF Core calls Configure once while
 * it builds the model, and the class keeps no state between calls. Every column is marked
 * ValueGeneratedNever, so all values, including the key TransID, are written from the entity as
 * set and nothing is read back after an insert. Only some columns are marked IsRequired, and the
 * key is TransID alone.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2TransactionConfiguration : IEntityTypeConfiguration<FlexV2Transaction>
    {
        public void Configure(EntityTypeBuilder<FlexV2Transaction> builder)
        {
            // The schema is given explicitly, so the mapping targets dbo even if the context sets
            // another default schema.
            builder.ToTable("FlexV2_Transactions", "dbo");

            // TransID is the primary key and the database never generates it, so callers must
            // assign a unique value before SaveChanges. Two tracked entities with the same TransID
            // make EF throw, and a clash with an existing row fails in the database.
            builder.Property(x => x.TransID)
                .HasColumnName("TransID")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // Without IsRequired, a column's nullability follows the CLR type, so SSPTransIndex
            // and the other unmarked columns stay nullable only if their property types allow
            // null.
            builder.Property(x => x.SSPTransIndex)
                .HasColumnName("SSPTransIndex")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // SQL Server datetime rounds to steps of about 3 ms and cannot hold DateTime.MinValue,
            // so values read back from this column, PanelTime and DateAdded may differ slightly
            // from those written.
            builder.Property(x => x.EventDateTime)
                .HasColumnName("EventDateTime")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.Site)
                .HasColumnName("Site")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.Controller)
                .HasColumnName("Controller")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.Subcontroller)
                .HasColumnName("Subcontroller")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // The property name drops the underscore of the column RDR_PTNumber, so raw SQL
            // against this table must use the column name.
            builder.Property(x => x.RDRPTNumber)
                .HasColumnName("RDR_PTNumber")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.PointType)
                .HasColumnName("PointType")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // Source is a smallint column, so it holds only values from -32768 to 32767, unlike
            // the int columns around it.
            builder.Property(x => x.Source)
                .HasColumnName("Source")
                .HasColumnType("smallint")
                .ValueGeneratedNever()
                .HasPrecision(5, 0);

            builder.Property(x => x.SourceNumber)
                .HasColumnName("SourceNumber")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.TransType)
                .HasColumnName("TransType")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.EventTypeIndex)
                .HasColumnName("EventTypeIndex")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.TenantID)
                .HasColumnName("TenantID")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.AntipassbackZone)
                .HasColumnName("AntipassbackZone")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.DistributionMask)
                .HasColumnName("DistributionMask")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // numeric(18) with precision 18 and scale 0 holds whole numbers of up to 18 digits;
            // PackedAddress below uses the same type.
            builder.Property(x => x.KeyNumber)
                .HasColumnName("KeyNumber")
                .HasColumnType("numeric(18)")
                .ValueGeneratedNever()
                .HasPrecision(18, 0);

            builder.Property(x => x.ElevatorID)
                .HasColumnName("ElevatorID")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // HasMaxLength matches the nvarchar(255) size; EF Core neither trims nor checks the
            // length itself, so longer strings are rejected by SQL Server when saved. FirstName,
            // TransactionData and HardwareDescription follow the same rule.
            builder.Property(x => x.LastName)
                .HasColumnName("LastName")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.FirstName)
                .HasColumnName("FirstName")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.TransactionData)
                .HasColumnName("TransactionData")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.CameraID)
                .HasColumnName("CameraID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // Display maps to bit and is required, so it is stored as 0 or 1 and never as NULL.
            builder.Property(x => x.Display)
                .HasColumnName("Display")
                .HasColumnType("bit")
                .IsRequired()
                .ValueGeneratedNever();

            builder.Property(x => x.CardFlags)
                .HasColumnName("CardFlags")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.HardwareDescription)
                .HasColumnName("HardwareDescription")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.FacilityCode)
                .HasColumnName("FacilityCode")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.PanelTime)
                .HasColumnName("PanelTime")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.PackedAddress)
                .HasColumnName("PackedAddress")
                .HasColumnType("numeric(18)")
                .ValueGeneratedNever()
                .HasPrecision(18, 0);

            builder.Property(x => x.DNAUSN)
                .HasColumnName("DNAUSN")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.AlarmID)
                .HasColumnName("AlarmID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // char(20) is fixed width: SQL Server pads shorter values with trailing spaces, so
            // strings read back from HdwAddr can be longer than those written and may need
            // trimming before comparison in C#.
            builder.Property(x => x.HdwAddr)
                .HasColumnName("HdwAddr")
                .HasColumnType("char(20)")
                .ValueGeneratedNever()
                .HasMaxLength(20);

            builder.Property(x => x.UserID)
                .HasColumnName("UserID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.DateAdded)
                .HasColumnName("DateAdded")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.SrcSystem)
                .HasColumnName("SrcSystem")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // LargeCard and HdwKey below allow up to 40 characters, with the same database-side
            // length check as the 255-character columns.
            builder.Property(x => x.LargeCard)
                .HasColumnName("LargeCard")
                .HasColumnType("nvarchar(40)")
                .ValueGeneratedNever()
                .HasMaxLength(40);

            builder.Property(x => x.HdwKey)
                .HasColumnName("HdwKey")
                .HasColumnType("nvarchar(40)")
                .ValueGeneratedNever()
                .HasMaxLength(40);

            // uniqueidentifier maps to a Guid; no newid() default is configured here or for
            // PersonnelKey, so the value comes only from the entity.
            builder.Property(x => x.HdwUniqueKey)
                .HasColumnName("HdwUniqueKey")
                .HasColumnType("uniqueidentifier")
                .ValueGeneratedNever();

            builder.Property(x => x.Type)
                .HasColumnName("Type")
                .HasColumnType("nvarchar(50)")
                .ValueGeneratedNever()
                .HasMaxLength(50);

            builder.Property(x => x.PersonnelKey)
                .HasColumnName("PersonnelKey")
                .HasColumnType("uniqueidentifier")
                .ValueGeneratedNever();

            // The key is TransID alone; EF uses it for change tracking and Find, so changing the
            // key members changes how every entity is identified.
            builder.HasKey(x => new {
                x.TransID
            });
        }
    }
}
