/*
 * Three password modes; None, being first, is zero and the default.
 */
namespace Flex.Client.Workers.DataObjects.Hardware
{
    public enum PasswordMode
    {
        None,
        Operator,
        User
    }
}
