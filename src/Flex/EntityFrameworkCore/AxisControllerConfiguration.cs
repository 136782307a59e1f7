/*
 * Maps the controller entity to the dbo table Axis.Controller, fixing each property's column name
 * and SQL Server type, then keys it on UniqueKey and declares its links to doors, peripherals, a
 * time-schedule set, action rules and card formats. Every property is marked ValueGeneratedNever,
 * so EF Core writes whatever value the entity holds instead of reading one back after insert.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;
public class AxisControllerConfiguration : IEntityTypeConfiguration<AxisController>
{

    public void Configure(EntityTypeBuilder<AxisController> builder)
    {
        builder.ToTable("Axis.Controller", "dbo");

        builder.Property(x => x.UniqueKey)
            .HasColumnName("UniqueKey")
            .HasColumnType("uniqueidentifier")
            .ValueGeneratedNever()
            .IsRequired();

        // Each string column repeats its size in HasMaxLength so EF Core's metadata, which it uses
        // to size command parameters, matches the nvarchar length; change the two together.
        builder.Property(x => x.Token)
            .HasColumnName("Token")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.DeviceUuid)
            .HasColumnName("DeviceUuid")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Name)
            .HasColumnName("Name")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Description)
            .HasColumnName("Description")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Address)
            .HasColumnName("Address")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Username)
            .HasColumnName("Username")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Password)
            .HasColumnName("Password")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.TimeScheduleSet)
            .HasColumnName("TimeScheduleSet")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.HolidaySet)
            .HasColumnName("HolidaySet")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.TimeZone)
            .HasColumnName("TimeZone")
            .HasColumnType("nvarchar(100)")
            .ValueGeneratedNever()
            .HasMaxLength(100);

        builder.Property(x => x.DayLightSavings)
            .HasColumnName("DayLightSavings")
            .HasColumnType("bit")
            .ValueGeneratedNever();

        builder.Property(x => x.TimeSetBy)
            .HasColumnName("TimeSetBy")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.TimeServer)
            .HasColumnName("TimeServer")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.ID)
            .HasColumnName("ID")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // SQL Server datetime stores times in steps of about 1/300 second, so a LastEvent read
        // back can differ slightly from the value written.
        builder.Property(x => x.LastEvent)
            .HasColumnName("LastEvent")
            .HasColumnType("datetime")
            .ValueGeneratedNever();

        builder.Property(x => x.UseFacilityCodes)
            .HasColumnName("UseFacilityCodes")
            .HasColumnType("bit")
            .ValueGeneratedNever();

        builder.Property(x => x.HomePage)
            .HasColumnName("HomePage")
            .HasColumnType("nvarchar(255)")
            .ValueGeneratedNever()
            .HasMaxLength(255);

        // Unlike the other int settings, HostMacro is required, and the database fills in 0 when a
        // row is inserted without it.
        builder.Property(x => x.HostMacro)
            .HasColumnName("HostMacro")
            .HasColumnType("int")
            .HasDefaultValueSql("0")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .IsRequired();

        builder.Property(x => x.PanelType)
            .HasColumnName("PanelType")
            .HasColumnType("int")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.HasKey("UniqueKey");


        // Doors and peripherals are optional dependents, so by EF Core's default a deleted
        // controller leaves tracked dependents with a null Controller instead of deleting them.
        builder.HasMany(x => x.Doors)
            .WithOne(op => op.DoorController)
            .HasForeignKey("Controller")
            .IsRequired(false);

        builder.HasMany(x => x.Peripherals)
            .WithOne(op => op.AxisController)
            .HasForeignKey("Controller")
            .IsRequired(false);

        // The TimeScheduleSet int property mapped above doubles as the foreign key EF Core joins
        // on to load TimeScheduleSetRecord.
        builder.HasOne(x => x.TimeScheduleSetRecord)
            .WithMany(op => op.AxisControllers)
            .HasForeignKey("TimeScheduleSet")
            .IsRequired(false);

        // WithOne() with no argument gives action rules no navigation back to the controller, so
        // only this side can reach the relationship.
        builder.HasMany(x => x.ActionRules)
            .WithOne()
            .HasForeignKey("Controller")
            .IsRequired(false);

        // This mirrors the required Controller relationship configured from the card-format side,
        // so both must agree; because it is required, EF Core by default cascades a controller
        // delete to its card formats.
        builder.HasMany(x => x.CardFormats)
            .WithOne(op => op.AxisController)
            .HasForeignKey("Controller")
            .IsRequired(true);


    }
}
