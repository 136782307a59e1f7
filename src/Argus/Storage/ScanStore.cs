/*
 * Keeps an encrypted, per-tenant SQLite history of scan results and works out which findings came
 * back after being fixed. Opening a store validates the tenant tag, creates the tables and then
 * loads or creates the data key, which every later read and write of a sealed subject needs. Save
 * writes a scan and its findings in one transaction, updates the fixed table against the previous
 * latest scan, and returns newly opened regressions. FindingsOf, Diff and Scans read the history
 * back, and Purge deletes old scans and then runs VACUUM outside the transaction.
 */
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;
using Argus.Core.Checks;
using Argus.Core.Logging;
using Argus.Core.Model;
using Microsoft.Data.Sqlite;

namespace Argus.Storage;

/// <summary>
/// Built by FindingsOf from the plain columns plus the decrypted subject; Name is null when the
/// sealed name was empty, and the sealed SID is not carried here.
/// </summary>
public sealed record StoredFinding(
    string FindingId,
    string CheckId,
    string Severity,
    string Dn,
    string? Name);

public sealed record StoredScan(
    string ScanId,
    DateTimeOffset AsOf,
    DateTimeOffset StoredAt,
    int Exposure,
    int Tier0Paths,
    int NhiPathsToTier0);

/// <summary>
/// Added holds findings in To but not From, Resolved holds those in From but not To, and Persisting
/// counts ids present in both; both lists are ordered by check id, then finding id.
/// </summary>
public sealed record ScanDiff(
    string From,
    string To,
    IReadOnlyList<StoredFinding> Added,
    IReadOnlyList<StoredFinding> Resolved,
    int Persisting);

/// <summary>
/// What was fixed in an earlier scan and is back: the finding was present,
/// absent, and is present again.
/// </summary>
public sealed record StoredRegression(
    string FindingId,
    string CheckId,
    string Severity,
    string Dn,
    string ResolvedScanId);

/// <summary>
/// Local scan history, encrypted. One database per tenant tag
/// under LocalApplicationData\AdArgus.
///
/// Key model: a per-tenant DEK is wrapped either by a passphrase-derived key
/// (PBKDF2, 600k iterations) or by machine-scope DPAPI. The wrapping mode is
/// named in the keyring row.
/// Plain columns (id, timestamps, check id, severity) stay queryable; the
/// subject identity is sealed.
///
/// Retention: a scan older than the cutoff is deleted **and VACUUMed**, with
/// secure_delete on, so the old ciphertext does not linger in free pages.
/// </summary>
public sealed class ScanStore : IDisposable
{
    /// <summary>
    /// One year.
    /// </summary>
    public const int DefaultRetentionDays = 365;

    /// <summary>
    /// Associated data for every subject seal and open, so a subject blob only opens under this
    /// same context string.
    /// </summary>
    private const string SubjectContext = "adx:subject:v1";
    private readonly SqliteConnection db;
    /// <summary>
    /// The unwrapped data key, held for the store's lifetime and zeroed in Dispose.
    /// </summary>
    private readonly byte[] dek;
    private readonly SafeLog log;

