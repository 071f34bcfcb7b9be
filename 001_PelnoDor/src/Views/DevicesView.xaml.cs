/*
 * Device window that registers with the default MVVM Light Messenger when it is built and closes
 * itself on the close notification. It closes only if it is visible and the notification's sender
 * is its own DataContext.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class DevicesView : Window
    {
        public DevicesView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "CloseDeviceWindow" (DevicesViewModel.SaveAndExit): chiude la finestra del view model che lo invia.
        private void OnNotification(NotificationMessage message)
        {
            if (message.Notification == "CloseDeviceWindow" && IsVisible && ReferenceEquals(message.Sender, DataContext))
            {
                Close();
            }
        }
    }
}
