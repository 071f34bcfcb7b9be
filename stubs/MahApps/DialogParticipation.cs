// Stand-in for MahApps.Metro dialogs (MahApps.Metro.Controls.Dialogs): only the members PelnoDor calls.
// The attached property a view sets (dialogs:DialogParticipation.Register="{Binding}") so that
// dialogs may be shown for its view-model.
using System.Windows;

namespace MahApps.Metro.Controls.Dialogs
{
    public static class DialogParticipation
    {
        public static readonly DependencyProperty RegisterProperty = DependencyProperty.RegisterAttached(
            "Register", typeof(object), typeof(DialogParticipation), new PropertyMetadata(null, OnRegisterChanged));

        public static void SetRegister(DependencyObject element, object context)
        {
            element.SetValue(RegisterProperty, context);
        }

        public static object GetRegister(DependencyObject element)
        {
            return element.GetValue(RegisterProperty);
        }

        private static void OnRegisterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                DialogRegistry.Unregister(e.OldValue, d);
            }

            if (e.NewValue != null)
            {
                DialogRegistry.Register(e.NewValue, d);
            }
        }
    }
}
