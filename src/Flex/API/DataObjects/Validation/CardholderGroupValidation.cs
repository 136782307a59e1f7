using System;
using System.ComponentModel;
using FluentValidation;

namespace Flex.API.DataObjects.Validation;

/// <summary>
/// Implements validation for <see cref="CardholderGroup"/> object
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class CardholderGroupValidation : AbstractValidator<CardholderGroup>
{
    /// <summary>
    /// Instantiates a new <see cref="CardholderGroupValidation"/>
    /// </summary>
    /// <param name="serviceProvider">The dotnet service provider from the caller scope.</param>
    public CardholderGroupValidation(IServiceProvider serviceProvider)
    {
        // A null or empty description passes; otherwise it must be ANSI and at most 255
        // characters.
        RuleFor(p => p.Description)
            .AnsiCharacters()
            .Length(0, 255)
            .UnlessIsNullOrEmpty();

        // The name is required and must be ANSI, 1 to 255 characters.
        RuleFor(p => p.Name)
            .AnsiCharacters()
            .Length(0, 255)
            .NotEmpty();

        // The tenant check needs the caller's service provider, so this validator must be built
        // per scope.
        RuleFor(p => p.TenantId)
            .PersonnelTenants(serviceProvider);
    }
}
