/*
 * Maps credential types in dbo.FlexV2_Composite_CredentialTypes and links each type to the
 * credentials that carry its id in Credential.CredentialTypeId. ConfigureEntity sets the columns
 * and the UniqueId key. RelationshipsMapping adds a required one-to-many link that is navigable
 * only from the type's side.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.SqlServer.Metadata;

namespace Flex.Reports
{
    public class CredentialType
    {
        /// <summary>
        /// Starts Credentials as an empty list so code can add to a new type without a null check.
        /// EF Core adds related rows to it when they are loaded.
        /// </summary>
        public CredentialType()
        {
            Credentials = new List<Credential>();
        }

        public virtual string Description { get; set; }
        public virtual int SystemType { get; set; }
        public virtual int UniqueId { get; set; }
        public virtual IList<Credential> Credentials { get; set; }

        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<CredentialType>
            (
                b =>
                {
                    b.ToTable("FlexV2_Composite_CredentialTypes", "dbo");

                    b.Property(x => x.Description).HasColumnName("Description").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
                    b.Property(x => x.SystemType).HasColumnName("SystemType").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    // The column is smallint while the property is int. A short converter maps between
                    // them, so ids above 32767 cannot be stored. ValueGeneratedOnAdd leaves the
                    // key for the database to assign.
                    b.Property(x => x.UniqueId).HasColumnName("UniqueId").HasColumnType("smallint").HasConversion<short>().ValueGeneratedOnAdd().IsRequired();

                    // Key
                    b.HasKey("UniqueId");
                }
            );
        }

        /// <summary>
        /// WithOne with a null name gives Credential no navigation to its type. The link is reached
        /// only through this Credentials list or the CredentialTypeId value, and IsRequired keeps
        /// that foreign key mandatory.
        /// </summary>
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<CredentialType>
            (
                b =>
                {
                    // Credentials
                    b.HasMany(x => x.Credentials)
                        .WithOne((string)null)
                        .IsRequired()
                        .HasPrincipalKey(c => c.UniqueId)
                            .HasForeignKey("CredentialTypeId");
                }
            );
        }
    }
}
