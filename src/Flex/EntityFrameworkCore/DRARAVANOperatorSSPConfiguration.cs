/*
 * Maps DRARAVANOperatorSSP onto dbo.DRARAVANOperatorSSPs when EF Core builds its model, pinning
 * each column to an explicit SQL type. The database generates none of these values, so the
 * application supplies every column.
 */
using Flex.Models;
using Flex.ServiceHost.Modules.Operator.Models.EF;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore;

public class DRARAVANOperatorSSPConfiguration : IEntityTypeConfiguration<DRARAVANOperatorSSP>
{
    public void Configure(EntityTypeBuilder<DRARAVANOperatorSSP> builder)
    {
        builder.ToTable("DRARAVANOperatorSSPs", "dbo");

        builder.Property<string>(x => x.OperatorProfileName).HasColumnName("OperatorProfileName").HasColumnType("varchar(50)").IsRequired(true).ValueGeneratedNever().HasMaxLength(50);
        builder.Property<int>   (x => x.OperatorSSP).        HasColumnName("OperatorSSP").        HasColumnType("int").        IsRequired(true).ValueGeneratedNever().HasPrecision(10, 0);
        builder.Property<int?>  (x => x.OperatorRights).     HasColumnName("OperatorRights").     HasColumnType("int").                         ValueGeneratedNever().HasPrecision(10, 0);

        // The composite key lets one profile name list many OperatorSSP values, but each pair can
        // appear only once.
        builder.HasKey(x => new { x.OperatorProfileName, x.OperatorSSP });
    }
}
