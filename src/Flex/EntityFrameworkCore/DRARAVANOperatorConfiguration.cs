/*
 * Configures how the operator entity maps to a SQL Server table: each column's name, exact store
 * type, length or precision, whether it is required, and any database default, followed by the
 * primary key and the links to the profile and to the operator's dependent rows. Configure runs
 * while EF Core builds the model and only records metadata, touching no data. The profile link is
 * also mapped from the profile side in the profile configuration, and both sides must agree on the
 * foreign key and on whether it is required.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Maps operators to dbo.DRARAVANOperators. Every dependent table links back through UniqueKey, so
    /// the key type and default have to stay in line with those foreign key columns.
    /// </summary>
    public class DRARAVANOperatorConfiguration : IEntityTypeConfiguration<DRARAVANOperator>
    {
        /// <summary>
        /// Each Property call pins one column's name and SQL type. Because HasColumnType is set, EF
        /// Core uses that string for the column instead of inferring a type from the CLR property,
        /// so editing it changes the schema a migration produces.
        /// </summary>
        public void Configure(EntityTypeBuilder<DRARAVANOperator> builder)
        {
            // The table and schema are named explicitly, so renaming the entity or its DbSet does
            // not move the table.
            builder.ToTable("DRARAVANOperators", "dbo");
            // The database fills the key with newid() when an insert does not supply one.
            // ValueGeneratedOnAdd tells EF Core that the value appears on insert and is read back,
            // which gives dependent rows the stored key to point at.
            builder.Property(x => x.UniqueKey)
                .HasColumnName("UniqueKey")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .ValueGeneratedOnAdd()
                .HasDefaultValueSql("newid()");
            // Required and capped at 250 characters. Because varchar stores non-Unicode text,
            // characters outside the column's code page may not round-trip.
            builder.Property(x => x.OperatorUserName)
                .HasColumnName("OperatorUserName")
                .HasColumnType("varchar(250)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(250);
            // HasPrecision(10, 0) matches the ten digits of a SQL int (largest value 2147483647)
            // and adds no further limit.
            builder.Property(x => x.OperatorProfileLevel)
                .HasColumnName("OperatorProfileLevel")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            // Foreign key to the profile's OperatorProfileName key. It is not required, so an
            // operator may have no profile, and its varchar(50) type mirrors the profile key
            // column.
            builder.Property(x => x.OperatorProfileName)
                .HasColumnName("OperatorProfileName")
                .HasColumnType("varchar(50)")
                .ValueGeneratedNever()
                .HasMaxLength(50);
            builder.Property(x => x.OperatorPassword)
                .HasColumnName("OperatorPassword")
                .HasColumnType("varchar(255)")
                .ValueGeneratedNever()
                .HasMaxLength(255);
            builder.Property(x => x.OperatorCRC)
                .HasColumnName("OperatorCRC")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            // A required bit with no default, so every insert carries the value set on the entity.
            builder.Property(x => x.OperatorFileCheck)
                .HasColumnName("OperatorFileCheck")
                .HasColumnType("bit")
                .IsRequired()
                .ValueGeneratedNever();
            // The default of 1 applies only when the insert leaves the column out. If the CLR
            // property is a non-nullable int, EF Core treats 0 as unset and omits it, so an
            // operator saved with OperatorEnabled = 0 is stored with 1.
            builder.Property(x => x.OperatorEnabled)
                .HasColumnName("OperatorEnabled")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("1");
            builder.Property(x => x.OperatorLockout)
                .HasColumnName("OperatorLockout")
                .HasColumnType("bit")
                .ValueGeneratedNever();
            builder.Property(x => x.OperatorLockedOut)
                .HasColumnName("OperatorLockedOut")
                .HasColumnType("bit")
                .ValueGeneratedNever();
            builder.Property(x => x.OperatorAttempts)
                .HasColumnName("OperatorAttempts")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorLockoutHours)
                .HasColumnName("OperatorLockoutHours")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            // The default is 0, unlike OperatorEnabled's 1. Since 0 is also the int default, an
            // omitted value and an explicit 0 end up stored the same way.
            builder.Property(x => x.OperatorAllowWebUse)
                .HasColumnName("OperatorAllowWebUse")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");
            builder.Property(x => x.OperatorLogonLimit)
                .HasColumnName("OperatorLogonLimit")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorLogonDays)
                .HasColumnName("OperatorLogonDays")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorFailedLogons)
                .HasColumnName("OperatorFailedLogons")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorLogons)
                .HasColumnName("OperatorLogons")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.OperatorCreationDate)
                .HasColumnName("OperatorCreationDate")
                .HasColumnType("datetime")
                .ValueGeneratedNever();
            builder.Property(x => x.OperatorLastLogon)
                .HasColumnName("OperatorLastLogon")
                .HasColumnType("datetime")
                .ValueGeneratedNever();
            // getdate() supplies the database server's local time when the insert omits the
            // column, while a value set on the entity is stored as sent.
            builder.Property(x => x.PasswordResetDate)
                .HasColumnName("PasswordResetDate")
                .HasColumnType("datetime")
                .IsRequired()
                .ValueGeneratedNever()
                .HasDefaultValueSql("getdate()");
            // Not required, with a database default of 0 used when the insert leaves the column
            // out.
            builder.Property(x => x.ForceChangePw)
                .HasColumnName("ForceChangePw")
                .HasColumnType("bit")
                .ValueGeneratedNever()
                .HasDefaultValueSql("0");
            builder.Property(x => x.OperatorSettingsInDB)
                .HasColumnName("OperatorSettingsInDB")
                .HasColumnType("int")
                .ValueGeneratedNever()
                .HasPrecision(10, 0);
            builder.Property(x => x.SecurityStamp)
                .HasColumnName("SecurityStamp")
                .HasColumnType("nvarchar(max)")
                .ValueGeneratedNever();
            builder.Property(x => x.Email)
                .HasColumnName("Email")
                .HasColumnType("nvarchar(256)")
                .ValueGeneratedNever()
                .HasMaxLength(256);
            builder.Property(x => x.Name)
                .HasColumnName("Name")
                .HasColumnType("nvarchar(256)")
                .ValueGeneratedNever()
                .HasMaxLength(256);
            // 1073741823 is the character limit of the ntext type (2^30 - 1), so this max length
            // only restates the column's own ceiling.
            builder.Property(x => x.Notes)
                .HasColumnName("Notes")
                .HasColumnType("ntext")
                .ValueGeneratedNever()
                .HasMaxLength(1073741823);
            builder.Property(x => x.OperatorAllowFusionXAccess)
                .HasColumnName("OperatorAllowFusionXAccess")
                .HasColumnType("int")
                .IsRequired()
                .ValueGeneratedNever()
                .HasPrecision(10, 0)
                .HasDefaultValueSql("0");
            // No relationship below names a principal key, so every HasMany link targets this
            // UniqueKey.
            builder.HasKey(x => x.UniqueKey);
            // An optional link to the profile through OperatorProfileName, mapped the same way
            // from the profile side.
            builder.HasOne(x => x.Profile).WithMany(op => op.Operators).HasForeignKey(x => x.OperatorProfileName).IsRequired(false);
            // An explicit Cascade means that deleting an operator removes its webhooks, both for
            // tracked entities and through the database constraint. Claims, external logins and
            // tokens on the next lines behave the same way.
            builder.HasMany(x => x.WebHooks).WithOne(op => op.OperatorRecord).OnDelete(DeleteBehavior.Cascade).HasForeignKey(x => x.User).IsRequired();
            builder.HasMany(x => x.Claims).WithOne(op => op.OperatorRecord).OnDelete(DeleteBehavior.Cascade).HasForeignKey(x => x.OperatorId).IsRequired();
            builder.HasMany(x => x.ExternalLogins).WithOne(op => op.OperatorRecord).OnDelete(DeleteBehavior.Cascade).HasForeignKey(x => x.OperatorId).IsRequired();
            builder.HasMany(x => x.Tokens).WithOne(op => op.OperatorRecord).OnDelete(DeleteBehavior.Cascade).HasForeignKey(x => x.OperatorId).IsRequired();
            // Optional links without OnDelete fall back to ClientSetNull. Tracked audit rows get
            // OperatorId set to null when their operator is deleted, while untracked rows still
            // referencing it make the database reject the delete. Settings, clients and
            // integrations below follow the same rule.
            builder.HasMany(x => x.Audits).WithOne(op => op.OperatorRecord).HasForeignKey(x => x.OperatorId).IsRequired(false);
            builder.HasMany(x => x.Settings).WithOne(op => op.DRARAVANOperator).HasForeignKey(x => x.OperatorKey).IsRequired(false);
            // Required links without OnDelete default to Cascade, so dashboards, and the reports
            // on the next line, are deleted with their operator.
            builder.HasMany(x => x.Dashboards).WithOne(op => op.OperatorRecord).HasForeignKey(x => x.OperatorKey).IsRequired();
            builder.HasMany(x => x.Reports).WithOne(op => op.OperatorRecord).HasForeignKey(x => x.OperatorKey).IsRequired();
            builder.HasMany(x => x.FlexClients).WithOne(op => op.OperatorRecord).HasForeignKey(x => x.OperatorKey).IsRequired(false);
            builder.HasMany(x => x.FlexIntegrations).WithOne(op => op.OperatorRecord).HasForeignKey(x => x.OperatorKey).IsRequired(false);
            // The foreign key is optional but has an explicit Cascade. A client may exist without
            // an operator, but one pointing at a deleted operator is deleted rather than set to
            // null.
            builder.HasMany(x => x.FlexV2Clients).WithOne(op => op.DRARAVANOperator).OnDelete(DeleteBehavior.Cascade).HasForeignKey(x => x.OperatorKey).IsRequired(false);
        }
    }
}
