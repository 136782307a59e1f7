/*
 * FluentValidation property validator for a list of card format ids. Every id must exist in the
 * CardFormats table, and unless AllowMagStripe is set, every listed format must have FunctionID 1.
 * All problems found are joined into one failure message, and the property fails if any id is
 * missing or disallowed; a null value passes.
 */
using System.Text;
using FluentValidation.Validators;
using Flex.EntityFrameworkCore;

namespace Flex.API.SharedValidators;

public class CardFormatsValidator<T, TProperty> : PropertyValidator<T, TProperty>
{
    private readonly DraravanFusionModel _context;

    protected override string? GetDefaultMessageTemplate(string errorCode)
    {
        return "'{PropertyName}'";
    }

    public bool AllowMagStripe { get; set; }

    public override string Name => nameof(CardFormatsValidator<T, TProperty>);

    public override bool IsValid(FluentValidation.ValidationContext<T> context, TProperty propertyValue)
    {
        if (propertyValue == null)
        {
            return true;
        }

        // A property value that is not an integer sequence fails at once, before the database is
        // queried.
        if (propertyValue is not IEnumerable<int> ids)
        {
            context.AddFailure("'{PropertyValue}' is not valid integer array for '{PropertyName}'");
            return false;
        }

        StringBuilder stringBuilder = new StringBuilder();

        var validIds = _context.CardFormats.Select(p => p.CardFormatID);

        // Duplicates are kept, so [99, 99] with 99 unknown lists "99, 99".
        var invalidProvided = ids.Where(item => !validIds.Contains(item)).ToList();

        if (invalidProvided.Any())
        {
            var stringIds = string.Join(", ", invalidProvided);
            // The wording switches to plural when more than one id is missing, e.g. "id's [98,
            // 99]".
            if (invalidProvided.Count == 1)
            {
                stringBuilder.AppendLine($"Unable to locate card format with the following id '{stringIds}'");
            }
            else
            {
                stringBuilder.AppendLine($"Unable to locate card formats with the following id's [{stringIds}]");
            }
        }

        // With mag stripes allowed, only the existence check counts and the function check is
        // skipped.
        if (AllowMagStripe)
        {
            if (stringBuilder.Length > 0)
            {
                context.AddFailure(stringBuilder.ToString());
            }
            return !invalidProvided.Any();
        }

        // Formats whose FunctionID is not 1 are reported as mag stripe; unknown ids simply match
        // no row here.
        var magStripes = _context.CardFormats.Where(p => ids.Contains(p.CardFormatID) && p.FunctionID != 1)
            .ToList();

        if (magStripes.Any())
        {
            var magStripeIds = string.Join(", ", magStripes.Select(p => p.CardFormatID));
            if (magStripes.Count == 1)
            {
                stringBuilder.AppendLine($"Card format id '{magStripeIds}' is a mag stripe card format which is not allowed.");
            }
            else
            {
                stringBuilder.AppendLine($"Card format id's [{magStripeIds}] are mag stripe card formats which is not allowed.");
            }
        }


        if (stringBuilder.Length > 0)
        {
            context.AddFailure(stringBuilder.ToString());
        }
        return !invalidProvided.Any() && !magStripes.Any();
    }

    public CardFormatsValidator(DraravanFusionModel context)
    {
        _context = context;
    }
}
