/*
 * Declares the FluentValidation validator for Company, whose constructor registers one chain per
 * address or name property. Every chain applies AnsiCharacters, then an inclusive MaximumLength,
 * and ends in UnlessIsNullOrEmpty.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.Client.DataObjects.CardholderDetails;

namespace Flex.Client.DataObjects.Validation;

/// <summary>
/// A class which validates <see cref="Company"/> objects.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class CompanyValidation : AbstractValidator<Company>
{
    /// <summary>
    /// Creates a new instance of <see cref="CompanyValidation"/>.
    /// </summary>
    public CompanyValidation()
    {
        RuleFor(p => p.Address1).AnsiCharacters().MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.Address2).AnsiCharacters().MaximumLength(100).UnlessIsNullOrEmpty();
        // City, State and Country are capped at 50 characters here, half the 100 allowed for the
        // matching Cardholder fields. Country also ends in UnlessIsNullOrEmpty here, not
        // WhenNotNull as in CardholderValidation.
        RuleFor(p => p.City).AnsiCharacters().MaximumLength(50).UnlessIsNullOrEmpty();
        RuleFor(p => p.Name).AnsiCharacters().MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.State).AnsiCharacters().MaximumLength(50).UnlessIsNullOrEmpty();
        RuleFor(p => p.Zipcode).AnsiCharacters().MaximumLength(20).UnlessIsNullOrEmpty();
        RuleFor(p => p.Country).AnsiCharacters().MaximumLength(50).UnlessIsNullOrEmpty();
    }
}
