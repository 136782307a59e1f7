/*
 * Maps the EngageDoorCredential entity onto the dbo table whose single name is
 * Engage.DoorCredentials, with one row per DeviceRef and KeycardId pair. Configure first sets up
 * every column and the key, then calls CustomizeConfiguration, which may redefine KeyNumber. That
 * order matters, because the later call replaces the column type set earlier. The optional model
 * given to the constructor is the only input that can change the mapping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class EngageDoorCredentialConfiguration : IEntityTypeConfiguration<EngageDoorCredential>
{
    public void Configure(EntityTypeBuilder<EngageDoorCredential> builder)
    {
        builder.ToTable("Engage.DoorCredentials", schema: "dbo");

        builder.Property(x => x.DeviceRef)
            .HasColumnType("varchar(37)")
            .HasColumnName("DeviceRef")
            .IsRequired()
            .ValueGeneratedNever()
            .HasMaxLength(37);

        builder.Property(x => x.KeycardId)
            .HasColumnType("int")
            .HasColumnName("KeycardId")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.LastDownload)
            .HasColumnType("datetime")
            .HasColumnName("LastDownload")
            .ValueGeneratedNever();

        builder.Property(x => x.KeyNumber)
            .HasColumnType("numeric(18)")
            .HasColumnName("KeyNumber")
            .ValueGeneratedNever()
            .HasPrecision(18, 0);

        builder.Property(x => x.FacilityCode)
            .HasColumnType("int")
            .HasColumnName("FacilityCode")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.CredentialFormat)
            .HasColumnType("int")
            .HasColumnName("CredentialFormat")
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.Status)
            .HasColumnType("char(1)")
            .HasColumnName("Status")
            .ValueGeneratedNever()
            .HasMaxLength(1);

        // The composite key is never generated, so callers must set both DeviceRef and KeycardId
        // before inserting.
        builder.HasKey("DeviceRef", "KeycardId");
        CustomizeConfiguration(builder);
    }

    private void CustomizeConfiguration(EntityTypeBuilder<EngageDoorCredential> builder)
    {
        // KeyNumber is widened from numeric(18) to numeric(20) only when the model's MaxCardSize
        // is above the largest 18-digit value. For example, a maximum of 10^18 has 19 digits and
        // gets the wider column. With no model, the lifted comparison on null is false, so the
        // 18-digit mapping stays.
        if (_model?.MaxCardSize() > 999999999999999999ul)
            builder.Property(x => x.KeyNumber).HasColumnType("numeric(20)").HasColumnName("KeyNumber").ValueGeneratedNever().HasPrecision(20, 0);
    }

    public EngageDoorCredentialConfiguration()  {}

    public EngageDoorCredentialConfiguration(DraravanFusionModel model) : this()
    {
        _model = model;
    }

    private readonly DraravanFusionModel? _model;
}
