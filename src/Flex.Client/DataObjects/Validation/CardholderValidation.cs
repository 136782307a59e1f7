/*
 * Declares a FluentValidation validator for Cardholder that gives each property its own rule
 * chain. Text fields get inclusive maximum lengths, and some also go through AnsiCharacters. Email
 * adds an address-format check, and the numeric references must be positive or non-negative. Every
 * chain ends in UnlessIsNullOrEmpty or WhenNotNull, so the modifier a property carries decides
 * when its checks run. Rules are registered once in the constructor and are applied each time a
 * caller validates a Cardholder instance.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.Client.DataObjects.CardholderDetails;

namespace Flex.Client.DataObjects.Validation;

/// <summary>
/// A class which validates <see cref="Cardholder"/> objects.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class CardholderValidation : AbstractValidator<Cardholder>
{
    /// <summary>
    /// Creates a new instance of <see cref="CardholderValidation"/>.
    /// </summary>
    public CardholderValidation()
    {
        // MaximumLength is inclusive: a 100-character Address1 passes, while a 101-character one
        // produces a validation error.
        RuleFor(p => p.Address1).MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.Address2).MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.City).MaximumLength(100).UnlessIsNullOrEmpty();
        // Company must be strictly greater than zero, so a value of 0 fails. This chain ends in
        // UnlessIsNullOrEmpty, as TenantId does below, while Sponsor uses WhenNotNull.
        RuleFor(p => p.Company).GreaterThan(0).UnlessIsNullOrEmpty();
        // Country is the only text field here whose chain ends in WhenNotNull rather than
        // UnlessIsNullOrEmpty.
        RuleFor(p => p.Country).MaximumLength(100).WhenNotNull();
        RuleFor(p => p.Department).MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.DriversLicenseNumber).MaximumLength(25).UnlessIsNullOrEmpty();
        // Email runs three checks in order: AnsiCharacters, a 100-character cap and
        // FluentValidation's address-format check.
        RuleFor(p => p.Email).AnsiCharacters().MaximumLength(100).EmailAddress().UnlessIsNullOrEmpty();
        RuleFor(p => p.EmployeeId).MaximumLength(15).UnlessIsNullOrEmpty();
        // GreaterThanOrEqualTo(0) lets an EmployeeNumber of 0 pass, unlike the GreaterThan(0)
        // rules for Company, Sponsor and TenantId.
        RuleFor(p => p.EmployeeNumber).GreaterThanOrEqualTo(0).WhenNotNull();
        RuleFor(p => p.FirstName).AnsiCharacters().MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.HomePhone).MaximumLength(20).UnlessIsNullOrEmpty();
        RuleFor(p => p.LastName).AnsiCharacters().MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.Location).MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.MiddleName).AnsiCharacters().MaximumLength(100).UnlessIsNullOrEmpty();
        // Other has no MaximumLength, so AnsiCharacters is its only check.
        RuleFor(p => p.Other).AnsiCharacters().UnlessIsNullOrEmpty();
        RuleFor(p => p.ReasonForVisit).MaximumLength(512).UnlessIsNullOrEmpty();
        RuleFor(p => p.Site).MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.Sponsor).GreaterThan(0).WhenNotNull();
        RuleFor(p => p.State).AnsiCharacters().MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.TenantId).GreaterThan(0).UnlessIsNullOrEmpty();
        RuleFor(p => p.Title).MaximumLength(100).UnlessIsNullOrEmpty();
        RuleFor(p => p.Token).AnsiCharacters().MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.WorkPhone).MaximumLength(40).UnlessIsNullOrEmpty();
        RuleFor(p => p.Zip).MaximumLength(20).UnlessIsNullOrEmpty();

        // All sixteen CustomText fields share the same 255-character cap.
        RuleFor(p => p.CustomText1).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText2).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText3).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText4).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText5).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText6).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText7).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText8).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText9).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText10).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText11).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText12).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText13).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText14).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText15).MaximumLength(255).UnlessIsNullOrEmpty();
        RuleFor(p => p.CustomText16).MaximumLength(255).UnlessIsNullOrEmpty();
    }
}
