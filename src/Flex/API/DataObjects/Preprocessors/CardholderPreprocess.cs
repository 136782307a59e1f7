/*
 * Validates cardholder requests before the API acts on them, returning a list of ValidationFailure
 * that is empty when every check passes. Each public On* entry point chooses which private checks
 * to run and passes their results in one SafeAddRange call. Each check returns null on success or
 * a single failure. The checks read personnel, door, controller and operator-tenant data through
 * the base class's _context, and read operator permissions through _operatorRights. Insert and
 * update also load settings, and two of their checks modify the incoming cardholder: one assigns
 * it a unique key and the other fills in a tenant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using FluentValidation.Results;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Settings.Helpers;
using Flex.API.Services;
using Flex.Audit;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Flex.Privileges;
using Gurock.SmartInspect;
using LinqKit;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.DataObjects.Preprocessors
{
    public class CardholderPreprocess : BasicPreprocess
    {
        /// <summary>
        /// Traces method entry and exit at verbose level. It is also the session
        /// CanSetCardholderType uses for its own tracking.
        /// </summary>
        private readonly ISession<CardholderPreprocess> _logger;
        /// <summary>
        /// Builds the localized TenantId failure messages in ValidateTenant, filling in the named
        /// placeholder values.
        /// </summary>
        private readonly ILiquidStringLocalizer _stringLocalizer;
        /// <summary>
        /// Records an audit entry whenever ValidateTenant fills in a TenantId that the caller did
        /// not send.
        /// </summary>
        private readonly IFlexAudit _audit;

        /// <summary>
        /// The context, settings service and operator rights are handed to the base class, which
        /// exposes _context and _operatorRights to the checks below.
        /// </summary>
        public CardholderPreprocess(ISession<CardholderPreprocess> logger,
            DraravanFusionModel context,
            ISettingsService settings,
            IOperatorRightsStore operatorRights,
            ILiquidStringLocalizer stringLocalizer,
            IFlexAudit audit) : base(context, settings, operatorRights)
        {
            _logger = logger;
            _stringLocalizer = stringLocalizer;
            _audit = audit;
        }

        /// <summary>
        /// Arguments are evaluated left to right, so EnsureUniqueKey may assign a fresh key before
        /// EnforceUniqueEmployeeId and EnforceUniqueEmployeeNumber build filters that exclude that
        /// key. CanSetCardholderType is awaited only after all the synchronous checks have run.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnInsert(Cardholder cardholder)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnInsert));

            List<ValidationFailure> results = new();

            var configuration = await LoadSettingsAsync();

            // With no settings the method returns an empty list, so no check runs, including the
            // key check.
            if (configuration == null) return results;

            results.SafeAddRange(
                EnsureUniqueKey(cardholder),
                AllowBlankEmployeeId(cardholder, configuration),
                AllowBlankEmployeeNumber(cardholder, configuration),
                EnforceUniqueEmployeeId(cardholder, configuration),
                EnforceUniqueEmployeeNumber(cardholder, configuration),
                ValidateTenant(cardholder, configuration, true),
                await CanSetCardholderType(cardholder));

            return results;
        }


        /// <summary>
        /// The uniqueKey argument is used only by the existence check. The uniqueness filters and
        /// the cardholder-type lookup use cardholder.UniqueKey instead. Passing false to
        /// ValidateTenant means a missing TenantId is never filled in here.
        /// </summary>
        public async Task<IEnumerable<ValidationFailure>> OnUpdate(Guid uniqueKey, Cardholder cardholder)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnUpdate));
            List<ValidationFailure> results = new();

            var configuration = await LoadSettingsAsync();

            if (configuration == null) return results;

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                AllowBlankEmployeeId(cardholder, configuration),
                AllowBlankEmployeeNumber(cardholder, configuration),
                EnforceUniqueEmployeeId(cardholder, configuration),
                EnforceUniqueEmployeeNumber(cardholder, configuration),
                ValidateTenant(cardholder, configuration, false),
                await CanSetCardholderType(cardholder));

            return results;
        }

        public IEnumerable<ValidationFailure> OnApplyAccessLevelGroups(Guid uniqueKey, List<Guid> accessLevelGroups)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnApplyAccessLevelGroups));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                EnsureAccessLevelKeysNotEmpty(accessLevelGroups));

            return results;
        }

        /// <summary>
        /// BulkAccessLevels may carry ordinary access levels, precision access levels or both. Each
        /// part is validated through the same helpers that the single-kind endpoints use.
        /// </summary>
        public IEnumerable<ValidationFailure> OnApplyBulkAccessLevels(Guid uniqueKey, BulkAccessLevels requestData)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnApplyBulkAccessLevels));
            List<ValidationFailure> results = new();

            // EnsureBulkAccessLevels reports a missing request or missing lists; the memory range
            // check runs only when door keys are supplied.
            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                EnsureBulkAccessLevels(requestData),
                requestData?.PrecisionAccessLevels?.DoorKeys == null
                    ? null
                    : EnsurePrecisionAccessWithinMemoryAllocationRange(requestData.PrecisionAccessLevels.DoorKeys));

            return results;
        }

        public IEnumerable<ValidationFailure> OnApplyAccessLevels(Guid uniqueKey, List<Guid> accessLevelKeys)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnApplyAccessLevels));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                EnsureAccessLevelKeysNotEmpty(accessLevelKeys));

            return results;
        }

        /// <summary>
        /// A precision assignment needs a non-empty list of door keys and a non-negative schedule
        /// id. Each door must also fit within its controller's precision memory.
        /// </summary>
        public IEnumerable<ValidationFailure> OnApplyPrecisionAccessLevels(Guid uniqueKey, List<Guid> doorKeys, int timeScheduleId)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnApplyPrecisionAccessLevels));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                EnsureAccessLevelKeysNotEmpty(doorKeys),
                EnsureTimeScheduleIdValid(timeScheduleId),
                EnsurePrecisionAccessWithinMemoryAllocationRange(doorKeys));

            return results;
        }

        public IEnumerable<ValidationFailure> OnRemoveAllAccessLevels(Guid uniqueKey)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnRemoveAllAccessLevels));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey));

            return results;
        }

        /// <summary>
        /// The apply-to-all endpoints target every cardholder, so they have no personnel key to
        /// check and validate only the supplied lists.
        /// </summary>
        public IEnumerable<ValidationFailure> OnApplyAccessLevelsToAll(List<Guid> accessLevelKeys)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnApplyAccessLevelsToAll));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsureAccessLevelKeysNotEmpty(accessLevelKeys));
            return results;

        }

        public IEnumerable<ValidationFailure> OnApplyPrecisionAccessLevelsToAll(List<Guid> doorKeys, int timeScheduledId)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnApplyPrecisionAccessLevelsToAll));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsureAccessLevelKeysNotEmpty(doorKeys),
                EnsureTimeScheduleIdValid(timeScheduledId),
                EnsurePrecisionAccessWithinMemoryAllocationRange(doorKeys));

            return results;

        }

        public IEnumerable<ValidationFailure> OnGetAccessLevels(Guid uniqueKey)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnGetAccessLevels));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey));

            return results;
        }

        public IEnumerable<ValidationFailure> OnRemovePrecisionAccessLevels(Guid uniqueKey, List<Guid> doorKeys)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnRemovePrecisionAccessLevels));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                EnsureAccessLevelKeysNotEmpty(doorKeys));

            return results;
        }

        public IEnumerable<ValidationFailure> OnRemoveAccessLevels(Guid uniqueKey, List<Guid> accessLevelsKeys)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnRemoveAccessLevels));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey),
                EnsureAccessLevelKeysNotEmpty(accessLevelsKeys));
            return results;
        }

        /// <summary>
        /// The existence failure is collected before the null check, so a bad key and a null
        /// payload can both be reported.
        /// </summary>
        public IEnumerable<ValidationFailure> OnDeactivateCardholderAsync(Guid uniqueKey, DeactivateCardholder data)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(OnDeactivateCardholderAsync));
            List<ValidationFailure> results = new();

            results.SafeAddRange(
                EnsurePersonnelRecordExists(uniqueKey));

            if (data == null)
            {
                results.Add(new ValidationFailure("data", "Data has not been provided."));
                return results;
            }

            // The allowed CardholderType values form the span from the smallest to the largest
            // enum value, not the exact set. For example, if the defined values were 1, 2 and 5,
            // the value 3 would also pass. A null CardholderType skips the check.
            var definedCardholderTypes = Enum.GetValues<DefinedCardholderTypes>().Cast<int>().ToArray();

            if (definedCardholderTypes.Any())
            {
                var min = definedCardholderTypes.Min();
                var max = definedCardholderTypes.Max();
                var range = Enumerable.Range(min, max - min + 1);

                if (data.CardholderType != null && !range.Contains(data.CardholderType.Value))
                    results.Add(new ValidationFailure("CardholderType", $"Invalid value. Acceptable range [{min}..{max}]"));
            }

            // Settings are loaded only when a credential type is supplied, and the load is
            // synchronous here. If the settings are missing, the credential check is skipped.
            if (data.CredentialType != null)
            {
                var configuration = LoadSettings();

                if (configuration == null) return results;

                // The value must equal the UniqueId of one configured credential type. Otherwise
                // the failure message lists every configured UniqueId.
                if (configuration.CredentialTypes.All(p => p.UniqueId != data.CredentialType.Value))
                {
                    results.Add(new ValidationFailure("CredentialType", $"Invalid value. Acceptable range [{string.Join(", ", configuration.CredentialTypes.Select(p => p.UniqueId))}]"));
                }
            }

            return results;
        }

        /// <summary>
        /// Runs one door query and one controller query per key. The first unknown key returns
        /// straight away, discarding any range mismatches already collected. Range mismatches are
        /// collected into a single multi-line failure.
        /// </summary>
        private ValidationFailure EnsurePrecisionAccessWithinMemoryAllocationRange(List<Guid> doorKeys)
        {
            var mismatchMessage = new StringBuilder();

            foreach (var key in doorKeys)
            {
                var door = _context.Doors.FirstOrDefault(p => p.UniqueKey == key);

                if (door == null)
                    return new ValidationFailure("DoorKey", $"A door record does not exist containing the supplied key: {key}");

                // The controller is matched by site and by Controller1 equal to the door's SSP. If
                // no controller matches, the lifted comparison with null is false and the door is
                // not reported.
                var controller = _context.Controllers.FirstOrDefault(p => p.Site == door.Site && p.Controller1 == door.SSP);

                // For example, a door with DoorID 40 on a controller whose PrecisionQty is 32 adds
                // a line. A DoorID of 32 or lower does not.
                if (door.DoorID > controller?.PrecisionQty)
                    mismatchMessage.AppendLine($"Door '{door.UniqueKey}' is not within the memory range for Controller '{controller.UniqueKey}'");
            }

            return (mismatchMessage.Length > 0)
                ? new ValidationFailure("DoorKeys", mismatchMessage.ToString())
                : null;
        }

        /// <summary>
        /// Fails when both parts are null, or when one part is empty and the other is null. A
        /// request with both parts present passes these checks even if their lists are empty.
        /// </summary>
        private ValidationFailure EnsureBulkAccessLevels(BulkAccessLevels bulkAccessLevels)
        {
            if (bulkAccessLevels?.AccessLevels == null &&
                bulkAccessLevels?.PrecisionAccessLevels == null)
                return new ValidationFailure("keys", "Both access levels and precision access levels cannot be null or empty");

            if (bulkAccessLevels?.AccessLevels != null &&
                bulkAccessLevels?.AccessLevels?.Count == 0 &&
                bulkAccessLevels?.PrecisionAccessLevels == null)
                return new ValidationFailure("keys", "Both access levels and precision access levels cannot be null or empty");

            if (bulkAccessLevels?.PrecisionAccessLevels?.DoorKeys != null &&
                bulkAccessLevels?.PrecisionAccessLevels?.DoorKeys.Count == 0 &&
                bulkAccessLevels?.AccessLevels == null)
                return new ValidationFailure("keys", "Both access levels and precision access levels cannot be null or empty");

            // Only negative schedule ids fail, so zero is accepted. A null precision part makes
            // the comparison false.
            if (bulkAccessLevels?.PrecisionAccessLevels?.TimeScheduleId < 0)
                return new ValidationFailure("TimeScheduleId", "TimeScheduleId is invalid. TimeScheduledId must be greater than 0.");

            return null;
        }

        /// <summary>
        /// Same rule as the bulk check: negative ids fail and zero is accepted.
        /// </summary>
        private ValidationFailure EnsureTimeScheduleIdValid(int timeScheduleId)
        {
            return timeScheduleId < 0
                ? new ValidationFailure("TimeScheduleId", "TimeScheduleId is invalid. TimeScheduledId must be greater than 0.")
                : null;
        }

        /// <summary>
        /// A missing or empty key is replaced with a new Guid on the cardholder itself, so later
        /// checks and the caller see the generated key. A supplied key fails if any personnel
        /// record already uses it.
        /// </summary>
        private ValidationFailure EnsureUniqueKey(Cardholder cardholder)
        {
            if (cardholder.UniqueKey == null || cardholder.UniqueKey == Guid.Empty)
            {
                cardholder.UniqueKey = Guid.NewGuid();
                return null;
            }

            return _context.Personnels.Any(p => p.UniqueKey == cardholder.UniqueKey)
                ? new ValidationFailure("UniqueKey", "A personnel record already exists containing the supplied unique key")
                : null;
        }

        /// <summary>
        /// Takes a nullable key so a missing value and Guid.Empty are both reported as invalid
        /// before the database is queried.
        /// </summary>
        private ValidationFailure EnsurePersonnelRecordExists(Guid? uniqueKey)
        {
            if (uniqueKey == null || uniqueKey == Guid.Empty)
                return new ValidationFailure("UniqueKey", "Unique key is not valid");

            return _context.Personnels.Any(p => p.UniqueKey == uniqueKey) == false
                ? new ValidationFailure("UniqueKey", "A personnel record does not exists containing the supplied unique key")
                : null;
        }

        /// <summary>
        /// Both a null list and an empty list produce the same failure.
        /// </summary>
        private ValidationFailure EnsureAccessLevelKeysNotEmpty(List<Guid> accessLevelKeys)
        {
            return (accessLevelKeys == null || accessLevelKeys.Count == 0)
                ? new ValidationFailure("keys", "Cannot apply a list of empty access levels")
                : null;
        }

        /// <summary>
        /// Both null and empty strings count as blank. The check fails only when the setting is
        /// explicitly false.
        /// </summary>
        private ValidationFailure AllowBlankEmployeeId(Cardholder cardholder, Settings.Settings settings)
        {
            if (string.IsNullOrEmpty(cardholder.EmployeeId) &&
                settings.Cardholder.AllowBlankEmployeeId == false)
                return Failure("EmployeeId", "An Employee ID is required.");
            return null;
        }

        /// <summary>
        /// Only null counts as blank here. Zero is treated as a value and is left to the uniqueness
        /// check.
        /// </summary>
        private ValidationFailure AllowBlankEmployeeNumber(Cardholder cardholder, Settings.Settings settings)
        {

            if (cardholder.EmployeeNumber == null &&
                settings.Cardholder.AllowBlankEmployeeNumber == false)
                return Failure("EmployeeNumber", "An Employee Number is required.");
            return null;
        }

        /// <summary>
        /// The filter matches personnel whose SSN equals the incoming EmployeeId. When the
        /// cardholder has a key, its own record is excluded so that an update does not clash with
        /// itself. Uniqueness is enforced either when the setting requires it or when segregation
        /// is in use.
        /// </summary>
        private ValidationFailure EnforceUniqueEmployeeId(Cardholder cardholder, Settings.Settings settings)
        {
            var employeeIdFilter = PredicateBuilder.New<Personnel>();

            employeeIdFilter.And(p => p.SSN == cardholder.EmployeeId && cardholder.EmployeeId != null);

            if (cardholder.UniqueKey != null && cardholder.UniqueKey != Guid.Empty)
                employeeIdFilter.And(p => p.UniqueKey != cardholder.UniqueKey);

            if (!string.IsNullOrEmpty(cardholder.EmployeeId) &&
                (settings.Cardholder.EnforceUniqueEmployeeId == true ||
                settings.Segregation.UsesSegregation == true) &&
                _context.Personnels.Any(employeeIdFilter))
                return Failure("EmployeeId", "Enforce Unique Employee ID is enabled and the value is not unique.");

            return null;
        }

        /// <summary>
        /// Works like the EmployeeId check but matches on EmpID. A zero employee number never
        /// matches. The own-record exclusion is skipped only when the key is null, not when it is
        /// Guid.Empty.
        /// </summary>
        private ValidationFailure EnforceUniqueEmployeeNumber(Cardholder cardholder, Settings.Settings settings)
        {
            var employeeNumberFilter = PredicateBuilder.New<Personnel>();

            employeeNumberFilter.And(p => p.EmpID == cardholder.EmployeeNumber && cardholder.EmployeeNumber != 0);

            if (cardholder.UniqueKey != null)
                employeeNumberFilter.And(p => p.UniqueKey != cardholder.UniqueKey);

            if (cardholder.EmployeeNumber != null &&
                (settings.Cardholder.EnforceUniqueEmployeeNumber == true ||
                settings.Segregation.UsesSegregation == true) &&
                _context.Personnels.Any(employeeNumberFilter))
                return Failure("EmployeeNumber", "Enforce Unique Employee Number is enabled and the value is not unique.");

            return null;
        }

        /// <summary>
        /// Without segregation, an insert with no TenantId gets tenant 1, and updates are not
        /// touched. With segregation, the tenant must be non-negative and one of the tenants linked
        /// to the current operator's profile name.
        /// </summary>
        private ValidationFailure ValidateTenant(Cardholder cardholder, Settings.Settings settings, bool insert)
        {
            if (settings.Segregation.UsesSegregation != true)
            {
                if (cardholder.TenantId == null && insert)
                {
                    _audit.AddDatabaseSystemOperation(nameof(Personnel), nameof(Cardholder.TenantId));
                    cardholder.TenantId = 1;
                }

                return null;
            }

            if (cardholder.TenantId < 0)
                return new ValidationFailure("TenantId", _stringLocalizer[
                    Localize.ValueMustBeGreaterThanOrEqualTo,
                    PropertyName => "TenantId",
                    PropertyValue => cardholder.TenantId,
                    ComparisonValue => 0]);

            // The tenant ids are kept in ascending order so that the default chosen on insert is
            // the operator's lowest tenant id.
            var validTenants = _context.DRARAVANOperatorTenants.Where(p => p.OperatorProfileName == _operatorRights.ProfileName).OrderBy(p => p.OperatorTenant).Select(p => p.OperatorTenant);

            // On insert a missing tenant is filled in rather than rejected. The audit entry is
            // written after the assignment in this branch, but before it in the non-segregated
            // branch.
            if (cardholder.TenantId == null && insert)
            {
                cardholder.TenantId = validTenants.FirstOrDefault();
                _audit.AddDatabaseSystemOperation(nameof(Personnel), nameof(Cardholder.TenantId));
                return null;
            }

            // Any other case fails: a tenant outside the operator's list, or a null tenant on
            // update. The message lists the valid ids.
            if (cardholder.TenantId != null && validTenants.Contains((int)cardholder.TenantId))
                return null;

            return new ValidationFailure("TenantId", _stringLocalizer[
                Localize.ValueMustBeOneDefinedInList,
                PropertyName => "TenantId",
                PropertyValue => cardholder.TenantId,
                validIds => validTenants]);
        }

        /// <summary>
        /// Any change of cardholder type requires the operator's right for the requested type.
        /// Keeping the stored type needs no right, and a null type is not checked.
        /// </summary>
        private async Task<ValidationFailure> CanSetCardholderType(Cardholder cardholder)
        {
            using var method = _logger.TrackMethod(Level.Verbose, this, nameof(CanSetCardholderType));

            if (cardholder.CardholderType == null) return null;

            // Cardholder type is stored in bits 21 to 25 of Flags. Dividing by 2^21 and masking
            // with 0b11111 extracts it as 0 to 31. For example, Flags 6291461 (3 × 2097152 + 5)
            // gives 3.
            var flags = await _context.Personnels
                            .Where(p => p.UniqueKey == cardholder.UniqueKey)
                            .Select(p => (p.Flags / 2097152) & 0b11111)
                            .FirstOrDefaultAsync();

            // The request passes without a rights check only when a stored value was found and it
            // equals the requested type.
            if (flags != null && cardholder.CardholderType == flags) return null;

            if (_operatorRights[MapCardholderTypeRightsRequired(cardholder.CardholderType.Value)]
                .HasPermission()) return null;

            return new ValidationFailure("CardholderType", $"Operator does not have rights to change cardholder type to this value. [{MapCardholderTypeRightsRequired(cardholder.CardholderType.Value)}]");
        }

        /// <summary>
        /// Any value without its own case falls back to the Employees right. The failure message in
        /// CanSetCardholderType shows the right this returns.
        /// </summary>
        internal static UserRights MapCardholderTypeRightsRequired(int cardholderType)
        {
            return cardholderType switch
            {
                (int)DefinedCardholderTypes.Employee => UserRights.CardholdersEmployees,
                (int)DefinedCardholderTypes.Contractor => UserRights.CardholdersContractors,
                (int)DefinedCardholderTypes.Vendor => UserRights.CardholdersVendors,
                (int)DefinedCardholderTypes.Student => UserRights.CardholdersStudents,
                (int)DefinedCardholderTypes.Government => UserRights.CardholdersGovernmentIssue,
                (int)DefinedCardholderTypes.VIP => UserRights.CardholdersVIPs,
                (int)DefinedCardholderTypes.Resident => UserRights.CardholdersResidents,
                (int)DefinedCardholderTypes.Prisoner => UserRights.CardholdersPrisoners,
                (int)DefinedCardholderTypes.Guard => UserRights.CardholdersGuards,
                (int)DefinedCardholderTypes.Visitor => UserRights.CardholdersVisitors,
                (int)DefinedCardholderTypes.Security => UserRights.CardholdersSecurityPersonnel,
                _ => UserRights.CardholdersEmployees,
            };
        }
    }
}
