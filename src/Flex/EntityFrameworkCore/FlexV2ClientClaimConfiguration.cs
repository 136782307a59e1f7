/*
 * Maps the client-claim entity onto a table for Entity Framework Core, fixing each column's name,
 * SQL type, length and required flag, and tying every claim to its owning client.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2ClientClaimConfiguration : IEntityTypeConfiguration<FlexV2ClientClaim>
    {
        public void Configure(EntityTypeBuilder<FlexV2ClientClaim> builder)
        {
            // The dot is part of a single table name inside schema dbo; it does not select a
            // schema named FlexV2.
            builder.ToTable("FlexV2.ClientClaims", "dbo");

            // Id is generated on insert, so new claims leave it unset.
            builder
                .Property(x => x.Id)
                .HasColumnName("Id")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasPrecision(10, 0);

            // HasMaxLength(250) matches the nvarchar(250) column type, so the model and the schema
            // agree.
            builder
                .Property(x => x.Type)
                .HasColumnName("Type")
                .HasColumnType("nvarchar(250)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(250);

            builder
                .Property(x => x.Value)
                .HasColumnName("Value")
                .HasColumnType("nvarchar(250)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(250);

            builder
                .Property(x => x.ClientId)
                .HasColumnName("ClientId")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.HasKey(x => new { x.Id });

            // ClientId is required, and deleting a client cascades to delete its claims.
            builder.HasOne(x => x.FlexV2Client)
                .WithMany(op => op.FlexV2ClientClaims)
                .HasForeignKey(x => new { x.ClientId })
                .OnDelete(DeleteBehavior.Cascade)
                .IsRequired();
        }
    }
}
