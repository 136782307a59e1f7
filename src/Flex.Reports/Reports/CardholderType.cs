/*
 * Maps cardholder types to an EF Core entity. ConfigureEntity binds Description and the integer
 * key to table columns, and RelationshipsMapping links each type to its cardholders. Both methods
 * return the ModelBuilder they were given, so the calls can be chained.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Design;
using Flex.Reports;
            
namespace Flex.Reports
{
    public class CardholderType
    {

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder) =>
            modelBuilder.Entity<CardholderType>(b =>
            {
                b.ToTable("FlexV2_Composite_CardholderTypes", "dbo");
                b.Property(x => x.Description)
                    .HasColumnName("Description")
                    .HasColumnType("varchar(1000)")
                    .HasMaxLength(1000)
                    .ValueGeneratedNever();
                // UniqueId is never generated, so the caller must set a distinct value before
                // insert. It is also the only key column.
                b.Property(x => x.UniqueId)
                    .HasColumnName("UniqueId")
                    .HasColumnType("int")
                    .ValueGeneratedNever()
                    .IsRequired(true);
                b.HasKey(x => new
                    { x.UniqueId });
            });

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder) =>
            modelBuilder.Entity<CardholderType>(b =>
            {
                // Cardholders point back through CardholderTypeId with no navigation of their own.
                // The link is required, so each cardholder must name an existing type.
                b
                .HasMany(x => x.Cardholders)
                .WithOne()            
                .HasForeignKey(src => src.CardholderTypeId)
                .HasPrincipalKey(x => x.UniqueId)
                .IsRequired(true);

            });

        public CardholderType()
        {
                // Starting with an empty list keeps the navigation non-null on a new instance
                // before any cardholders are added or loaded.
                Cardholders = new List<Cardholder>();
        }
        #region Properties                        
        public virtual string Description { get; set; }

        public virtual int UniqueId { get; set; }

        public virtual IList<Cardholder> Cardholders { get; set; }


        #endregion Properties    }
    }
}
