/*
 * Validates requests before an event description or event group is inserted and before an id range
 * is read, and returns validation failures for the caller to act on. Each public On* method opens
 * a tracked logging scope, runs one private check and passes its result to SafeAddRange on a new
 * list. Each check returns a ValidationFailure naming the problem, or null when the input passes.
 * The uniqueness checks query the injected data context and compare lowercased text, so matches
 * ignore case.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;

namespace Flex.Hardware.DataObjects.Preprocessors
{
    public class EventPreprocess
    {
        /// <summary>
        /// Database context that the uniqueness checks query; it comes from the constructor and is
        /// not disposed here.
        /// </summary>
        private readonly DraravanFusionModel _context;
        /// <summary>
        /// Logging session; each public method wraps its work in a TrackMethod scope at the default
        /// level.
        /// </summary>
        private readonly ISession<EventPreprocess> _logger;

        public EventPreprocess(ISession<EventPreprocess> logger, DraravanFusionModel context)
        {
            _context = context;
            _logger = logger;
        }

        public IEnumerable<ValidationFailure> OnInsertDescription(EventDescription eventDescription)
        {
            using (_logger.TrackMethod(Level.Default, this))
            {
                var result = new List<ValidationFailure>();
                result.SafeAddRange(new[] { EnsureUniqueEventDescription(eventDescription) });
                return result;
            }
        }

        public IEnumerable<ValidationFailure> OnInsertGroup(string description, int icon)
        {
            using (_logger.TrackMethod(Level.Default, this))
            {
                var result = new List<ValidationFailure>();
                result.SafeAddRange(new[] { EnsureUniqueEventGroupDescription(description) });
                return result;
            }
        }

        public IEnumerable<ValidationFailure> OnGetRange(long startId, long finishId, int? page, int pageSize)
        {
            using (_logger.TrackMethod(Level.Default, this))
            {
                var result = new List<ValidationFailure>();
                result.SafeAddRange(new[] { EnsureRangeValid(startId, finishId) });
                return result;
            }
        }

        /// <summary>
        /// An equal end counts as invalid: startId 10 with finishId 10 fails, while finishId 11
        /// passes and returns null.
        /// </summary>
        private ValidationFailure EnsureRangeValid(long startId, long finishId)
        {
            if (finishId <= startId)
            {
                return new ValidationFailure("finishId", "finishId must be greater than startId.");
            }

            return null;
        }

        private ValidationFailure EnsureUniqueEventDescription(EventDescription eventDescription)
        {
            // The empty check runs first, so ToLower below is never called on null.
            if (string.IsNullOrEmpty(eventDescription.Description))
            {
                return new ValidationFailure("eventDescription", "An EventDescription.Description must not be null or empty.");
            }

            // Lowering both sides makes "Door Open" match a stored "door open". FirstOrDefault is
            // used only to prove that a match exists.
            var loweredDescription = eventDescription.Description.ToLower();
            var existingDraravanValue = _context.EventDescriptions.FirstOrDefault(p =>
                p.TransactionDescription.ToLower() == loweredDescription);
            if (existingDraravanValue != null)
            {
                return new ValidationFailure("eventDescription", "An EventDescription.Description must be unique.");
            }

            return null;
        }

        /// <summary>
        /// Follows the same pattern as the description check, but against group descriptions. Null
        /// or empty input fails before any query runs.
        /// </summary>
        private ValidationFailure EnsureUniqueEventGroupDescription(string description)
        {
            if (string.IsNullOrEmpty(description))
            {
                return new ValidationFailure("description", "An description must not be null or empty.");
            }

            var loweredDescription = description.ToLower();
            var existingEventGroup = _context.EventGroups.FirstOrDefault(p =>
                p.GroupDescription.ToLower() == loweredDescription);
            if (existingEventGroup != null)
            {
                return new ValidationFailure("description", "An description must be unique.");
            }

            return null;
        }
    }
}
