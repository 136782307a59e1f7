/*
 * Converts between the stored keycard entities (Keycard and DeletedKeycard) and the API Credential
 * object by registering AutoMapper maps in the profile constructor. Reading a keycard splits
 * packed integers into separate Credential fields: TriggerCode and Site become seven byte-sized
 * trigger codes, and Flags and AutoFlags become booleans. Writing a Credential back packs those
 * fields again and reads the destination keycard's current Flags, AutoFlags and StartDate, so
 * mapping onto an existing entity keeps bits and dates that the Credential does not carry. The
 * GsaKeyNumber helper turns a 32-character GSA credential string into a numeric key number and is
 * used in both directions.
 */
using AutoMapper;
using System;
using Flex.API.Helpers;
using Microsoft.Extensions.Primitives;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles
{
    /// <summary>
    /// An AutoMapper profile, so the maps below take effect only once the profile is added to a
    /// mapper configuration.
    /// </summary>
    public class CredentialMap : Profile
    {
        /// <summary>
        /// All map registration happens here; each CreateMap call defines one direction, and
        /// IgnoreNullValues at the end of each chain applies to every member of that map.
        /// </summary>
        public CredentialMap()
        {

            // Keycard to Credential. DoNotValidate keeps Personnel and the reserved columns out of
            // AutoMapper's unmapped-member validation, while PersonnelKey is read through the
            // Personnel navigation. TriggerCode is split into four bytes, low byte first, so
            // 0x04030201 gives TriggerCode1..4 = 1, 2, 3, 4. Site supplies TriggerCode5..7 by
            // dividing by 256 and 65536, so Site 0x030201 gives 1, 2, 3. CardNumber prefers the
            // key number derived from a 32-character card number string, falling back to
            // KeyNumber. AlwaysDownload is true when bit 0x100000 of Flags is set, and AutoFlags
            // bits 1, 2 and 4 feed the three auto and time-attendance booleans.
            CreateMap<Keycard, Credential>()
                .ForSourceMember(p => p.Personnel, p => p.DoNotValidate())
                .ForSourceMember(p => p.DRARAVANReserved1, p => p.DoNotValidate())
                .ForSourceMember(p => p.DRARAVANReserved2, p => p.DoNotValidate())
                .ForMember(p => p.KeyCardID, m => m.MapFrom(p=>p.KeycardID))
                .ForMember(p => p.UniqueKey, m => m.MapFrom(p => p.UniqueKey))
                .ForMember(p => p.AdaMode, m => m.MapFrom(p => p.ADAMode))
                .ForMember(p => p.AssaCredentialFormat, m => m.MapFrom(p => p.ASSACredentialFormat))
                .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
                .ForMember(p => p.Active, m => m.MapFrom(p => p.Active))
                .ForMember(p => p.DisabledReason, m => m.MapFrom(p => p.DisabledReason))
                .ForMember(p => p.HotStamp, m => m.MapFrom(p => p.HotStamp))
                .ForMember(p => p.IssueCode, m => m.MapFrom(p => p.IssueCode))
                .ForMember(p => p.LastAccessDate, m => m.MapFrom(p => p.LastAccessDate))
                .ForMember(p => p.LastAccessEvent, m => m.MapFrom(p => p.LastAccessEvent))
                .ForMember(p => p.PinExempt, m => m.MapFrom(p => p.PinExempt))
                .ForMember(p => p.Token, m => m.MapFrom(p => p.Token))
                .ForMember(p => p.PersonnelKey, m => m.MapFrom(p => p.Personnel.UniqueKey))
                .ForMember(p => p.VacationDate, m => m.MapFrom(p => p.VacationDate))
                .ForMember(p => p.VacationDuration, m => m.MapFrom(p => p.VacationDuration))
                .ForMember(p => p.Vip, m => m.MapFrom(p => p.VIP))
                .ForMember(p => p.GsaCredential, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.PinCode, m => m.MapFrom(p => p.PIN2))
                .ForMember(p => p.UseLimit, m => m.MapFrom(p => p.UseCount))
                .ForMember(p => p.Activation, m => m.MapFrom(p => p.StartDate))
                .ForMember(p => p.Expiration, m => m.MapFrom(p => p.StopDate))
                .ForMember(p => p.ApbLocation, m => m.MapFrom(p => p.APBMode))
                .ForMember(p => p.DontChangeApbLocation, m => m.MapFrom(p => p.DisableAPB))
                .ForMember(p => p.DontChangeUseCount, m => m.MapFrom(p => p.DisableUseCount))
                .ForMember(p => p.OneFreeApbPass, m => m.MapFrom(p => p.FreePass))
                .ForMember(p => p.Mode, m => m.MapFrom(p => p.FCMode))
                .ForMember(p => p.AssaFacilityCode, m => m.MapFrom(p => p.ASSAFacCode))
                .ForMember(p => p.Created, m => m.MapFrom(p => p.CreateDate))
                .ForMember(p => p.Updated, m => m.MapFrom(p => p.LastChangeDate))
                .ForMember(p => p.Printed, m => m.MapFrom(p => p.LastPrintDate))
                .ForMember(p => p.HostBasedMacro, m => m.MapFrom(p => p.HostMacro))
                .ForMember(p => p.TriggerCode1, m => m.MapFrom(p => p.TriggerCode & 0xFF))
                .ForMember(p => p.TriggerCode2, m => m.MapFrom(p => (p.TriggerCode >> 8) & 0xFF))
                .ForMember(p => p.TriggerCode3, m => m.MapFrom(p => (p.TriggerCode >> 16) & 0xFF))
                .ForMember(p => p.TriggerCode4, m => m.MapFrom(p => (p.TriggerCode >> 24) & 0xFF))
                .ForMember(p => p.TriggerCode5, m => m.MapFrom(p => (p.Site & 0xFF)))
                .ForMember(p => p.TriggerCode6, m => m.MapFrom(p => (p.Site / (256)) & 0xFF))
                .ForMember(p => p.TriggerCode7, m => m.MapFrom(p => (p.Site / (256 * 256)) & 0xFF))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => GsaKeyNumber(p.CardNumber) ?? p.KeyNumber))
                .ForMember(p => p.CardType, m => m.MapFrom(p => p.Cardtype))
                .ForMember(p => p.LastAccessLocation, m => m.Ignore())
                .ForMember(p => p.AlwaysDownload, m => m.MapFrom(p => (p.Flags & 1048576) == 1048576))
                .ForMember(p => p.AutoActivate, m => m.MapFrom(p => (p.AutoFlags & 1) == 1))
                .ForMember(p => p.AutoDeactivate, m => m.MapFrom(p => (p.AutoFlags & 2) == 2))
                .ForMember(p => p.IsTimeAttendance, m => m.MapFrom(p => (p.AutoFlags & 4) == 4))
                .ForMember(p => p.Override, m => m.MapFrom(p => p.OverrideCard))
                .IgnoreNullValues();

           

            // Credential to Keycard. Ignored members such as KeycardID, UniqueKey, TenantID,
            // CreateDate and LastChangeDate are never taken from the Credential, so they keep the
            // destination's values. DisabledReason is only copied when CardType is Disabled and
            // becomes -1 for every other type. The keycard's CardNumber string receives
            // GsaCredential, while the numeric KeyNumber is derived below.
            CreateMap<Credential, Keycard>()
                .ForMember(p => p.Personnel, p => p.Ignore())
                .ForMember(p => p.TenantID, p => p.Ignore())
                .ForMember(p => p.PIN, p => p.Ignore())
                .ForMember(p => p.DisabledDescription, p => p.Ignore())
                .ForMember(p => p.UpgradeDate, p => p.Ignore())
                .ForMember(p => p.UpgradeDuration, p => p.Ignore())
                .ForMember(p => p.AssetGroup, p => p.Ignore())
                .ForMember(p => p.RightsMask, p => p.Ignore())
                .ForMember(p => p.ThreatManager, p => p.Ignore())
                .ForMember(p => p.LastUsedAddress, p => p.Ignore())
                .ForMember(p => p.LastUsedTime, p => p.Ignore())
                .ForMember(p => p.DNAUSN, p => p.Ignore())
                .ForMember(p => p.EscortCode, p => p.Ignore())
                .ForMember(p => p.DRARAVANReserved1, p => p.Ignore())
                .ForMember(p => p.DRARAVANReserved2, p => p.Ignore())
                .ForMember(p => p.LastAccessAddr, p => p.Ignore())
                .ForMember(p => p.CreateDate, m => m.Ignore())
                .ForMember(p => p.UniqueKey, p => p.Ignore())
                .ForMember(p => p.KeycardID, p => p.Ignore())
                .ForMember(p => p.LastChangeDate, m => m.Ignore())
                .ForMember(p => p.Active, m => m.MapFrom(p => p.Active))
                .ForMember(p => p.DisabledReason, m => m.MapFrom(p => p.CardType == CredentialType.Disabled ? p.DisabledReason : -1))
                .ForMember(p => p.PIN2, m => m.MapFrom(p => p.PinCode))
                .ForMember(p => p.UseCount, m => m.MapFrom(p => p.UseLimit))
                // An omitted activation keeps the stored start date; a new keycard has none and starts now.
                .ForMember(p => p.StartDate, m => m.MapFrom((p, target) => p.Activation ?? target.StartDate ?? DateTime.Now))
                .ForMember(p => p.StopDate, m => m.MapFrom(p => p.Expiration))
                .ForMember(p => p.APBMode, m => m.MapFrom(p => p.ApbLocation))
                .ForMember(p => p.PinExempt, m => m.MapFrom(p => p.PinExempt))
                .ForMember(p => p.DisableAPB, m => m.MapFrom(p => p.DontChangeApbLocation))
                .ForMember(p => p.DisableUseCount, m => m.MapFrom(p => p.DontChangeUseCount))
                .ForMember(p => p.FreePass, m => m.MapFrom(p => p.OneFreeApbPass))
                .ForMember(p => p.FCMode, m => m.MapFrom(p => p.Mode))
                .ForMember(p => p.ASSAFacCode, m => m.MapFrom(p => p.AssaFacilityCode))
                .ForMember(p => p.LastPrintDate, m => m.MapFrom(p => p.Printed))
                .ForMember(p => p.HostMacro, m => m.MapFrom(p => p.HostBasedMacro))
                .ForMember(p => p.KeyNumber, m => m.MapFrom((source, target, dest) =>
                {
                    // A GsaCredential that yields a key number takes priority over the
                    // Credential's CardNumber.
                    var gsaKeyNumber = GsaKeyNumber(source.GsaCredential);
                    if (gsaKeyNumber.HasValue)
                        return gsaKeyNumber;
                    // Any GsaCredential that yields no key number, whether null, empty, of another
                    // length or with non-numeric groups, ends with the plain CardNumber, which may
                    // itself be null.
                    if (!string.IsNullOrEmpty(source.GsaCredential) && source.GsaCredential.Length != 32)
                    {
                        if (source.CardNumber.HasValue)
                            return source.CardNumber;
                    }
                    return source.CardNumber;
                }))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => p.GsaCredential))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.CredentialFormat, m => m.MapFrom(p => p.CredentialFormat))
                .ForMember(p => p.AgencyCode, m => m.MapFrom((source, target, dest) =>
                {
                    // AgencyCode is the first four characters of a 32-character GsaCredential read
                    // as an int, so "1234..." gives 1234; any other length, a null or empty
                    // string, or non-numeric characters give 0.
                    int value;
                    if (string.IsNullOrEmpty(source.GsaCredential) || source.GsaCredential.Length != 32 ||
                        !int.TryParse(source.GsaCredential.Substring(0, 4), out value))
                        return 0;
                    return value;
                }))
                .ForMember(p => p.AgencyCode, m => m.MapFrom((source, target, dest) =>
                {
                    int value;
                    if (string.IsNullOrEmpty(source.GsaCredential) || source.GsaCredential.Length != 32 ||
                        !int.TryParse(source.GsaCredential.Substring(0, 4), out value))
                        return 0;
                    return value;
                }))
                .ForMember(p => p.SystemCode, m => m.MapFrom((source, target, dest) =>
                {
                    // SystemCode uses the same rules as AgencyCode but reads characters 4 to 7, so
                    // "12345678..." gives 5678.
                    int value;
                    if (string.IsNullOrEmpty(source.GsaCredential) || source.GsaCredential.Length != 32 ||
                        !int.TryParse(source.GsaCredential.Substring(4, 4), out value))
                        return 0;
                    return value;
                }))
                .ForMember(p => p.Flags, m => m.MapFrom((source, target, dest) =>
                {
                    // Starts from the destination's current Flags so only the NoDemand setting
                    // changes; a null AlwaysDownload counts as false and clears it.
                    var flags = new DRARAVANFlags(target.Flags) { NoDemand = source.AlwaysDownload.GetValueOrDefault() };
                    return flags.ToInt();
                }))
                .ForMember(p => p.AutoFlags, m => m.MapFrom((source, target, dest) =>
                {
                    // A keycard with no AutoFlags starts from 0. The three settings are
                    // overwritten from the Credential, each null counting as false, while any
                    // other bits in the stored value pass through DRARAVANCardAutoFlags.
                    var autoFlags = new DRARAVANCardAutoFlags(target.AutoFlags.GetValueOrDefault(0))
                    {
                        AutoActivate = source.AutoActivate.GetValueOrDefault(),
                        AutoDeactivate = source.AutoDeactivate.GetValueOrDefault(),
                        TimeAttendance = source.IsTimeAttendance.GetValueOrDefault()
                    };
                    return autoFlags.ToInt();
                }))
                .ForMember(p => p.TriggerCode, m => m.MapFrom((source, target, dest) =>
                {
                    // Rebuilds TriggerCode from the four bytes split out by the reverse map;
                    // multiplying by 256 matches a shift by 8 for byte values. Trigger codes 1, 2,
                    // 3, 4 give 0x04030201, which is 67305985.
                    return (source.TriggerCode1 | (source.TriggerCode2 * 256)) | (source.TriggerCode3 << 16) | (source.TriggerCode4 << 24);


                }))
                .ForMember(p => p.Site, m => m.MapFrom((source, target, dest) =>
                {
                    // Rebuilds Site from trigger codes 5 to 7, the inverse of the divisions in the
                    // reverse map; 1, 2, 3 give 0x030201, which is 197121.
                    return ((source.TriggerCode5) | (source.TriggerCode6 * 256)) | (source.TriggerCode7 << 16);
                }))
                .ForMember(p => p.OverrideCard, m => m.MapFrom(p => p.Override))
                .IgnoreNullValues()
                ;

            // DeletedKeycard to Credential repeats the keycard conversions for trigger codes,
            // Site, CardNumber, GsaCredential and AlwaysDownload. Members not listed here are left
            // to AutoMapper's name matching, and null source values are skipped.
            CreateMap<Flex.EntityFrameworkCore.DeletedKeycard, Credential>()
                .ForMember(p => p.KeyCardID, m => m.MapFrom(p => p.KeycardID))
                .ForMember(p => p.AdaMode, m => m.MapFrom(p => p.ADAMode))
                .ForMember(p => p.Active, m => m.MapFrom(p => p.Active))
                .ForMember(p => p.DisabledReason, m => m.MapFrom(p => p.DisabledReason))
                .ForMember(p => p.HotStamp, m => m.MapFrom(p => p.HotStamp))
                .ForMember(p => p.IssueCode, m => m.MapFrom(p => p.IssueCode))
                .ForMember(p => p.Token, m => m.MapFrom(p => p.Token))
                .ForMember(p => p.VacationDate, m => m.MapFrom(p => p.VacationDate))
                .ForMember(p => p.VacationDuration, m => m.MapFrom(p => p.VacationDuration))
                .ForMember(p => p.Vip, m => m.MapFrom(p => p.VIP))
                .ForMember(p => p.GsaCredential, m => m.MapFrom(p => p.CardNumber))
                .ForMember(p => p.FacilityCode, m => m.MapFrom(p => p.FacilityCode))
                .ForMember(p => p.UseLimit, m => m.MapFrom(p => p.UseCount))
                .ForMember(p => p.Activation, m => m.MapFrom(p => p.StartDate))
                .ForMember(p => p.Expiration, m => m.MapFrom(p => p.StopDate))
                .ForMember(p => p.ApbLocation, m => m.MapFrom(p => p.APBMode))
                .ForMember(p => p.DontChangeApbLocation, m => m.MapFrom(p => p.DisableAPB))
                .ForMember(p => p.DontChangeUseCount, m => m.MapFrom(p => p.DisableUseCount))
                .ForMember(p => p.OneFreeApbPass, m => m.MapFrom(p => p.FreePass))
                .ForMember(p => p.TriggerCode1, m => m.MapFrom(p => p.TriggerCode & 0xFF))
                .ForMember(p => p.TriggerCode2, m => m.MapFrom(p => (p.TriggerCode >> 8) & 0xFF))
                .ForMember(p => p.TriggerCode3, m => m.MapFrom(p => (p.TriggerCode >> 16) & 0xFF))
                .ForMember(p => p.TriggerCode4, m => m.MapFrom(p => (p.TriggerCode >> 24) & 0xFF))
                .ForMember(p => p.TriggerCode5, m => m.MapFrom(p => (p.Site & 0xFF)))
                .ForMember(p => p.TriggerCode6, m => m.MapFrom(p => (p.Site / (256)) & 0xFF))
                .ForMember(p => p.TriggerCode7, m => m.MapFrom(p => (p.Site / (256 * 256)) & 0xFF))
                .ForMember(p => p.CardNumber, m => m.MapFrom(p => GsaKeyNumber(p.CardNumber) ?? p.KeyNumber))
                .ForMember(p => p.CardType, m => m.MapFrom(p => p.Cardtype))
                .ForMember(p => p.LastAccessLocation, m => m.Ignore())
                .ForMember(p => p.AlwaysDownload, m => m.MapFrom(p => (p.Flags & 1048576) == 1048576))
                .IgnoreNullValues();

        }
        /// <summary>
        /// Builds an 18-digit number: the prefix "99" followed by four random four-digit groups.
        /// Groups 0012, 3456, 0000 and 9998 give 990012345600009998.
        /// </summary>
        private static long RandomPivI()
        {
            String i = "99";
            // A new Random is created on each call, so results depend on its default seeding.
            var random = new Random();
            for (var j = 0; j < 4; j++)
            {
                // Next(0, 9999) excludes its upper bound, so each group is 0000 to 9998; "d4"
                // zero-pads it so the string is always 18 characters long.
                i = i + random.Next(0, 9999).ToString("d4");
            }
            // The largest possible result, 999998999899989998, is below long.MaxValue, so the
            // parse cannot overflow.
            return long.Parse(i);
        }

        /// <summary>
        /// The key number of a 32-character GSA credential, or null. The digit groups are 4, 4 and
        /// 6 characters long and are joined as decimal digits. For example, "1234" + "5678" +
        /// "901234" gives 1234*10^10 + 5678*10^6 + 901234 = 12345678901234. Using TryParse means a
        /// non-numeric prefix gives null instead of throwing.
        /// </summary>
        private static ulong? GsaKeyNumber(string gsaCredential)
        {
            // A null string fails the length test through the null-conditional operator, and
            // characters from index 14 onward play no part in the result. The largest value, about
            // 9.999 times 10^13, fits easily in a ulong.
            if (gsaCredential?.Length == 32
                && ulong.TryParse(gsaCredential.Substring(0, 4), out var high)
                && ulong.TryParse(gsaCredential.Substring(4, 4), out var low)
                && ulong.TryParse(gsaCredential.Substring(8, 6), out var custom))
                return high * 10000000000L + low * 1000000 + custom;
            // Strings that are not exactly 32 characters, or that have a non-numeric group, give
            // null so that callers fall back to another number.
            return null;
        }
    }
}
