/*
 * Window for the RMS three-highs calculation; its code-behind closes it when "ConfirmAndClose"
 * arrives on the default Messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class RMSThreeHighsCalculationView : Window
    {
        public RMSThreeHighsCalculationView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "ConfirmAndClose" (RMSThreeHighsCalculationViewModel) non porta il mittente: chiude questa finestra se è aperta.
        private void OnNotification(NotificationMessage message)
        {
            // The same text also closes a visible MeasureCEMView or MeasureCEMAverageView, which
            // match it the same way.
            if (message.Notification == "ConfirmAndClose" && IsVisible)
            {
                Close();
            }
        }
    }
}
