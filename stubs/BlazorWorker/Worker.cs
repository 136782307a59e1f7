// Stand-in for BlazorWorker (not served here): a "worker" runs its background service in the page
// itself; the assemblies it is told to load are already loaded there, and the messages the service
// posts go to the page's message handler.
using System.Linq.Expressions;
using BlazorWorker.Core;
using BlazorWorker.WorkerCore;
using Microsoft.Extensions.DependencyInjection;

namespace BlazorWorker.Core
{
    public class WorkerInitOptions
    {
        public List<string> Assemblies { get; } = new();

        public WorkerInitOptions AddAssemblies(params string[] assemblies)
        {
            Assemblies.AddRange(assemblies);
            return this;
        }
    }

    public interface IWorker : IAsyncDisposable
    {
        Task SetMessageHandlerAsync(EventHandler<string> handler);

        Task PostMessageAsync(string message);
    }

    public interface IWorkerFactory
    {
        Task<IWorker> CreateAsync(Action<WorkerInitOptions> initOptions = null);
    }

    internal class InPageWorker : IWorker, IWorkerMessageService
    {
        private EventHandler<string> _handler;

        public event EventHandler<string> IncomingMessage;

        public Task SetMessageHandlerAsync(EventHandler<string> handler)
        {
            _handler = handler;
            return Task.CompletedTask;
        }

        /// <summary>From the page to the service.</summary>
        public Task PostMessageAsync(string message)
        {
            IncomingMessage?.Invoke(this, message);
            return Task.CompletedTask;
        }

        /// <summary>From the service to the page.</summary>
        Task IWorkerMessageService.PostMessageAsync(string message)
        {
            _handler?.Invoke(this, message);
            return Task.CompletedTask;
        }

        public ValueTask DisposeAsync()
        {
            _handler = null;
            IncomingMessage = null;
            return ValueTask.CompletedTask;
        }
    }

    internal class WorkerFactory : IWorkerFactory
    {
        public Task<IWorker> CreateAsync(Action<WorkerInitOptions> initOptions = null)
        {
            // The filled-in options are dropped once the callback returns; the real factory starts
            // a web worker that loads the listed assemblies.
            initOptions?.Invoke(new WorkerInitOptions());
            return Task.FromResult<IWorker>(new InPageWorker());
        }
    }
}

namespace BlazorWorker.WorkerCore
{
    /// <summary>What a background service is given to talk to the page that started it.</summary>
    public interface IWorkerMessageService
    {
        event EventHandler<string> IncomingMessage;

        Task PostMessageAsync(string message);
    }
}

namespace BlazorWorker.WorkerBackgroundService
{
    public interface IWorkerBackgroundService<T> : IAsyncDisposable where T : class
    {
        Task RunAsync(Expression<Action<T>> action);

        Task<TResult> RunAsync<TResult>(Expression<Func<T, TResult>> function);
    }

    internal class InPageBackgroundService<T> : IWorkerBackgroundService<T> where T : class
    {
        private T _service;

        public InPageBackgroundService(T service) => _service = service;

        public Task RunAsync(Expression<Action<T>> action)
        {
            // Runs the expression at once, on the caller's thread in the page, so long work holds
            // up the page and an exception is thrown by this call itself; the real BlazorWorker
            // serializes the expression and runs it in a separate web worker.
            action.Compile()(_service);
            return Task.CompletedTask;
        }

        public Task<TResult> RunAsync<TResult>(Expression<Func<T, TResult>> function) =>
            Task.FromResult(function.Compile()(_service));

        public ValueTask DisposeAsync()
        {
            (_service as IDisposable)?.Dispose();
            _service = null;
            return ValueTask.CompletedTask;
        }
    }

    public static class WorkerBackgroundServiceExtensions
    {
        /// <summary>Creates the service in the worker; a constructor may take the worker's IWorkerMessageService.</summary>
        public static Task<IWorkerBackgroundService<T>> CreateBackgroundServiceAsync<T>(this IWorker worker) where T : class
        {
            var services = new ServiceCollection().AddSingleton((IWorkerMessageService)worker).BuildServiceProvider();
            var service = ActivatorUtilities.CreateInstance<T>(services);
            return Task.FromResult<IWorkerBackgroundService<T>>(new InPageBackgroundService<T>(service));
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class WorkerFactoryServiceCollectionExtensions
    {
        public static IServiceCollection AddWorkerFactory(this IServiceCollection services) =>
            services.AddTransient<IWorkerFactory, WorkerFactory>();
    }
}
