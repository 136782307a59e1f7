using Microsoft.EntityFrameworkCore;
using Flex.Reports;

namespace Flex.Reports
{
  /// <summary>
  /// Maps FlexV2_Composite_CardholderGroups for report reads.
  /// </summary>
  public class CardholderGroup
  {
    public CardholderGroup() { }

    /// <summary>
    /// Database Column Comment: "Description"
    ///
    /// Database Column Name: "Description"
    /// </summary>
    public virtual string Description { get; set; }

    /// <summary>
    /// Database Column Comment: "Name"
    ///
    /// Database Column Name: "Name"
    /// </summary>
    public virtual string Name { get; set; }

    /// <summary>
    /// Database Column Comment: "Optional field used to store where a record was created by Flex 2.0 (tenant id)."
    ///
    /// Database Column Name: "TenantId"
    /// </summary>
    public virtual int? TenantId { get; set; }

    /// <summary>
    /// Database Column Comment: "Unique identifier for 2.0"
    ///
    /// Database Column Name: "UniqueKey"
    /// </summary>
    public virtual System.Guid UniqueKey { get; set; }

    /// <summary>
    /// Configures the table, columns and key of this entity.
    /// </summary>
    /// <param name="modelBuilder"></param>
    /// <returns></returns>
    public static ModelBuilder ConfigureEntity(ModelBuilder modelBuilder)
    {
      return modelBuilder.Entity<CardholderGroup>(b =>
      {
        b.ToTable("FlexV2_Composite_CardholderGroups", "dbo");
        // The 255 limit appears as both column type and max length, so they must change together
        // or validation and schema will disagree.
        b.Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        b.Property(x => x.Name).HasColumnName("Name").HasColumnType("nvarchar(255)").ValueGeneratedNever().HasMaxLength(255);
        // A null TenantId is allowed because the column is nullable.
        b.Property(x => x.TenantId).HasColumnName("TenantId").HasColumnType("int").ValueGeneratedNever();
        b.Property(x => x.UniqueKey).HasColumnName("UniqueKey").HasColumnType("uniqueidentifier").IsRequired(true).ValueGeneratedNever();
        // The primary key is the client-supplied UniqueKey; since it is never generated, every new
        // row needs a distinct Guid set before saving, and a default Guid.Empty would collide on
        // the second insert.
        b.HasKey("UniqueKey");
      });
    }
  }
}
