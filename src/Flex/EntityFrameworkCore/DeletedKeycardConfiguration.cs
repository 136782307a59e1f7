/*
 * Maps the DeletedKeycard entity onto the dbo.DeletedKeycards table for Entity Framework Core by
 * setting each property's column name, SQL type, nullability, precision and database default.
 * Configure sets up every column, then declares a composite key of KeycardID and DateDeleted, and
 * then calls CustomizeConfiguration. That last step may widen KeyNumber and HotStamp from
 * numeric(18) to numeric(20), depending on the model passed to the constructor. Because the
 * customization runs after the base mapping, its settings replace the earlier ones for those two
 * properties.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class DeletedKeycardConfiguration
    : IEntityTypeConfiguration<DeletedKeycard>
{
    /// <summary>
    /// Optional model consulted only by CustomizeConfiguration; it stays null when the
    /// parameterless constructor is used, and then the card-number columns keep their 18-digit
    /// mapping.
    /// </summary>
    private readonly DraravanFusionModel _model;

    public DeletedKeycardConfiguration()
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor, then stores the model so that Configure can size
    /// the KeyNumber and HotStamp columns from it.
    /// </summary>
    public DeletedKeycardConfiguration(DraravanFusionModel model) : this()
    {
        _model = model;
    }

    public void Configure(EntityTypeBuilder<DeletedKeycard> builder)
    {
        // Pins both the table name and the dbo schema, so the mapping does not depend on the
        // context's default schema.
        builder.ToTable("DeletedKeycards", "dbo");

        // ValueGeneratedNever means EF Core expects the caller to supply KeycardID rather than
        // reading back a database-generated value; the same holds for DateDeleted, the other half
        // of the key.
        builder.Property(x => x.KeycardID)
            .IsRequired()
            .HasColumnType("int")
            .HasColumnName("KeycardID")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // Together with the composite key below, DateDeleted lets the same KeycardID appear in
        // several rows, one per deletion time.
        builder.Property(x => x.DateDeleted)
            .IsRequired()
            .HasColumnType("smalldatetime")
            .HasColumnName("DateDeleted")
            .ValueGeneratedNever()
            .HasDefaultValueSql("'1/1/2000 12:00:00'");

        builder.Property(x => x.TenantID)
            .IsRequired()
            .HasColumnType("int")
            .HasColumnName("TenantID")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // numeric(18) with precision 18 and scale 0 holds whole numbers of up to 18 digits;
        // CustomizeConfiguration may widen this column.
        builder.Property(x => x.KeyNumber)
            .HasColumnType("numeric(18)")
            .HasColumnName("KeyNumber")
            .ValueGeneratedNever()
            .HasPrecision(18, 0);

        builder.Property(x => x.Site)
            .HasColumnType("int")
            .HasColumnName("Site")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.HotStamp)
            .HasColumnType("numeric(18)")
            .HasColumnName("HotStamp")
            .ValueGeneratedNever()
            .HasPrecision(18, 0);

        builder.Property(x => x.FacilityCode)
            .HasColumnType("int")
            .HasColumnName("FacilityCode")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.IssueCode)
            .HasColumnType("int")
            .HasColumnName("IssueCode")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.PIN)
            .HasColumnType("int")
            .HasColumnName("PIN")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.Cardtype)
            .HasColumnType("int")
            .HasColumnName("Cardtype")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.StartDate)
            .HasColumnType("smalldatetime")
            .HasColumnName("StartDate")
            .ValueGeneratedNever()
            .HasDefaultValueSql("'1/1/2000 12:00:00'");

        builder.Property(x => x.StopDate)
            .HasColumnType("smalldatetime")
            .HasColumnName("StopDate")
            .ValueGeneratedNever()
            .HasDefaultValueSql("'1/1/2000 12:00:00'");

        builder.Property(x => x.UserID)
            .HasColumnType("int")
            .HasColumnName("UserID")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.APBMode)
            .HasColumnType("int")
            .HasColumnName("APBMode")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // ADAMode and DisableUseCount are required bit columns with no default SQL, so every row
        // must carry an explicit value for them.
        builder.Property(x => x.ADAMode)
            .IsRequired()
            .HasColumnType("bit")
            .HasColumnName("ADAMode")
            .ValueGeneratedNever();

        builder.Property(x => x.DisabledReason)
            .HasColumnType("int")
            .HasColumnName("DisabledReason")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // HasMaxLength(255) matches the nvarchar(255) column type, so the length EF Core tracks
        // agrees with the schema.
        builder.Property(x => x.DisabledDescription)
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("DisabledDescription")
            .ValueGeneratedNever();

        builder.Property(x => x.UseCount)
            .HasColumnType("int")
            .HasColumnName("UseCount")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.VacationDate)
            .HasColumnType("smalldatetime")
            .HasColumnName("VacationDate")
            .ValueGeneratedNever()
            .HasDefaultValueSql("'1/1/2000 12:00:00'");

        builder.Property(x => x.UpgradeDate)
            .HasColumnType("smalldatetime")
            .HasColumnName("UpgradeDate")
            .ValueGeneratedNever()
            .HasDefaultValueSql("'1/1/2000 12:00:00'");

        builder.Property(x => x.VacationDuration)
            .HasColumnType("int")
            .HasColumnName("VacationDuration")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.UpgradeDuration)
            .HasColumnType("int")
            .HasColumnName("UpgradeDuration")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // The flag columns from here to DisableAPB are non-null bits whose column definitions
        // carry a database default of 0.
        builder.Property(x => x.Active)
            .IsRequired()
            .HasColumnType("bit")
            .HasColumnName("Active")
            .ValueGeneratedNever()
            .HasDefaultValueSql("0");

        builder.Property(x => x.FreePass)
            .IsRequired()
            .HasColumnType("bit")
            .HasColumnName("FreePass")
            .ValueGeneratedNever()
            .HasDefaultValueSql("0");

        builder.Property(x => x.VIP)
            .IsRequired()
            .HasColumnType("bit")
            .HasColumnName("VIP")
            .ValueGeneratedNever()
            .HasDefaultValueSql("0");

        builder.Property(x => x.DisableAPB)
            .IsRequired()
            .HasColumnType("bit")
            .HasColumnName("DisableAPB")
            .ValueGeneratedNever()
            .HasDefaultValueSql("0");

        builder.Property(x => x.DisableUseCount)
            .IsRequired()
            .HasColumnType("bit")
            .HasColumnName("DisableUseCount")
            .ValueGeneratedNever();

        builder.Property(x => x.AssetGroup)
            .HasColumnType("int")
            .HasColumnName("AssetGroup")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        // TriggerCode and Flags are nullable ints that still carry a default of 0 in their column
        // definitions.
        builder.Property(x => x.TriggerCode)
            .HasColumnType("int")
            .HasColumnName("TriggerCode")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");

        builder.Property(x => x.Flags)
            .HasColumnType("int")
            .HasColumnName("Flags")
            .ValueGeneratedNever()
            .HasPrecision(10, 0)
            .HasDefaultValueSql("0");

        builder.Property(x => x.Token)
            .HasMaxLength(255)
            .HasColumnType("nvarchar(255)")
            .HasColumnName("Token")
            .ValueGeneratedNever();

        // CardNumber allows 512 characters, double the limit of the other text columns.
        builder.Property(x => x.CardNumber)
            .HasMaxLength(512)
            .HasColumnType("nvarchar(512)")
            .HasColumnName("CardNumber")
            .ValueGeneratedNever();

        // The key is declared by property name after all the properties are configured, and it
        // spans both KeycardID and DateDeleted.
        builder.HasKey("KeycardID", "DateDeleted");

        // Must run after the property mappings above, because calling Property again on KeyNumber
        // and HotStamp overrides their earlier column type and precision.
        this.CustomizeConfiguration(builder);
    }

    private void CustomizeConfiguration(EntityTypeBuilder<DeletedKeycard> builder)
    {
        // The cast to object makes the null check a plain reference comparison, bypassing any
        // equality operator the model type might define. 999999999999999999 is the largest
        // 18-digit value, which is what numeric(18) can store. For example, if MaxCardSize returns
        // 1000000000000000000 (19 digits), the branch runs and both columns become numeric(20). A
        // return value of exactly 999999999999999999 leaves them at numeric(18).
        if ((object)_model != null && _model.MaxCardSize() > 999999999999999999ul)
        {
            // numeric(20) holds up to 20 digits, enough for any unsigned 64-bit value, whose
            // maximum, 18446744073709551615, has 20 digits.
            builder.Property(x => x.KeyNumber)
                .HasColumnType("numeric(20)")
                .HasColumnName("KeyNumber")
                .ValueGeneratedNever()
                .HasPrecision(20, 0);

            // HotStamp is widened under the same condition as KeyNumber, so the two columns always
            // share one width.
            builder.Property(x => x.HotStamp)
                .HasColumnType("numeric(20)")
                .HasColumnName("HotStamp")
                .ValueGeneratedNever()
                .HasPrecision(20, 0);
        }
    }
}
