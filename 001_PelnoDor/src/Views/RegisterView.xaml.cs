/*
 * Registration window that opens the key-request link of its RegisterViewModel through the system
 * shell.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    public partial class RegisterView : Window
    {
        public RegisterView()
        {
            InitializeComponent();
        }

        // Apre il client di posta con la richiesta della chiave (link mailto del view model).
        private void RequestKey_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as RegisterViewModel;
            // With no view model or an empty link, the click does nothing.
            if (vm == null || string.IsNullOrEmpty(vm.KeyRequest))
            {
                return;
            }

            try
            {
                // Process.Start passes the string to the shell, which opens the program registered
                // for its scheme.
                Process.Start(vm.KeyRequest);
            }
            catch (Exception ex)
            {
                // Failures, for example when no program handles the link, show an error box owned
                // by this window.
                MessageBox.Show(this, ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
