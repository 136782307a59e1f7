using Microsoft.Extensions.Logging;

namespace Flex.Client.Logging
{
    /// <summary>
    /// A logger that writes to the browser console under its category name.
    /// </summary>
    public interface IBrowserConsoleLogger : ILogger
    {
        string Name { get; }
    }

    public interface IBrowserConsoleLogger<out TCategoryName> : IBrowserConsoleLogger, ILogger<TCategoryName>
    {
    }
}
