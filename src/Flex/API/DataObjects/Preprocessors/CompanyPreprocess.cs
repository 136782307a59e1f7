/*
 * Checks whether a company may be deleted and returns the reasons it may not, as validation
 * failures with localized messages. OnDelete queries personnel and companies through the shared
 * context. It returns an empty list when nothing blocks the delete.
 */
using Flex.API.Services;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Localization.Liquid;
using FluentValidation;
using FluentValidation.Results;
using Gurock.SmartInspect;
using LinqKit;
using System.Collections.Generic;
using System.Linq;
using Localize = Flex.Localization.Localize;

namespace Flex.API.DataObjects.Preprocessors;

public class CompanyPreprocess : BasicPreprocess
{
    private readonly ISession<CompanyPreprocess> _logger;
    private readonly ILiquidStringLocalizer _liquidLocalizer;

    public CompanyPreprocess(ISession<CompanyPreprocess> logger, DraravanFusionModel context, ISettingsService settings, IOperatorRightsStore operatorRights, ILiquidStringLocalizer liquidLocalizer)
        : base(context, settings, operatorRights)
    {
        _logger = logger;
        _liquidLocalizer = liquidLocalizer;
    }


    public IEnumerable<ValidationFailure> OnDelete(int uniqueId)
    {
        using var cm = _logger.TrackMethod(Level.Debug, this);

        List<ValidationFailure> failures = new();

        // Only a company that personnel still reference yields a failure. An id with no
        // referencing personnel returns an empty list, even if no company row exists.
        if (_context.Personnels.Any(p => p.Company == uniqueId))
        {
            var company = _context.Companies.FirstOrDefault(p => p.CompanyID == uniqueId);

            // Personnel can point at an id with no matching company row. The message then falls
            // back to the numeric key, since there is no company name to show.
            if (company == null)
            {
                failures.Add(Failure(nameof(uniqueId), _liquidLocalizer[Localize.RecordDeleteForbidden, recordType => Localize.Company, param => new { uniqueKey = uniqueId }]));
            }
            else
            {
                failures.Add(Failure(nameof(uniqueId), _liquidLocalizer[Localize.CompanyDeleteForbiddenPersonnel, recordType => Localize.Company, param => new { companyName = company.Company1 }]));
            }


        }

        // At most one failure is ever added, so callers see an empty or one-item list.
        return failures;
    }



}
