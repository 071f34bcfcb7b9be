/*
 * Point editor window that redraws its descriptor, measure, graph and photo lists whenever
 * "RefreshList" arrives on the default Messenger.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class MeasurePointView : Window
    {
        public MeasurePointView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "RefreshList" (MeasurePointViewModel, MeasuresROAViewModel): ridisegna le liste della finestra aperta.
        private void OnNotification(NotificationMessage message)
        {
            // There is no sender check, so every visible instance refreshes, whichever view model
            // sent the message.
            if (message.Notification == "RefreshList" && IsVisible)
            {
                DescriptorsList.Items.Refresh();
                MeasuresGrid.Items.Refresh();
                GraphsList.Items.Refresh();
                PhotosList.Items.Refresh();
            }
        }
    }
}
