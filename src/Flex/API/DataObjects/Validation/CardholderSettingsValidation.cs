using System.ComponentModel;
using Flex.API.DataObjects.Settings;
using FluentValidation;

namespace Flex.API.DataObjects.Validation;

/// <summary>
/// Implements <see cref="Security"/> cardholder configuration validation
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class CardholderSettingsValidation : AbstractValidator<Settings.Cardholder>
{
    /// <summary>
    /// Instantiate a new instance of <see cref="CardholderSettingsValidation"/>
    /// </summary>
    public CardholderSettingsValidation()
    {
        // A new selection validator is created on each construction; it defines no rules, so the
        // nested selection always passes.
        RuleFor(p => p.CardholderSelection).SetValidator(new CardholderSelectionValidation());
    }
}
