// Stand-in for Topshelf (not served here): the service is run in the console. Run starts it,
// waits for Ctrl+C or SIGTERM and stops it; the Windows service settings are kept but unused.
using System.Runtime.InteropServices;
using Topshelf.HostConfigurators;
using Topshelf.Runtime;
using Topshelf.ServiceConfigurators;

namespace Topshelf
{
    public enum TopshelfExitCode
    {
        Ok = 0,
        AbnormalExit = 1
    }

    public static class HostFactory
    {
        public static TopshelfExitCode Run(Action<HostConfigurator> configure)
        {
            var configurator = new HostConfigurator();
            configure(configurator);
            return configurator.Run();
        }
    }
}

namespace Topshelf.Runtime
{
    public class HostSettings
    {
        public string ServiceName { get; internal set; }
        public string DisplayName { get; internal set; }
        public string Description { get; internal set; }
    }
}

namespace Topshelf.ServiceConfigurators
{
    public class ServiceConfigurator<T> where T : class
    {
        internal Func<HostSettings, T> Factory { get; private set; }
        internal Action<T> Start { get; private set; }
        internal Action<T> Stop { get; private set; }

        public void ConstructUsing(Func<HostSettings, T> factory) => Factory = factory;
        public void WhenStarted(Action<T> start) => Start = start;
        public void WhenStopped(Action<T> stop) => Stop = stop;
    }
}

namespace Topshelf.HostConfigurators
{
    public class HostConfigurator
    {
        private readonly HostSettings _settings = new();
        private Func<TopshelfExitCode> _run;
        private Action<Exception> _onException;

        public string Account { get; private set; } = "LocalSystem";

        public void SetDescription(string description) => _settings.Description = description;
        public void SetDisplayName(string displayName) => _settings.DisplayName = displayName;
        public void SetServiceName(string serviceName) => _settings.ServiceName = serviceName;
        public void OnException(Action<Exception> handler) => _onException = handler;
        /// <summary>
        /// This stub drops the password and only records the user name, while Topshelf uses both to
        /// set the account that the installed Windows service runs under.
        /// </summary>
        public void RunAs(string username, string password) => Account = username;
        public void RunAsLocalSystem() => Account = "LocalSystem";

        public void Service<T>(Action<ServiceConfigurator<T>> configure) where T : class
        {
            var service = new ServiceConfigurator<T>();
            configure(service);
            _run = () => RunService(service);
        }

        internal TopshelfExitCode Run() => _run?.Invoke() ?? TopshelfExitCode.AbnormalExit;

        private TopshelfExitCode RunService<T>(ServiceConfigurator<T> service) where T : class
        {
            using var stopped = new ManualResetEventSlim();
            ConsoleCancelEventHandler cancel = (_, e) => { e.Cancel = true; stopped.Set(); };
            Console.CancelKeyPress += cancel;
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, e => { e.Cancel = true; stopped.Set(); });
            try
            {
                var instance = service.Factory(_settings);
                service.Start?.Invoke(instance);
                Console.WriteLine($"{_settings.DisplayName ?? _settings.ServiceName} is running. Press Ctrl+C to stop.");
                stopped.Wait();
                service.Stop?.Invoke(instance);
                return TopshelfExitCode.Ok;
            }
            catch (Exception exception)
            {
                _onException?.Invoke(exception);
                return TopshelfExitCode.AbnormalExit;
            }
            finally
            {
                Console.CancelKeyPress -= cancel;
            }
        }
    }
}
