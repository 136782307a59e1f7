/*
 * Checks a credential before its profile is read or updated, and returns the failures found. Both
 * public checks run the same two steps in order. First the key must be non-empty and match a
 * stored keycard, and only then is that keycard's number checked against the supported maximum. A
 * failed existence check ends the run, so the number check never queries a missing record.
 */
using Flex.Common.Mvc;
using Flex.EntityFrameworkCore;
using Flex.Hardware.Mitsubishi.DataObjects;
using FluentValidation.Results;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;
using Gurock.SmartInspect;

namespace Flex.Hardware.Mitsubishi.DataObjects.Preprocessors
{
    public class MitsubishiPreprocess : BasePreprocess
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession _logger;

        public MitsubishiPreprocess(ISession<MitsubishiPreprocess> logger, DraravanFusionModel context)
        {
            _context = context;
            _logger = logger;
        }

        public async Task<IEnumerable<ValidationFailure>> OnUpdateProfileDetail(Guid uniqueKey, CredentialProfile profiles)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                var result = new List<ValidationFailure>();

                var keyRange = await this.EnsureCredentialExists(uniqueKey);

                if (keyRange != null)
                {
                    result.Add(keyRange);

                    return result;
                }

                result.SafeAdd(await this.EnsureCredentialIsSupported(uniqueKey));

                return result;
            }
        }

        public async Task<IEnumerable<ValidationFailure>> OnGetProfileDetail(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this))
            {
                var result = new List<ValidationFailure>();

                var keyRange = await this.EnsureCredentialExists(uniqueKey);

                if (keyRange != null)
                {
                    result.Add(keyRange);

                    return result;
                }

                result.SafeAdd(await this.EnsureCredentialIsSupported(uniqueKey));

                return result;
            }
        }

        /// <summary>
        /// Returns null when the key is valid, or a failure naming UniqueKey.
        /// </summary>
        private async Task<ValidationFailure?> EnsureCredentialExists(Guid uniqueKey)
        {
            // Guid.Empty is rejected without a database query.
            if (uniqueKey == Guid.Empty)
                return Failure("UniqueKey", "A credential record must not be null or empty.");

            bool exists = await _context.Keycards
                                        .AnyAsync(p => p.UniqueKey == uniqueKey);

            return exists ? null : Failure("UniqueKey", "A credential record must exist.");
        }

        /// <summary>
        /// Reads without change tracking, since the entity is only inspected.
        /// </summary>
        private async Task<ValidationFailure?> EnsureCredentialIsSupported(Guid uniqueKey)
        {
            var credential = await _context.Keycards
                                           .AsNoTracking()
                                           .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

            // The limit is the largest 18-digit number, compared as ulong. If the keycard is not
            // found, credential?.KeyNumber is null and the lifted comparison is false. The result
            // is then null, so a record removed after the existence check passes.
            return credential?.KeyNumber > 999999999999999999ul ? Failure(nameof(uniqueKey), "Target credential cannot have a card number greater than 999999999999999999") : null;
        }
    }
}
