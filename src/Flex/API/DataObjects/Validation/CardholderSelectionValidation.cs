using System.ComponentModel;
using Flex.API.DataObjects.Settings;
using FluentValidation;

namespace Flex.API.DataObjects.Validation;

/// <summary>
/// Implements <see cref="Security"/> cardholder selection configuration validation
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class CardholderSelectionValidation : AbstractValidator<CardholderSelection>
{
    /// <summary>
    /// Instantiate a new instance of <see cref="CardholderSelectionValidation"/>
    /// </summary>
    public CardholderSelectionValidation()
    {
    }
}
