/*
 * Validates an event to send with FluentValidation rules set up in the constructor.
 */
using FluentValidation;
using System.ComponentModel;

namespace Flex.Hardware.DataObjects.Validation
{
    /// <summary>
    /// Validation class for the SendEvent
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class SendEvent : AbstractValidator<Flex.Hardware.DataObjects.SendEvent>
    {
        public SendEvent()
        {
            // NotEmpty rejects zero, so event description id 0 is invalid.
            RuleFor(p => p.EventDescriptionId).NotEmpty();
            // The hardware address may be at most 20 characters.
            RuleFor(p => p.HardwareAddress).Length(0, 20).UnlessIsNullOrEmpty();
            RuleFor(p => p.HardwareDescription).Length(0, 255).UnlessIsNullOrEmpty();
            // A missing (null) transaction time fails.
            RuleFor(p => p.Transaction).NotEmpty();
            RuleFor(p => p.TransactionData).Length(0, 255).UnlessIsNullOrEmpty();
        }
    }
}
