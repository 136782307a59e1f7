/*
 * Checks a credential unique key before profile details are read or updated. Both public hooks run
 * the same two database checks in turn and collect their failures in one list. Each check returns
 * null when it passes. Every check uses the same injected database context and logger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using FluentValidation.Results;
using Flex.Common.Mvc;
using Flex.EntityFrameworkCore;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace Flex.Hardware.Schindler.DataObjects.Preprocessors
{
    public class SchindlerPreprocess : BasePreprocess
    {
        private readonly DraravanFusionModel _context;
        private readonly ISession<SchindlerPreprocess> _logger;

        #region Constructors

        public SchindlerPreprocess(ISession<SchindlerPreprocess> logger, DraravanFusionModel context)
        {
            _context = context;
            _logger = logger;
        }

        #endregion

        public async Task<IEnumerable<ValidationFailure>> OnUpdateProfileDetail(Guid uniqueKey, IEnumerable<CredentialProfile> profiles)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnUpdateProfileDetail)))
            {
                var result = new List<ValidationFailure>();

                // The existence check finishes before the size check starts, so the two queries
                // never run on the shared context at the same time. Both checks run even when the
                // first one fails.
                result.SafeAddRange(await EnsureCredentialExists(uniqueKey),
                    await EnsureCredentialIsSupported(uniqueKey));

                return result;
            }
        }

        public async Task<IEnumerable<ValidationFailure>> OnGetProfileDetail(Guid uniqueKey)
        {
            using (_logger.TrackMethod(Level.Verbose, this, nameof(OnGetProfileDetail)))
            {
                var result = new List<ValidationFailure>();

                result.SafeAddRange(await EnsureCredentialExists(uniqueKey),
                    await EnsureCredentialIsSupported(uniqueKey));

                return result;
            }
        }

        private async Task<ValidationFailure> EnsureCredentialExists(Guid uniqueKey)
        {
            // An empty key is rejected without a database call.
            if (uniqueKey == Guid.Empty)
            {
                return Failure("UniqueKey", "A credential record must not be null or empty.");
            }

            var keycardRecord = await _context.Keycards
                .AnyAsync(p => p.UniqueKey == uniqueKey);
            
            return keycardRecord 
                ? null 
                : Failure("UniqueKey", "A credential record must exist.");
        }

        private async Task<ValidationFailure> EnsureCredentialIsSupported(Guid uniqueKey)
        {
            var keycardRecord = await _context.Keycards.AsNoTracking()
                .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

            // When no record matches, the null-conditional gives null and the lifted comparison is
            // false, so this check passes and leaves that case to the existence check. Example:
            // 999999999999999999 (18 digits) passes and 1000000000000000000 fails.
            return keycardRecord?.KeyNumber > 999999999999999999
                ? Failure("uniqueKey", "Target credential cannot have a card number greater than 999999999999999999")
                : null;
        }
    }
}
