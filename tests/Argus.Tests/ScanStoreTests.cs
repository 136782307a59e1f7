/*
 * Tests ScanStore, an encrypted per-name store of scan results under a root directory. The first
 * test saves three scans built from Lab snapshots with one check and reads back the regressions
 * that Save reports, a Diff between two scans, and what Purge removes. The second test covers the
 * key ring: a short passphrase is refused for a new store, and a wrong one is refused for an
 * existing store.
 */
using System.Security.Cryptography;
using Argus.Core.Checks;
using Argus.Core.Logging;
using Argus.Core.Model;
using Argus.Example;
using Argus.Storage;
using Xunit;

namespace Argus.Tests;

public class ScanStoreTests
{
    private static readonly SafeLog Log = new(TextWriter.Null, LogLevel.Normal);
    private static readonly DateTimeOffset Start = new(2026, 1, 5, 8, 0, 0, TimeSpan.Zero);

    [Fact]
    public void SaveReportsRegressionsDiffAndPurgeRemoveOldScans()
    {
        var root = Directory.CreateTempSubdirectory("adx-store").FullName;
        using var store = ScanStore.Open("corp-lab", new PassphraseSource.Passphrase("a long lab passphrase"), Log, root);
        ICheck[] checks = [new UnconstrainedDelegationCheck()];
        // The sql flag chooses the snapshot: true yields the svc-sql finding and false lacks it,
        // as the diff below shows.
        ScanResult Scan(string id, bool sql, int day) => Lab.Scan(id, new ScanContext(Lab.Snapshot(sql)), Start.AddDays(day), checks);

        Assert.Empty(store.Save(Scan("s1", true, 0)));
        Assert.Empty(store.Save(Scan("s2", false, 7)));
        // s1 (day 0) has the finding and s2 (day 7) resolves it. s3 (day 14) has it again, so Save
        // reports one regression that names s2 as the scan that had resolved it.
        var regression = Assert.Single(store.Save(Scan("s3", true, 14)));
        Assert.Equal(("CN=svc-sql,CN=Users,DC=corp,DC=lab", "s2"), (regression.Dn, regression.ResolvedScanId));

        var diff = store.Diff("s1", "s2");
        Assert.Equal("svc-sql", Assert.Single(diff.Resolved).Name);
        Assert.Empty(diff.Added);

        // The cutoff is day 10, so s1 (day 0) and s2 (day 7) fall before it and are removed,
        // giving 2. Only s3 (day 14) is left, and s1's findings are gone too.
        Assert.Equal(2, store.Purge(Start.AddDays(10)));
        Assert.Equal(["s3"], store.Scans().Select(s => s.ScanId));
        Assert.Empty(store.FindingsOf("s1"));
    }

    [Fact]
    public void KeyRingRefusesAWrongPassphraseAndAShortNewOne()
    {
        var root = Directory.CreateTempSubdirectory("adx-store").FullName;
        // "too short" is refused with ArgumentException before any store named "short" exists.
        Assert.Throws<ArgumentException>(() => ScanStore.Open("short", new PassphraseSource.Passphrase("too short"), Log, root));
        ScanStore.Open("corp-lab", new PassphraseSource.Passphrase("the right passphrase"), Log, root).Dispose();
        // The store "corp-lab" now exists, so a different passphrase fails when its key is
        // unlocked.
        Assert.ThrowsAny<CryptographicException>(() => ScanStore.Open("corp-lab", new PassphraseSource.Passphrase("the wrong passphrase"), Log, root));
        using var reopened = ScanStore.Open("corp-lab", new PassphraseSource.Passphrase("the right passphrase"), Log, root);
        Assert.Empty(reopened.Scans());
    }
}
