// Stand-in for CodexMicroORM.Core (not served): the ambient service scope that a thread carries and
// the exception of a broken list constraint.
namespace CodexMicroORM.Core
{
    public class ServiceScope
    {
    }

    public static class CEF
    {
        private static readonly AsyncLocal<ServiceScope> Current = new();

        /// <summary>
        /// The scope of the current flow; a new one when none was entered.
        /// </summary>
        public static ServiceScope CurrentServiceScope => Current.Value ??= new ServiceScope();

        /// <summary>
        /// Enters the scope on this flow until the result is disposed.
        /// </summary>
        public static IDisposable UseServiceScope(ServiceScope scope)
        {
            var previous = Current.Value;
            Current.Value = scope;
            return new Exit(() => Current.Value = previous);
        }

        private sealed class Exit : IDisposable
        {
            private readonly Action _exit;

            public Exit(Action exit) => _exit = exit;

            public void Dispose() => _exit();
        }
    }

    public class CEFInvalidStateException : Exception
    {
        public CEFInvalidStateException(string message) : base(message)
        {
        }
    }
}

namespace CodexMicroORM.Core.Collections
{
    /// <summary>
    /// An item of an indexed list: gives the value of each indexed property by name.
    /// </summary>
    public interface ICEFIndexedListItem
    {
        object GetValue(string propName, bool unwrap);
    }
}
