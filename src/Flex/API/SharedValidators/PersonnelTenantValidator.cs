/*
 * Checks a personnel tenant id against the tenants the current operator's profile may use, but
 * only while segregation is on. Segregation is read on every call from a DRARAVANSettings row, and
 * when it is off every value passes. When it is on, null fails on POST requests and non-integer or
 * negative values fail. Any other value must appear among the OperatorTenant entries for the
 * operator's ProfileName. Failure messages come from the Liquid string localizer.
 */
using System.Linq.Expressions;
using FluentValidation.Validators;
using Flex.Authorization;
using Flex.EntityFrameworkCore;
using Flex.Localization;
using Flex.Localization.Liquid;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace Flex.API.SharedValidators;

public class PersonnelTenantValidator<T, TProperty> : PropertyValidator<T, TProperty>
{
    private readonly DraravanFusionModel _context;
    private readonly IHttpContextAccessor _accessor;
    private readonly IOperatorRightsStore _operatorRights;
    private readonly ILiquidStringLocalizer _stringLocalizer;

    protected override string? GetDefaultMessageTemplate(string errorCode)
    {
        return "'{PropertyName}'";
    }

    public override string Name => nameof(PersonnelTenantValidator<T, TProperty>);
    
    public override bool IsValid(FluentValidation.ValidationContext<T> context, TProperty propertyValue)
    {
        // Segregation is on only when a row for station GLOBALDNA and setting "Uses Segregation"
        // has ValueSetting1 equal to 1; a missing row counts as off.
        var usedSegregation = _context.DRARAVANSettings.Any(p => p.StationName == "GLOBALDNA" && p.SettingName == "Uses Segregation" && p.ValueSetting1 == 1);

        if (!usedSegregation)
            return true;
        // Null is refused on POST but accepted for other methods; HttpContext is assumed present,
        // so this needs a running request.
        if (propertyValue is null && _accessor.HttpContext!.Request.Method == "POST")
        {
            context.AddFailure(_stringLocalizer[Localize.CannotBeNullPositive,
                PropertyName => context.PropertyName!,
                PropertyValue => propertyValue!
            ]);
            return false;
        }

        if (propertyValue == null)
        {
            return true;
        }
        
        if(!int.TryParse(propertyValue.ToString(), out var result))
        {
            context.AddFailure(_stringLocalizer[Localize.IsNotValidIntegerValueFor,
                PropertyName => context.PropertyName!,
                PropertyValue => propertyValue!,
                PropertyType => "Integer"
            ]);
            return false;
        }

        if(result < 0)
        {
            context.AddFailure(_stringLocalizer[Localize.MustBeGreaterThanOrEqualOrSuppliedValue,
                PropertyName => context.PropertyName!,
                PropertyValue => propertyValue!,
                ComparisonValue => 0
            ]);
            return false;
        }

        // Unlike the other reference validators, 0 gets no special pass here; it must be one of
        // the operator's tenants.
        var validTenants = _context.DRARAVANOperatorTenants.Where(p=>p.OperatorProfileName == _operatorRights.ProfileName)
            .Select(p=>p.OperatorTenant);
        if(validTenants.Contains(result))
        {
            return true;
        }

        // The same tenant query is passed to the message as validIds.
        context.AddFailure(_stringLocalizer[Localize.UnableToLocateRequestedYou,
            PropertyName => context.PropertyName!,
            PropertyValue => propertyValue!,
            validIds => validTenants
        ]);
        return false;

    }

    public PersonnelTenantValidator(DraravanFusionModel context, IOperatorRightsStore operatorRights, ILiquidStringLocalizer stringLocalizer, IHttpContextAccessor accessor)
    {
        _context = context;
        _accessor = accessor;
        _operatorRights = operatorRights;
        _stringLocalizer = stringLocalizer;
    }
}
