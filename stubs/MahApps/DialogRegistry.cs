// Stand-in for MahApps.Metro dialogs (MahApps.Metro.Controls.Dialogs): only the members PelnoDor calls.
// The contexts (view-models) that a view registered through DialogParticipation.Register.
// This class has no WPF-typed member, so asking it never loads WPF: an unregistered
// context fails here, before any WPF code runs (the tests rely on that under Mono).
using System;
using System.Runtime.CompilerServices;

namespace MahApps.Metro.Controls.Dialogs
{
    internal static class DialogRegistry
    {
        private static readonly object Sync = new object();

        // Weak keys: a registered view-model is not kept alive by the registry.
        private static readonly ConditionalWeakTable<object, object> Views = new ConditionalWeakTable<object, object>();

        public static void Register(object context, object view)
        {
            lock (Sync)
            {
                Views.Remove(context);
                Views.Add(context, view);
            }
        }

        public static void Unregister(object context, object view)
        {
            lock (Sync)
            {
                object registered;
                if (Views.TryGetValue(context, out registered) && ReferenceEquals(registered, view))
                {
                    Views.Remove(context);
                }
            }
        }

        // Returns the view registered for the context, or throws InvalidOperationException.
        public static object GetView(object context)
        {
            object view = null;
            if (context != null)
            {
                lock (Sync)
                {
                    Views.TryGetValue(context, out view);
                }
            }

            if (view == null)
            {
                throw new InvalidOperationException(
                    "Context is not registered: no view set DialogParticipation.Register for it, so no dialog can be shown.");
            }

            return view;
        }
    }
}
