/*
 * Maps the Personnel entity onto the dbo.Personnel table by implementing IEntityTypeConfiguration,
 * so EF Core applies it when it builds the model, typically through ApplyConfiguration or
 * ApplyConfigurationsFromAssembly. Each property is pinned to an explicit column name and SQL
 * type, and the fluent chains decide which values the database generates and which the application
 * must supply. After the columns, the method sets UserID as the primary key and wires
 * relationships to keycards, company information, photos, user groups, transactions, alarms and a
 * one-to-one card record. The model is read once and cached, so any change here also changes the
 * migrations generated from it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents the configuration for the Personnel entity in Entity Framework.
    /// </summary>
    public class PersonnelConfiguration : IEntityTypeConfiguration<Personnel>
    {
        /// <summary>
        /// Configures the Personnel entity type.
        /// </summary>
        /// <param name="builder">The EntityTypeBuilder for Personnel.</param>
        public void Configure(EntityTypeBuilder<Personnel> builder)
        {
            // Sets an explicit schema so the mapping does not depend on the connection's default
            // schema; the table name is given literally rather than taken from the DbSet property
            // name.
            builder.ToTable("Personnel", "dbo");

            // ValueGeneratedOnAdd on an int key tells EF the database assigns UserID on insert. EF
            // leaves the column out of the INSERT and reads the new value back into the entity
            // during SaveChanges, so the key is only meaningful after the save succeeds.
            builder.Property(x => x.UserID)
                .HasColumnName("UserID")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasPrecision(10, 0);

            // ValueGeneratedNever means whatever TenantID the entity holds is written as-is;
            // nothing here fills it in, so callers must set it before saving.
            builder.Property(x => x.TenantID)
                .HasColumnName("TenantID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // For the string columns, HasMaxLength matches the nvarchar size in HasColumnType. EF
            // uses the length in model metadata and migrations, and the column type controls the
            // DDL, so the two should be changed together.
            builder.Property(x => x.LastName)
                .HasColumnName("LastName")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.FirstName)
                .HasColumnName("FirstName")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            // Company doubles as the foreign key for CompanyInformation further down.
            // HasDefaultValueSql("0") lets EF skip the column on insert when the entity holds the
            // CLR default, so the server's 0 is stored instead.
            builder.Property(x => x.Company)
                .HasColumnName("Company")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");

            builder.Property(x => x.Address1)
                .HasColumnName("Address1")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.Address2)
                .HasColumnName("Address2")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.City)
                .HasColumnName("City")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.State)
                .HasColumnName("State")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.ZIP)
                .HasColumnName("ZIP")
                .HasColumnType("nvarchar(20)")
                .ValueGeneratedNever()
                .HasMaxLength(20);

            builder.Property(x => x.Department)
                .HasColumnName("Department")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.HomePhone)
                .HasColumnName("HomePhone")
                .HasColumnType("nvarchar(20)")
                .ValueGeneratedNever()
                .HasMaxLength(20);

            builder.Property(x => x.WorkPhone)
                .HasColumnName("WorkPhone")
                .HasColumnType("nvarchar(40)")
                .ValueGeneratedNever()
                .HasMaxLength(40);

            builder.Property(x => x.Location)
                .HasColumnName("Location")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.EMailAddress)
                .HasColumnName("EMailAddress")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.Title)
                .HasColumnName("Title")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.Site)
                .HasColumnName("Site")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            builder.Property(x => x.Country)
                .HasColumnName("Country")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            // The ntext type is fixed by HasColumnType; the large max length keeps EF's metadata
            // consistent with that unbounded text column instead of treating it as a short
            // nvarchar.
            builder.Property(x => x.Other)
                .HasColumnName("Other")
                .HasColumnType("ntext")
                .ValueGeneratedNever()
                .HasMaxLength(1073741823);

            // Like Company and EmpID, Flags relies on a server default of 0 when the entity leaves
            // it at the CLR default. A value explicitly set to 0 gives the same stored result
            // either way.
            builder.Property(x => x.Flags)
                .HasColumnName("Flags")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");

            builder.Property(x => x.DLNumber)
                .HasColumnName("DLNumber")
                .HasColumnType("nvarchar(25)")
                .ValueGeneratedNever()
                .HasMaxLength(25);

            builder.Property(x => x.SSN)
                .HasColumnName("SSN")
                .HasColumnType("nvarchar(15)")
                .ValueGeneratedNever()
                .HasMaxLength(15);

            builder.Property(x => x.EmpID)
                .HasColumnName("EmpID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");

            // The default is a SQL string literal, so the SQL Server date conversion settings in
            // effect decide how it is parsed. EF uses it only when the entity's DOH is still the
            // CLR default for its type.
            builder.Property(x => x.DOH)
                .HasColumnName("DOH")
                .HasColumnType("datetime")
                .ValueGeneratedNever()
                .HasDefaultValueSql("'1/1/2000 12:00:00'");

            builder.Property(x => x.DRARAVANText1)
                .HasColumnName("DRARAVANText1")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText2)
                .HasColumnName("DRARAVANText2")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText3)
                .HasColumnName("DRARAVANText3")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANVal1)
                .HasColumnName("DRARAVANVal1")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");

            // Unlike DRARAVANVal1 and DRARAVANVal3, this has no server default, so inserts always send the
            // entity's value.
            builder.Property(x => x.DRARAVANVal2)
                .HasColumnName("DRARAVANVal2")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.DRARAVANVal3)
                .HasColumnName("DRARAVANVal3")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");

            builder.Property(x => x.MiddleName)
                .HasColumnName("MiddleName")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            // Unlike most columns here, PersonnelType is marked required, so the column is NOT
            // NULL; together with the 0 default, rows inserted without a value still satisfy the
            // constraint.
            builder.Property(x => x.PersonnelType)
                .HasColumnName("PersonnelType")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");

            builder.Property(x => x.DRARAVANText4)
                .HasColumnName("DRARAVANText4")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText5)
                .HasColumnName("DRARAVANText5")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText6)
                .HasColumnName("DRARAVANText6")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText7)
                .HasColumnName("DRARAVANText7")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText8)
                .HasColumnName("DRARAVANText8")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            // DNAUSN, BadgeTemplateID, AssignedVisitor, Sponsor and Gender are plain ints with no
            // default or generation rule, so inserts always send the entity's value.
            builder.Property(x => x.DNAUSN)
                .HasColumnName("DNAUSN")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.BadgeTemplateID)
                .HasColumnName("BadgeTemplateID")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.AssignedVisitor)
                .HasColumnName("AssignedVisitor")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.DRARAVANText9)
                .HasColumnName("DRARAVANText9")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText10)
                .HasColumnName("DRARAVANText10")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText11)
                .HasColumnName("DRARAVANText11")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText12)
                .HasColumnName("DRARAVANText12")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText13)
                .HasColumnName("DRARAVANText13")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText14)
                .HasColumnName("DRARAVANText14")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText15)
                .HasColumnName("DRARAVANText15")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.DRARAVANText16)
                .HasColumnName("DRARAVANText16")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            // CreateDate and LastChangeDate get no default and no generation rule here. Their
            // values come only from what the application assigns before SaveChanges.
            builder.Property(x => x.CreateDate)
                .HasColumnName("CreateDate")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.LastChangeDate)
                .HasColumnName("LastChangeDate")
                .HasColumnType("datetime")
                .ValueGeneratedNever();

            builder.Property(x => x.LastBadgeTemplate)
                .HasColumnName("LastBadgeTemplate")
                .HasColumnType("nvarchar(50)")
                .ValueGeneratedNever()
                .HasMaxLength(50);

            builder.Property(x => x.Sponsor)
                .HasColumnName("Sponsor")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            builder.Property(x => x.Token)
                .HasColumnName("Token")
                .HasColumnType("nvarchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);

            builder.Property(x => x.ReasonForVisit)
                .HasColumnName("ReasonForVisit")
                .HasColumnType("nvarchar(512)")
                .ValueGeneratedNever()
                .HasMaxLength(512);

            builder.Property(x => x.Gender)
                .HasColumnName("Gender")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);

            // UniqueKey combines a newid() server default with ValueGeneratedOnAdd. When the
            // entity holds Guid.Empty, EF omits it from the INSERT and reads the generated value
            // back. A non-empty Guid set by the caller is sent instead.
            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasDefaultValueSql("newid()");

            builder.Property(x => x.LastOperator)
                .HasColumnName("LastOperator")
                .HasColumnType("nvarchar(100)")
                .ValueGeneratedNever()
                .HasMaxLength(100);

            // The string-array overload names the key by property name. With a single entry,
            // UserID alone is the primary key, which the relationships below use as their
            // principal key.
            builder.HasKey(new string[]
            {
                "UserID",
            });

            // Keycards point back to Personnel through their own UserID. IsRequired(false) makes
            // that foreign key optional, so a keycard can exist without a person, and EF's default
            // delete behaviour for optional relationships clears the link rather than cascading.
            builder.HasMany(x => x.Keycards)
                .WithOne(op => op.Personnel)
                .HasForeignKey(new string[] { "UserID" })
                .IsRequired(false);

            // Here Personnel is the dependent side: its Company column is the foreign key to
            // CompanyInformation, and Personnels is the inverse collection. Because the
            // relationship is optional, a Company value with no matching principal is only
            // representable if the database allows it.
            builder.HasOne(x => x.CompanyInformation)
                .WithMany(op => op.Personnels)
                .HasForeignKey(new string[] { "Company" })
                .IsRequired(false);

            // Photos and UserGroups are required dependents, so each must reference an existing
            // Personnel. By EF convention a required relationship cascades deletes, so removing a
            // Personnel also removes its photos and group memberships.
            builder.HasMany(x => x.Photos)
                .WithOne(op => op.Personnel)
                .HasForeignKey(new string[] { "UserID" })
                .IsRequired(true);

            builder.HasMany(x => x.UserGroups)
                .WithOne(op => op.Personnel)
                .HasForeignKey(new string[] { "UserID" })
                .IsRequired(true);

            // Transactions and Alarms use an optional UserID foreign key, so these records can
            // outlive the Personnel row they point to.
            builder.HasMany(x => x.Transactions)
                .WithOne(op => op.Personnel)
                .HasForeignKey(new string[] { "UserID" })
                .IsRequired(false);

            builder.HasMany(x => x.Alarms)
                .WithOne(op => op.Personnel)
                .HasForeignKey(new string[] { "UserID" })
                .IsRequired(false);

            // In a one-to-one, EF cannot infer which side holds the foreign key, so
            // typeof(SchindlerCard) marks SchindlerCard as the dependent carrying the UserId
            // property. Personnel stays the principal and has no column for this link.
            builder.HasOne(x => x.SchindlerCard)
                .WithOne(op => op.Personnel)
                .HasForeignKey(typeof(SchindlerCard), new string[] { "UserId" })
                .IsRequired(false);
        }
    }
}
