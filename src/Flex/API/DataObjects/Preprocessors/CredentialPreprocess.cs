/*
 * Prepares and checks credential (card) data before the API stores it, and checks simple
 * preconditions for access-level and mobile operations. OnInsert and OnUpdate load settings, find
 * the cardholder's newest active card and fill empty fields from settings defaults. They then run
 * checks that each return null on a pass or a ValidationFailure, and gather the failures into one
 * list. OnInsert also copies empty fields from the active card, adjusts the issue code and may
 * mark the card inactive. Several steps write back into the passed Credential (Mode, UniqueKey,
 * FacilityCode, Expiration, IssueCode, CardType, Active), so later steps see earlier changes and
 * call order matters.
 */
using System.Text;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Flex.API.DataObjects.Settings;
using Flex.Audit;
using Flex.Authorization;
using Flex.Common.License;
using Flex.EntityFrameworkCore;
using FluentValidation.Results;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using System.Reflection;
using static Flex.API.DataObjects.Settings.Settings;
using Flex.Privileges;
using Flex.API.Services;
using Flex.Common.Validation;
using ValidationFailure = FluentValidation.Results.ValidationFailure;

namespace Flex.API.DataObjects.Preprocessors
{
    public class CredentialPreprocess : BasicPreprocess
    {
        private readonly IMapper _mapper;
        private readonly IFlexAudit _audit;
        private readonly ISession<CredentialPreprocess> _logger;
        private readonly LicenseProvider<DRARAVANFusion> _licenseProvider;
        /// <summary>
        /// Credential properties that DuplicateCredential may copy from the active card into a new
        /// one. PropertyInfo&lt;T&gt; drops any name here that matches no Credential property, with
        /// no error, so a misspelled entry silently stops that field from being copied.
        /// </summary>
        readonly IEnumerable<PropertyInfo> _copyFields = PropertyInfo<Credential>("Activation", "Expiration", "CardType",
            "AutoActivate", "AutoDeactivate", "IsTimeAttendance",
            "FacilityCode", "AlwaysDownload", "VacationDate",
            "VacationDuration", "PinCode", "PinExempt", "TriggerCode5",
            "TriggerCode6", "TriggerCode7", "Mode", "TriggerCode1",
            "TriggerCode2", "TriggerCode3", "TriggerCode4",
            "AssaCredentialFormat", "AssaFacilityCode", "IssueCode");

        public CredentialPreprocess(ISession<CredentialPreprocess> logger,
                                    IMapper mapper,
                                    DraravanFusionModel context,
                                    ISettingsService settings,
                                    IOperatorRightsStore operatorRights,
                                    IFlexAudit audit,
                                     LicenseProvider<DRARAVANFusion> licenseProvider)
            : base(context, settings, operatorRights)
        {
            _logger = logger;
            _mapper = mapper;
            _audit = audit;
            _licenseProvider = licenseProvider;
        }

        /// <summary>
        /// Here uniqueKey is matched against the owning personnel record when the active card is
        /// looked up. The card-number check also writes it into credential.UniqueKey when the
        /// credential has none.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnInsert(Guid uniqueKey, Credential credential, bool addDefaultAccessLevels)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> result = new();

                // When settings cannot be loaded, the caller gets an empty list, and no defaults
                // or checks are applied.
                var settings = await LoadSettingsAsync();
                if (settings == null) {
                    return result;
                }

                // The cardholder's newest active card, or null. It drives the defaults, the
                // facility-code rule, field copying and the issue-code logic below.
                Credential active = CurrentActiveCard(uniqueKey);

                // Defaults are applied before the checks so that a defaulted facility code, mode
                // or expiration is what gets validated. For example, a missing Mode takes the
                // configured default instead of being forced to WiegandNormal by the duplicate
                // card-number check.
                ApplyDefaultFacilityCode(settings, uniqueKey, active, credential);
                ApplyDefaultCardMode(settings, uniqueKey, active, credential);
                ApplyDefaultDeactivationDate(settings, uniqueKey, active, credential);

                // Out-of-range numbers are reported here, which is why the duplicate card-number
                // check can skip them.
                result.SafeAddRange(EnsureCredentialIsInBounds(credential));

                // Arguments are evaluated left to right. CheckForDuplicatesCardNumbers can assign
                // credential.UniqueKey and Mode, and the PIN check and CanSetCredentialType that
                // follow read credential.UniqueKey. Reordering these changes which stored card
                // they exclude or compare against.
                result.SafeAddRange(EnsureFacilityCode(settings, uniqueKey, active, credential),
                                    EnsureGsaCredentialOrCardNumber(credential),
                                    CheckForDuplicatesCardNumbers(settings, uniqueKey, credential),
                                    CheckForDuplicatesPins(settings, uniqueKey, credential),
                                    await CanSetCredentialType(credential));

