/*
 * Turns each "Show..." notification on the default Messenger into a modal window. It reads the
 * model or view model carried in Sender, and for some cases an extra value in Target. It builds
 * the view model where needed and opens the view with ShowDialog. ShowDialog blocks until the
 * window closes, so the code that sent the message resumes only afterwards. Each dialog is owned
 * by the active window of this namespace or by the main window, so nested editors open over the
 * window that requested them. An exception while building or showing a window ends in a single
 * error box.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using PelnoDor.Models;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    /// <summary>
    /// Riceve i messaggi "Show..." che i view model inviano per aprire una finestra, e la apre (modale) sul view model giusto.
    /// Creata dalla finestra principale, che la tiene viva: il Messenger tiene i destinatari con un riferimento debole.
    /// </summary>
    internal class WindowOpener
    {
        /// <summary>
        /// Fallback owner for dialogs and the source of the shell view model in the
        /// preferences-paths case.
        /// </summary>
        private readonly Window _mainWindow;

        public WindowOpener(Window mainWindow)
        {
            _mainWindow = mainWindow;
            Messenger.Default.Register<NotificationMessage>(this, Receive);
        }

        /// <summary>
        /// Notifications with any other text fall through the switch and are ignored. The casts on
        /// Sender and Target assume the sender's types; a wrong type throws InvalidCastException,
        /// which is caught below.
        /// </summary>
        private void Receive(NotificationMessage msg)
        {
            try
            {
                switch (msg.Notification)
                {
                    case "ShowRegisterView":
                        ShowRegister(msg);
                        break;
                    case "ShowDevicesView":
                        ShowDialog(new DevicesView { DataContext = new DevicesViewModel(((AllViewModels)msg.Sender).Modules) });
                        break;
                    case "ShowPreferencesView":
                        ShowPreferences(msg);
                        break;
                    case "ShowPreferencesViewPercorsiFocused":
                        ShowPreferencesPaths(msg);
                        break;
                    case "ShowJobDescriptionView":
                        ShowDialog(new JobDescriptionView { DataContext = (JobDescriptionViewModel)msg.Sender });
                        break;
                    case "ShowMeasurePointView":
                        // Target must hold a boxed int; the unboxing cast throws for anything
                        // else, null included.
                        ShowDialog(new MeasurePointView { DataContext = new MeasurePointViewModel((MeasurePointROA)msg.Sender, (int)msg.Target) });
                        break;
                    case "ShowMeasuresROAView":
                        ShowDialog(new MeasuresROAView { DataContext = (MeasuresROAViewModel)msg.Sender });
                        break;
                    case "ShowMeasurePointCEMView":
                        ShowDialog(new MeasurePointCEMView { DataContext = new MeasurePointCEMViewModel((MeasurePointCEM)msg.Sender, (int)msg.Target) });
                        break;
                    case "ShowMeasureCEMView":
                        ShowDialog(new MeasureCEMView { DataContext = new MeasureCEMViewModel((MeasureCEM)msg.Sender, (MeasureDescriptorCEM)msg.Target) });
                        break;
                    case "ShowMeasureCEMAverageView":
                        // Modale: chi invia legge il risultato subito dopo Send.
                        ShowDialog(new MeasureCEMAverageView { DataContext = new MeasureCEMAverageViewModel((MeasureCEM)msg.Sender, (MeasureDescriptorCEM)msg.Target) });
                        break;
                    case "ShowRMSThreeHighsCalculation":
                        ShowDialog(new RMSThreeHighsCalculationView { DataContext = new RMSThreeHighsCalculationViewModel((MeasureCEM)msg.Sender, (MeasureDescriptorCEM)msg.Target) });
                        break;
                    case "ShowGraphView":
                        ShowGraph(msg);
                        break;
                    case "ShowPlanimetryView":
                        // The view model is built and BuildImagePanel is called before the view
                        // exists, so the view binds to the finished panel.
                        var planimetry = new PlanimetryViewModel((ViewModelBase)msg.Sender);
                        planimetry.BuildImagePanel();
                        ShowDialog(new PlanimetryView { DataContext = planimetry });
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Impossibile aprire la finestra richiesta:\n" + ex.Message, "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ShowRegister(NotificationMessage msg)
        {
            // A missing or wrongly typed Sender gets its own message instead of the generic cast
            // error.
            var licenseHandler = msg.Sender as LicenseHandler;
            if (licenseHandler == null)
            {
                MessageBox.Show("Licenza non disponibile: impossibile aprire la registrazione.", "Errore", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            ShowDialog(new RegisterView { DataContext = new RegisterViewModel(licenseHandler) });
        }

        private void ShowPreferences(NotificationMessage msg)
        {
            var shell = (AllViewModels)msg.Sender;
            // The current page view model is passed only when the shell is not on its main page;
            // otherwise the argument is null.
            var vm = new PreferencesViewModel(shell.Modules, shell.IsMain ? null : shell.CurrentPageViewModel);
            vm.BuildImagePanel();
            ShowDialog(new PreferencesView { DataContext = vm });
        }

        // Dopo l'apertura di un documento con grafici o foto mancanti: le preferenze con la scheda dei percorsi in primo piano.
        private void ShowPreferencesPaths(NotificationMessage msg)
        {
            // Unlike ShowPreferences, this takes the shell from the main window's DataContext,
            // because here Sender is the page view model itself.
            var shell = (AllViewModels)_mainWindow.DataContext;
            var vm = new PreferencesViewModel(shell.Modules, (ViewModelBase)msg.Sender);
            vm.BuildImagePanel();
            var view = new PreferencesView { DataContext = vm };
            // Selecting the tab waits for Loaded, which fires once ShowDialog has started showing
            // the window and its content exists.
            view.Loaded += (sender, e) => view.FocusPathsTab();
            ShowDialog(view);
        }

        private void ShowGraph(NotificationMessage msg)
        {
            var vm = new GraphViewModel((Graph)msg.Sender);
            try
            {
                // If building throws, no graph window opens; the exception travels instead as the
                // Sender of a "FileNotFound" notification.
                vm.BuildImagePanel();
            }
            catch (Exception ex)
            {
                // Gli editor dei punti mostrano l'errore.
                Messenger.Default.Send(new NotificationMessage(ex, "FileNotFound"));
                return;
            }

            ShowDialog(new GraphView { DataContext = vm });
        }

        private void ShowDialog(Window window)
        {
            // Owner is set before ShowDialog, so the dialog stays above the window that was active
            // when the message arrived.
            window.Owner = FindOwner();
            window.ShowDialog();
        }

        // La finestra attiva del programma (per esempio l'editor del punto che apre un grafico), altrimenti la principale.
        private Window FindOwner()
        {
            // Only the main window or windows of this namespace can own a dialog. If none of them
            // is both active and visible, for example while the program is in the background, the
            // main window is used.
            var active = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w.IsVisible
                && (w == _mainWindow || w.GetType().Namespace == typeof(WindowOpener).Namespace));
            return active ?? _mainWindow;
        }
    }
}
