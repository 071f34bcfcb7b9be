using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    public partial class MeasurePointCEMView : Window
    {
        public MeasurePointCEMView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, OnNotification);
        }

        // "RefreshList" (MeasurePointCEMViewModel, MeasureCEMViewModel, RMSThreeHighsCalculationViewModel):
        // ridisegna le liste della finestra aperta (i valori delle misure non notificano le modifiche).
        private void OnNotification(NotificationMessage message)
        {
            if (message.Notification == "RefreshList" && IsVisible)
            {
                DescriptorsList.Items.Refresh();
                MethodsList.Items.Refresh();
                MeasuresGrid.Items.Refresh();
                GraphsList.Items.Refresh();
                PhotosList.Items.Refresh();
            }
        }

        // File trascinati su un metodo: il metodo diventa quello selezionato e i file vanno ad AddMultipleMeasures.
        private void MethodsList_Drop(object sender, DragEventArgs e)
        {
            var vm = DataContext as MeasurePointCEMViewModel;
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (vm == null || files == null || files.Length == 0)
            {
                return;
            }

            var item = ItemsControl.ContainerFromElement(MethodsList, (DependencyObject)e.OriginalSource) as ListBoxItem;
            if (item != null)
            {
                MethodsList.SelectedItem = item.DataContext;
            }

            e.Handled = true;
            vm.AddMultipleMeasures(files);
        }
    }
}
