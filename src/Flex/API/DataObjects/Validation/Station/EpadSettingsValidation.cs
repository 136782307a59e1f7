using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;

namespace Flex.API.DataObjects.Validation.Station
{
    /// <summary>
    /// Declares no rules, so every Epad instance passes validation.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class EpadSettingsValidation : AbstractValidator<Epad>
    {
    }
}
