namespace FlexibleAssistant.Services.Abstraction;

using System.Windows.Threading;

/// <summary>
/// The running application as the container hands it out: App registers itself under this type.
/// </summary>
public interface IApplication
{
    /// <summary>
    /// The UI thread's dispatcher.
    /// </summary>
    Dispatcher Dispatcher { get; }
}
