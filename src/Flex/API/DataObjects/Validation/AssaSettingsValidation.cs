using System.ComponentModel;
using Flex.API.DataObjects.Settings;
using FluentValidation;

namespace Flex.API.DataObjects.Validation;

/// <summary>
/// Implements <see cref="Security"/> assa configuration validation
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public class AssaSettingsValidation : AbstractValidator<Assa>
{
    /// <summary>
    /// Instantiate a new instance of <see cref="AssaSettingsValidation"/>
    /// </summary>
    public AssaSettingsValidation()
    {
    }
}
