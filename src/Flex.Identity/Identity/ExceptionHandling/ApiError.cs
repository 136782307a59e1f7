namespace Flex.Identity.ExceptionHandling;

/// <summary>
/// An error of the admin API: a code naming it and its text.
/// </summary>
public class ApiError
{
    public string Code { get; set; }
    public string Description { get; set; }
}
