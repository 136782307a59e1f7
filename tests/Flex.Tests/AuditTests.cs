/*
 * Checks the audit pipeline against a throwaway SQL Server database. An entity saved through the
 * model is recorded, by way of an AutoMapper map to a DTO, as audit field rows, whose names and
 * values the test reads back through a second context. A rights store with nobody signed in serves
 * as the request's operator.
 */
using Flex.Audit;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Flex.Tests;

public class AuditTests
{
	/// <summary>
	/// A new database name each run, so the test's EnsureDeleted and EnsureCreated never touch
	/// another run's database.
	/// </summary>
	static readonly string Connection = $"Server=127.0.0.1;Database=AUDIT_{Guid.NewGuid():N};User Id=flex;Password=flex";

	public class CompanyName
	{
		public string Company1 { get; set; }
		public string City { get; set; }
		[AuditIgnore]
		public string Zip { get; set; }
	}

	// The request's operator: nobody signed in.
	class Anonymous : IOperatorRightsStore
	{
		/// <summary>
		/// Every right resolves to null, and every identity member is empty, zero or false.
		/// </summary>
		public IRightsDetail this[Flex.Privileges.UserRights right] => null;
		public bool LoadProfileInfo() => false;
		public bool IsAuthenticated => false;
		public bool FromContext => false;
		public Guid UserId => Guid.Empty;
		public string Email => null;
		public string Name => null;
		public string Username => null;
		public string ProfileName => null;
		public int AdminLevel => 0;
		public string ClientId => null;
		public System.Collections.BitArray Rights => null;
		public bool AllowWebUse => false;
	}

	[Fact]
	public void LongProperty_IsAuditedAsInteger() =>
		Assert.Equal(AuditPropertyTypeCode.Integer, typeof(long?).ToFlexAuditPropertyTypeCode());

	[Fact]
	public async Task ChangeSavedThroughDraravanFusionModel_WritesAuditRows()
	{
		var configuration = new ConfigurationBuilder().Build();
		var services = new ServiceCollection();
		services.AddSingleton<IConfiguration>(configuration);
		services.AddLogging();
		services.AddDbContext<DraravanFusionModel>(o => o.UseSqlServer(Connection));
		services.AddDbContextFactory<AuditDraravanFusionModel>(o => o.UseSqlServer(Connection));
		services.AddMediatR(c => c.RegisterServicesFromAssemblyContaining<IFlexAudit>());
		// The map from Company to CompanyName decides which members are audited and under which
		// table name.
		services.AddAutoMapper(c => c.CreateMap<Company, CompanyName>());
		services.AddScoped<IOperatorRightsStore, Anonymous>();
		services.AddFlexAudits(configuration);
		// validateScopes makes the provider refuse scoped services resolved from the root, so
		// everything is taken from the scope below.
		await using var provider = services.BuildServiceProvider(validateScopes: true);
		using var scope = provider.CreateScope();

		var context = scope.ServiceProvider.GetRequiredService<DraravanFusionModel>();
		// Deleting first clears a database left by an aborted run before the schema is created
		// fresh.
		await context.Database.EnsureDeletedAsync();
		await context.Database.EnsureCreatedAsync();
		try
		{
			context.Companies.Add(new Company { Company1 = "Audit Co", City = "Oslo", Zip = "0150", Address1 = "Street 1" });
			await context.SaveChangesAsync();

			var audit = scope.ServiceProvider.GetRequiredService<IFlexAudit>();
			audit.Area = AuditArea.Settings;
			audit.Action = AuditAction.Add;
			// Area and Action are set before SaveChangesAsync writes the audit row.
			await audit.SaveChangesAsync();

			await using var check = await scope.ServiceProvider
				.GetRequiredService<IDbContextFactory<AuditDraravanFusionModel>>().CreateDbContextAsync();
			// A separate context from the factory reads the row, so the result is not taken from
			// the first context's tracked entities.
			var row = await check.FlexV2Audits.Include(p => p.Fields).SingleAsync(p => p.UniqueKey == audit.AuditId);

			Assert.Equal((int)AuditArea.Settings, row.AuditArea);
			// Named after the DTO; Address1 has no DTO member and Zip's member is [AuditIgnore].
			Assert.Equal(new[] { "City=Oslo", "Company1=Audit Co" },
				row.Fields.Where(f => f.TableName == nameof(CompanyName) && f.Operation == (int)AuditFieldOperation.Add)
					.Select(f => $"{f.FieldName}={f.Value}").OrderBy(p => p));
		}
		finally
		{
			// The database is dropped even when an assertion fails.
			await context.Database.EnsureDeletedAsync();
		}
	}
}
