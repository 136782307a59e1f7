// Dust applies Flex.dll's Script.dbs to a scratch PostgreSQL database; the functions, an entity
// round trip and a bracket-quoted query then run through DraravanFusionModel and the SqlClient stand-in.
using Flex.Common.DUST;
using Flex.Common.Services;
using Flex.Common.Services.Abstractions;
using Flex.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using Xunit;

namespace Flex.Tests;

/// <summary>
/// Class fixture giving DatabaseScriptTests one fresh database, named DRARAVAN_T plus eight hex
/// digits. The constructor creates it, runs the Dust script twice and then applies
/// Database/seed.sql. Every test of the class shares that schema and those seed rows until Dispose
/// drops the database.
/// </summary>
public sealed class ScratchDatabase : IDisposable
{
    /// <summary>
    /// Admin connects to the server's postgres database, because a database cannot be dropped from
    /// a connection to itself.
    /// </summary>
    const string Admin = "Host=127.0.0.1;Username=flex;Password=flex;Database=postgres";
    public readonly string Name = "DRARAVAN_T" + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// Uses SqlClient-style keys (Server, User Id, TrustServerCertificate) for the scratch
    /// database; these serve Dust, SqlConnection and the EF context, while Admin uses Npgsql's own
    /// keys.
    /// </summary>
    public string ConnectionString => $"Server=127.0.0.1;Database={Name};User Id=flex;Password=flex;TrustServerCertificate=True";
    public Dust FirstRun { get; } = new();
    public Dust SecondRun { get; } = new();

    public ScratchDatabase()
    {
        // The name is double-quoted so PostgreSQL keeps its upper case; unquoted, it would be
        // folded to lower case.
        Admin_($"CREATE DATABASE \"{Name}\"");
        // Both runs execute in order against the same database, so the second one meets everything
        // the first made; the first test checks both runs' statement results.
        foreach (var dust in new[] { FirstRun, SecondRun })
        {
            dust.ConnectionString = ConnectionString;
            dust.LoadFromResource("Script.dbs");
            dust.Execute();
        }
        // The seed file runs once, after both script runs, on the same connection string.
        using var cn = new SqlConnection(ConnectionString);
        cn.Open();
        using var cmd = new SqlCommand(File.ReadAllText("Database/seed.sql"), cn);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Each call builds a new context with its own service provider, and also puts the connection
    /// string in configuration under ConnectionStrings:DefaultConnection. Callers dispose the
    /// context, and a test that must read committed rows opens a second one.
    /// </summary>
    public DraravanFusionModel Context()
    {
        var config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:DefaultConnection"] = ConnectionString }).Build();
        var services = new ServiceCollection().AddSingleton<IConfiguration>(config).AddLogging().BuildServiceProvider();
        return new DraravanFusionModel(new DbContextOptionsBuilder<DraravanFusionModel>().UseSqlServer(ConnectionString).Options, services);
    }

    public void Dispose()
    {
        // Pooled connections would keep the database open; clearing Npgsql's pools, with WITH
        // (FORCE) for any other sessions, lets the DROP go through.
        NpgsqlConnection.ClearAllPools();
        Admin_($"DROP DATABASE IF EXISTS \"{Name}\" WITH (FORCE)");
    }

    void Admin_(string sql)
    {
        using var cn = new NpgsqlConnection(Admin);
        cn.Open();
        using var cmd = new NpgsqlCommand(sql, cn);
        cmd.ExecuteNonQuery();
    }
}

public class DatabaseScriptTests : IClassFixture<ScratchDatabase>
{
    /// <summary>
    /// Fixed keys that the assertions below query by; the expected names and counts depend on the
    /// seed rows that carry them.
    /// </summary>
    static readonly Guid Door = Guid.Parse("11111111-0000-0000-0000-000000000003");
    static readonly Guid Credential = Guid.Parse("33333333-0000-0000-0000-000000000020");
    readonly ScratchDatabase _db;

    public DatabaseScriptTests(ScratchDatabase db) => _db = db;

    [Fact]
    public void Script_applies_once_and_a_second_start_only_skips()
    {
        // The first run must have applied statements without error, and the second may fail none.
        // Every table and setting statement of the second run must report Skipped.
        Assert.False(_db.FirstRun.HasErrors);
        Assert.NotEmpty(_db.FirstRun.Statements);
        Assert.DoesNotContain(_db.SecondRun.Statements, s => s.Result == ExecuteResult.Failed);
        Assert.All(_db.SecondRun.Statements.Where(s => s.Name.StartsWith("Table ") || s.Name.StartsWith("Setting ")),
            s => Assert.Equal(ExecuteResult.Skipped, s.Result));
    }

