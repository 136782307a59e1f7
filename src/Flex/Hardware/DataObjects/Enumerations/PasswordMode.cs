/*
 * None is zero, so an unset PasswordMode reads as None.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum PasswordMode
    {
        None = 0,
        Operator = 1,
        User = 2,
    }
}
