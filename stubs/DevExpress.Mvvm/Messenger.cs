// Stand-in for DevExpress.Mvvm's Messenger (DevExpress MVVM framework): delivers a message to every
// recipient registered for its type.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    public interface IMessenger
    {
        void Send<TMessage>(TMessage message);
        void Register<TMessage>(object recipient, Action<TMessage> action);
        void Unregister<TMessage>(object recipient);
    }

    public class Messenger : IMessenger
    {
        private readonly List<(object Recipient, Type Type, Delegate Action)> _registrations = new();

        public static IMessenger Default { get; set; } = new Messenger();

        public void Send<TMessage>(TMessage message)
        {
            List<Action<TMessage>> actions;
            lock (_registrations)
                actions = _registrations.Where(p => p.Type == typeof(TMessage)).Select(p => (Action<TMessage>)p.Action).ToList();

            foreach (var action in actions)
                action(message);
        }

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            lock (_registrations)
                _registrations.Add((recipient, typeof(TMessage), action));
        }

        public void Unregister<TMessage>(object recipient)
        {
            lock (_registrations)
                _registrations.RemoveAll(p => ReferenceEquals(p.Recipient, recipient) && p.Type == typeof(TMessage));
        }
    }
}
