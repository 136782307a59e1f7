namespace Flex.UI.DeveloperException.ExceptionDetails
{
    /// <summary>
    /// One exception of the chain that the developer error page shows (ErrorPageModel,
    /// CompilationErrorPageModel).
    /// </summary>
    public class ExceptionDetails
    {
    }
}
