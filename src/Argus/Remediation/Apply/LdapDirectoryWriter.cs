/*
 * Carries out the engine's directory writes over one LDAP connection to a single domain
 * controller, and confirms replication by reading each change back from the other controllers. The
 * constructor binds the pinned connection once, and Apply turns each LdapChange into a
 * single-attribute modify request on it. WaitForConvergence opens a short-lived connection per
 * other controller and polls Matches until each one reflects the change. Every connection comes
 * from Connect, so all use the process's Kerberos credentials with signing and sealing.
 */
using System.DirectoryServices.Protocols;
using System.Net;
using System.Runtime.Versioning;
using Argus.Core;
using Argus.Core.Logging;
using Argus.Remediation.Model;

namespace Argus.Remediation.Apply;

/// <summary>
/// Live write surface for <c>adx plan apply</c>: Kerberos bind with the caller's session
/// credentials, LDAP signing and sealing, pinned DC.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class LdapDirectoryWriter : IDirectoryWriter, IDisposable
{
    private readonly LdapConnection connection;
    /// <summary>
    /// Controllers polled in list order by WaitForConvergence; an empty list makes every wait
    /// succeed at once.
    /// </summary>
    private readonly IReadOnlyList<string> otherDcs;
    private readonly SafeLog log;

    /// <summary>Binds to the pinned DC with Kerberos + signing + sealing.</summary>
    public LdapDirectoryWriter(string pinnedDc, bool mayBeDomainName, IReadOnlyList<string> otherDcs, SafeLog log)
    {
        ArgumentNullException.ThrowIfNull(pinnedDc);
        this.PinnedDc = pinnedDc;
        this.otherDcs = otherDcs;
        this.log = log;
        // Binding happens here, so an unreachable or refusing controller fails construction rather
        // than the first write.
        this.connection = Connect(pinnedDc, mayBeDomainName);
    }

    /// <summary>LDAP identifier for the server on port 389; a plain host name unless it may be a domain name.</summary>
    public static LdapDirectoryIdentifier Identifier(string server, bool mayBeDomainName) =>
        new LdapDirectoryIdentifier(server, 389, !mayBeDomainName, false);

    /// <inheritdoc />
    public string PinnedDc { get; }

    /// <inheritdoc />
    public void Apply(LdapChange change)
    {
        ArgumentNullException.ThrowIfNull(change);
        DirectoryAttributeOperation operation = change.Operation switch
        {
            ChangeOperation.Add => DirectoryAttributeOperation.Add,
            ChangeOperation.Delete => DirectoryAttributeOperation.Delete,
            _ => DirectoryAttributeOperation.Replace
        };
        DirectoryAttributeModification modification = new DirectoryAttributeModification
        {
            Name = change.Attribute,
            Operation = operation
        };
        // A Delete without values is sent with no values, which LDAP treats as removing the whole
        // attribute.
        IReadOnlyList<string> values = change.Operation == ChangeOperation.Delete && change.Values.Count == 0
            ? Array.Empty<string>()
            : change.Values;
        foreach (string value in values)
        {
            // Binary descriptor values travel base64-encoded in the change and are decoded to raw
            // bytes before sending.
            if (change.BinarySd)
            {
                modification.Add(System.Convert.FromBase64String(value));
            }
            else
            {
                modification.Add(value);
            }
        }

        ModifyRequest request = new ModifyRequest(change.Dn, modification);
        // The DACL flag control limits the descriptor write to its DACL, leaving owner, group and
        // SACL untouched.
        if (change.BinarySd && string.Equals(change.Attribute, "nTSecurityDescriptor", StringComparison.OrdinalIgnoreCase))
        {
            request.Controls.Add(new SecurityDescriptorFlagControl(SecurityMasks.Dacl));
        }

        // Logged before sending, so attempts that then fail are recorded too.
        log.Warn("ldap.write", ("dc", PinnedDc), ("dn", change.Dn), ("attribute", change.Attribute), ("operation", change.Operation.ToString()));
        ModifyResponse response = (ModifyResponse)connection.SendRequest(request);
        // A non-success result becomes InvalidOperationException, one of the types the engine
        // catches and rolls back.
        if (response.ResultCode != ResultCode.Success)
        {
            throw new InvalidOperationException("LDAP modify failed: " + response.ResultCode);
        }
    }

    /// <inheritdoc />
    public bool WaitForConvergence(LdapChange change, TimeSpan timeout)
    {
        ArgumentNullException.ThrowIfNull(change);
        // One deadline covers all controllers together, so time spent on one shrinks what is left
        // for the rest. With a 60 s timeout and the first controller converging after 50 s, about
        // 10 s remain for the others.
        long deadline = Environment.TickCount64 + (long)timeout.TotalMilliseconds;
        foreach (string dc in otherDcs)
        {
            using LdapConnection other = Connect(dc, false);
            while (true)
            {
                if (Matches(other, change))
                {
                    break;
                }

                // The match is tested before the deadline, so a controller that already matches
                // passes even after time has run out; polls repeat every 5 s.
                if (Environment.TickCount64 > deadline)
                {
                    log.Warn("ldap.convergence-timeout", ("dc", dc), ("dn", change.Dn));
                    return false;
                }

                Thread.Sleep(TimeSpan.FromSeconds(5));
            }
        }

        return true;
    }

    /// <inheritdoc />
    public void Dispose() => this.connection.Dispose();

    /// <summary>
    /// Reads only the changed attribute of the entry itself, and a missing entry counts as not
    /// converged. Add needs every value present, Delete with values needs them all absent, and
    /// Delete without values needs the attribute empty. Other operations need the same value set in
    /// any order, except binary descriptors, where exactly one value must be present. All string
    /// comparisons ignore case.
    /// </summary>
    private static bool Matches(LdapConnection c, LdapChange change)
    {
        SearchRequest request = new SearchRequest(change.Dn, LdapFilter.Raw("(objectClass=*)").Text, SearchScope.Base, change.Attribute);
        if (change.BinarySd && string.Equals(change.Attribute, "nTSecurityDescriptor", StringComparison.OrdinalIgnoreCase))
        {
            request.Controls.Add(new SecurityDescriptorFlagControl(SecurityMasks.Dacl));
        }

        SearchResponse result = (SearchResponse)c.SendRequest(request);
        if (result.Entries.Count == 0)
        {
            return false;
        }

        DirectoryAttribute? attribute = result.Entries[0].Attributes[change.Attribute];
        List<string> present = attribute is null
            ? new List<string>()
            : change.BinarySd
                ? attribute.GetValues(typeof(byte[])).Cast<byte[]>().Select(Convert.ToBase64String).ToList()
                : attribute.GetValues(typeof(string)).Cast<string>().ToList();

        return change.Operation switch
        {
            ChangeOperation.Add => change.Values.All(v => present.Contains(v, StringComparer.OrdinalIgnoreCase)),
            ChangeOperation.Delete =>
                change.Values.Count == 0
                    ? present.Count == 0
                    : change.Values.All(v => !present.Contains(v, StringComparer.OrdinalIgnoreCase)),
            _ => change.BinarySd
                ? present.Count == 1
                : present.OrderBy(v => v, StringComparer.OrdinalIgnoreCase)
                    .SequenceEqual(change.Values.OrderBy(v => v, StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase)
        };
    }

    /// <summary>
    /// Referral chasing is off so reads and writes stay on the named server. Bind is called eagerly
    /// so credential or transport failures surface here.
    /// </summary>
    private static LdapConnection Connect(string server, bool mayBeDomainName)
    {
        LdapConnection c = new LdapConnection(Identifier(server, mayBeDomainName))
        {
            AuthType = AuthType.Kerberos,
            Credential = CredentialCache.DefaultNetworkCredentials
        };
        c.SessionOptions.ProtocolVersion = 3;
        c.SessionOptions.Signing = true;
        c.SessionOptions.Sealing = true;
        c.SessionOptions.ReferralChasing = ReferralChasingOptions.None;
        c.Bind();
        return c;
    }
}