    [Fact]
    public void Door_access_functions_split_cardholders_by_the_door()
    {
        using var c = _db.Context();
        // Distinct collapses repeated rows for the same last name, while the does-not-have list is
        // compared as returned.
        Assert.Equal(new[] { "Doe" }, c.WhoHasAccessToDoor.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_WhoHasAccessToDoor]({Door}, {"Admin"})").Select(d => d.LastName).Distinct().ToArray());
        Assert.Equal(new[] { "Roe" }, c.WhoDoesNotHaveAccessToDoor.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_WhoDoesNotHaveAccessToDoor]({Door}, {"Admin"})").Select(d => d.LastName).ToArray());
        Assert.All(c.HasAccessTo.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_HasAccessToByCredential({"Admin"}, {Credential})").ToList(), h => Assert.Equal("Front door", h.Description));
        // The second person is expected to reach no door, so its expected array is empty rather
        // than missing.
        foreach (var (person, doors) in new[] { (Guid.Parse("22222222-0000-0000-0000-000000000010"), new[] { "Front door" }), (Guid.Parse("22222222-0000-0000-0000-000000000011"), new string[0]) })
            Assert.Equal(doors, c.HasAccessTo.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_HasAccessToByPersonnel]({"Admin"}, {person})").Select(h => h.Description).Distinct().ToArray());
        Assert.Contains(c.DoorAccessLevelUsage.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_DoorAccessLevelUsage]({Door}, {"Admin"})").ToList(), u => u.Description == "Staff group");
        Assert.Equal(2, c.FlexV2KeyCardAccessLevelCount(Credential, 1, 2));
        // The group is queried once by the int 7 and once by a Guid key, and both must give only
        // Staff levels.
        Assert.All(c.AccessLevelGroupLevels.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_AccessLevelsByGroupId]({7})").ToList(), l => Assert.Equal("Staff", l.Description));
        var groupKey = Guid.Parse("55555555-0000-0000-0000-000000000007");
        Assert.Equal(new[] { "Staff" }, c.AccessLevelGroupLevels.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_AccessLevelsByGroupId]({groupKey})").Select(l => l.Description).ToArray());
    }

    [Fact]
    public void Operator_filters_follow_the_profile_and_segregation()
    {
        using var c = _db.Context();
        // Reads the single bool the function returns; the column is aliased Value because that is
        // the name SqlQuery of a scalar type maps.
        bool IsSet(FormattableString sql) => c.Database.SqlQuery<bool>(sql).AsEnumerable().First();
        // Expected order: Admin has neither filter set, and Tenant 0 has both set.
        Assert.Equal((false, false, true, true), (IsSet($"SELECT [dbo].[FlexV2_OperatorExplicitFilterSet] ({"Admin"}) AS [Value]"), IsSet($"SELECT [dbo].[FlexV2_TenantExplicitFilterSet] ({"Admin"}) AS [Value]"),
            IsSet($"SELECT [dbo].[FlexV2_OperatorExplicitFilterSet] ({"Tenant 0"}) AS [Value]"), IsSet($"SELECT [dbo].[FlexV2_TenantExplicitFilterSet] ({"Tenant 0"}) AS [Value]")));
        // The tenant function sits inside the LINQ Where, so it is translated and evaluated in the
        // database for each transaction of the door.
        int Visible(string profileName) => c.Transactions.Count(p => p.HdwUniqueKey == Door && BaseDraravanFusionModel.FlexV2FilterTenantByPackedAddress(p.PackedAddress, profileName) == true);
        Assert.Equal(2, Visible("Admin"));
        // Rolling back keeps segregation off for the other tests that share the fixture.
        using var segregation = c.Database.BeginTransaction(); // rolled back on dispose
        c.Database.ExecuteSql($"UPDATE dbo.\"DRARAVANSettings\" SET \"ValueSetting1\" = 1 WHERE \"StationName\" = 'GLOBALDNA' AND \"SettingName\" = 'Uses Segregation'");
        // Turning segregation on takes Admin from 2 visible events to 0, while Tenant 0 sees both.
        Assert.Equal((0, 2), (Visible("Admin"), Visible("Tenant 0")));
    }

    [Fact]
    public void Database_size_class_follows_the_credential_count()
    {
        using var c = _db.Context();
        // A fresh MemoryCache means the size class is computed from the database, not read from an
        // earlier cached value.
        Assert.Equal(IDatabaseSize.Size.Small, new DatabaseSize(c, new MemoryCache(new MemoryCacheOptions())).RetrieveSize());
    }

    [Fact]
    public void Trace_history_and_timeframes_count_the_door_events()
    {
        using var c = _db.Context();
        var trace = c.TraceHistoryTransactions.FromSqlInterpolated($"SELECT * FROM dbo.FlexV2_TraceHistory({"Admin"})").Where(t => t.HardwareAddress == "1.2.3").ToList();
        Assert.Equal(2, trace.Count);
        var start = DateTime.Now.AddHours(-2);
        var slots = c.DoorTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_DoorTimeframe]({2}, {15}, {start}, {Door})").ToList();
        // Summed over all slots, the door has one granted event, one forced event and two in
        // total.
        Assert.Equal((1, 1, 2), (slots.Sum(s => s.Granted), slots.Sum(s => s.Forced), slots.Sum(s => s.Total)));
        Assert.Equal(32, c.FilterTypes.FromSqlRaw("SELECT * FROM [dbo].[FlexV2_FilterTypes]({0})", "Admin").Count());
        Assert.Contains(c.FlexHardware().ToList(), h => h.Type == "0:Door" && h.Address == "1.2.3");
    }

