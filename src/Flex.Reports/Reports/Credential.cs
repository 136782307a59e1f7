/*
 * Maps a credential row in the dbo.FlexV2_Composite_Credentials table for EF Core on SQL Server
 * and links it to its Cardholder. The properties hold one row each. ConfigureEntity sets every
 * column name, SQL type, nullability and length, and makes the Guid UniqueKey the primary key.
 * RelationshipsMapping adds the required link from CardholderKey to Cardholder.UniqueKey. Both
 * static methods take the model builder and return the same one, so a context can chain them while
 * building its model, with Cardholder mapped in that same model.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.SqlServer.Metadata;

namespace Flex.Reports
{
    /// <summary>
    /// Every member is virtual, so EF Core proxies can override them if the context turns proxies
    /// on. None of the values are generated by the database, so each value a new row needs, the key
    /// included, must be set before saving.
    /// </summary>
    public class Credential
    {
        /// <summary>
        /// Nullable value-type properties map to nullable columns. Non-nullable ones get IsRequired
        /// in ConfigureEntity and become NOT NULL.
        /// </summary>
        public virtual Nullable<DateTime> Activation { get; set; }
        public virtual bool Active { get; set; }
        public virtual bool AdaMode { get; set; }
        public virtual string AgencyCode { get; set; }
        /// <summary>
        /// AlwaysDownload, AutoActivate, AutoDeactivate and IsTimeAttendance are plain int columns
        /// rather than bit, so the mapping accepts any integer, not just 0 or 1.
        /// </summary>
        public virtual int AlwaysDownload { get; set; }
        public virtual Nullable<int> ApbLocation { get; set; }
        public virtual int AssaFacilityCode { get; set; }
        public virtual int AutoActivate { get; set; }
        public virtual int AutoDeactivate { get; set; }
        /// <summary>
        /// RelationshipsMapping reuses this property as the foreign key to Cardholder.UniqueKey. EF
        /// Core keeps it in step with the Cardholder navigation when it fixes up relationships.
        /// </summary>
        public virtual Guid CardholderKey { get; set; }
        /// <summary>
        /// CardNumber and HotStamp are decimals because their numeric(18) columns have scale 0.
        /// They hold whole numbers of up to 18 digits.
        /// </summary>
        public virtual Nullable<decimal> CardNumber { get; set; }
        public virtual Nullable<DateTime> Created { get; set; }
        public virtual int CredentialFormat { get; set; }
        /// <summary>
        /// This varchar(50) text is a separate column from CredentialTypeId. Only CredentialTypeId
        /// takes part in the relationship set up by CredentialType.RelationshipsMapping.
        /// </summary>
        public virtual string CredentialType { get; set; }
        /// <summary>
        /// Foreign key for the required relationship in CredentialType.RelationshipsMapping,
        /// pointing at CredentialType.UniqueId. Credential has no navigation back to that type, so
        /// this number is the only link on this side.
        /// </summary>
        public virtual int CredentialTypeId { get; set; }
        public virtual Nullable<int> DisabledReason { get; set; }
        public virtual bool DontChangeApbLocation { get; set; }
        public virtual bool DontChangeUseCount { get; set; }
        public virtual Nullable<DateTime> Expiration { get; set; }
        public virtual Nullable<int> FacilityCode { get; set; }
        public virtual string GsaCredential { get; set; }
        public virtual Nullable<int> HostBasedMacro { get; set; }
        public virtual Nullable<decimal> HotStamp { get; set; }
        public virtual Nullable<int> IssueCode { get; set; }
        public virtual int IsTimeAttendance { get; set; }
        public virtual Nullable<DateTime> LastAccessDate { get; set; }
        public virtual Nullable<int> LastAccessEvent { get; set; }
        public virtual Nullable<int> Mode { get; set; }
        public virtual bool OneFreeApbPass { get; set; }
        public virtual bool Override { get; set; }
        /// <summary>
        /// Stored as text of up to 20 characters, so any leading zeros are kept as entered.
        /// </summary>
        public virtual string PinCode { get; set; }
        public virtual bool PinExempt { get; set; }
        public virtual string PivCredential { get; set; }
        public virtual Nullable<DateTime> Printed { get; set; }
        public virtual string SystemCode { get; set; }
        public virtual string Token { get; set; }
        public virtual Nullable<int> TriggerCode1 { get; set; }
        public virtual Nullable<int> TriggerCode2 { get; set; }
        public virtual Nullable<int> TriggerCode3 { get; set; }
        public virtual Nullable<int> TriggerCode4 { get; set; }
        public virtual Nullable<int> TriggerCode5 { get; set; }
        public virtual Nullable<int> TriggerCode6 { get; set; }
        public virtual Nullable<int> TriggerCode7 { get; set; }
        public virtual Nullable<int> TriggerCode8 { get; set; }
        /// <summary>
        /// Primary key, set by HasKey in ConfigureEntity. It is never generated, so each new
        /// credential needs a key assigned before it is added and saved.
        /// </summary>
        public virtual Guid UniqueKey { get; set; }
        public virtual Nullable<DateTime> Updated { get; set; }
        public virtual Nullable<int> UseLimit { get; set; }
        public virtual Nullable<DateTime> VacationDate { get; set; }
        public virtual Nullable<int> VacationDuration { get; set; }
        public virtual bool Vip { get; set; }
        /// <summary>
        /// Navigation built from CardholderKey. It stays null until the cardholder is loaded or
        /// assigned.
        /// </summary>
        public virtual Cardholder Cardholder { get; set; }

        /// <summary>
        /// Every property gets ValueGeneratedNever, so EF Core writes whatever value the object
        /// holds on insert and update. It never expects the database to produce a value.
        /// </summary>
        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<Credential>
            (
                b =>
                {
                    // The column names below repeat the property names explicitly, so renaming a
                    // property leaves its column name unchanged.
                    b.ToTable("FlexV2_Composite_Credentials", "dbo");

                    // SQL Server datetime starts in 1753 and stores time to about one
                    // three-hundredth of a second. DateTime values are rounded on save, and
                    // earlier dates cannot be stored.
                    b.Property(x => x.Activation).HasColumnName("Activation").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.AdaMode).HasColumnName("AdaMode").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    // The nvarchar columns store Unicode text, while CredentialType below uses
                    // non-Unicode varchar. Each HasMaxLength repeats the column's declared size so
                    // the model length agrees with the SQL type.
                    b.Property(x => x.AgencyCode).HasColumnName("AgencyCode").HasColumnType("nvarchar(4)").ValueGeneratedNever().HasMaxLength(4);
                    b.Property(x => x.AlwaysDownload).HasColumnName("AlwaysDownload").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.ApbLocation).HasColumnName("ApbLocation").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.AssaFacilityCode).HasColumnName("AssaFacilityCode").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.AutoActivate).HasColumnName("AutoActivate").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.AutoDeactivate).HasColumnName("AutoDeactivate").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.CardholderKey).HasColumnName("CardholderKey").HasColumnType("uniqueidentifier").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.CardNumber).HasColumnName("CardNumber").HasColumnType("numeric(18)").ValueGeneratedNever();
                    b.Property(x => x.Created).HasColumnName("Created").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.CredentialFormat).HasColumnName("CredentialFormat").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.CredentialType).HasColumnName("CredentialType").HasColumnType("varchar(50)").ValueGeneratedNever().HasMaxLength(50);
                    b.Property(x => x.CredentialTypeId).HasColumnName("CredentialTypeId").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.DisabledReason).HasColumnName("DisabledReason").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.DontChangeApbLocation).HasColumnName("DontChangeApbLocation").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.DontChangeUseCount).HasColumnName("DontChangeUseCount").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.Expiration).HasColumnName("Expiration").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.FacilityCode).HasColumnName("FacilityCode").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.GsaCredential).HasColumnName("GsaCredential").HasColumnType("nvarchar(512)").ValueGeneratedNever().HasMaxLength(512);
                    b.Property(x => x.HostBasedMacro).HasColumnName("HostBasedMacro").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.HotStamp).HasColumnName("HotStamp").HasColumnType("numeric(18)").ValueGeneratedNever();
                    b.Property(x => x.IssueCode).HasColumnName("IssueCode").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.IsTimeAttendance).HasColumnName("IsTimeAttendance").HasColumnType("int").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.LastAccessDate).HasColumnName("LastAccessDate").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.LastAccessEvent).HasColumnName("LastAccessEvent").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.Mode).HasColumnName("Mode").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.OneFreeApbPass).HasColumnName("OneFreeApbPass").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.Override).HasColumnName("Override").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.PinCode).HasColumnName("PinCode").HasColumnType("nvarchar(20)").ValueGeneratedNever().HasMaxLength(20);
                    b.Property(x => x.PinExempt).HasColumnName("PinExempt").HasColumnType("bit").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.PivCredential).HasColumnName("PivCredential").HasColumnType("nvarchar(6)").ValueGeneratedNever().HasMaxLength(6);
                    b.Property(x => x.Printed).HasColumnName("Printed").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.SystemCode).HasColumnName("SystemCode").HasColumnType("nvarchar(4)").ValueGeneratedNever().HasMaxLength(4);
                    b.Property(x => x.Token).HasColumnName("Token").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
                    // The eight TriggerCode columns are separate nullable ints. No mapping ties
                    // their values together.
                    b.Property(x => x.TriggerCode1).HasColumnName("TriggerCode1").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode2).HasColumnName("TriggerCode2").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode3).HasColumnName("TriggerCode3").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode4).HasColumnName("TriggerCode4").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode5).HasColumnName("TriggerCode5").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode6).HasColumnName("TriggerCode6").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode7).HasColumnName("TriggerCode7").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.TriggerCode8).HasColumnName("TriggerCode8").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").ValueGeneratedNever().IsRequired();
                    b.Property(x => x.Updated).HasColumnName("Updated").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.UseLimit).HasColumnName("UseLimit").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.VacationDate).HasColumnName("VacationDate").HasColumnType("datetime").ValueGeneratedNever();
                    b.Property(x => x.VacationDuration).HasColumnName("VacationDuration").HasColumnType("int").ValueGeneratedNever();
                    b.Property(x => x.Vip).HasColumnName("Vip").HasColumnType("bit").ValueGeneratedNever().IsRequired();

                    // Key
                    b.HasKey("UniqueKey");
                }
            );
        }

        /// <summary>
        /// Points at Cardholder.Credentials and makes Cardholder.UniqueKey the principal key, which
        /// EF Core treats as an alternate key if it is not already Cardholder's primary key.
        /// Because IsRequired makes the relationship mandatory, EF Core's default delete behaviour
        /// is cascade. Deleting a tracked cardholder therefore also deletes its tracked
        /// credentials.
        /// </summary>
        public static ModelBuilder RelationshipsMapping(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<Credential>
            (
                b =>
                {
                    // Credential
                    b.HasOne(x => x.Cardholder)
                        .WithMany(op => op.Credentials)
                        .IsRequired()
                        .HasPrincipalKey(c => c.UniqueKey)
                            .HasForeignKey("CardholderKey");
                }
            );
        }
    }
}
