namespace Flex.Localization;

public static class LocalizeExtension
{
    /// <summary>
    /// The resource key of a Localize member: its name.
    /// </summary>
    public static string AsString(this Localize localize) => localize.ToString();
}
