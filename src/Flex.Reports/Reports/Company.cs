/*
 * Maps companies to an EF Core entity in two steps. ConfigureEntity binds the address and name
 * columns and the key of FlexV2_Composite_Companies. RelationshipsMapping then joins each company
 * to its cardholders through Cardholder.CompanyId, with navigations on both sides, so a cardholder
 * reaches its company through Company. Each method passes back the ModelBuilder it received, so
 * one builder can be carried through both calls.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Design;
using Flex.Reports;
            
namespace Flex.Reports
{
    public class Company
    {

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder) =>
            modelBuilder.Entity<Company>(b =>
            {
                b.ToTable("FlexV2_Composite_Companies", "dbo");
                // Text columns are nvarchar, so they hold Unicode, and each HasMaxLength repeats
                // the size in the column type. For example, a 101-character Address1 does not fit
                // the nvarchar(100) column.
                b.Property(x => x.Address1)
                    .HasColumnName("Address1")
                    .HasColumnType("nvarchar(100)")
                    .HasMaxLength(100)
                    .ValueGeneratedNever();
                b.Property(x => x.Address2)
                    .HasColumnName("Address2")
                    .HasColumnType("nvarchar(100)")
                    .HasMaxLength(100)
                    .ValueGeneratedNever();
                b.Property(x => x.City)
                    .HasColumnName("City")
                    .HasColumnType("nvarchar(50)")
                    .HasMaxLength(50)
                    .ValueGeneratedNever();
                b.Property(x => x.Country)
                    .HasColumnName("Country")
                    .HasColumnType("nvarchar(50)")
                    .HasMaxLength(50)
                    .ValueGeneratedNever();
                b.Property(x => x.Name)
                    .HasColumnName("Name")
                    .HasColumnType("nvarchar(255)")
                    .HasMaxLength(255)
                    .ValueGeneratedNever();
                b.Property(x => x.State)
                    .HasColumnName("State")
                    .HasColumnType("nvarchar(50)")
                    .HasMaxLength(50)
                    .ValueGeneratedNever();
                // Unlike CardholderType, the key is produced by the database on insert. A new
                // Company is saved with UniqueId left at 0 and takes the generated value after
                // SaveChanges.
                b.Property(x => x.UniqueId)
                    .HasColumnName("UniqueId")
                    .HasColumnType("int")
                    .IsRequired(true)
                    .ValueGeneratedOnAdd();
                b.Property(x => x.Zip)
                    .HasColumnName("Zip")
                    .HasColumnType("nvarchar(20)")
                    .HasMaxLength(20)
                    .ValueGeneratedNever();

                // UniqueId alone is the key, and it is also the principal key that
                // Cardholder.CompanyId is matched against.
                b.HasKey(x => new
                    { x.UniqueId });


            });

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE0060")]
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder) =>
            modelBuilder.Entity<Company>(b =>
            {
                // Here Company is the principal side. Its UniqueId is compared with
                // Cardholder.CompanyId, so a company collects all of its cardholders in
                // Cardholders. The link is optional, as a cardholder without a company has
                // CompanyId 0, which matches no company.
                b
                .HasMany(x => x.Cardholders)
                .WithOne(op => op.Company)
                .IsRequired(false)
                .HasForeignKey(src => src.CompanyId)    
                .HasPrincipalKey(x => x.UniqueId);

            });
        #region Properties                        
        public virtual string Address1 { get; set; } //Address1

        public virtual string Address2 { get; set; } //Address2

        public virtual string City { get; set; } //City

        public virtual string Country { get; set; } //Country

        public virtual string Name { get; set; } //Name

        public virtual string State { get; set; } //State

        public virtual int UniqueId { get; set; } //UniqueId

        public virtual string Zip { get; set; } //Zip

        /// <summary>
        /// No constructor fills this list, so it is null on a new Company until code assigns a list
        /// or EF Core loads the related cardholders. Code that adds cardholders to a fresh instance
        /// must create the list first.
        /// </summary>
        public virtual IList<Cardholder> Cardholders { get; set; }

        #endregion Properties    }
    }
}
