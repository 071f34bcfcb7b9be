/*
 * Window that listens on the default Messenger and redraws its company and job lists when its own
 * view model sends "RefreshList".
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class JobDescriptionView : Window
    {
        public JobDescriptionView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "RefreshList" (JobDescriptionViewModel, dopo un'eliminazione): ridisegna aziende e mansioni.
        private void OnNotification(NotificationMessage message)
        {
            // Matching Sender against DataContext ignores refreshes sent by the view model of
            // another open instance. IsVisible skips windows that are not shown.
            if (message.Notification == "RefreshList" && IsVisible && ReferenceEquals(message.Sender, DataContext))
            {
                CompaniesList.Items.Refresh();
                JobDescriptionsGrid.Items.Refresh();
            }
        }
    }
}
