/*
 * Keeps an in-memory list of subscriber, type and handler entries, guarded by a lock on the list.
 * Subscribe adds entries and Unsubscribe removes them by subscriber reference. PublishAsync copies
 * the matching handlers under the lock, then awaits them one after another outside it. Synchronous
 * handlers are wrapped to return a completed task, so every entry has the same shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flex.Common.PubSub.Services.Abstractions;

namespace Flex.Common.PubSub.Services.Abstractions
{
    /// <summary>
    /// In-process publish/subscribe: a subscriber gets every published value of its type.
    /// Shared by the client and Flex.Tac.
    /// </summary>
    public interface IHub
    {
        void Subscribe<T>(Action<T> handler);
        void Subscribe<T>(Func<T, Task> handler);
        void Subscribe<T>(object subscriber, Action<T> handler);
        void Subscribe<T>(object subscriber, Func<T, Task> handler);
        void Unsubscribe<T>(object subscriber);
        void Unsubscribe(object subscriber);
        Task PublishAsync<T>(T data);
    }
}

namespace Flex.Common.PubSub.Services
{
    public class Hub : IHub
    {
        /// <summary>
        /// Each handler takes object and casts back to T; duplicates are kept, so subscribing twice
        /// runs the handler twice.
        /// </summary>
        private readonly List<(object Subscriber, Type Type, Func<object, Task> Handler)> _handlers = new();

        /// <summary>
        /// handler.Target is null for a static method, so such entries can be removed only through
        /// Unsubscribe(null).
        /// </summary>
        public void Subscribe<T>(Action<T> handler) => Subscribe(handler.Target, handler);

        public void Subscribe<T>(Func<T, Task> handler) => Subscribe(handler.Target, handler);

        public void Subscribe<T>(object subscriber, Action<T> handler) =>
            Subscribe<T>(subscriber, data => { handler(data); return Task.CompletedTask; });

        public void Subscribe<T>(object subscriber, Func<T, Task> handler)
        {
            lock (_handlers)
                _handlers.Add((subscriber, typeof(T), data => handler((T)data)));
        }

        public void Unsubscribe<T>(object subscriber)
        {
            lock (_handlers)
                _handlers.RemoveAll(h => ReferenceEquals(h.Subscriber, subscriber) && h.Type == typeof(T));
        }

        public void Unsubscribe(object subscriber)
        {
            lock (_handlers)
                _handlers.RemoveAll(h => ReferenceEquals(h.Subscriber, subscriber));
        }

        /// <summary>Hands the value to every subscriber of its type (or a base type).</summary>
        public async Task PublishAsync<T>(T data)
        {
            List<Func<object, Task>> handlers;
            // The match uses the static type T, not the runtime type: PublishAsync<Animal>(dog)
            // reaches subscribers of Animal and object but not of Dog.
            lock (_handlers)
                handlers = _handlers.Where(h => h.Type.IsAssignableFrom(typeof(T))).Select(h => h.Handler).ToList();
            // Handlers run in order; an exception stops the remaining ones and propagates. Because
            // the loop runs over the copy, handlers may subscribe or unsubscribe while it runs.
            foreach (var handler in handlers)
                await handler(data);
        }
    }
}
