using Argus.Core.Checks;
using Argus.Core.Logging;
using Argus.Core.Model;
using Argus.Remediation.Apply;
using Argus.Remediation.Krbtgt;
using Argus.Remediation.Model;
using Argus.Remediation.Planning;
using Argus.Storage;

namespace Argus.Example;

/// <summary>
/// Drives the library as the adx host would: three scans saved and diffed in the encrypted history,
/// a plan built, approved and applied as a dry run, and the krbtgt runbook emitted.
/// Usage: Argus.Example [work-folder]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var work = args.FirstOrDefault() ?? Path.Combine(Path.GetTempPath(), "argus-example");
        Directory.CreateDirectory(work);
        var log = new SafeLog(Console.Error, LogLevel.Normal);
        var catalog = new Dictionary<string, ICheck> { ["ADX-KRB-001"] = new UnconstrainedDelegationCheck(), ["ADX-PRIV-001"] = new NonHumanInTier0Check() };
        var checks = catalog.Values;
        var start = new DateTimeOffset(2026, 1, 5, 8, 0, 0, TimeSpan.Zero);

        // 1. Scan history: svc-sql's delegation is fixed in scan 2 and back in scan 3.
        ScanResult last = null;
        ScanContext lastContext = null;
        using (var store = ScanStore.Open("corp-lab", new PassphraseSource.Passphrase("example lab passphrase"), log, root: work))
        {
            foreach (var (id, sqlDelegation, day) in new[] { ("scan-1", true, 0), ("scan-2", false, 7), ("scan-3", true, 14) })
            {
                lastContext = new ScanContext(Lab.Snapshot(sqlDelegation));
                last = Lab.Scan(id, lastContext, start.AddDays(day), checks);
                foreach (var r in store.Save(last))
                    Console.WriteLine($"REGRESSION {r.CheckId} {r.Dn} (fixed in {r.ResolvedScanId}, back in {id})");
            }
            var diff = store.Diff("scan-1", "scan-2");
            Console.WriteLine($"diff scan-1 -> scan-2: {diff.Added.Count} added, {diff.Resolved.Count} resolved ({string.Join(", ", diff.Resolved.Select(f => f.CheckId + " " + f.Name))}), {diff.Persisting} persisting");
            Console.WriteLine("stored scans: " + string.Join(", ", store.Scans().Select(s => s.ScanId + "@" + s.AsOf.ToString("yyyy-MM-dd"))));
        }

        // 2. Plan from the latest scan, approved, saved and read back.
        var built = Planner.Build(last, lastContext, "sha256-of-snapshot", start.AddDays(14));
        foreach (var s in built.Skipped)
            Console.WriteLine($"skipped {s.CheckId} {s.FindingId[..16]}: {s.Reason}");
        Planner.Approve(built.Plan, "example-operator", start.AddDays(14));
        var planPath = Path.Combine(work, "plan.json");
        built.Plan.Save(planPath);
        var plan = PlanFile.Load(planPath);
        Console.WriteLine($"plan {plan.PlanId}: {plan.Items.Count} item(s), approved by {plan.Approval?.ApprovedBy}, saved to {planPath}");

        // 3. Dry-run apply through the engine with this caller's own confirmer, fresh state and catalog.
        var engine = new ApplyEngine(new PreviewWriter(), new FreshState(() => new ScanContext(Lab.Snapshot(true))),
            new ConsoleConfirmer(), new CheckCatalog(catalog), log, Console.Out);
        var report = engine.Apply(plan, new ApplyOptions { DryRun = true });
        Console.WriteLine(report.Refused ? "apply refused: " + report.RefusalReason : string.Join(Environment.NewLine, report.Items.Select(i => $"{i.ItemId}: {i.Result} ({i.Message})")));

        // 4. The krbtgt double reset is never planned: its runbook is emitted for the operator.
        KrbtgtGuidedReset.LogStart(log, "corp.lab");
        var runbook = Path.Combine(work, "krbtgt-reset.ps1");
        File.WriteAllText(runbook, KrbtgtGuidedReset.Script("corp.lab", TimeSpan.FromHours(10)));
        Console.WriteLine(string.Join(Environment.NewLine, KrbtgtGuidedReset.Steps("corp.lab", TimeSpan.FromHours(10))));
        Console.WriteLine("krbtgt runbook written: " + runbook);
        return report.Refused ? 1 : 0;
    }

    /// <summary>Stands where the LDAP writer stands on a domain-joined host; a dry run never writes.</summary>
    private sealed class PreviewWriter : IDirectoryWriter
    {
        public string PinnedDc => "dc01.corp.lab";
        public void Apply(LdapChange change) => throw new InvalidOperationException("preview only: use LdapDirectoryWriter on a domain-joined Windows host");
        public bool WaitForConvergence(LdapChange change, TimeSpan timeout) => false;
    }

    private sealed class FreshState(Func<ScanContext> load) : IFreshState
    {
        public ScanContext Load() => load();
    }

    private sealed class ConsoleConfirmer : IConfirmer
    {
        public bool Confirm(string prompt)
        {
            Console.Write(prompt + " [y/N] ");
            return string.Equals(Console.ReadLine()?.Trim(), "y", StringComparison.OrdinalIgnoreCase);
        }

        public bool ConfirmIrreversible(string prompt, string expectedTyped)
        {
            Console.Write(prompt + ": ");
            return Console.ReadLine()?.Trim() == expectedTyped;
        }
    }

    private sealed class CheckCatalog(IReadOnlyDictionary<string, ICheck> checks) : ICheckCatalog
    {
        public ICheck? Find(string checkId) => checks.GetValueOrDefault(checkId);
    }
}
