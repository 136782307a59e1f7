/*
 * Validates a holiday set reference: null and 0 pass, values that do not parse as a non-negative
 * integer fail, and any other value must match a HolidaySet1 key in the HolidaySets table.
 */
using FluentValidation.Validators;
using Flex.EntityFrameworkCore;

namespace Flex.API.SharedValidators;

public class HolidaySetValidator<T, TProperty> : PropertyValidator<T, TProperty>
{
    private readonly DraravanFusionModel _context;

    protected override string? GetDefaultMessageTemplate(string errorCode)
    {
        return "'{PropertyName}'";
    }

    public override string Name => nameof(HolidaySetValidator<T, TProperty>);
    
    public override bool IsValid(FluentValidation.ValidationContext<T> context, TProperty propertyValue)
    {
        if(propertyValue == null)
        {
            return true;
        }

        // The value is parsed from its ToString text, so an int 5 and a string "5" both pass this
        // step while "5.5" or "abc" fail.
        if(!int.TryParse(propertyValue.ToString(), out var result))
        {
            context.AddFailure("'{PropertyValue}' is not valid integer value for '{PropertyName}'");
            return false;
        }

        if(result < 0)
        {
            context.AddFailure("'{PropertyName}' must be greater than or equal to zero. Supplied value '{PropertyValue}'");
            return false;
        }

        // 0 is accepted without a lookup.
        if(result == 0 || _context.HolidaySets.Any(p => p.HolidaySet1 == result))
        {
            return true;
        }


        context.AddFailure("Unable to locate a holiday set with the unique key of '{PropertyValue}'");
        return false;
    }

    public HolidaySetValidator(DraravanFusionModel context)
    {
        _context = context;
    }
}