    [Theory]
    [InlineData("AccessArea", "66666666-0000-0000-0000-000000000001", 1)]
    [InlineData("Controller", "11111111-0000-0000-0000-000000000001", 1)]
    [InlineData("InputPointType", "66666666-0000-0000-0000-000000000002", 1)]
    [InlineData("Macros", "66666666-0000-0000-0000-000000000003", 1)]
    [InlineData("MonitorPointGroup", "66666666-0000-0000-0000-000000000004", 1)]
    [InlineData("OutputPointType", "66666666-0000-0000-0000-000000000005", 1)]
    [InlineData("SubController", "11111111-0000-0000-0000-000000000002", 1)]
    [InlineData("TimeSchedule", "2001", 1)]
    [InlineData("Transaction", "00000000-0000-0000-0000-000000000000", 10)] // the empty key: every event the profile sees
    public void Timeframe_functions_count_the_events_of_their_hardware(string function, string key, int total)
    {
        using var c = _db.Context();
        // TimeSchedule's key "2001" is not a Guid, so TryParse fails and leaves Guid.Empty; that
        // branch parses the key as a long instead.
        var (start, uniqueKey) = (DateTime.Now.AddHours(-2), Guid.TryParse(key, out var k) ? k : Guid.Empty);
        // Each branch gives a query of Total values; ToList runs it and Sum adds the totals across
        // slots.
        var totals = function switch
        {
            "AccessArea" => c.AccessAreaTimeframe.FromSqlInterpolated($@"SELECT * FROM [dbo].[FlexV2_AccessAreaTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "Controller" => c.ControllerTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_ControllerTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "InputPointType" => c.InputPointTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_InputPointTypeTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "Macros" => c.MacrosTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_MacrosTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "MonitorPointGroup" => c.MonitorPointGroupTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_MonitorPointGroupTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "OutputPointType" => c.OutputPointTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_OutputPointTypeTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "SubController" => c.SubControllerTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_SubControllerTimeframe]({2}, {15}, {start}, {uniqueKey})").Select(t => t.Total),
            "TimeSchedule" => c.TimeScheduleTimeframes.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_TimeScheduleTimeframe]({2}, {15}, {start}, {long.Parse(key)})").Select(t => t.Total),
            _ => c.TransactionTimeframe.FromSqlInterpolated($"SELECT * FROM [dbo].[FlexV2_TransactionTimeframe]({2}, {15}, {start}, {uniqueKey}, {"Admin"})").Select(t => t.Total),
        };
        Assert.Equal(total, totals.ToList().Sum());
    }

    [Fact]
    public void Entity_round_trip_and_bracket_quoted_query()
    {
        var key = Guid.NewGuid();
        // Write and reads use separate contexts, so each read goes to the database instead of the
        // first context's tracked entity.
        using (var c = _db.Context())
        {
            c.Personnels.Add(new Personnel { LastName = "Round", FirstName = "Trip", UniqueKey = key });
            c.SaveChanges();
        }
        using (var c = _db.Context())
            Assert.Equal("Round", c.Personnels.Single(p => p.UniqueKey == key && p.LastName == "ROUND").LastName); // citext: SQL Server's case rule
        using (var c = _db.Context())
            Assert.Equal(999999999999999999UL, c.MaxCardSize()); // INFORMATION_SCHEMA query, numeric(18) KeyNumber
    }
}
