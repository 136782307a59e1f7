/*
 * Checks Dust's script parsing. GetLinesForToken returns the start and count of the lines between
 * a token's first and last marker, and it matches the token whatever its case. LoadFromDirectory
 * turns each .sql file of a folder into a statement with a name, a condition and a query, sorted
 * in natural number order.
 */
using Flex.Common.DUST;
using Xunit;

namespace Flex.Tests;

public class DustTests
{
	[Theory]
	[InlineData(new[] { "-- DUST CONDITION", "SELECT 1", "-- DUST CONDITION" }, "-- DUST CONDITION", 1, 1)]
	[InlineData(new[] { "x", "-- dust query", "A", "B", "-- DUST QUERY", "y" }, "-- DUST QUERY", 2, 2)]
	[InlineData(new[] { "-- DUST QUERY", "-- DUST QUERY" }, "-- DUST QUERY", 1, 0)]
	public void GetLinesForToken_ReturnsLinesBetweenFirstAndLastToken(string[] lines, string token, int start, int count)
	{
		Assert.Equal((start, count), Dust.GetLinesForToken(lines, token));
	}

	/// <summary>
	/// Without the token the exact pair isn't fixed; the test only requires that it selects no
	/// lines.
	/// </summary>
	[Fact]
	public void GetLinesForToken_WithoutToken_NamesNoLines()
	{
		var lines = new[] { "SELECT 1" };
		var (start, count) = Dust.GetLinesForToken(lines, "-- DUST QUERY");
		Assert.Empty(lines.Skip(start).Take(count));
	}

	[Fact]
	public void LoadFromDirectory_ReadsEveryScriptInNaturalOrder()
	{
		string dir = Directory.CreateTempSubdirectory().FullName;
		try
		{
			// The files are written as 10, 2, 1, so a plain text sort (1, 10, 2) would fail the
			// order assertion.
			foreach (var name in new[] { "10", "2", "1" })
			{
				File.WriteAllLines(Path.Combine(dir, name + ".sql"), new[]
				{
					"-- DUST CONDITION", $"SELECT {name}", "-- DUST CONDITION",
					"-- DUST QUERY", $"CREATE TABLE T{name} (Id int)", "GO", "-- DUST QUERY"
				});
			}
			// A file without the .sql extension must not become a statement.
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "ignored");

			var dust = new Dust();
			dust.LoadFromDirectory(dir);

			Assert.Equal(new[] { "1", "2", "10" }, dust.Statements.Select(p => p.Name));
			var last = dust.Statements[2];
			// Condition and Query keep each inner line followed by Environment.NewLine, including
			// the GO line.
			Assert.Equal("SELECT 10" + Environment.NewLine, last.Condition);
			Assert.Equal("CREATE TABLE T10 (Id int)" + Environment.NewLine + "GO" + Environment.NewLine, last.Query);
		}
		finally
		{
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void LoadFromDirectory_MissingDirectory_LoadsNothing()
	{
		var dust = new Dust();
		// A folder that doesn't exist must leave Statements empty, and the call must not throw.
		dust.LoadFromDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
		Assert.Empty(dust.Statements);
	}
}
