/*
 * Defines a SituationManager validator without rules, so any SituationManager instance passes when
 * checked.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SituationManagerValidation : AbstractValidator<SituationManager>
    {
        public SituationManagerValidation()
        {
        }
    }
}
