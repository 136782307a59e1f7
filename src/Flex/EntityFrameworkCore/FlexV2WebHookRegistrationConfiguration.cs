/*
 * Maps FlexV2WebHookRegistration onto a table whose dotted name belongs to the table itself in
 * schema dbo, and links each registration to an operator record. Rows are keyed by Id together
 * with User. User is also the required foreign key to the operator, so one Id can appear once per
 * operator.
 */
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Flex.EntityFrameworkCore
{
    public class FlexV2WebHookRegistrationConfiguration : IEntityTypeConfiguration<FlexV2WebHookRegistration>
    {
        public void Configure(EntityTypeBuilder<FlexV2WebHookRegistration> builder)
        {
            builder.ToTable("FlexV2.WebHook.Registration", "dbo");

            builder.Property(x => x.Id)
                .HasColumnName("Id")
                .HasColumnType("nvarchar(64)")
                .IsRequired()
                .ValueGeneratedNever()
                .HasMaxLength(64);

            // Because ValueGeneratedNever follows HasDefaultValueSql, EF always sends the entity's
            // User value on insert, so the newid() default serves only inserts made outside EF.
            builder.Property(x => x.User)
                .HasColumnName("User")
                .HasColumnType("uniqueidentifier")
                .IsRequired()
                .HasDefaultValueSql("newid()")
                .ValueGeneratedNever()
                .HasMaxLength(256);

            // The database sets RowVer on every insert and update. As a concurrency token, its
            // original value goes into the WHERE clause of updates and deletes, and a row changed
            // meanwhile yields DbUpdateConcurrencyException.
            builder.Property(x => x.RowVer)
                .HasColumnName("RowVer")
                .HasColumnType("timestamp")
                .IsRequired()
                .ValueGeneratedOnAddOrUpdate()
                .IsConcurrencyToken();

            builder.Property(x => x.ProtectedData)
                .HasColumnName("ProtectedData")
                .HasColumnType("varchar(max)")
                .ValueGeneratedNever();

            builder.HasKey(x => new {
                x.Id
                ,x.User
            });



            // Deleting an operator record cascades to all of its registrations.
            builder.HasOne(x => x.OperatorRecord)
                .WithMany(op => op.WebHooks)
                .OnDelete(DeleteBehavior.Cascade)
                .HasForeignKey(x => new {
                    x.User
                })
                .IsRequired();
        }
    }
}
