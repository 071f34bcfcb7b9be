using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class MeasureCEMView : Window
    {
        public MeasureCEMView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "ConfirmAndClose" (MeasureCEMViewModel.Confirm) non porta il mittente: chiude questa finestra se è aperta.
        private void OnNotification(NotificationMessage message)
        {
            if (message.Notification == "ConfirmAndClose" && IsVisible)
            {
                Close();
            }
        }
    }
}