    private ScanStore(string path, PassphraseSource source, SafeLog log)
    {
        this.log = log;
        Path = path;
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
        // Pooling is off, so disposing the connection closes the database file rather than parking
        // it in a pool.
        db = new SqliteConnection(new SqliteConnectionStringBuilder
        {
            DataSource = path,
            Mode = SqliteOpenMode.ReadWriteCreate,
            Pooling = false
        }.ToString());
        db.Open();
        // The rollback journal is removed after each transaction, and secure_delete makes SQLite
        // overwrite deleted content instead of leaving it in free pages.
        Exec("PRAGMA journal_mode=DELETE; PRAGMA secure_delete=ON;");
        // The keyring check on id = 1 allows at most one key row per database; only the findings
        // subject column is sealed.
        Exec("""
            CREATE TABLE IF NOT EXISTS keyring (id INTEGER PRIMARY KEY CHECK (id = 1), wrap_kind TEXT NOT NULL,
                salt BLOB, iterations INTEGER, wrapped_dek BLOB NOT NULL, check_value BLOB NOT NULL);
            CREATE TABLE IF NOT EXISTS scans (scan_id TEXT PRIMARY KEY, as_of TEXT NOT NULL,
                stored_at TEXT NOT NULL, exposure INTEGER NOT NULL, tier0_paths INTEGER NOT NULL, nhi_paths INTEGER NOT NULL);
            CREATE TABLE IF NOT EXISTS findings (scan_id TEXT NOT NULL, finding_id TEXT NOT NULL, check_id TEXT NOT NULL,
                severity TEXT NOT NULL, subject BLOB NOT NULL, PRIMARY KEY (scan_id, finding_id));
            CREATE TABLE IF NOT EXISTS fixed (finding_id TEXT PRIMARY KEY, check_id TEXT NOT NULL, fixed_in TEXT NOT NULL, regressed_in TEXT);
            """);
        // Runs after the tables exist because it reads and may insert the keyring row.
        dek = LoadOrCreateKey(source);
    }

    public string Path { get; }

    public static string DefaultRoot =>
        System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AdArgus");

