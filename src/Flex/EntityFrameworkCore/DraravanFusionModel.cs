/*
 * Entity Framework context over the shared base model that adds seven entity configurations and a
 * model convention. When AuditChanges is true, an IDbContextSaveChanges service resolved from the
 * service provider inspects the context before each async save. It also reports the largest card
 * number the Keycards.KeyNumber column can hold. It reads the column's precision once through a
 * direct SQL connection built from configuration and caches the result in a static field shared by
 * every instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flex.EntityFrameworkCore.Abstraction;
using Flex.EntityFrameworkCore.Conventions;
using Flex.EntityFrameworkCore.Utils;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Flex.EntityFrameworkCore;

public class DraravanFusionModel : BaseDraravanFusionModel
{
    private readonly IServiceProvider _serviceProvider;

    public bool AuditChanges { get; set; } = true;

    public DraravanFusionModel(DbContextOptions<DraravanFusionModel> options, IServiceProvider serviceProvider) :
        base(options)
    {
        _serviceProvider = serviceProvider;
    }

    protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
    {
        // Adds BlankTriggerAddingConvention to the conventions run each time the model is built.
        configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
    }

    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        // Audit work runs synchronously and before the base save, so it sees changes that have not
        // yet been written.
        if (AuditChanges)
        {
            var dbContextSaveChanges = _serviceProvider.GetServiceOrCreateInstance<IDbContextSaveChanges>();
            // The null-conditional call skips auditing when no service is returned.
            dbContextSaveChanges?.SaveChanges(this);
        }

        return base.SaveChangesAsync(cancellationToken);
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        base.OnModelCreating(modelBuilder);

        // Each configuration receives this context and is applied after the base model's own
        // setup.
        modelBuilder.ApplyConfiguration(new AlarmConfiguration(this));
        modelBuilder.ApplyConfiguration(new DeletedKeycardConfiguration(this));
        modelBuilder.ApplyConfiguration(new DRARAVANHardwareControlConfiguration(this));
        modelBuilder.ApplyConfiguration(new DRARAVANIssueCommandConfiguration(this));
        modelBuilder.ApplyConfiguration(new EngageDoorCredentialConfiguration(this));
        modelBuilder.ApplyConfiguration(new KeycardConfiguration(this));
        modelBuilder.ApplyConfiguration(new TransactionConfiguration(this));
    }

    /// <summary>
    /// Static, so the first computed value, including a fallback after an error, is reused by all
    /// contexts for the process lifetime.
    /// </summary>
    private static ulong? _maxCardSize;

    public virtual ulong MaxCardSize()
    {
        if (_maxCardSize != null) return _maxCardSize.Value;

        // The fallback is eighteen nines. It is kept when the column is missing, its precision is
        // below 20, or the query fails.
        ulong max = 999999999999999999;

        SqlConnection? cn = GetConnection();
        try
        {
            cn.Open();

            using (cn.CreateCommand())
            using (var sqlLength =
                   new SqlCommand(@"SELECT NUMERIC_PRECISION FROM INFORMATION_SCHEMA.COLUMNS WHERE DATA_TYPE = 'numeric' AND COLUMN_NAME = 'KeyNumber' AND TABLE_NAME = 'Keycards'", cn))
            {
                var cardLen = sqlLength.ExecuteScalar();
                // For example, a precision of 20 raises the limit to ulong.MaxValue minus one, and
                // a precision of 18 keeps eighteen nines.
                if (cardLen is byte b && b >= 20)
                {
                    max = 18446744073709551614;
                }
            }
        }
        catch (System.Exception exception)
        {
            // Errors are only logged. The default limit is still cached and returned.
            _serviceProvider.GetServiceOrCreateInstance<ILogger<DraravanFusionModel>>().LogError(exception, "Error retrieving Maximum size of Card Number");
        }
        finally
        {
            ReleaseConnection(ref cn);
        }

        _maxCardSize = max;

        return max;
    }

    private SqlConnection GetConnection()
    {
        var config = _serviceProvider.GetService<IConfiguration>();
        // The null-forgiving operator assumes IConfiguration is registered. The connection string
        // comes from the "DefaultConnection" entry.
        return new SqlConnection(ConnectionString.Build(config!, "DefaultConnection", ""));
    }

    /// <summary>
    /// Closes and disposes the connection, then sets the caller's variable to null through ref.
    /// </summary>
    private static void ReleaseConnection(ref SqlConnection? connection)
    {
        connection!.Close();
        connection.Dispose();
        connection = null;
    }
}
