using System.Windows;
using GalaSoft.MvvmLight.Messaging;

namespace PelnoDor.Views
{
    public partial class PreferencesView : Window
    {
        public PreferencesView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // Porta in primo piano la scheda "Percorsi" (messaggio "ShowPreferencesViewPercorsiFocused").
        public void FocusPathsTab()
        {
            PathsTab.IsSelected = true;
        }

        // "ClosePreferenceWindow" (PreferencesViewModel.SaveAndExit): chiude la finestra del view model che lo invia.
        private void OnNotification(NotificationMessage message)
        {
            if (message.Notification == "ClosePreferenceWindow" && IsVisible && ReferenceEquals(message.Sender, DataContext))
            {
                Close();
            }
        }
    }
}
