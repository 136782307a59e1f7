#nullable enable
using Flex.Audit;
using Flex.EntityFrameworkCore;
using Flex.Localization.Liquid;
using FluentValidation.Results;
using Gurock.SmartInspect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Flex.API.DataObjects.Preprocessors
{
    /// <summary>
    /// Preprocessor service for PersonnelGroup-related operations.
    /// Validates business rules before passing operations to the service layer.
    /// </summary>
    public class PersonnelGroupPreprocess : BasicPreprocess
    {
        private readonly ISession<PersonnelGroupPreprocess> _logger;
        private readonly ILiquidStringLocalizer _stringLocalizer;
        private readonly IFlexAudit _audit;

        public PersonnelGroupPreprocess(
            ISession<PersonnelGroupPreprocess> logger,
            DraravanFusionModel context,
            Services.ISettingsService settings,
            Authorization.IOperatorRightsStore operatorRights,
            ILiquidStringLocalizer stringLocalizer,
            IFlexAudit audit)
            : base(context, settings, operatorRights)
        {
            _logger = logger;
            _stringLocalizer = stringLocalizer;
            _audit = audit;
        }

        /// <summary>
        /// Validates parameters prior to applying access levels to a personnel group.
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <param name="accessLevelKeys"></param>
        /// <returns></returns>
        public IEnumerable<ValidationFailure> OnApplyAccessLevels(Guid uniqueKey, List<Guid> accessLevelKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                var failures = new List<ValidationFailure>();
                // Each check returns null when it passes; SafeAddRange is relied on to add only
                // the real failures, so an empty list means the request may proceed.
                failures.SafeAddRange
                (
                    new[]
                    {
                        EnsurePersonnelGroupExists(uniqueKey),
                        EnsureAccessLevelKeysNotEmpty(accessLevelKeys),
                    }
                );

                return failures;
            }
        }

        /// <summary>
        /// Validates parameters prior to applying precision access levels to a personnel group.
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <param name="doorKeys"></param>
        /// <param name="timeScheduleId"></param>
        /// <returns></returns>
        public IEnumerable<ValidationFailure> OnApplyPrecisionAccessLevels(Guid uniqueKey, List<Guid> doorKeys, int timeScheduleId)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                // All four checks always run, so one call can report several failures at once
                // rather than stopping at the first.
                var failures = new List<ValidationFailure>();
                failures.SafeAddRange
                (
                    new[]
                    {
                        EnsurePersonnelGroupExists(uniqueKey),
                        EnsureAccessLevelKeysNotEmpty(doorKeys),
                        EnsureTimeScheduleIdValid(timeScheduleId),
                        EnsurePrecisionAccessWithinMemoryAllocationRange(doorKeys),
                    }
                );

                return failures;
            }
        }

        /// <summary>
        /// Validates parameters prior to removing all access from a personnel group.
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        public IEnumerable<ValidationFailure> OnRemoveAllAccess(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                var failures = new List<ValidationFailure>();
                failures.SafeAddRange
                (
                    new[]
                    {
                        EnsurePersonnelGroupExists(uniqueKey),
                    }
                );

                return failures;
            }
        }

        /// <summary>
        /// Validates parameters prior to applying an access level group to a personnel group.
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <param name="accessLevelGroupKeys"></param>
        /// <returns></returns>
        public IEnumerable<ValidationFailure> OnApplyAccessLevelGroups(Guid uniqueKey, List<Guid> accessLevelGroupKeys)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                var failures = new List<ValidationFailure>();
                failures.SafeAddRange
                (
                    new[]
                    {
                        EnsurePersonnelGroupExists(uniqueKey),
                        EnsureAccessLevelKeysNotEmpty(accessLevelGroupKeys),
                    }
                );

                return failures;
            }
        }

        /// <summary>
        /// Validates parameters to ensure precision access is within memory allocation range prior to assignment to group.
        /// </summary>
        /// <param name="doorKeys"></param>
        /// <returns></returns>
        private ValidationFailure? EnsurePrecisionAccessWithinMemoryAllocationRange(List<Guid> doorKeys)
        {
            // A null list is left for EnsureAccessLevelKeysNotEmpty to report, so the caller does
            // not get two failures for the same input.
            if (doorKeys is null)
            {
                return null;
            }

            var errorMessage = new StringBuilder();
            foreach (var key in doorKeys)
            {
                // One door lookup and one controller lookup run per key, so the query count grows
                // linearly with the list.
                var door = _context.Doors.FirstOrDefault(p => p.UniqueKey == key);
                if (door is null)
                {
                    return new ValidationFailure("DoorKey", $"A door record does not exist containing the supplied key: {key}");
                }

                // The owning controller is matched on both site and SSP number, since a controller
                // number alone is only unique within a site.
                var controller = _context.Controllers.FirstOrDefault(p => p.Site == door.Site && p.Controller1 == door.SSP);
                // When no controller matches, the lifted comparison against null is false, so the
                // door passes this check rather than failing it.
                if (door.DoorID > controller?.PrecisionQty)
                {
                    // Each offending door adds its own line, so several doors out of range on
                    // different controllers arrive together in one DoorKeys failure.
                    errorMessage.AppendLine($"Door '{door.UniqueKey}' is not within the memory range for Controller '{controller.UniqueKey}'");
                }
            }

            return errorMessage.Length > 0
                ? new ValidationFailure("DoorKeys", errorMessage.ToString())
                : null;
        }

        #region Common Checks

        /// <summary>
        /// Ensures the PersonnelGroup exists
        /// </summary>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        private ValidationFailure? EnsurePersonnelGroupExists(Guid uniqueKey)
        {
            // Guid.Empty is rejected before any query so the caller gets a distinct message for a
            // missing key.
            if (uniqueKey == Guid.Empty)
            {
                return new ValidationFailure("UniqueKey", "A group record must not be null or empty.");
            }

            // Only groups with GroupType 1 count; a group of another type with the same key still
            // fails here.
            if (!_context.Groups.Any(p => p.UniqueKey == uniqueKey && p.GroupType == 1))
            {
                return new ValidationFailure("UniqueKey", "A group record must exist.");
            }

            return null;
        }

        /// <summary>
        /// Ensures the timeScheduleId is in the valid range
        /// </summary>
        /// <param name="timeScheduleId"></param>
        /// <returns></returns>
        private ValidationFailure? EnsureTimeScheduleIdValid(int timeScheduleId)
        {
            // Zero is accepted; only negative ids are refused, and no upper bound is checked.
            if (timeScheduleId < 0)
            {
                return new ValidationFailure("TimeScheduleId", "TimeScheduleId is invalid. TimeScheduledId outside valid range.");
            }

            return null;
        }

        /// <summary>
        /// Ensures the list of accessLevelKeys is not empty
        /// </summary>
        /// <param name="accessLevelkeys"></param>
        /// <returns></returns>
        private ValidationFailure? EnsureAccessLevelKeysNotEmpty(List<Guid> accessLevelkeys)
        {
            // Shared by the access level, door and access level group checks, so the message
            // mentions access levels even when door keys are empty.
            if (accessLevelkeys is null || accessLevelkeys.Count == 0)
            {
                return new ValidationFailure("keys", "Cannot apply a list of empty access levels");
            }

            return null;
        }
        #endregion
    }
}
