/*
 * Checks a credential's unique key before its profile is read or updated, and collects
 * ValidationFailure items for the caller. Both public entry points run the same two rules in the
 * same order. The existence rule runs first and, when it fails, returns that single failure at
 * once. Only a key that exists in Keycards reaches the card-number rule, which reloads the record
 * without tracking and rejects card numbers above the fixed limit.
 */
using Flex.Common.Mvc;
using Flex.EntityFrameworkCore;
using FluentValidation.Results;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.Otis.DataObjects.Preprocessors;

public class OtisPreprocess : BasePreprocess
{
    private readonly DraravanFusionModel _context;
    private readonly ISession<OtisPreprocess> _logger;

    public OtisPreprocess(ISession<OtisPreprocess> logger, DraravanFusionModel context)
    {
        _context = context;
        _logger = logger;
    }

    public async Task<IEnumerable<ValidationFailure>> OnUpdateProfileDetail(Guid uniqueKey, CredentialProfile profile)
    {
        using (_logger.TrackMethod(Level.Verbose, this, nameof(OnUpdateProfileDetail)))
        {
            var result = new List<ValidationFailure>();

            // Returning early means the card-number rule never runs for an empty or unknown key,
            // so at most one failure comes back in that case.
            var credentialError = await EnsureCredentialExists(uniqueKey);

            if (credentialError != null)
            {
                result.Add(credentialError);
                return result;
            }

            result.SafeAdd(await EnsureCredentialIsSupported(uniqueKey));

            return result;
        }
    }

    public async Task<IEnumerable<ValidationFailure>> OnGetProfileDetail(Guid uniqueKey)
    {
        using (_logger.TrackMethod(Level.Verbose, this, nameof(OnGetProfileDetail)))
        {
            var result = new List<ValidationFailure>();

            var credentialError = await EnsureCredentialExists(uniqueKey);

            if (credentialError != null)
            {
                result.Add(credentialError);
                return result;
            }

            result.SafeAdd(await EnsureCredentialIsSupported(uniqueKey));

            return result;
        }
    }
    #region Business Rules

    private async Task<ValidationFailure> EnsureCredentialExists(Guid uniqueKey)
    {
        // Guid.Empty is rejected before any database round trip is made.
        if (uniqueKey == Guid.Empty)
        {
            return Failure("UniqueKey", "A credential record must not be null or empty.");
        }

        var exists = await _context.Keycards.AnyAsync(p => p.UniqueKey == uniqueKey);

        return exists
            ? null
            : Failure("UniqueKey", "A credential record must exist.");

    }

    private async Task<ValidationFailure> EnsureCredentialIsSupported(Guid uniqueKey)
    {
        var existing = await _context.Keycards
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

        // A missing record makes the lifted comparison false, so no failure is added. For example,
        // a KeyNumber of 1000000000000000000 fails and 999999999999999999 passes.
        return existing?.KeyNumber > 999999999999999999ul
            ? Failure(nameof(uniqueKey), "Target credential cannot have a card number greater than 999999999999999999")
            : null;
    }

    #endregion
}
