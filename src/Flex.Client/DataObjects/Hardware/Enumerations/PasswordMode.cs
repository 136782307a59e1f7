/*
 * Password requirement: none, operator or user, with None as the zero default.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum PasswordMode
{
    None,
    Operator,
    User
}
