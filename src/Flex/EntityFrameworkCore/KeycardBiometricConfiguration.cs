/*
 * Maps the keycard biometric entity onto a fixed table in the dbo schema, pinning each column's
 * SQL type and name and a two-part key. EF Core runs Configure while it builds the model, once
 * this configuration is applied; no relationship is declared here.
 */
using System;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class KeycardBiometricConfiguration : IEntityTypeConfiguration<KeycardBiometric>
    {
        public void Configure(EntityTypeBuilder<KeycardBiometric> builder)
        {
            builder.ToTable("Keycard_Biometric", "dbo");
            builder.Property(x => x.KeyCardID).IsRequired(true).HasColumnType("int").HasColumnName("KeyCardID").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.BIOType).IsRequired(true).HasColumnType("int").HasColumnName("BIOType").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.Flags).IsRequired(true).HasColumnType("int").HasColumnName("Flags").ValueGeneratedNever().HasPrecision(10, 0);
            builder.Property(x => x.MinScore).IsRequired(true).HasColumnType("int").HasColumnName("MinScore").ValueGeneratedNever().HasPrecision(10, 0).HasDefaultValueSql("0");
            builder.Property(x => x.TemplateSize).IsRequired(true).HasColumnType("int").HasColumnName("TemplateSize").ValueGeneratedNever().HasPrecision(10, 0);
            // No IsRequired call, so the column is nullable, and its varbinary(2048) type means a
            // template longer than 2048 bytes does not fit.
            builder.Property(x => x.Template).HasMaxLength(2048).HasColumnType("varbinary(2048)").HasColumnName("Template").ValueGeneratedNever();
            builder.Property(x => x.DateAdded).IsRequired(true).HasColumnType("datetime").HasColumnName("DateAdded").ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");
            // This is generated on add only: an insert with the property still at its CLR default
            // lets getdate() fill it, but later updates send whatever the entity holds.
            builder.Property(x => x.DateUpdated).IsRequired(true).HasColumnType("datetime").HasColumnName("DateUpdated").ValueGeneratedOnAdd().HasDefaultValueSql("getdate()");

            builder.HasKey(new string[]{"KeyCardID", "BIOType"});
        }
    }
}
