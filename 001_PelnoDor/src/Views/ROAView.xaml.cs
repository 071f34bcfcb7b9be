using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using PelnoDor.Models;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    public partial class ROAView : UserControl
    {
        private ROAViewModel _vm;
        private bool _syncing;

        public ROAView()
        {
            InitializeComponent();
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
            DataContextChanged += (sender, e) => Attach(DataContext as ROAViewModel);
            Loaded += (sender, e) => Attach(DataContext as ROAViewModel);
            Unloaded += (sender, e) => Attach(null);
        }

        // Il view model invia "SetupCalendarROA" con le sue Dates dopo aver letto le date di un documento.
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "SetupCalendarROA" && _vm != null && ReferenceEquals(msg.Sender, _vm.Dates))
            {
                ShowDates(_vm.Dates);
            }
        }

        private void Attach(ROAViewModel vm)
        {
            if (_vm == vm)
            {
                return;
            }

            if (_vm != null)
            {
                _vm.PropertyChanged -= ViewModel_PropertyChanged;
            }

            _vm = vm;

            if (_vm != null)
            {
                _vm.PropertyChanged += ViewModel_PropertyChanged;
                ShowDates(_vm.Dates);
                SyncJobListLater();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedJobDescription":
                case "JobDescriptionHelper":
                    SyncJobListLater();
                    break;
                case "ListUpdateTrigger":
                    // Dopo uno spostamento o una cancellazione: rinumera le righe.
                    PointsGrid.Items.Refresh();
                    VirtualPointsGrid.Items.Refresh();
                    break;
            }
        }

        #region Calendario

        private void ShowDates(IEnumerable<DateTime> dates)
        {
            var list = dates == null ? new List<DateTime>() : dates.ToList();
            _syncing = true;
            try
            {
                DatesCalendar.SelectedDates.Clear();
                foreach (var date in list)
                {
                    DatesCalendar.SelectedDates.Add(date);
                }

                if (list.Count > 0)
                {
                    DatesCalendar.DisplayDate = list.Min();
                }
            }
            finally
            {
                _syncing = false;
            }
        }

        private void DatesCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncing || _vm == null)
            {
                return;
            }

            ICommand command = _vm.ChangeCalendarSelectionCommand;
            var dates = new ObservableCollection<DateTime>(DatesCalendar.SelectedDates);
            if (command.CanExecute(dates))
            {
                command.Execute(dates);
            }
        }

        // Il Calendar trattiene il mouse dopo un clic: lo si rilascia, così il clic successivo altrove funziona al primo colpo.
        private void DatesCalendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.Captured is CalendarItem || Mouse.Captured is CalendarDayButton)
            {
                Mouse.Capture(null);
            }
        }

        #endregion

        #region Mansioni

        // Dopo che le binding hanno aggiornato l'elenco: seleziona le mansioni del view model.
        private void SyncJobListLater()
        {
            Dispatcher.BeginInvoke(new Action(SyncJobList), DispatcherPriority.Loaded);
        }

        private void SyncJobList()
        {
            if (_vm == null)
            {
                return;
            }

            var selected = _vm.SelectedJobDescription;
            _syncing = true;
            try
            {
                JobList.SelectedItems.Clear();
                if (selected != null)
                {
                    foreach (var item in JobList.Items)
                    {
                        if (item is KeyValuePair<string, object> pair && selected.ContainsKey(pair.Key))
                        {
                            JobList.SelectedItems.Add(item);
                        }
                    }
                }
            }
            finally
            {
                _syncing = false;
            }
        }

        private void JobList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncing || _vm == null)
            {
                return;
            }

            var selected = new SerializableDictionary<string, object>();
            foreach (var item in JobList.SelectedItems)
            {
                if (item is KeyValuePair<string, object> pair)
                {
                    selected[pair.Key] = pair.Value;
                }
            }

            _syncing = true;
            try
            {
                _vm.SelectedJobDescription = selected;
            }
            finally
            {
                _syncing = false;
            }
        }

        #endregion

        #region Punti di misura

        private void PointsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var point = ((DataGrid)sender).SelectedItem as MeasurePointROA;
            if (_vm == null || point == null || point == _vm.SelectedMeasurePoint)
            {
                return;
            }

            _vm.SelectedMeasurePoint = point;
            if (_vm.SyncFields.CanExecute())
            {
                _vm.SyncFields.Execute();
            }
        }

        private void PointsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var row = ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) as DataGridRow;
            if (_vm != null && row != null && _vm.OpenMeasurePoint.CanExecute())
            {
                _vm.OpenMeasurePoint.Execute();
            }
        }

        private void Grid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        #endregion
    }
}
