/*
 * Validator for PhotoRecall settings without any rules, so every PhotoRecall instance passes.
 */
using System.ComponentModel;
using FluentValidation;
using Flex.API.DataObjects.Settings.Station;
using Flex.API.DataObjects.Validation;

namespace Flex.API.DataObjects.Validation.Station
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PhotoRecallValidation : AbstractValidator<PhotoRecall>
    {
        public PhotoRecallValidation()
        {
        }
    }
}
