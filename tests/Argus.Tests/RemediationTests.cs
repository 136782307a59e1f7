/*
 * Exercises the remediation planner and apply engine against a lab snapshot. Build scans the
 * snapshot with two checks and turns the findings into a plan, and each test then approves, edits,
 * serializes or applies that plan. The nested fakes stand in for the directory writer, the
 * fresh-state loader, the confirmer and the check catalog, so no real directory is touched. The
 * catalog resolves check ids through the same Checks table the scan runs, so the engine finds
 * exactly the checks that produced the plan's findings.
 */
using Argus.Core.Checks;
using Argus.Core.Logging;
using Argus.Core.Model;
using Argus.Example;
using Argus.Remediation.Apply;
using Argus.Remediation.Model;
using Argus.Remediation.Planning;
using Argus.Remediation.Templates;
using Xunit;

namespace Argus.Tests;

public class RemediationTests
{
    /// <summary>
    /// Build scans with these checks and Catalog looks ids up here, so a check added to this table
    /// is both run and findable by the engine.
    /// </summary>
    private static readonly Dictionary<string, ICheck> Checks = new()
    {
        ["ADX-KRB-001"] = new UnconstrainedDelegationCheck(),
        ["ADX-PRIV-001"] = new NonHumanInTier0Check(),
    };

    /// <summary>
    /// Builds a new plan on each call from the same snapshot, scan id and epoch timestamps, so a
    /// test can change its plan without touching another test's.
    /// </summary>
    private static PlanBuildResult Build()
    {
        var context = new ScanContext(Lab.Snapshot(true));
        var scan = Lab.Scan("scan-1", context, DateTimeOffset.UnixEpoch, Checks.Values);
        return Planner.Build(scan, context, "sha", DateTimeOffset.UnixEpoch);
    }

    [Fact]
    public void BuildSkipsKrbtgtAndGuardedItems()
    {
        var built = Build();
        // Order() makes the comparison independent of the order the planner emits items in.
        Assert.Equal(["RemoveFromPrivilegedGroup", "RemoveUnconstrainedDelegation"], built.Plan.Items.Select(i => i.Template).Order());
        // Two findings are turned away: one for krbtgt, and one stopped by the guard named
        // NeverModifiesRunningIdentity.
        Assert.Equal(2, built.Skipped.Count);
        Assert.Contains(built.Skipped, s => s.Reason.StartsWith("krbtgt excluded", StringComparison.Ordinal));
        Assert.Contains(built.Skipped, s => s.Reason == "guard: NeverModifiesRunningIdentity");
    }

    /// <summary>
    /// Unapproved plans are refused. A plan approved and then changed, with one item put on Hold,
    /// fails the content hash. An approved, unchanged plan runs as a dry run and every item reports
    /// DryRun.
    /// </summary>
    [Theory]
    [InlineData(false, false, "plan is not approved")]
    [InlineData(true, true, "plan content hash does not match")]
    [InlineData(true, false, null)]
    public void ApplyRefusesUnapprovedOrChangedPlansAndDryRunsApprovedOnes(bool approve, bool changeAfter, string refusal)
    {
        var plan = Build().Plan;
        if (approve)
            Planner.Approve(plan, "tester", DateTimeOffset.UnixEpoch);
        // The decision changes after Approve, which the test expects to make the stored hash stop
        // matching.
        if (changeAfter)
            plan.Items[0].Decision = PlanItemDecision.Hold;
        // NoWriter throws on any write and No declines every prompt, so a write that reached the
        // writer would fail the test.
        var engine = new ApplyEngine(new NoWriter(), new Fresh(), new No(), new Catalog(), new SafeLog(TextWriter.Null, LogLevel.Normal), TextWriter.Null);

        // DryRun is set only for the case expected to pass; the refused cases run without it, so
        // the refusal has to come before any write.
        var report = engine.Apply(plan, new ApplyOptions { DryRun = refusal is null });

        Assert.Equal(refusal is not null, report.Refused);
        if (refusal is null)
            Assert.All(report.Items, i => Assert.Equal(ItemResult.DryRun, i.Result));
        else
            Assert.StartsWith(refusal, report.RefusalReason);
    }

