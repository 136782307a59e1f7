/*
 * Kinds of ConsoleMessage; the console paints Error and ErrorLine red.
 */
namespace Flexible.Frosting
{
    public enum ConsoleMessageType
    {
        Text,
        TextLine,
        Error,
        ErrorLine,
        Information
    }
}
