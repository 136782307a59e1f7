using System.Buffers.Binary;
using System.Globalization;

namespace Argus.Core.Security;

/// <summary>A security descriptor as the checks read it: its DACL, in order.</summary>
public sealed record SecurityDescriptorModel(IReadOnlyList<AceModel> Dacl);

/// <summary>One access-control entry. <see cref="ObjectType"/> is set for object ACEs (a property, property set or extended right).</summary>
public sealed record AceModel(string TrusteeSid, bool IsAllow, uint AccessMask, Guid? ObjectType = null, bool IsInherited = false);

/// <summary>Converts descriptor models to the self-relative binary form that nTSecurityDescriptor takes.</summary>
public static class SecurityDescriptorParser
{
    private const byte AccessAllowed = 0x00, AccessDenied = 0x01, AccessAllowedObject = 0x05, AccessDeniedObject = 0x06;
    private const byte InheritedAce = 0x10;
    private const ushort SelfRelative = 0x8000, DaclPresent = 0x0004, DaclAutoInherited = 0x0400;
    private const int HeaderSize = 20;

    /// <summary>
    /// Self-relative descriptor holding only the DACL (owner, group and SACL offsets zero), which is
    /// what a write under the DACL-only security-descriptor flag control expects.
    /// </summary>
    public static byte[] ToBinary(SecurityDescriptorModel sd)
    {
        ArgumentNullException.ThrowIfNull(sd);
        var aces = sd.Dacl.Select(Ace).ToList();
        // ACL revision 4 (ACL_REVISION_DS) is required once any object ACE is present.
        var revision = sd.Dacl.Any(a => a.ObjectType is not null) ? (byte)4 : (byte)2;
        var aclSize = 8 + aces.Sum(a => a.Length);
        var result = new byte[HeaderSize + aclSize];
        result[0] = 1; // revision
        var control = (ushort)(SelfRelative | DaclPresent | (sd.Dacl.Any(a => a.IsInherited) ? DaclAutoInherited : 0));
        BinaryPrimitives.WriteUInt16LittleEndian(result.AsSpan(2), control);
        BinaryPrimitives.WriteUInt32LittleEndian(result.AsSpan(16), HeaderSize); // DACL offset
        var acl = result.AsSpan(HeaderSize);
        acl[0] = revision;
        BinaryPrimitives.WriteUInt16LittleEndian(acl[2..], (ushort)aclSize);
        BinaryPrimitives.WriteUInt16LittleEndian(acl[4..], (ushort)aces.Count);
        var at = 8;
        foreach (var ace in aces)
        {
            ace.CopyTo(acl[at..]);
            at += ace.Length;
        }
        return result;
    }

    private static byte[] Ace(AceModel ace)
    {
        var sid = SidToBinary(ace.TrusteeSid);
        var isObject = ace.ObjectType is not null;
        var size = 8 + (isObject ? 4 + 16 : 0) + sid.Length;
        var bytes = new byte[size];
        bytes[0] = isObject
            ? (ace.IsAllow ? AccessAllowedObject : AccessDeniedObject)
            : (ace.IsAllow ? AccessAllowed : AccessDenied);
        bytes[1] = ace.IsInherited ? InheritedAce : (byte)0;
        BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(2), (ushort)size);
        BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(4), ace.AccessMask);
        var at = 8;
        if (isObject)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(8), 1); // ACE_OBJECT_TYPE_PRESENT
            ace.ObjectType!.Value.TryWriteBytes(bytes.AsSpan(12));
            at = 28;
        }
        sid.CopyTo(bytes, at);
        return bytes;
    }

    /// <summary>S-1-IA-SA1-...-SAn to its binary form (revision, count, 48-bit big-endian authority, little-endian sub-authorities).</summary>
    internal static byte[] SidToBinary(string sid)
    {
        var parts = sid.Split('-');
        if (parts.Length < 3 || !parts[0].Equals("S", StringComparison.OrdinalIgnoreCase) || parts.Length - 3 > 15)
        {
            throw new FormatException("Not a SID: " + sid);
        }
        var subCount = parts.Length - 3;
        var bytes = new byte[8 + 4 * subCount];
        bytes[0] = byte.Parse(parts[1], CultureInfo.InvariantCulture);
        bytes[1] = (byte)subCount;
        var authority = ulong.Parse(parts[2], CultureInfo.InvariantCulture);
        for (var i = 0; i < 6; i++)
        {
            bytes[7 - i] = (byte)(authority >> (8 * i));
        }
        for (var i = 0; i < subCount; i++)
        {
            BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(8 + 4 * i), uint.Parse(parts[3 + i], CultureInfo.InvariantCulture));
        }
        return bytes;
    }
}

/// <summary>SID helpers for the well-known groups.</summary>
public static class WellKnownSids
{
    /// <summary>The relative id (last sub-authority) of a SID, or null when the text is not a SID with one.</summary>
    public static uint? RidOf(string sid)
    {
        if (string.IsNullOrEmpty(sid) || !sid.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        var last = sid[(sid.LastIndexOf('-') + 1)..];
        return sid.Count(c => c == '-') >= 3 && uint.TryParse(last, NumberStyles.None, CultureInfo.InvariantCulture, out var rid) ? rid : null;
    }
}