    [Fact]
    public void AFailedRollbackOfAnItemThatDidNotValidateIsNotUndoneAgain()
    {
        var plan = Build().Plan;
        Planner.Approve(plan, "tester", DateTimeOffset.UnixEpoch);
        // UndoFails accepts the first write to each (Dn, Attribute) pair and throws on the second
        // one, which is the write that would restore it.
        var engine = new ApplyEngine(new UndoFails(), new Fresh(), new No(), new Catalog(), new SafeLog(TextWriter.Null, LogLevel.Normal), TextWriter.Null);

        // The fresh state still holds every finding, so each item's writes are rolled back.
        var report = engine.Apply(plan, new ApplyOptions { DryRun = false });

        // Every item is expected to end RolledBack rather than failed, even though its undo write
        // threw.
        Assert.All(report.Items, i => Assert.Equal(ItemResult.RolledBack, i.Result));
    }

    [Fact]
    public void PlanFileReadsSchema1And2AndRejectsOthers()
    {
        var plan = Build().Plan;
        var v2 = plan.Serialize();
        // A version 1 file is made from the version 2 text: the schema number is lowered, and each
        // item's decision field is replaced by an enabled flag set to false.
        var v1 = v2.Replace("\"schemaVersion\": \"2\"", "\"schemaVersion\": \"1\"")
                   .Replace("\"decision\": \"Do\",", "\"enabled\": false,");

        Assert.Equal(PlanItemDecision.Do, PlanFile.Parse(v2).Items[0].Decision);
        var fromV1 = PlanFile.Parse(v1);
        // Parsing upgrades the file: the schema version reads back as 2, and enabled false becomes
        // Hold on each item.
        Assert.Equal("2", fromV1.SchemaVersion);
        Assert.All(fromV1.Items, i => Assert.Equal(PlanItemDecision.Hold, i.Decision));
        // Any other version, here 3, throws InvalidDataException.
        Assert.Throws<InvalidDataException>(() => PlanFile.Parse(v2.Replace("\"schemaVersion\": \"2\"", "\"schemaVersion\": \"3\"")));
    }

    [Fact]
    public void RotationScriptShowsTheNewPasswordBeforeClearingIt()
    {
        var context = new ScanContext(Lab.Snapshot(true));
        var account = context.Index.ByDn("CN=svc-sql,CN=Users,DC=corp,DC=lab")!;
        var script = new RotateServiceAccountPasswordTemplate(["ADX-KRB-012"]).Script(Lab.Finding("ADX-KRB-012", Severity.High, account, context), context);

        // The password is shown where the script has $new followed by a closing quote. That
        // position must lie between the Set-ADAccountPassword call and the Remove-Variable that
        // clears the variable.
        var shown = script.IndexOf("$new\"", StringComparison.Ordinal);
        Assert.InRange(shown, script.IndexOf("Set-ADAccountPassword", StringComparison.Ordinal), script.IndexOf("Remove-Variable new", StringComparison.Ordinal));
    }

    private sealed class NoWriter : IDirectoryWriter
    {
        public string PinnedDc => "dc01.corp.lab";
        public void Apply(LdapChange change) => throw new InvalidOperationException("no writes in tests");
        public bool WaitForConvergence(LdapChange change, TimeSpan timeout) => false;
    }

    /// <summary>Writes land, but the write that would undo one of them fails.</summary>
    private sealed class UndoFails : IDirectoryWriter
    {
        /// <summary>
        /// Records each (Dn, Attribute) pair written, so a second write to the same pair is treated
        /// as the undo.
        /// </summary>
        private readonly HashSet<(string, string)> applied = new();
        public string PinnedDc => "dc01.corp.lab";
        public void Apply(LdapChange change)
        {
            if (!applied.Add((change.Dn, change.Attribute)))
                throw new InvalidOperationException("the DC refused the undo");
        }
        public bool WaitForConvergence(LdapChange change, TimeSpan timeout) => true;
    }

    private sealed class Fresh : IFreshState
    {
        /// <summary>
        /// Each call returns a new context over the same snapshot the plan was built from.
        /// </summary>
        public ScanContext Load() => new(Lab.Snapshot(true));
    }

    private sealed class No : IConfirmer
    {
        public bool Confirm(string prompt) => false;
        public bool ConfirmIrreversible(string prompt, string expectedTyped) => false;
    }

    private sealed class Catalog : ICheckCatalog
    {
        /// <summary>
        /// Returns null for an id that is not in Checks.
        /// </summary>
        public ICheck Find(string checkId) => Checks.GetValueOrDefault(checkId);
    }
}
