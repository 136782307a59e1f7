/*
 * Declares FluentValidation rules for a controller's settings, limiting each text field's
 * characters and length, and hands the nested time and communication settings to their own
 * validator classes through UseValidator. The same service provider goes to the extension rules
 * that take one (host macro, card formats, holiday set, time schedule set) and to the nested
 * validators, so all rules share one source of services.
 */
using FluentValidation;

namespace Flex.Hardware.Axis.DataObjects;

public class ControllerValidation : AbstractValidator<Controller>
{
    public ControllerValidation(IServiceProvider serviceProvider)
    {
        RuleFor(p => p.Name)
            .AnsiCharacters()
            .Length(0, 50)
            .WhenNotNull();

        RuleFor(p => p.Description)
            .AnsiCharacters()
            .Length(0, 50)
            .WhenNotNull();

        RuleFor(p => p.HomePage)
            .AnsiCharacters()
            .Length(0, 255)
            .IsUrl()
            .WhenNotNull();

        // GreaterThan(0) rejects zero and negative values, so a host macro reference must be at
        // least 1 when it is an integer.
        RuleFor(p => p.HostMacro)
            .GreaterThan(0)
            .HostBasedMacro(serviceProvider)
            .WhenNotNull();

        RuleFor(p => p.CardFormats)
            .CardFormats(serviceProvider, false)
            .WhenNotNull();

        RuleFor(p => p.Time)
            .UseValidator<Controller, ControllerTime, ControllerTimeValidation>(serviceProvider)
            .WhenNotNull();

        RuleFor(p => p.Communication)
            .UseValidator<Controller, ControllerCommunication, ControllerCommunicationValidation>(serviceProvider)
            .WhenNotNull();
    }
}

public class ControllerCommunicationValidation : AbstractValidator<ControllerCommunication>
{
    public ControllerCommunicationValidation()
    {
        // Only the http and https schemes are passed to IsUrl here, and the address shares the
        // 50-character limit used for the username and password.
        RuleFor(p => p.Address)
            .AnsiCharacters()
            .Length(0, 50)
            .IsUrl(new[] { "https", "http" })
            .WhenNotNull();

        RuleFor(p => p.Username)
            .AnsiCharacters()
            .Length(0, 50)
            .WhenNotNull();

        RuleFor(p => p.Password)
            .AnsiCharacters()
            .Length(0, 50)
            .WhenNotNull();
    }
}

public class ControllerTimeValidation : AbstractValidator<ControllerTime>
{
    public ControllerTimeValidation(IServiceProvider serviceProvider)
    {
        RuleFor(p => p.TimeServer)
            .AnsiCharacters()
            .Length(0, 50)
            .WhenNotNull();

        RuleFor(p => p.TimeZone)
            .AnsiCharacters()
            .Length(0, 100)
            .WhenNotNull();

        // GreaterThan(-1) accepts 0, unlike the host macro rule above, which rejects it; the same
        // bound applies to TimeScheduleSet below.
        RuleFor(p => p.HolidaySet)
            .GreaterThan(-1)
            .HolidaySet(serviceProvider)
            .WhenNotNull();

        RuleFor(p => p.TimeScheduleSet)
            .GreaterThan(-1)
            .TimeScheduleSet(serviceProvider)
            .WhenNotNull();
    }
}
