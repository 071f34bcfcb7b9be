using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class MeasureCEMAverageView : Window
    {
        public MeasureCEMAverageView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "ConfirmAndClose": lo invia il MeasureCEMViewModel che MeasureCEMAverageViewModel.Confirm crea per
        // inserire la media; il messaggio non porta il mittente, quindi chiude questa finestra se è aperta.
        private void OnNotification(NotificationMessage message)
        {
            if (message.Notification == "ConfirmAndClose" && IsVisible)
            {
                Close();
            }
        }
    }
}
