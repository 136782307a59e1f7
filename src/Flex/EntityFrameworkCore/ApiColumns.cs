using System;

namespace Flex.EntityFrameworkCore
{
    // Columns that the API's stores read and write beside those of the DRARAVAN tables; the
    // database script adds them ("API v2 columns").

    public partial class Personnel
    {
        /// <summary>A deleted cardholder is kept, archived.</summary>
        public virtual bool Archived { get; set; }

        /// <summary>The visit of a visitor's record; null for everyone else.</summary>
        public virtual Guid? VisitKey { get; set; }

        /// <summary>Whether the cardholder is in use (CardholderStatus).</summary>
        public virtual int Status { get; set; }
    }

    public partial class PersonnelAccessLevel
    {
        public virtual int PersonnelID { get; set; }
        public virtual string Description { get; set; }
        public virtual int TotalCount { get; set; }
        public virtual string AccessLevelGroup { get; set; }
        public virtual int OperatorSSP { get; set; }
    }

    public partial class DeletedKeycard
    {
        public virtual string LastOperator { get; set; }
    }

    public partial class DeletedPersonnelAccessLevel
    {
        public virtual string LastOperator { get; set; }
    }

    public partial class GroupDefaultAccessLevel
    {
        /// <summary>Whether AccessLevelID names an access level or an access level group (e_AccessType).</summary>
        public virtual int AccessTypeID { get; set; }
    }

    public partial class Group
    {
        public virtual bool IsAccessLevelGroup { get; set; }

        /// <summary>The group also takes the members of its parent group.</summary>
        public virtual bool Inherit { get; set; }

        public virtual int ParentGroupID { get; set; }
    }

    public partial class DRARAVANOperatorProfile
    {
        public virtual string OperatorName { get; set; }
        public virtual string CategoryName { get; set; }
        public virtual string Description { get; set; }
        public virtual string HomeServer { get; set; }
        public virtual bool? OverrideExportSettings { get; set; }
        public virtual string BackupLocation { get; set; }
        public virtual int? MaxRowCount { get; set; }
        public virtual int? BatchTimeOut { get; set; }
        public virtual int? PpsTraceFileCacheTimeout { get; set; }
        public virtual bool? AllowReadOnlyExport { get; set; }
        public virtual int? ProcessingTraceFileCacheTimeout { get; set; }
        public virtual int? ReportPageSize { get; set; }
        public virtual bool? Inactive { get; set; }
        public virtual byte? AdminLevel { get; set; }
        public virtual bool? BatchEmails { get; set; }
        public virtual ActionOnFull? ActionOnFull { get; set; }
        public virtual string DefaultSortFilter { get; set; }
    }

    /// <summary>What a report trace does when its file is full.</summary>
    public enum ActionOnFull
    {
        None = 0
    }

    /// <summary>An access level that belongs to a group (dbo.Members).</summary>
    public class Member
    {
        public virtual int GroupID { get; set; }
        public virtual int SecurityLevelID { get; set; }
    }

    /// <summary>An access level as the group members name it (dbo.SecurityLevels).</summary>
    public class SecurityLevelDescription
    {
        public virtual int SecurityLevelID { get; set; }
        public virtual Guid UniqueKey { get; set; }
    }
}

namespace Flex.EntityFrameworkCore
{
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Metadata.Builders;

    public class MemberConfiguration : IEntityTypeConfiguration<Member>
    {
        public void Configure(EntityTypeBuilder<Member> builder)
        {
            builder.ToTable("Members", "dbo");
            builder.HasKey(p => new { p.GroupID, p.SecurityLevelID });
        }
    }

    public class SecurityLevelDescriptionConfiguration : IEntityTypeConfiguration<SecurityLevelDescription>
    {
        public void Configure(EntityTypeBuilder<SecurityLevelDescription> builder)
        {
            builder.ToTable("SecurityLevels", "dbo");
            builder.HasKey(p => p.SecurityLevelID);
            builder.Property(p => p.SecurityLevelID).ValueGeneratedNever();
        }
    }
}
