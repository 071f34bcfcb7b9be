/*
 * Main application window: it creates an AllViewModels instance as its DataContext and passes
 * window events to it. Closing goes to the view model's WindowClosing command, unless the
 * application is already shutting down. That state is read by reflection from Application's
 * non-public static IsShuttingDown property. A file dropped on the window goes to OpenFromDrop,
 * the Exit menu item uses the same Close path, and a hyperlink target is started with
 * Process.Start, with any failure shown in a message box.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using PelnoDor.ViewModels;
using PelnoDor.Views;

namespace PelnoDor
{
    public partial class MainWindow : Window
    {
        // Application.IsShuttingDown è interna: true dopo Application.Shutdown().
        private static readonly PropertyInfo IsShuttingDownProperty =
            typeof(Application).GetProperty("IsShuttingDown", BindingFlags.NonPublic | BindingFlags.Static);

        private readonly WindowOpener _windowOpener;

        public MainWindow()
        {
            InitializeComponent();
            _windowOpener = new WindowOpener(this);
            DataContext = new AllViewModels();
        }

        private AllViewModels ViewModel
        {
            get { return (AllViewModels)DataContext; }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Il view model annulla la chiusura, chiede conferma e, se confermata, chiama Application.Shutdown(),
            // che chiude di nuovo la finestra: quella seconda volta non si chiede nulla.
            if (IsShuttingDownProperty != null && (bool)IsShuttingDownProperty.GetValue(null))
            {
                // Returning without touching e lets this close go ahead. If the reflection lookup
                // found no property, this check is skipped and every close goes through the view
                // model.
                return;
            }

            // The CancelEventArgs itself is the command parameter, so the command works on this
            // exact close request.
            ViewModel.WindowClosing.Execute(e);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            // Raises Window_Closing like any other close, so Exit gets the same confirmation as
            // the title bar button.
            Close();
        }

        // Un file trascinato sulla finestra viene aperto (Preview: le caselle di testo non lo intercettano).
        private void Window_PreviewDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        private void Window_PreviewDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (files != null && files.Length > 0 && File.Exists(files[0]))
                {
                    // Only the first dropped path is opened, and only if it is an existing file; a
                    // dropped folder is ignored.
                    ViewModel.OpenFromDrop(files[0]);
                }

                // Marked handled even when nothing was opened, so the drop does not go on to the
                // control under the cursor.
                e.Handled = true;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(e.Uri.OriginalString);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Impossibile aprire il programma di posta:\n" + ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // Handled on success and failure alike, so the event is not processed further.
            e.Handled = true;
        }
    }
}
