/*
 * Links a document page's calendar, job list and the two point grids to its view model, keeping
 * the selections in step both ways. Attach follows the view's DataContext, Loaded and Unloaded
 * events, moves the PropertyChanged subscription to the current view model, and pushes its dates
 * and job selection into the controls. The shared _syncing flag marks changes made from code, so
 * the control handlers do not send them back as commands or property writes.
 */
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
    // Logica comune alle pagine dei documenti ROA e CEM (calendario, mansioni, punti di misura).
    // I membri usati esistono su entrambi i view model ma non su ViewModelBase: vi si accede con dynamic.
    internal class DocumentPage<TViewModel, TPoint>
        where TViewModel : ViewModelBase
        where TPoint : class
    {
        private readonly UserControl _view;
        private readonly string _message;
        private readonly Calendar _datesCalendar;
        private readonly ListBox _jobList;
        private readonly DataGrid _pointsGrid;
        private readonly DataGrid _virtualPointsGrid;
        private TViewModel _vm;
        /// <summary>
        /// True while code writes to the calendar, the job list or the job selection, so the
        /// SelectionChanged handlers return at once.
        /// </summary>
        private bool _syncing;

        public DocumentPage(UserControl view, string message, Calendar datesCalendar, ListBox jobList, DataGrid pointsGrid, DataGrid virtualPointsGrid)
        {
            _view = view;
            _message = message;
            _datesCalendar = datesCalendar;
            _jobList = jobList;
            _pointsGrid = pointsGrid;
            _virtualPointsGrid = virtualPointsGrid;

            datesCalendar.SelectedDatesChanged += DatesCalendar_SelectedDatesChanged;
            datesCalendar.PreviewMouseUp += DatesCalendar_PreviewMouseUp;
            jobList.SelectionChanged += JobList_SelectionChanged;
            pointsGrid.SelectionChanged += PointsGrid_SelectionChanged;
            pointsGrid.MouseDoubleClick += PointsGrid_MouseDoubleClick;
            pointsGrid.LoadingRow += Grid_LoadingRow;
            virtualPointsGrid.SelectionChanged += PointsGrid_SelectionChanged;
            virtualPointsGrid.LoadingRow += Grid_LoadingRow;

            // Il Messenger trattiene i destinatari in modo debole: la vista tiene questo oggetto in un campo.
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
            // DataContextChanged and Loaded can both pass the same view model; the equality check
            // in Attach turns the repeat into no work.
            view.DataContextChanged += (sender, e) => Attach(view.DataContext as TViewModel);
            view.Loaded += (sender, e) => Attach(view.DataContext as TViewModel);
            // Detaching on Unloaded stops the page reacting to property changes while hidden, and
            // Loaded attaches again. The Messenger registration is kept throughout.
            view.Unloaded += (sender, e) => Attach(null);
        }

        private dynamic Vm => _vm;

        // Il view model invia il messaggio (es. "SetupCalendarROA") con le sue Dates dopo aver letto le date di un documento.
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            // The sender must be the current view model's own Dates collection, so the same
            // message name sent by another view model is ignored.
            if (msg.Notification == _message && _vm != null && ReferenceEquals(msg.Sender, (object)Vm.Dates))
            {
                ShowDates((IEnumerable<DateTime>)Vm.Dates);
            }
        }

        private void Attach(TViewModel vm)
        {
            // The same instance, including null after null, needs no rewiring.
            if (_vm == vm)
            {
                return;
            }

            if (_vm != null)
            {
                // The old view model is unsubscribed first, so it no longer drives this page.
                _vm.PropertyChanged -= ViewModel_PropertyChanged;
            }

            _vm = vm;

            if (_vm != null)
            {
                _vm.PropertyChanged += ViewModel_PropertyChanged;
                // A newly attached view model gets its dates shown now, and its job selection
                // after the bindings have filled the list.
                ShowDates((IEnumerable<DateTime>)Vm.Dates);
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
                    _pointsGrid.Items.Refresh();
                    _virtualPointsGrid.Items.Refresh();
                    break;
            }
        }

        #region Calendario

        private void ShowDates(IEnumerable<DateTime> dates)
        {
            // Null dates clear the calendar.
            var list = dates == null ? new List<DateTime>() : dates.ToList();
            _syncing = true;
            try
            {
                _datesCalendar.SelectedDates.Clear();
                foreach (var date in list)
                {
                    _datesCalendar.SelectedDates.Add(date);
                }

                if (list.Count > 0)
                {
                    // Shows the month of the earliest date; with no dates the display month is
                    // left as it was.
                    _datesCalendar.DisplayDate = list.Min();
                }
            }
            finally
            {
                // The finally block clears the flag even if adding a date throws.
                _syncing = false;
            }
        }

        private void DatesCalendar_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncing || _vm == null)
            {
                return;
            }

            // The command receives a new ObservableCollection copied from the selected dates, and
            // runs only if CanExecute allows it.
            ICommand command = Vm.ChangeCalendarSelectionCommand;
            var dates = new ObservableCollection<DateTime>(_datesCalendar.SelectedDates);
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
            _view.Dispatcher.BeginInvoke(new Action(SyncJobList), DispatcherPriority.Loaded);
        }

        private void SyncJobList()
        {
            if (_vm == null)
            {
                return;
            }

            // Items are matched by key: a list item is selected when its key is in this
            // dictionary. A null selection leaves the list empty.
            SerializableDictionary<string, object> selected = Vm.SelectedJobDescription;
            _syncing = true;
            try
            {
                _jobList.SelectedItems.Clear();
                if (selected != null)
                {
                    foreach (var item in _jobList.Items)
                    {
                        // Items that are not KeyValuePair<string, object> are never selected.
                        if (item is KeyValuePair<string, object> pair && selected.ContainsKey(pair.Key))
                        {
                            _jobList.SelectedItems.Add(item);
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

            // The whole current selection is rebuilt each time, not only the change, and a
            // repeated key keeps its last value.
            var selected = new SerializableDictionary<string, object>();
            foreach (var item in _jobList.SelectedItems)
            {
                if (item is KeyValuePair<string, object> pair)
                {
                    selected[pair.Key] = pair.Value;
                }
            }

            // This guards against selection changes raised synchronously while the view model
            // takes the new value. The resync queued by its PropertyChanged runs later at Loaded
            // priority and sets the flag itself.
            _syncing = true;
            try
            {
                Vm.SelectedJobDescription = selected;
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
            // Both grids share this handler, and the sender tells them apart.
            var point = ((DataGrid)sender).SelectedItem as TPoint;
            if (_vm == null)
            {
                return;
            }

            var selected = (TPoint)Vm.SelectedMeasurePoint;
            // A null grid selection with a previous point that is in neither list means that point
            // was removed.
            if (point == null && selected != null
                && !((IEnumerable<TPoint>)Vm.List).Contains(selected)
                && !((IEnumerable<TPoint>)Vm.VirtualPointsList).Contains(selected))
            {
                // Il punto selezionato è stato eliminato: il view model perde la selezione, come con "Deseleziona".
                Vm.SelectedMeasurePoint = null;
            }

            // A cleared selection, or reselecting the point already chosen, changes nothing more.
            if (point == null || point == selected)
            {
                return;
            }

            // The point is set before SyncFields runs, so the command works on the new selection.
            Vm.SelectedMeasurePoint = point;
            if (Vm.SyncFields.CanExecute())
            {
                Vm.SyncFields.Execute();
            }
        }

        private void PointsGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The row is looked up from the clicked element, so a double-click on a header, an
            // empty area or a scrollbar opens nothing. The command acts on the view model's
            // current selection, not on the row.
            var row = ItemsControl.ContainerFromElement((DataGrid)sender, e.OriginalSource as DependencyObject) as DataGridRow;
            if (_vm != null && row != null && Vm.OpenMeasurePoint.CanExecute())
            {
                Vm.OpenMeasurePoint.Execute();
            }
        }

        private void Grid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Headers are 1-based, so the third row shows "3". They are set only when a row is
            // loaded, which is why the grids are refreshed after a move or a deletion.
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        #endregion
    }
}