                result.SafeAddRange(EnsureValidTriggerCodes(credential));


                // Runs after all checks, so fields copied from the active card here are not
                // validated above. It must come before IncrementIssueCode, which relies on
                // IssueCode having been copied: active 3, target null, copied to 3, then
                // incremented to 4.
                DuplicateCredential(settings, uniqueKey, active, credential);

                IncrementIssueCode(settings, uniqueKey, active, credential);

                // Runs after copying, so a CardType copied from the active card is kept and the
                // default only fills a type that is still null.
                ApplyDefaultCardType(settings, uniqueKey, active, credential);

                // Sees CardType after copying and defaulting, so a Disabled type filled in above
                // can satisfy this check.
                result.SafeAdd(EnsureCardIsDisabledForDisabledMode(active, credential));

                // Last step. It can only clear Active; it never sets it to true.
                DeactivateNewCredential(settings, uniqueKey, credential);

                return result;
            }
        }

        /// <summary>
        /// Lighter than OnInsert: there is no default expiration, no GsaCredential-or-CardNumber
        /// requirement, no copying from the active card, no issue-code change and no deactivation.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnUpdate(Guid uniqueKey, Credential credential)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> result = new();

                var settings = await LoadSettingsAsync();
                if (settings == null) {
                    return result;
                }

                Credential active = CurrentActiveCard(uniqueKey);

                ApplyDefaultFacilityCode(settings, uniqueKey, active, credential);
                ApplyDefaultCardMode(settings, uniqueKey, active, credential);

                result.SafeAddRange(EnsureValidTriggerCodes(credential));

                // The same left-to-right dependency as in OnInsert applies: the card-number check
                // may set credential.UniqueKey before the PIN check and the card-type rights check
                // read it.
                result.SafeAddRange(EnsureFacilityCode(settings, uniqueKey, active, credential),
                                    CheckForDuplicatesCardNumbers(settings, uniqueKey, credential),
                                    CheckForDuplicatesPins(settings, uniqueKey, credential),
                                    await CanSetCredentialType(credential));

                // Runs later than in OnInsert; this only changes the order of entries in the
                // returned list.
                result.SafeAddRange(EnsureCredentialIsInBounds(credential));

                ApplyDefaultCardType(settings, uniqueKey, active, credential);

                result.SafeAdd(EnsureCardIsDisabledForDisabledMode(active, credential));

                return result;
            }
        }

        /// <summary>
        /// In this hook and the access-level hooks below, uniqueKey is a card key checked against
        /// Keycards.UniqueKey, not a personnel key.
        /// </summary>
        public IEnumerable<ValidationFailure> OnRemoveAllAccessLevels(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> results = new();
                results.SafeAddRange(EnsureCredentialExists(uniqueKey));

                return results;
            }
        }

        public IEnumerable<ValidationFailure> OnRemovePrecisionAccessLevels(Guid uniqueKey, List<Guid> doorKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> results = new();
                // Both checks always run and are returned together, so an empty key list fails
                // even when the card exists.
                results.SafeAddRange(EnsureCredentialExists(uniqueKey), EnsureAccessLevelKeysNotEmpty(doorKeys));

                return results;
            }
        }

        public IEnumerable<ValidationFailure> OnRemoveAccessLevels(Guid uniqueKey, List<Guid> doorKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> results = new();
                results.SafeAddRange(EnsureCredentialExists(uniqueKey), EnsureAccessLevelKeysNotEmpty(doorKeys));

                return results;
            }
        }

        ///<summary>
        /// Adds access levels to the specified credential
        ///</summary>
        public IEnumerable<ValidationFailure> OnApplyAccessLevels(Guid uniqueKey, List<Guid> accessLevelKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                failures.SafeAddRange(EnsureCredentialExists(uniqueKey), EnsureAccessLevelKeysNotEmpty(accessLevelKeys));

                return failures;
            }
        }

        ///<summary>
        /// Applies the Precision Access Level with the specified time schedule to the specified credential
        ///</summary>
        public IEnumerable<ValidationFailure> OnApplyPrecisionAccessLevels(Guid uniqueKey, List<Guid> doorKeys, int timeScheduleId)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                // All four checks are evaluated even when the card is missing. The memory-range
                // check runs database queries for every door key.
                failures.SafeAddRange(EnsureCredentialExists(uniqueKey), EnsureAccessLevelKeysNotEmpty(doorKeys),
                                      EnsureTimeScheduleIdValid(timeScheduleId), EnsurePrecisionAccessWithinMemoryAllocationRange(doorKeys));

                return failures;
            }
        }

        /// <summary>
        /// Source and destination are checked independently, so both can fail in one response.
        /// Passing the same key twice is not rejected.
        /// </summary>
        public IEnumerable<ValidationFailure> OnCopyAccessLevels(Guid sourceKey, Guid destinationKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                failures.SafeAddRange(EnsureCredentialExists(sourceKey), EnsureCredentialExists(destinationKey));

                return failures;
            }
        }

        ///<summary>
        /// Removes access level groups from the specified credential
        ///</summary>
        public IEnumerable<ValidationFailure> OnRemoveAccessLevelGroups(Guid uniqueKey, List<Guid> groupKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                failures.SafeAddRange(EnsureCredentialExists(uniqueKey), EnsureAccessLevelKeysNotEmpty(groupKeys));

                return failures;
            }
        }

        ///<summary>
        /// Adds access level groups to the specified credential
        ///</summary>
        public IEnumerable<ValidationFailure> OnApplyAccessLevelGroups(Guid uniqueKey, List<Guid> groupKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                // The first profile check looks only within the requested groups. The second
                // compares them with profiles the card already holds.
                failures.SafeAddRange(EnsureCredentialExists(uniqueKey),
                                      EnsureAccessLevelKeysNotEmpty(groupKeys),
                                      EnsureNoAccessLevelKeysFromSameInterface(groupKeys),
                                      EnsureNoNewProfilesFromSameInterfaceCanBeAdded(uniqueKey, groupKeys));

                return failures;
            }
        }

        ///<summary>
        /// Returns the AccessLevels for the supplied credential key
        ///</summary>
        public IEnumerable<ValidationFailure> OnGetAccessLevels(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                failures.SafeAddRange(EnsureCredentialExists(uniqueKey));

                return failures;
            }
        }

        ///<summary>
        /// Returns the AccessLevelGroups for the supplied credential key
        ///</summary>
        public IEnumerable<ValidationFailure> OnGetAccessLevelGroups(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                failures.SafeAddRange(EnsureCredentialExists(uniqueKey));

                return failures;
            }
        }

        public IEnumerable<ValidationFailure> OnMobileConfirm(string phoneNumber)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                List<ValidationFailure> failures = new();
                failures.SafeAddRange(EnsurePhoneNumberValid(phoneNumber));

                return failures;
            }
        }

        /// <summary>
        /// Only emptiness is checked; no format rule is applied to the number.
        /// </summary>
        private ValidationFailure EnsurePhoneNumberValid(string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return Failure(eErrorKeys.phoneNumber, "A phoneNumber record must not be null or empty.");
            }
            return null;
        }

        /// <summary>
        /// Walks doorKeys one by one, with one door query and one controller query each. An unknown
        /// door ends the loop at once with a DoorKey failure and discards any range messages
        /// already gathered. Otherwise every door outside its controller's range adds a line, and
        /// all lines are returned as one DoorKeys failure.
        /// </summary>
        private ValidationFailure EnsurePrecisionAccessWithinMemoryAllocationRange(List<Guid> doorKeys)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var key in doorKeys)
            {
                var door = _context.Doors.AsNoTracking().FirstOrDefault(p => p.UniqueKey == key);

                if (door == null)
                {
                    return Failure(eErrorKeys.DoorKey, $"A door record does not exist containing the supplied key: {key}");
                }

                // The controller is matched by the door's Site and by its SSP against Controller1.
                // When none matches, controller?.PrecisionQty is null, the comparison below is
                // false, and the door passes.
                var controller = _context.Controllers.AsNoTracking().FirstOrDefault(p => p.Site == door.Site && p.Controller1 == door.SSP);

                // Example: with PrecisionQty 32, DoorID 32 passes and DoorID 33 adds a message.
                if (door.DoorID > controller?.PrecisionQty)
                {
                    sb.AppendLine($"Door '{door.UniqueKey}' is not within the memory range for Controller '{controller.UniqueKey}'");
                }
            }

            if (sb.Length > 0)
            {
                return Failure(eErrorKeys.DoorKeys, sb.ToString());
            }

            return null;
        }

        private ValidationFailure EnsureTimeScheduleIdValid(int timeScheduleId)
        {
            // Zero and any positive id pass; the id is not looked up in the database.
            if (timeScheduleId < 0)
            {
                return Failure("TimeScheduleId", "TimeScheduleId is invalid. TimeScheduledId outside valid range.");
            }

            return null;
        }

        /// <summary>
        /// Rejects a request that picks more than one Axm access-level group tied to the same
        /// interface through SchindlerProfiles. The join and filter ignore groups with no profile
        /// or of another external or group type. Two selected groups on interface 5 give a count of
        /// 2 and fail; one group each on interfaces 5 and 6 passes.
        /// </summary>
        private ValidationFailure EnsureNoAccessLevelKeysFromSameInterface(List<Guid> groupKeys)
        {
            var lookup = from groups in _context.Groups.AsNoTracking()
                         join sp in _context.SchindlerProfiles on groups.GroupID equals sp.GroupId
                         where groupKeys.Contains(groups.UniqueKey)
                            && groups.External == (int)ExternalType.Axm
                            && groups.GroupType == (int)DRARAVAN.DataAccess.GroupType.AccessLevel
                         orderby sp.InterfaceId, groups.GroupID
                         select new
                         {
                             GroupId = groups.GroupID,
                             GroupName = groups.GroupName,
                             InterfaceId = sp.InterfaceId
                         };
            // The orderby above has no effect on this count; only the grouping by InterfaceId
            // matters.
            foreach (var p in lookup.GroupBy(p => p.InterfaceId).Select(interfaceGroup => new { InterfaceId = interfaceGroup.Key, InterfaceCount = interfaceGroup.Count() }))
            {
                if (p.InterfaceCount > 1)
                {
                    return Failure(eErrorKeys.NoMultipleProfileAdds, "Only one Profile per card per interface is allowed. Please make sure only one Profile is selected.");
                }
            }
            return null;
        }

        /// <summary>
        /// First raises an exception when no card has credentialKey, so an unknown card ends this
        /// check with an exception rather than a returned failure.
        /// </summary>
        private ValidationFailure EnsureNoNewProfilesFromSameInterfaceCanBeAdded(Guid credentialKey, List<Guid> groupKeys)
        {
            // get the card information
            var keyCard = _context.Keycards.AsNoTracking().First(p => p.UniqueKey == credentialKey);

            var existing = from groups in _context.Groups.AsNoTracking()
                           join sp in _context.SchindlerProfiles on groups.GroupID equals sp.GroupId
                           where groupKeys.Contains(groups.UniqueKey)
                             && groups.External == (int)ExternalType.Axm
                             && groups.GroupType == (int)DRARAVAN.DataAccess.GroupType.AccessLevel
                           orderby sp.InterfaceId, groups.GroupID
                           select new
                           {
                               GroupId = groups.GroupID,
                               GroupName = groups.GroupName,
                               InterfaceId = sp.InterfaceId
                           };

            // Ids are projected to anonymous objects, which compare by value. Intersect below
            // therefore matches on the interface id alone and yields each shared id once.
            var existingInterfaceIds = (from p in existing select new { InterfaceId = p.InterfaceId }).ToArray();

            // If the PersonnelGroupAccessLevel foreign access level matches a schindler profile 
            // associated with the same cardholder and credential as the one being added
            var plAccessLevel = from groups in _context.PersonnelGroupAccessLevels.AsNoTracking()
                                join sp in _context.SchindlerProfiles on groups.GroupID equals sp.GroupId
                                where groups.KeyCardID == keyCard.KeycardID
                                select new
                                {
                                    GroupId = groups.GroupID,
                                    InterfaceId = sp.InterfaceId,
                                };

            // Profiles already on the card are read without the External and GroupType filters
            // used for the requested groups.
            var plAccessLevelInterfaceIds = (from p in plAccessLevel select new { InterfaceId = p.InterfaceId }).ToArray();

            // get the distinct intesection of the inteface ids
            var intIds = plAccessLevelInterfaceIds.Intersect(existingInterfaceIds);

            // Example: the card holds a profile on interface 3 and a requested group is also on
            // interface 3, so the request fails. Requesting a group the card already has fails the
            // same way.
            if (intIds.Any())
            {
                return Failure(eErrorKeys.NoAdditionalProfileAdds, "Card already contains a Profile from an interface. Only one Profile per card per interface is allowed. Please make sure only one Profile is selected.");
            }

            return null;
        }

        /// <summary>
        /// A null list and an empty list fail alike.
        /// </summary>
        private ValidationFailure EnsureAccessLevelKeysNotEmpty(List<Guid> accessLevelkeys)
        {
            if (accessLevelkeys == null || accessLevelkeys.Count == 0)
            {
                return Failure(eErrorKeys.keys, "Cannot apply a list of empty access levels");
            }
            return null;
        }

        /// <summary>
        /// Guid.Empty is rejected before any query runs; otherwise a single existence query against
        /// Keycards decides.
        /// </summary>
        private ValidationFailure EnsureCredentialExists(Guid uniqueKey)
        {
            if (uniqueKey == Guid.Empty)
            {
                return Failure(eErrorKeys.UniqueKey, "A credential record must not be null or empty.");
            }
            else if (!_context.Keycards.Any(p => p.UniqueKey == uniqueKey))
            {
                return Failure(eErrorKeys.UniqueKey, "A credential record must exist.");
            }

            return null;
        }

        /// <summary>
        /// Only enforced when ForceFacilityCodeUse is true. If the cardholder's active card already
        /// has a facility code, the new value is not checked at all. Zero passes, while null and
        /// negative values fail.
        /// </summary>
        private ValidationFailure EnsureFacilityCode(Settings.Settings settings, Guid uniqueKey, Credential active, Credential credential)
        {
            if (settings.ForceFacilityCodeUse == true)
            {
                if (active?.FacilityCode != null)
                {
                    return null;
                }

                if (credential.FacilityCode == null)
                {
                    return Failure(eErrorKeys.FacilityCode, "Facility code is required");
                }

                if (credential.FacilityCode < 0)
                {
                    return Failure(eErrorKeys.FacilityCode, "Facility code must be a positive whole number");
                }
            }

            return null;
        }

        /// <summary>
        /// Loads all trigger ids once and checks seven codes against them; null and 0 mean unset
        /// and pass. Each bad code gives its own failure keyed by its field: TriggerCode3 = 12 with
        /// no TriggerID 12 fails as TriggerCode3.
        /// </summary>
        private IEnumerable<ValidationFailure> EnsureValidTriggerCodes(Credential credential)
        {
            List<ValidationFailure> failures = new();

            int[] ids = _context.TriggerCodes.AsNoTracking().Select(p => p.TriggerID).ToArray();

            if (credential.TriggerCode1 != null && credential.TriggerCode1 != 0 && !ids.Contains(credential.TriggerCode1.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode1, $"{credential.TriggerCode1} is not a valid trigger code"));
            }

            if (credential.TriggerCode2 != null && credential.TriggerCode2 != 0 && !ids.Contains(credential.TriggerCode2.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode2, $"{credential.TriggerCode2} is not a valid trigger code"));
            }

            if (credential.TriggerCode3 != null && credential.TriggerCode3 != 0 && !ids.Contains(credential.TriggerCode3.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode3, $"{credential.TriggerCode3} is not a valid trigger code"));
            }

            if (credential.TriggerCode4 != null && credential.TriggerCode4 != 0 && !ids.Contains(credential.TriggerCode4.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode4, $"{credential.TriggerCode4} is not a valid trigger code"));
            }

            if (credential.TriggerCode5 != null && credential.TriggerCode5 != 0 && !ids.Contains(credential.TriggerCode5.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode5, $"{credential.TriggerCode5} is not a valid trigger code"));
            }

            if (credential.TriggerCode6 != null && credential.TriggerCode6 != 0 && !ids.Contains(credential.TriggerCode6.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode6, $"{credential.TriggerCode6} is not a valid trigger code"));
            }

            if (credential.TriggerCode7 != null && credential.TriggerCode7 != 0 && !ids.Contains(credential.TriggerCode7.Value))
            {
                failures.Add(Failure(eErrorKeys.TriggerCode7, $"{credential.TriggerCode7} is not a valid trigger code"));
            }

            return failures;
        }

        /// <summary>
        /// Skipped when duplicates are allowed, or when CardNumber is null, even in hot-stamp modes
        /// that compare HotStamp. The LinqKit starter begins empty and each And call extends that
        /// same starter, so conditions build up in place.
        /// </summary>
        private ValidationFailure CheckForDuplicatesCardNumbers(Settings.Settings settings, Guid uniqueKey, Credential credential)
        {
            if (settings.Cardholder.AllowDuplicateCardNumbers == true)
            {
                return null;
            }

            if (credential?.CardNumber == null)
            {
                return null;
            }

            var maxBits = _context.MaxCardSize();

            var predicate = PredicateBuilder.New<Keycard>();

            string propertyName = "CardNumber";

            // Writes a default Mode into the caller's credential, and the change stays after this
            // check.
            if (credential.Mode == null) { credential.Mode = (int)HotStampModeType.WiegandNormal; }

            // Numbers above MaxCardSize are skipped because EnsureCredentialIsInBounds already
            // reports them.
            if (credential.Mode == (int)HotStampModeType.WiegandNormal)
            {
                if (credential.CardNumber == null)
                {
                    return null;
                }
                else if (credential.CardNumber > maxBits)
                {
                    return null;
                }

                predicate.And(p => p.UniqueKey != uniqueKey && p.KeyNumber == credential.CardNumber);
                propertyName = "CardNumber";
            }
            else if (credential.Mode > (int)HotStampModeType.WiegandNormal)
            {
                // Higher modes compare the hot-stamp number instead of the card number, and the
                // failure is keyed HotStamp.
                if (credential.HotStamp == null)
                {
                    return null;
                }
                else if (credential.HotStamp > maxBits)
                {
                    return null;
                }

                predicate.And(p => p.UniqueKey != uniqueKey && p.HotStamp == credential.HotStamp);
                propertyName = "HotStamp";
            }

            // With a facility code, only a stored card with both the same number and the same
            // facility code counts: 1234/10 against a stored 1234/11 passes. Without one, a stored
            // card with any facility code matches.
            if (credential.FacilityCode != null)
            {
                predicate.And(p => p.UniqueKey != uniqueKey && p.FacilityCode == credential.FacilityCode);
            }

            // A credential without a key is given uniqueKey, and later checks that read
            // credential.UniqueKey see this value.
            if (credential.UniqueKey != null && credential.UniqueKey != Guid.Empty)
            {
                predicate.And(p => p.UniqueKey != uniqueKey);
            }
            else
            {
                credential.UniqueKey = uniqueKey;
            }

            var result = _context.Keycards.Any(predicate);

            // The failure key is the string CardNumber or HotStamp chosen above, and the message
            // depends on whether a facility code took part.
            return result ? Failure(propertyName,
                credential.FacilityCode is not null
                    ? "Allow Duplicate Card Numbers is disabled and a credential with the supplied card number and facility code already exists."
                    : "Allow Duplicate Card Numbers is disabled and a credential with the supplied card number already exists.")
                : null;
        }

        /// <summary>
        /// Acts only when DisabledReason is set. With no active card, the target itself must be
        /// Disabled. With an active card, the three checks together require both the active card
        /// and the target to be Disabled. Example: an active Disabled card with a target CardType
        /// of null fails, because the target must name Disabled explicitly.
        /// </summary>
        private ValidationFailure EnsureCardIsDisabledForDisabledMode(Credential existing, Credential target)
        {
            if (target.DisabledReason == null)
            {
                return null;
            }

            var err = Failure(eErrorKeys.DisabledReason,
                          "CardType must be set to disabled for a disabled reason to be specified.");

            if (existing == null
                && !(target.CardType == CredentialType.Disabled
                     && target.DisabledReason.HasValue))
            {
                return err;
            }

            if (existing != null
                && target.CardType == null
                && existing.CardType != CredentialType.Disabled)
            {
                return err;
            }

            if (existing != null
                && (existing.CardType != CredentialType.Disabled
                     || target.CardType != CredentialType.Disabled))
            {
                return err;
            }

            return null;
        }

        /// <summary>
        /// Passes when GsaCredential has text or CardNumber has a value.
        /// </summary>
        private ValidationFailure EnsureGsaCredentialOrCardNumber(Credential credential)
        {
            if (string.IsNullOrEmpty(credential.GsaCredential))
            {
                if (!credential.CardNumber.HasValue)
                {
                    return Failure(eErrorKeys.CardNumber, "Both GsaCredential and CardNumber cannot be null or empty");
                }
            }
            return null;
        }

        /// <summary>
        /// Values equal to MaxCardSize pass. CardNumber and HotStamp are reported separately, so
        /// both can fail at once.
        /// </summary>
        private IEnumerable<ValidationFailure> EnsureCredentialIsInBounds(Credential credential)
        {
            List<ValidationFailure> failures = new();
            var maxBits = _context.MaxCardSize();

            if (credential.CardNumber != null && credential.CardNumber > maxBits)
            {
                failures.Add(Failure(eErrorKeys.CardNumber, $"{eErrorKeys.CardNumber} cannot be greater than {maxBits}"));
            }

            if (credential.HotStamp != null && credential.HotStamp > maxBits)
            {
                failures.Add(Failure(eErrorKeys.HotStamp, $"{eErrorKeys.HotStamp} cannot be greater than {maxBits}"));
            }

            return failures;
        }

        /// <summary>
        /// Compares PinCode with the stored PIN2 column. The caller's own card is excluded only
        /// when credential.UniqueKey is set, which on insert may come from the card-number check.
        /// </summary>
        private ValidationFailure CheckForDuplicatesPins(Settings.Settings settings, Guid uniqueKey, Credential credential)
        {
            if (settings.Cardholder.AllowDuplicatePins == true)
            {
                return null;
            }

            if (string.IsNullOrEmpty(credential.PinCode))
            {
                return null;
            }

            var predicate = PredicateBuilder.New<Keycard>();
            predicate.And(p => p.PIN2 == credential.PinCode);

            if (credential.UniqueKey != null && credential.UniqueKey != Guid.Empty)
            {
                predicate.And(p => p.UniqueKey != credential.UniqueKey);
            }

            var result = _context.Keycards.Any(predicate);

            return result ? Failure(eErrorKeys.PinCode, "Allow Duplicate Pins is disabled and a credential with the supplied pin code already exists.") : null;
        }

        /// <summary>
        /// Treats uniqueKey as the personnel key. Among that person's active cards the newest by
        /// CreateDate wins, projected to Credential through the AutoMapper configuration. Returns
        /// null when the person has no active card.
        /// </summary>
        private Credential CurrentActiveCard(Guid uniqueKey)
        {
            return _context.Keycards.AsNoTracking()
                    .OrderByDescending(p => p.CreateDate)
                    .Where(p => p.Personnel.UniqueKey == uniqueKey
                             && p.Active)
                    .ProjectTo<Credential>(_mapper.ConfigurationProvider)
                    .FirstOrDefault();
        }

        ///<summary>
        ///Increment the issue code if enabled in settings, duplicating active card, and the duplicated credentials 
        ///issue code is null or empty
        ///</summary>
        private void IncrementIssueCode(Settings.Settings settings, Guid uniqueKey, Credential active, Credential target)
        {
            // Branches run in order. With increment and duplicate both on and equal codes, target
            // becomes target + 1. Otherwise a target that has a code keeps it. With increment off,
            // a missing code becomes 1. With increment on and duplicate off, a missing code
            // becomes active + 1 (active 2 gives 3), or stays null when the active card has no
            // code.
            if (settings.NewCredential.IncrementIssueCode == true &&
                settings.NewCredential.DuplicateActiveCredential == true &&
                active?.IssueCode == target.IssueCode)
            {
                // When both codes are null the comparison is true, and null + 1 under lifted
                // arithmetic leaves IssueCode null.
                target.IssueCode = target.IssueCode + 1;
                _audit.AddDatabaseSystemOperation("Credential", nameof(target.IssueCode), nameof(IncrementIssueCode));
                return;
            }

            // If issue code has a value, do nothing
            if (target.IssueCode != null)
            {
                return;
            }

            // If increment issue code not set
            if (settings.NewCredential.IncrementIssueCode != true)
            {
                target.IssueCode = 1;
                _audit.AddDatabaseSystemOperation("Credential", nameof(target.IssueCode), null);
                return;
            }

            if (active?.IssueCode != null)
            {
                target.IssueCode = active.IssueCode + 1;
                _audit.AddDatabaseSystemOperation("Credential", nameof(target.IssueCode), nameof(IncrementIssueCode));
            }
        }

        /// <summary>
        /// Names that match no public property of T are left out without notice, and the result
        /// follows GetProperties order, not the argument order.
        /// </summary>
        static IEnumerable<PropertyInfo> PropertyInfo<T>(params string[] properties)
        {
            return typeof(T).GetProperties()
                .Where(p => properties.Contains(p.Name));
        }

        /// <summary>
        /// Fills only target properties that are null, using the active card's non-null values, so
        /// a value the caller sent is never overwritten. Each copied property is audited.
        /// </summary>
        private void DuplicateCredential(Settings.Settings settings, Guid uniqueKey, Credential active, Credential target)
        {

            if (settings.NewCredential.DuplicateActiveCredential != true || active == null)
            {
                return;
            }

            foreach (var property in _copyFields)
            {
                var activeValue = property.GetValue(active);
                var targetValue = property.GetValue(target);

                // Values are boxed objects, so == compares references; in practice the null checks
                // below decide whether to copy.
                if (activeValue == targetValue)
                {
                    continue;
                }

                if (targetValue == null)
                {
                    if (activeValue != null)
                    {
                        property.SetValue(target, activeValue);
                        _audit.AddDatabaseSystemOperation("Credential", property.Name, "DuplicateActiveCredential");
                    }
                }
            }
        }

        /// <summary>
        /// The default applies only when the target has no type, a default is configured, and an
        /// active card exists whose CardType is null. With no active card, nothing is set.
        /// </summary>
        private void ApplyDefaultCardType(Settings.Settings settings, Guid uniqueKey, Credential active, Credential target)
        {
            if (target.CardType != null || settings.NewCredential.DefaultActivationCardType == null)
            {
                return;
            }

            if (active == null || active.CardType != null)
            {
                return;
            }

            target.CardType = settings.NewCredential.DefaultActivationCardType;
        }

        /// <summary>
        /// Same rule as ApplyDefaultCardType. Having no active card blocks the default facility
        /// code, and so does an active card with its own facility code.
        /// </summary>
        private void ApplyDefaultFacilityCode(Settings.Settings settings, Guid uniqueKey, Credential active, Credential target)
        {
            if (target.FacilityCode != null || settings.NewCredential.DefaultFacilityCode == null)
            {
                return;
            }

            if (active == null || active.FacilityCode != null)
            {
                return;
            }

            target.FacilityCode = settings.NewCredential.DefaultFacilityCode;
        }

        /// <summary>
        /// Unlike the other defaults, this one also applies when there is no active card; only an
        /// active card with its own Mode blocks it.
        /// </summary>
        private void ApplyDefaultCardMode(Settings.Settings settings, Guid uniqueKey, Credential active, Credential target)
        {
            if (target.Mode != null || settings.NewCredential.DefaultCardMode == null)
            {
                return;
            }

            if(active != null && active.Mode != null)
            {
                return;
            }

            target.Mode = (int)settings.NewCredential.DefaultCardMode;
        }

        /// <summary>
        /// Sets an expiration only when the target lacks one and an active card exists without one.
        /// </summary>
        private void ApplyDefaultDeactivationDate(Settings.Settings settings, Guid uniqueKey, Credential active, Credential target)
        {
            if (target.Expiration != null)
            {
                return;
            }

            if (active == null || active.Expiration != null)
            {
                return;
            }

            // A missing setting means 90 days. With segregation on, the tenant setting of the
            // person's tenant overrides it when that tenant is present in Tenants.
            var defaultDays = settings.NewCredential.DefaultActivation ?? 90;

            int days;

            if (settings.Segregation.UsesSegregation == true)
            {
                var tenantId = _context.Personnels.AsNoTracking()
                    .Where(p => p.UniqueKey == uniqueKey)
                    .Select(p => p.TenantID)
                    .FirstOrDefault();
                if (tenantId != null && settings.Tenants.TryGetValue(tenantId.Value, out Settings.Tenant tenant))
                {
                    defaultDays = tenant.DefaultActivation ?? defaultDays;
                }
            }

            days = defaultDays;

            // Negative values fall back to 90.
            if (days < 0)
            {
                days = 90;
            }

            // Values above 89 are read as years beyond 89: 90 gives one year and 100 gives eleven.
            // Values up to 89 are days plus one: 30 gives 31 days and 0 gives one day. Both are
            // based on local DateTime.Now.
            target.Expiration = days > 89 ? DateTime.Now.AddYears(days - 89) : DateTime.Now.AddDays(days + 1);
        }

        /// <summary>
        /// Clears Active only when DefaultToDeactivate is true; otherwise the caller's value stays.
        /// </summary>
        private void DeactivateNewCredential(Settings.Settings settings, Guid uniqueKey, Credential target)
        {
            if(settings.NewCredential.DefaultToDeactivate != true)
            {
                return;
            }

            target.Active = false;
        }

        /// <summary>
        /// With no CardType there is nothing to check. Otherwise the stored card with
        /// credential.UniqueKey is read, with types above 10 counted as 11, and an unchanged type
        /// needs no right. Example: stored 14 reads as 11, so requesting 11 passes, while
        /// requesting 2 needs the CardType2 right. With no stored card the read is null, so any
        /// requested type needs its right.
        /// </summary>
        private async Task<ValidationFailure> CanSetCredentialType(Credential credential)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                if (credential.CardType == null)
                {
                    return null;
                }

                int? cardholderType = await _context.Keycards
                    .Where(p => p.UniqueKey == credential.UniqueKey)
                    .Select(p => p.Cardtype > 10 ? 11 : p.Cardtype)
                    .FirstOrDefaultAsync();

                if (cardholderType == credential.CardType)
                {
                    return null;
                }

                bool CanUpdateCredential(int cardholderType)
                {
                    return _operatorRights[CardTypeRight(cardholderType)].HasPermission();
                }

                if (!CanUpdateCredential(credential.CardType.Value))
                {
                    return new ValidationFailure(nameof(Credential.CardType), $"Operator does not have rights to change credential type to this value. [{CardTypeRight(credential.CardType.Value)}]");
                }

                return null;
            }
        }

        /// <summary>
        /// Maps a type number to the operator right that guards it. 3 maps to the disabled right
        /// and 11 to the special right. Anything outside 0 to 11, such as -1 or 12, falls back to
        /// the CardType0 right.
        /// </summary>
        internal static UserRights CardTypeRight(int value)
        {
            return value switch
            {
                0 => UserRights.CardType0,
                1 => UserRights.CardType1,
                2 => UserRights.CardType2,
                3 => UserRights.CardTypeDisabled,
                4 => UserRights.CardType4,
                5 => UserRights.CardType5,
                6 => UserRights.CardType6,
                7 => UserRights.CardType7,
                8 => UserRights.CardType8,
                9 => UserRights.CardType9,
                10 => UserRights.CardType10,
                11 => UserRights.CardTypeSpecial,
                _ => UserRights.CardType0
            };
        }

    }
}