    public static string PathFor(string tenant, string? root = null)
    {
        ArgumentNullException.ThrowIfNull(tenant);
        // For example, "acme-01" passes, while "", a 65-character tag or "a/b" throws, which keeps
        // the tag usable as a single file name.
        if (tenant.Length == 0 || tenant.Length > 64 ||
            !tenant.All(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_'))
        {
            throw new ArgumentException("Tenant tags are 1-64 characters of [A-Za-z0-9_-].", nameof(tenant));
        }
        // For tenant "acme-01" this gives root\tenants\acme-01.adxdb.
        return System.IO.Path.Combine(root ?? DefaultRoot, "tenants", tenant + ".adxdb");
    }

    public static ScanStore Open(string tenant, PassphraseSource source, SafeLog log, string? root = null)
        => new(PathFor(tenant, root), source, log);

    /// <summary>
    /// Returns the regressions this save *opened*: findings recorded as fixed
    /// whose fingerprint is present again.
    /// </summary>
    public IReadOnlyList<StoredRegression> Save(ScanResult result)
    {
        ArgumentNullException.ThrowIfNull(result);
        using var tx = db.BeginTransaction();
        // Read before this scan's row is inserted, so it names the latest earlier scan by as_of,
        // or this same id on a re-save.
        var previous = LatestScanId(tx);
        Exec("INSERT OR REPLACE INTO scans VALUES ($id, $asof, $stored, $exp, $t0, $nhi)", tx,
            ("$id", result.ScanId), ("$asof", result.AsOf.ToString("o", CultureInfo.InvariantCulture)),
            ("$stored", DateTimeOffset.FromUnixTimeSeconds(result.AsOf.ToUnixTimeSeconds()).ToString("o", CultureInfo.InvariantCulture)),
            ("$exp", result.Exposure.Score), ("$t0", result.Graph?.Tier0PathCount ?? 0),
            ("$nhi", result.Graph?.NhisWithPathToTier0 ?? 0));
        // Replace the scan's findings rather than duplicating on re-save.
        Exec("DELETE FROM findings WHERE scan_id = $id", tx, ("$id", result.ScanId));
        // Keyed by finding id; if a scan repeats an id, the last one wins here and in the findings
        // table.
        var current = new Dictionary<string, Finding>(StringComparer.Ordinal);
        foreach (var finding in result.Findings)
        {
            current[finding.FindingId] = finding;
            // The subject is sealed as a JSON array of DN, name and SID, with empty strings
            // standing in for a missing name or SID.
            var subject = JsonSerializer.Serialize(new[]
            {
                finding.Subject.Dn.Value, finding.Subject.Name?.Value ?? "", finding.Subject.Sid ?? ""
            });
            Exec("INSERT OR REPLACE INTO findings VALUES ($s, $f, $c, $sev, $subj)", tx,
                ("$s", result.ScanId), ("$f", finding.FindingId), ("$c", finding.CheckId),
                ("$sev", finding.Severity.ToString()), ("$subj", Crypto.SealString(dek, subject, SubjectContext)));
        }
        // Regression = fixed earlier, fingerprint returned now (right away or
        // at any later scan — the flag lives until the next fix overrides it).
        var regressions = new List<StoredRegression>();
        // Only open fixes (regressed_in NULL) are checked, so a finding that stays present after
        // regressing is reported once, not on every scan.
        using (var check = Command("SELECT finding_id, fixed_in FROM fixed WHERE regressed_in IS NULL", tx))
        using (var read = check.ExecuteReader())
        {
            while (read.Read())
            {
                // For example, F1 present in scan A and absent in B gives fixed(F1, B); F1 present
                // in C is returned with ResolvedScanId B and marked regressed_in C.
                if (current.TryGetValue(read.GetString(0), out var back))
                {
                    regressions.Add(new StoredRegression(back.FindingId, back.CheckId, back.Severity.ToString(), back.Subject.Dn.Value, read.GetString(1)));
                }
            }
        }
        foreach (var r in regressions)
        {
            Exec("UPDATE fixed SET regressed_in = $s WHERE finding_id = $f", tx,
                ("$s", result.ScanId), ("$f", r.FindingId));
        }
        // Skipped on a re-save of the latest scan, since comparing a scan with itself would mark
        // nothing fixed.
        if (previous is not null && previous != result.ScanId)
        {
            foreach (var gone in FindingsOf(previous, tx).Where(o => !current.ContainsKey(o.FindingId)))
            {
                // A finding that disappears again after regressing is reset to fixed_in this scan
                // with regressed_in cleared, making it eligible to regress again.
                Exec("INSERT INTO fixed VALUES ($f, $c, $s, NULL) ON CONFLICT(finding_id) DO UPDATE SET fixed_in = $s, regressed_in = NULL", tx,
                    ("$f", gone.FindingId), ("$c", gone.CheckId), ("$s", result.ScanId));
            }
        }
        tx.Commit();
        log.Info("store.saved", ("scan", result.ScanId), ("findings", current.Count), ("regressions", regressions.Count));
        // Sorted by check id, then finding id, ordinally, for a stable order.
        return [.. regressions.OrderBy(r => r.CheckId, StringComparer.Ordinal).ThenBy(r => r.FindingId, StringComparer.Ordinal)];
    }

    /// <summary>Oldest first.</summary>
    public IReadOnlyList<StoredScan> Scans()
    {
        var list = new List<StoredScan>();
        // as_of is stored in round-trip "o" format; ties on it are broken by scan id.
        using var cmd = Command("SELECT scan_id, as_of, stored_at, exposure, tier0_paths, nhi_paths FROM scans ORDER BY as_of, scan_id");
        using var r = cmd.ExecuteReader();
        while (r.Read())
        {
            list.Add(new StoredScan(
                r.GetString(0), DateTimeOffset.Parse(r.GetString(1), CultureInfo.InvariantCulture),
                DateTimeOffset.Parse(r.GetString(2), CultureInfo.InvariantCulture),
                r.GetInt32(3), r.GetInt32(4), r.GetInt32(5)));
        }
        return list;
    }

    public ScanDiff Diff(string fromScan, string toScan)
    {
        // An unknown scan id yields an empty dictionary, so every finding of the other scan counts
        // as added or resolved.
        var from = FindingsOf(fromScan).ToDictionary(f => f.FindingId, StringComparer.Ordinal);
        var to = FindingsOf(toScan).ToDictionary(f => f.FindingId, StringComparer.Ordinal);
        return new ScanDiff(
            fromScan, toScan,
            [.. to.Values.Where(f => !from.ContainsKey(f.FindingId)).OrderBy(f => f.CheckId, StringComparer.Ordinal).ThenBy(f => f.FindingId, StringComparer.Ordinal)],
            [.. from.Values.Where(f => !to.ContainsKey(f.FindingId)).OrderBy(f => f.CheckId, StringComparer.Ordinal).ThenBy(f => f.FindingId, StringComparer.Ordinal)],
            to.Keys.Count(from.ContainsKey));
    }

    public IReadOnlyList<StoredFinding> FindingsOf(string scanId, SqliteTransaction? tx = null)
    {
        var list = new List<StoredFinding>();
        // Accepts Save's transaction so it can read rows inside a write not yet committed.
        using var cmd = Command("SELECT finding_id, check_id, severity, subject FROM findings WHERE scan_id = $s ORDER BY finding_id", tx);
        cmd.Parameters.AddWithValue("$s", scanId);
        using var r = cmd.ExecuteReader();
        while (r.Read())
        {
            // A JSON null falls back to three empty strings so indexing below stays in range.
            var subject = JsonSerializer.Deserialize<string[]>(Crypto.OpenString(dek, (byte[])r["subject"], SubjectContext)) ?? new[] { "", "", "" };
            // Index 0 is the DN and index 1 the name; the SID at index 2 is dropped.
            list.Add(new StoredFinding(r.GetString(0), r.GetString(1), r.GetString(2), subject[0], subject[1].Length == 0 ? null : subject[1]));
        }
        return list;
    }

    /// <summary>
    /// Deletes scans older than <paramref name="cutoff"/> completely —
    /// findings with them — and reclaims the pages.
    /// </summary>
    public int Purge(DateTimeOffset cutoff)
    {
        using var tx = db.BeginTransaction();
        var old = new List<string>();
        // Compares as_of against the cutoff formatted the same way as stored values.
        using (var cmd = Command("SELECT scan_id FROM scans WHERE as_of < $c", tx))
        {
            cmd.Parameters.AddWithValue("$c", cutoff.ToString("o", CultureInfo.InvariantCulture));
            using var r = cmd.ExecuteReader();
            while (r.Read()) { old.Add(r.GetString(0)); }
        }
        foreach (var id in old)
        {
            Exec("DELETE FROM findings WHERE scan_id = $s", tx, ("$s", id));
            Exec("DELETE FROM scans WHERE scan_id = $s", tx, ("$s", id));
        }
        tx.Commit();
        // Runs after Commit because SQLite cannot VACUUM inside a transaction; it rebuilds the
        // file so freed pages are dropped.
        Exec("VACUUM;");
        return old.Count;
    }

    public void Dispose()
    {
        // Zeroes the key before closing the connection.
        CryptographicOperations.ZeroMemory(dek);
        db.Dispose();
        SqliteConnection.ClearAllPools();
    }

    private string? LatestScanId(SqliteTransaction tx)
    {
        using var cmd = Command("SELECT scan_id FROM scans ORDER BY as_of DESC, scan_id DESC LIMIT 1", tx);
        // ExecuteScalar yields null on an empty table, which becomes a null id.
        return cmd.ExecuteScalar() as string;
    }

    private byte[] LoadOrCreateKey(PassphraseSource source)
    {
        using (var select = Command("SELECT wrap_kind, salt, iterations, wrapped_dek, check_value FROM keyring WHERE id = 1"))
        using (var row = select.ExecuteReader())
        {
            // An existing keyring row means the store already exists, so its recorded wrapping
            // mode decides how the supplied source must unwrap the key.
            if (row.Read())
            {
                var kind = row.GetString(0);
                var wrapped = (byte[])row["wrapped_dek"];
                var check = (byte[])row["check_value"];
                byte[]? key = null;
                if (kind == "passphrase" && source is PassphraseSource.Passphrase pp)
                {
                    // Uses the salt and iteration count stored in the row, not the creation
                    // constants.
                    var kek = Crypto.DeriveKek(pp.Value, (byte[])row["salt"], row.GetInt32(2));
                    key = Crypto.Open(kek, wrapped, "adx:dek"u8);
                    CryptographicOperations.ZeroMemory(kek);
                }
                else if (kind == "dpapi-machine" && source is PassphraseSource.DpapiMachine dm && OperatingSystem.IsWindows())
                {
                    key = Crypto.DpapiMachineUnprotect(wrapped, File.ReadAllBytes(dm.EntropyFile));
                }
                else
                {
                    // Reached when the source does not match the stored mode, or for a DPAPI store
                    // opened off Windows.
                    throw new CryptographicException(
                        $"This tenant store was created with a different key-wrapping method ({kind}).");
                }
                Crypto.Open(key, check, "adx:check"u8);   // proves the caller has the right credential
                return key;
            }
        }
        // First open only: a fresh key plus a check value sealed under it, which later opens
        // verify against.
        var dek = Crypto.NewKey();
        var checkValue = Crypto.Seal(dek, "adx-store-v1"u8, "adx:check"u8);
        switch (source)
        {
            case PassphraseSource.Passphrase pp:
                // The length rule applies only when the store is created, not when it is reopened.
                if (pp.Value.Length < 12)
                {
                    throw new ArgumentException("Scan-history passphrases must be at least 12 characters.");
                }
                // A 16-byte random salt and 600000 iterations are both written to the row for
                // later derivation.
                var salt = RandomNumberGenerator.GetBytes(16);
                var kek = Crypto.DeriveKek(pp.Value, salt, 600000);
                Exec("INSERT INTO keyring VALUES (1, 'passphrase', $salt, $it, $w, $c)",
                    null, ("$salt", salt), ("$it", 600000),
                    ("$w", Crypto.Seal(kek, dek, "adx:dek"u8)), ("$c", checkValue));
                CryptographicOperations.ZeroMemory(kek);
                break;
            // Off Windows this case does not match and the default branch throws.
            case PassphraseSource.DpapiMachine dm when OperatingSystem.IsWindows():
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(dm.EntropyFile)!);
                // The 32-byte entropy file is created once and reused, so it must survive for the
                // key to be unwrapped again.
                if (!File.Exists(dm.EntropyFile))
                {
                    File.WriteAllBytes(dm.EntropyFile, RandomNumberGenerator.GetBytes(32));
                }
                log.Warn("store.dpapi-machine", ("caveat", "any local principal on this host can unwrap machine-scope DPAPI data"));
                Exec("INSERT INTO keyring VALUES (1, 'dpapi-machine', NULL, NULL, $w, $c)",
                    null, ("$w", Crypto.DpapiMachineProtect(dek, File.ReadAllBytes(dm.EntropyFile))), ("$c", checkValue));
                break;
            default:
                throw new CryptographicException("Unsupported key source.");
        }
        return dek;
    }

    /// <summary>
    /// Attaches the optional transaction; callers own and dispose the returned command.
    /// </summary>
    private SqliteCommand Command(string sql, SqliteTransaction? tx = null)
    {
        var cmd = db.CreateCommand();
        cmd.CommandText = sql;
        cmd.Transaction = tx;
        return cmd;
    }

    /// <summary>
    /// Binds each name/value pair with AddWithValue and runs the statement, discarding the row
    /// count.
    /// </summary>
    private void Exec(string sql, SqliteTransaction? tx = null, params (string name, object value)[] parameters)
    {
        using var cmd = Command(sql, tx);
        foreach (var (name, value) in parameters) { cmd.Parameters.AddWithValue(name, value); }
        cmd.ExecuteNonQuery();
    }
}
