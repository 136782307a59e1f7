namespace Flex.Identity.Extensions;

public static class StringExtension
{
    /// <summary>
    /// "/identity/" gives "/identity"; null stays null.
    /// </summary>
    public static string RemoveTrailingSlash(this string self) => self?.TrimEnd('/');
}
