/*
 * Maps FlexClient onto dbo.Flex.Clients, keyed by the ApiKey GUID, and configures its
 * relationships. The cannot-invoke rows and the restrictions both hang off ApiKey, while
 * OperatorKey optionally points at an operator record. EF Core calls Configure while it builds the
 * model, so a change here alters the mapping of every query and save.
 */
using Flex.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class FlexClientConfiguration : IEntityTypeConfiguration<FlexClient>
{
    public void Configure(EntityTypeBuilder<FlexClient> builder)
    {
        builder.ToTable("Flex.Clients", "dbo");

        builder.Property(x => x.ApiKey)
            .HasColumnName(@"ApiKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedNever();

        builder.Property(x => x.Name)
            .HasColumnName(@"Name")
            .HasColumnType("nvarchar(50)")
            .ValueGeneratedNever()
            .HasMaxLength(50);

        builder.Property(x => x.Description)
            .HasColumnName(@"Description")
            .HasColumnType("nvarchar(512)")
            .ValueGeneratedNever()
            .HasMaxLength(512);

        builder.Property(x => x.Enabled)
            .HasColumnName(@"Enabled")
            .HasColumnType("bit")
            .ValueGeneratedNever();

        // SystemID is required; precision 10 matches the 10 digits of the largest int, 2147483647.
        builder.Property(x => x.SystemID)
            .HasColumnName(@"SystemID")
            .HasColumnType("int")
            .IsRequired()
            .ValueGeneratedNever()
            .HasPrecision(10, 0);

        builder.Property(x => x.OperatorKey)
            .HasColumnName(@"OperatorKey")
            .HasColumnType("uniqueidentifier")
            .ValueGeneratedNever();

        // Unlike ApiKey, this GUID is generated on add: when the entity holds the default value,
        // EF leaves it out of the insert and reads back the value newid() produced.
        builder.Property(x => x.UniqueKey)
            .HasColumnName(@"UniqueKey")
            .HasColumnType("uniqueidentifier")
            .IsRequired()
            .ValueGeneratedOnAdd()
            .HasDefaultValueSql("newid()");

        // As primary key, ApiKey is also the principal key that the ApiKey and Key foreign keys
        // below refer to.
        builder.HasKey("ApiKey");

        // Relationship for CannotInvoke
        builder.HasMany(x => x.FlexClientsCannotInvokes)
            .WithOne(op => op.FlexClient)
            .HasForeignKey("ApiKey")
            .IsRequired(false);

        // Relationship with DRARAVANOperator
        builder.HasOne(x => x.OperatorRecord)
            .WithMany(op => op.FlexClients)
            .HasForeignKey("OperatorKey")
            .IsRequired(false);

        // No principal key is named, so each restriction's Key column refers to the client's
        // ApiKey; the link is required, and by EF convention required links cascade deletes to the
        // restrictions.
        builder.HasMany(x => x.Restrictions)
            .WithOne().HasForeignKey("Key").IsRequired();
    }
}
