// Stand-in for MvvmLight (GalaSoft.MvvmLight.Messaging): only the members PelnoDor calls.
// Messenger delivers a message to every recipient registered for exactly that message type.
// Recipients are held weakly, so a view-model that registers itself and is dropped is
// neither kept alive nor called any more.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GalaSoft.MvvmLight.Messaging
{
    public class Messenger
    {
        private static readonly Messenger DefaultInstance = new Messenger();

        private readonly object _sync = new object();
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public static Messenger Default
        {
            get { return DefaultInstance; }
        }

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            if (recipient == null)
            {
                throw new ArgumentNullException(nameof(recipient));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            lock (_sync)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out list))
                {
                    list = new List<Subscription>();
                    _subscriptions.Add(typeof(TMessage), list);
                }

                list.Add(new Subscription(recipient, action));
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            Subscription[] targets;
            lock (_sync)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(typeof(TMessage), out list))
                {
                    return;
                }

                list.RemoveAll(s => !s.IsAlive);
                targets = list.ToArray();
            }

            // Invoked outside the lock on a copy, so a handler may register or send again.
            foreach (var subscription in targets)
            {
                var action = subscription.GetAction<TMessage>();
                if (action != null)
                {
                    action(message);
                }
            }
        }

        private sealed class Subscription
        {
            private readonly WeakReference _recipient;

            // Either the delegate itself (its target is not the recipient) ...
            private readonly Delegate _action;

            // ... or, for a method of the recipient, the method alone, so that the
            // subscription does not keep the recipient alive.
            private readonly MethodInfo _method;

            public Subscription(object recipient, Delegate action)
            {
                _recipient = new WeakReference(recipient);
                if (ReferenceEquals(action.Target, recipient) && action.GetInvocationList().Length == 1)
                {
                    _method = action.Method;
                }
                else
                {
                    _action = action;
                }
            }

            public bool IsAlive
            {
                get { return _recipient.IsAlive; }
            }

            public Action<TMessage> GetAction<TMessage>()
            {
                var recipient = _recipient.Target;
                if (recipient == null)
                {
                    return null;
                }

                if (_method == null)
                {
                    return (Action<TMessage>)_action;
                }

                return (Action<TMessage>)Delegate.CreateDelegate(typeof(Action<TMessage>), recipient, _method);
            }
        }
    }
}
