using System.ComponentModel;
using Flex.API.DataObjects.Settings;
using FluentValidation;

namespace Flex.API.DataObjects.Validation;

/// <summary>
/// Implements <see cref="Security"/> badging configuration validation
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class BadgingSettingsValidation : AbstractValidator<Badging>
{
    /// <summary>
    /// Instantiate a new instance of <see cref="BadgingSettingsValidation"/>
    /// </summary>
    public BadgingSettingsValidation()
    {
    }
}
