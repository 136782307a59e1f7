/*
 * Validates a host based macro reference: null and 0 pass, anything not parsing as a non-negative
 * integer fails, and other values must match a HostMacroID in the HostBasedMacros table.
 */
using FluentValidation.Validators;
using Flex.EntityFrameworkCore;

namespace Flex.API.SharedValidators;

public class HostBasedMacroValidator<T, TProperty> : PropertyValidator<T, TProperty>
{
    private readonly DraravanFusionModel _context;

    protected override string? GetDefaultMessageTemplate(string errorCode)
    {
        return "'{PropertyName}'";
    }

    public override string Name => nameof(HostBasedMacroValidator<T, TProperty>);
    
    public override bool IsValid(FluentValidation.ValidationContext<T> context, TProperty propertyValue)
    {
        if(propertyValue == null)
        {
            return true;
        }

        // Parsing goes through ToString, so numeric and numeric-string properties behave the same;
        // e.g. "12" passes, and "-1" reaches the next check and fails there.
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

        // 0 short-circuits the database lookup and is always valid.
        if(result == 0 || _context.HostBasedMacros.Any(p => p.HostMacroID == result))
        {
            return true;
        }


        context.AddFailure("Unable to locate a host based macro with the unique key of '{PropertyValue}'");
        return false;
    }

    public HostBasedMacroValidator(DraravanFusionModel context)
    {
        _context = context;
    }
}
