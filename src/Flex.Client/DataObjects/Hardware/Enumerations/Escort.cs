/*
 * Whether a person is an escort, requires one, or neither (zero).
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum Escort
{
    NotAnEscort,
    IsAnEscort,
    RequiresAnEscort,
}
