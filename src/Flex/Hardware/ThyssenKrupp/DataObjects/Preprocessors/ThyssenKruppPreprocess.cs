/*
 * Validates requests for a credential's elevator profile and returns a list of ValidationFailure
 * values, where an empty list lets the request proceed. Both public handlers first confirm the
 * credential exists under the operator's tenant and credential-type filters, and stop with that
 * single failure if it does not. Only then do they check the card number limit, and the update
 * handler also checks the default floor key when one is given. Each private check returns null on
 * success or one failure built by the inherited Failure helper, and SafeAdd collects the results.
 */
using Flex.Authorization;
using Flex.Common.Mvc;
using Flex.EntityFrameworkCore;
using Flex.Hardware.DataObjects.Enumerations;
using FluentValidation.Results;
using Gurock.SmartInspect;
using Microsoft.EntityFrameworkCore;

namespace Flex.Hardware.ThyssenKrupp.DataObjects.Preprocessors;

public class ThyssenKruppPreprocess : BasePreprocess
{
    private readonly DraravanFusionModel _context;
    private readonly ISession<ThyssenKruppPreprocess> _logger;
    private readonly IOperatorRightsStore _operatorRights;

    public ThyssenKruppPreprocess(ISession<ThyssenKruppPreprocess> logger, DraravanFusionModel context, IOperatorRightsStore operatorRights)
    {
        _context = context;
        _logger = logger;
        _operatorRights = operatorRights;
    }

    public async Task<IEnumerable<ValidationFailure>> OnUpdateProfileDetail(Guid uniqueKey, CredentialProfile profiles)
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this);

        var result = new List<ValidationFailure>();

        // A missing credential ends validation here, so the later checks run only for a credential
        // this operator can see.
        var credentialFailure = await EnsureCredentialExists(uniqueKey);

        if (credentialFailure is not null)
        {
            result.Add(credentialFailure);
            return result;
        }

        result.SafeAdd(await EnsureCredentialIsSupported(uniqueKey));

        if (profiles.DefaultFloorKey is not null)
            result.SafeAdd(await EnsureFloorExists(profiles.DefaultFloorKey));

        return result;
    }

    public async Task<IEnumerable<ValidationFailure>> OnGetProfileDetail(Guid uniqueKey)
    {
        using var _ = _logger.TrackMethod(Level.Verbose, this);

        var result = new List<ValidationFailure>();

        var credentialFailure = await EnsureCredentialExists(uniqueKey);

        if (credentialFailure is not null)
        {
            result.Add(credentialFailure);
            return result;
        }

        result.SafeAdd(await EnsureCredentialIsSupported(uniqueKey));

        return result;
    }

    private async Task<ValidationFailure?> EnsureFloorExists(Guid? defaultFloorKey)
    {
        if (defaultFloorKey is null)
            return Failure("DefaultFloorKey", "Default floor key must not be null or empty.");

        if (defaultFloorKey == Guid.Empty)
            return null;

        var floorExists = await _context.TKEFloors.AnyAsync(x => x.UniqueKey == defaultFloorKey);

        if (!floorExists)
            return Failure("DefaultFloorKey", "A ThyssenKrupp floor record must exist.");

        return null;
    }

    private async Task<ValidationFailure?> EnsureCredentialExists(Guid uniqueKey)
    {
        if (uniqueKey == Guid.Empty)
            return Failure("UniqueKey", "A credential record must not be null or empty.");

        // Existence is tested through the tenant and credential-type filters for the operator's
        // profile, so a key outside those filters counts as missing.
        var credentialExists = await _context.Keycards
            .ApplyTenantFilter(_context, _operatorRights.ProfileName)
            .ApplyCredentialTypeFilter(_context, _operatorRights.ProfileName)
            .AnyAsync(p => p.UniqueKey == uniqueKey);

        if (!credentialExists)
            return Failure("UniqueKey", "A credential record must exist.");

        return null;
    }

    private async Task<ValidationFailure?> EnsureCredentialIsSupported(Guid uniqueKey)
    {
        var credential = await _context.Keycards
            .AsNoTracking()
            .FirstOrDefaultAsync(p => p.UniqueKey == uniqueKey);

        // A credential not found gives a null KeyNumber, the lifted comparison is false and no
        // failure is added; KeyNumber 999999999999999999 passes, while 1000000000000000000 fails.
        if (credential?.KeyNumber > 999999999999999999)
            return Failure("uniqueKey", "Target credential cannot have a card number greater than 999999999999999999");

        return null;
    }
}
