/*
 * Maps the AccessLevelGroup entity onto the dbo.FlexV2_Composite_AccessLevelGroups table.
 * ConfigureEntity is static and returns the ModelBuilder it receives, so a context's model setup
 * can call it and keep chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

using System;

namespace Flex.Reports
{
    public class AccessLevelGroup
    {
        public AccessLevelGroup()
        {
        }

        #region Properties

        public virtual string Description { get; set; }

        public virtual int GroupType { get; set; }

        public virtual string Name { get; set; }

        /// <summary>
        /// Nullable, so rows with no security level map to null rather than 0.
        /// </summary>
        public virtual int? SecurityLevel { get; set; }

        public virtual Guid UniqueKey { get; set; }

        #endregion Properties

        public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
        {
            return modelBuilder.Entity<AccessLevelGroup>(b =>
            {
                b.ToTable("FlexV2_Composite_AccessLevelGroups", @"dbo");

                // Both text columns are capped at 255 characters in the column type and in the
                // model's max length.
                b.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
                b.Property(x => x.GroupType).HasColumnName("GroupType").IsRequired().HasColumnType("int").ValueGeneratedNever();
                b.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
                b.Property(x => x.SecurityLevel).HasColumnName("SecurityLevel").HasColumnType("int").ValueGeneratedNever();
                b.Property(x => x.UniqueKey).HasColumnName("UniqueKey").IsRequired().HasColumnType("uniqueidentifier").ValueGeneratedNever();

                // UniqueKey is the only key. Because it is never value-generated, callers must
                // assign the Guid themselves.
                b.HasKey("UniqueKey");
            });
        }
    }
}
