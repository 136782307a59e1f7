/*
 * Gives report queries a cardholder entity over FlexV2_Composite_Cardholders. A new instance
 * starts with empty photo and credential lists, and ConfigureEntity maps only the three scalar
 * columns and the key, leaving the navigation properties to be configured by other mapping code.
 */
using System;
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace Flex.Reports
{
    /// <summary>
    /// Maps FlexV2_Composite_Cardholders for report reads: the cardholder with its company, type,
    /// photos and credentials (those relationships are set up by Company, CardholderType, Photo and
    /// Credential).
    /// </summary>
    public class Cardholder
    {
        public Cardholder()
        {
            // The lists are created here so a cardholder with no photos or credentials has an
            // empty list instead of null.
            Photos = new List<Photo>();
            Credentials = new List<Credential>();
        }

        public virtual Guid UniqueKey { get; set; }

        public virtual int CompanyId { get; set; }

        public virtual int CardholderTypeId { get; set; }

        public virtual IList<Photo> Photos { get; set; }

        public virtual Company Company { get; set; }

        public virtual IList<Credential> Credentials { get; set; }

        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<Cardholder>(b =>
            {
                b.ToTable("FlexV2_Composite_Cardholders", "dbo");
                // ValueGeneratedNever means EF Core never creates the Guid, so any inserted row
                // must already carry its UniqueKey.
                b.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired().ValueGeneratedNever();
                b.Property(x => x.CompanyId).HasColumnName("CompanyId").HasColumnType("int").IsRequired().ValueGeneratedNever();
                b.Property(x => x.CardholderTypeId).HasColumnName("CardholderTypeId").HasColumnType("int").IsRequired().ValueGeneratedNever();
                // The key is named by string and must match the UniqueKey property exactly.
                b.HasKey("UniqueKey");
            });
        }
    }
}
