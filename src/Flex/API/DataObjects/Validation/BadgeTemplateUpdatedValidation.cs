/*
 * Checks a badge template update: the name must be non-empty, at most 50 characters and one of the
 * store's available templates, and the last-printed time must fall within the hour before the
 * validator was built.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Flex.API.Stores.Abstraction;
using FluentValidation;

namespace Flex.API.DataObjects.Validation;

[EditorBrowsable(EditorBrowsableState.Never)]
public class BadgeTemplateUpdatedValidation : AbstractValidator<BadgeTemplateUpdated>
{
    public BadgeTemplateUpdatedValidation(IBadgeTemplateStore store)
    {
        RuleFor(p => p.TemplateName).NotEmpty()
                                    .Length(0, 50)
                                    .CustomAsync(async (template, context, token) =>
                                    {
                                        var templates = await store.AvailableTemplates(false);
                                        // The lookup runs on each validation and ignores case, so
                                        // "Front" passes when the store lists "FRONT".
                                        if (!templates.Contains(template, StringComparer.OrdinalIgnoreCase))
                                        {
                                            context.AddFailure($"{template} template does not exist is not a valid value.");
                                        }
                                    });

        // DateTime.Now is read once, when the constructor runs, so both bounds stay fixed for as
        // long as this validator instance lives.
        RuleFor(p => p.LastPrinted).LessThan(DateTime.Now)
                                  .GreaterThan(DateTime.Now.AddHours(-1))
                                  ;
    }
}
