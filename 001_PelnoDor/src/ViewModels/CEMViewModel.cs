/*
 * Collects the header data and the measurement points of a report, then writes the report as .docx
 * or PDF through CEMDocXGenerator. The user types into the MeasuresPoint* edit fields, and the add
 * and update commands copy those fields into MeasurePointCEM objects. Real points go into List and
 * virtual points into VirtualPointsList. Selecting a point and running SyncFieldsCommandAction
 * copies its values back into the edit fields. An update keeps a one-level undo snapshot in
 * LastModifiedMeasurePoint and LastSelectedMeasurePoint. Other views are opened with MvvmLight
 * NotificationMessages, and every prompt goes through one MahApps DialogCoordinator.
 */
using System;
using System.Security.Principal;
using PelnoDor.DAL.DbModels;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using OxyPlot;
using OxyPlot.Series;
using PelnoDor.Models;
using GalaSoft.MvvmLight.Messaging;
using System.Linq;
using PelnoDor.DAL;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using System.Collections.Generic;
using System.Windows;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// View model shared with JobDescriptionViewModel, the planimetry view and the measure-point
    /// view, which all receive this instance or its points through messenger notifications.
    /// Plan-image state (FinalPlanImageStr, IsPlanImageActive, IsPlanImageReady) comes from
    /// ViewModelBase.
    /// </summary>
    public class CEMViewModel : ViewModelBase
    {
        /////////////////////////////////////////////////////////////////////////////////
        ////CUSTOM
        JobDescriptionViewModel _jobDescriptionViewModel;
        /// <summary>
        /// Builds the state the property setters depend on. The SelectedMeasurePoint setter calls
        /// OpenMeasurePoint.RaiseCanExecuteChanged, so the commands must exist before any binding
        /// assigns a selection.
        /// </summary>
        public CEMViewModel()
        {
            // Must come first, because SetupJobDescriptionHelper reads
            // _jobDescriptionViewModel.JDH. Here CompanySelected is still null, so the call only
            // creates the two empty dictionaries.
            _jobDescriptionViewModel = new JobDescriptionViewModel(this);
            SetupJobDescriptionHelper();
            // Assigning through the Dates setter also sets Date to an empty string, because
            // joining an empty sequence gives "".
            Dates = new ObservableCollection<DateTime>();
            _isSamePlace = false;
            // The backing fields are set directly, so no change notification is raised while the
            // object is being built.
            _list = new ObservableCollection<MeasurePointCEM>();
            _virtualPointsList = new ObservableCollection<MeasurePointCEM>();
            AddMeasuresPoint = new DelegateCommand(AddMeasuresPointCommandAction, CanAddMeasuresPoint);
            UpdateMeasuresPoint = new DelegateCommand(UpdateMeasuresPointCommandActionAsync, CanUpdateMeasuresPoint);
            UndoUpdatesOnMeasurePoint = new DelegateCommand(UndoUpdatesOnMeasurePointCommandAction, CanUndoUpdatesOnMeasurePoint);
            MoveUpMeasurePoint = new DelegateCommand(MoveUpMeasurePointCommandAction, CanMoveUpMeasurePoint);
            MoveDownMeasurePoint = new DelegateCommand(MoveDownMeasurePointCommandAction, CanMoveDownMeasurePoint);
            DeleteSelectedMeasurePoint = new DelegateCommand(DeleteSelectedMeasurePointCommandActionAsync, CanDeleteMeasurePoint);
            SyncFields = new DelegateCommand(SyncFieldsCommandAction, CanSyncFields);
            OpenMeasurePoint = new DelegateCommand(OpenMeasurePointCommandAction, CanOpenMeasurePoint);
            Deselect = new DelegateCommand(DeselectCommandAction, CanDeselect);
            GenerateDocX = new DelegateCommand(GenerateDocXCommandAction, CanGenerateDocX);
            GeneratePDF = new DelegateCommand(GeneratePDFCommandAction, CanGeneratePDF);
            ShowPlanimetry = new DelegateCommand(ShowPlanimetryCommandAction, CanShowPlanimetry);
            MoveToJobDescription = new DelegateCommand(MoveToJobDescriptionCommandAction, CanMoveToJobDescription);
            // The only parameterised command: the calendar control passes its whole current
            // selection, which replaces Dates.
            ChangeCalendarSelectionCommand = new DelegateCommand<ObservableCollection<DateTime>>(ChangeCalendarSelectionCommandAction, CanChangeCalendarSelection);
            RefreshCalendarDataCommand = new DelegateCommand(RefreshCalendarDataCommandAction, CanRefreshCalendarData);
            // Every dialog in this class passes this as its context, so the view has to register
            // this view model with MahApps before any prompt can appear.
            _dialCoord = new DialogCoordinator();
        }
        #region JOB SETUP
        /// <summary>
        /// Job descriptions available for the selected company, keyed by name, each value a
        /// JobDescription. SetupJobDescriptionHelper rebuilds it on every company change.
        /// </summary>
        SerializableDictionary<string, object> _jobDescriptionHelper;
        public SerializableDictionary<string, object> JobDescriptionHelper
        {
            get { return _jobDescriptionHelper; }
            set { _jobDescriptionHelper = value; OnPropertyChanged("JobDescriptionHelper"); }
        }

        /// <summary>
        /// Job descriptions chosen for the point being edited. Add and update convert it onto the
        /// point with DictionaryConvert. SyncFieldsCommandAction restores it with
        /// DictionaryConvertBack.
        /// </summary>
        SerializableDictionary<string, object> _selectedJobDescription;
        public SerializableDictionary<string, object> SelectedJobDescription
        {
            get { return _selectedJobDescription; }
            set { _selectedJobDescription = value; OnPropertyChanged("SelectedJobDescription"); }
        }
        #endregion

        #region SAME PLACE
        bool _isSamePlace;
        /// <summary>
        /// While true, the customer fields mirror the place fields. Turning it on copies the
        /// current place values at once. Turning it off leaves Customer as it is, so the user can
        /// edit it from the copied values.
        /// </summary>
        public bool IsSamePlace
        {
            get { return _isSamePlace; }
            set
            {
                _isSamePlace = value;
                // Customer and its address fields are auto-properties with no notification, so the
                // copies must be announced here by hand.
                if (_isSamePlace == true)
                {
                    Customer = Place;
                    CustomerAddress = PlaceAddress;
                    CustomerAddress1 = PlaceAddress1;
                    OnPropertyChanged("Customer");
                    OnPropertyChanged("CustomerAddress");
                    OnPropertyChanged("CustomerAddress1");
                }
                OnPropertyChanged("IsSamePlace");
            }
        }
        #endregion

        #region LIST
        ObservableCollection<MeasurePointCEM> _list;
        /// <summary>
        /// Real (non-virtual) measurement points in report order. Only this list is checked for
        /// emptiness before generation, and its 1-based position is sent to the measure-point view.
        /// Replacing the collection raises no notification; ListUpdateTrigger is bumped instead.
        /// </summary>
        public ObservableCollection<MeasurePointCEM> List
        {
            get { return _list; }
            set { _list = value; }
        }

        /// <summary>
        /// Points flagged as virtual. They are kept apart from List and can't be opened in the
        /// measure-point view.
        /// </summary>
        ObservableCollection<MeasurePointCEM> _virtualPointsList;
        public ObservableCollection<MeasurePointCEM> VirtualPointsList
        {
            get { return _virtualPointsList; }
            set { _virtualPointsList = value; }
        }

        ObservableCollection<MeasurePointCEM> _displayList;

        /// <summary>
        /// Counter incremented after every add, delete or move. The bump raises a change
        /// notification that bindings can watch, since List and VirtualPointsList never notify when
        /// replaced.
        /// </summary>
        int _listUpdateTrigger;
        public int ListUpdateTrigger
        {
            get { return _listUpdateTrigger; }
            set
            {
                _listUpdateTrigger = value;
                OnPropertyChanged("ListUpdateTrigger");
            }
        }
        #endregion

        #region MEASUREPOINT
        MeasurePointCEM _measurePoint;
        /// <summary>
        /// The point most recently built by AddMeasuresPointCommandAction. The add command reads it
        /// right after assigning _measurePoint.
        /// </summary>
        public MeasurePointCEM MeasurePoint
        {
            get { return _measurePoint; }
            set { _measurePoint = value; }
        }
        #endregion

        #region DIAL COORD
        DialogCoordinator _dialCoord;
        /// <summary>
        /// The one dialog coordinator created in the constructor and used for every confirmation,
        /// error and progress dialog here.
        /// </summary>
        public DialogCoordinator DialCoord
        {
            get { return _dialCoord; }
            set { _dialCoord = value; }
        }
        #endregion

        #region PLACE
        string _place;
        /// <summary>
        /// Setting the place raises no notification for Place itself. While IsSamePlace is on, it
        /// also overwrites Customer and announces that change. PlaceAddress and PlaceAddress1 below
        /// work the same way.
        /// </summary>
        public string Place
        {
            get { return _place; }
            set
            {
                _place = value;
                if (IsSamePlace == true)
                {
                    Customer = _place;
                    OnPropertyChanged("Customer");
                }
            }
        }

        string _placeAddress;
        public string PlaceAddress
        {
            get { return _placeAddress; }
            set
            {
                _placeAddress = value;
                if (IsSamePlace == true)
                {
                    CustomerAddress = _placeAddress;
                    OnPropertyChanged("CustomerAddress");
                }
            }
        }

        string _placeAddress1;
        public string PlaceAddress1
        {
            get { return _placeAddress1; }
            set
            {
                _placeAddress1 = value;
                if (IsSamePlace == true)
                {
                    CustomerAddress1 = _placeAddress1;
                    OnPropertyChanged("CustomerAddress1");
                }
            }
        }

        /// <summary>
        /// The same JobDescriptionViewModel built in the constructor with this as its owner.
        /// MoveToJobDescriptionCommandAction sends it to the job-description view.
        /// </summary>
        public JobDescriptionViewModel JobDescriptionViewModel => _jobDescriptionViewModel;

        Company _companySelected;
        /// <summary>
        /// The selection also drives IsCompanySelected, and it reloads the job-description choices
        /// for the company.
        /// </summary>
        public Company CompanySelected
        {
            get { return _companySelected; }
            set
            {
                // A company named "---" with ID 0 is the empty placeholder entry. It counts as no
                // selection, just like null.
                if (value == null || (value.Name == "---" && value.ID == 0))
                {
                    IsCompanySelected = false;
                }
                else
                {
                    IsCompanySelected = true; //Non è selezionato il valore vuoto
                }
                _companySelected = value;
                OnPropertyChanged("CompanySelected");
                // Each company change discards the job descriptions chosen so far, because
                // SetupJobDescriptionHelper replaces both dictionaries.
                SetupJobDescriptionHelper();
            }
        }

        bool _isCompanySelected;
        public bool IsCompanySelected
        {
            get { return _isCompanySelected; }
            set
            {
                _isCompanySelected = value;
                OnPropertyChanged("IsCompanySelected");
            }
        }
        #endregion

        #region DATE
        ObservableCollection<DateTime> _dates;
        /// <summary>
        /// Calendar selection. Each assignment rebuilds the Date text from it, so the value must
        /// not be null.
        /// </summary>
        public ObservableCollection<DateTime> Dates
        {
            get { return _dates; }
            set
            {
                _dates = value;
                // The days are sorted ascending and joined with ", ", each as day/month/four-digit
                // year. Two days picked in reverse order therefore still come out earliest first.
                // SetupCalendar parses this exact layout back.
                Date = string.Join(", ", (Dates.OrderBy(d => d.Date).Select(d => d.ToString("dd/MM/yyyy")).ToArray()));
                OnPropertyChanged("Dates");
            }
        }

        string _date;
        /// <summary>
        /// Text form of the dates used by the report. SetupCalendar parses it, so the layout must
        /// stay "dd/MM/yyyy" joined by ", ".
        /// </summary>
        public string Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }
        #endregion

        /// <summary>
        /// Header and company fields are plain auto-properties. The generate commands fill empty
        /// ones with "n.d." and raise their notifications by hand.
        /// </summary>
        public string Customer { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerAddress1 { get; set; }
        public string Responsible { get; set; }
        public string DocumentNumber { get; set; }
        public string MeasuresResponsible { get; set; }

        //Enterprise
        public string Name { get; set; }
        public string Headquarter { get; set; }
        public string Boss { get; set; }
        public string SafetyDelegate { get; set; }

        //Responsible
        public string RSPP { get; set; }
        public string RLS { get; set; }
        public string Doctor { get; set; }

        //Field
        public string GeneralField { get; set; }
        public string ProductiveField { get; set; }

        bool _measuresPointIsVirtual;
        /// <summary>
        /// Marks the point being edited as virtual. A real change of value clears the
        /// device-specific edit fields through ClearFieldsOnVirtualChange and updates the list row
        /// height. Assigning the value it already has does nothing.
        /// </summary>
        public bool MeasuresPointIsVirtual
        {
            get { return _measuresPointIsVirtual; }
            set
            {
                if (_measuresPointIsVirtual != value)
                {
                    _measuresPointIsVirtual = value;
                    OnPropertyChanged("MeasuresPointIsVirtual");
                    OnPropertyChanged("PointsListRowHeight");
                    ClearFieldsOnVirtualChange();
                }
            }
        }

        /// <summary>
        /// Virtual points show extra fields, so the row uses the larger of the two fixed heights.
        /// </summary>
        public int PointsListRowHeight => MeasuresPointIsVirtual ? 359 : 318;

        /// <summary>
        /// Edit fields for one measurement point. They raise no notifications themselves, so every
        /// method that sets them in bulk calls OnPropertyChanged after each one.
        /// </summary>
        public string MeasuresPointPlace { get; set; }
        public string MeasuresPointType { get; set; }
        public string MeasuresPointRole { get; set; }
        public string MeasuresPointBrandModel { get; set; }
        public string MeasuresPointSn { get; set; }
        public string MeasuresPointMatricola { get; set; }
        public string MeasuresPointHigh { get; set; }
        public string MeasuresPointDistance { get; set; }
        public string MeasuresPointWorkingFrequence { get; set; }
        public string MeasuresPointPowerMaxMean { get; set; }
        public string MeasuresPointCurrentMax { get; set; }
        public string MeasuresPointTension { get; set; }
        public string MeasuresPointYear { get; set; }
        public string MeasuresPointNote { get; set; }
        public string MeasuresPointVirtualReason { get; set; }
        public string MeasuresPointVirtualSuggestedActions { get; set; }

        #region SELECTED MEASUREPOINT
        MeasurePointCEM _selectedMeasurePoint;
        /// <summary>
        /// Changing the selection also refreshes CanChangeVirtual and the open command's enabled
        /// state. It does not copy values into the edit fields; SyncFieldsCommandAction does that.
        /// </summary>
        public MeasurePointCEM SelectedMeasurePoint
        {
            get { return _selectedMeasurePoint; }
            set
            {
                if (_selectedMeasurePoint != value)
                {
                    _selectedMeasurePoint = value;
                    OnPropertyChanged("SelectedMeasurePoint");
                    OnPropertyChanged("CanChangeVirtual");
                    OpenMeasurePoint.RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Point that the last confirmed update changed. The undo command writes the snapshot back
        /// into this object.
        /// </summary>
        public MeasurePointCEM LastSelectedMeasurePoint { get; set; }
        /// <summary>
        /// Copy of the field values that LastSelectedMeasurePoint had just before the last update.
        /// Only one level is kept; each update replaces it.
        /// </summary>
        public MeasurePointCEM LastModifiedMeasurePoint { get; set; }
        #endregion

        #region COMMANDS
        public DelegateCommand AddMeasuresPoint { get; set; }
        public DelegateCommand UpdateMeasuresPoint { get; set; }
        public DelegateCommand UndoUpdatesOnMeasurePoint { get; set; }
        public DelegateCommand MoveUpMeasurePoint { get; set; }
        public DelegateCommand MoveDownMeasurePoint { get; set; }
        public DelegateCommand DeleteSelectedMeasurePoint { get; set; }
        public DelegateCommand SyncFields { get; set; }
        public DelegateCommand OpenMeasurePoint { get; set; }
        public DelegateCommand Deselect { get; set; }
        public DelegateCommand GenerateDocX { get; set; }
        public DelegateCommand GeneratePDF { get; set; }
        public DelegateCommand ShowPlanimetry { get; set; }
        public DelegateCommand MoveToJobDescription { get; set; }
        public DelegateCommand<ObservableCollection<DateTime>> ChangeCalendarSelectionCommand { get; set; }
        public DelegateCommand RefreshCalendarDataCommand { get; set; }
        #endregion

        /// <summary>
        /// The virtual flag may only be toggled while no point is selected. The
        /// SelectedMeasurePoint setter raises its notification.
        /// </summary>
        public bool CanChangeVirtual => SelectedMeasurePoint == null;

        #region FUNCTIONS
        /* 
         *      FUNCTIONS
         */
        public void SetupCalendar()
        {
            // When Date already holds text, such as a value restored from saved data, Dates is
            // rebuilt from it. When Date is empty, the current Dates are sent unchanged.
            if (!string.IsNullOrEmpty(Date))
            {
                // Splits on the same ", " separator that the Dates setter uses to join.
                var dates = Date.Split(new[] { ", " }, StringSplitOptions.None);

                // The format and the null provider mean the current culture, which ToString in the
                // Dates setter also uses. The text round-trips while the culture stays the same. A
                // malformed entry throws FormatException. Assigning Dates rebuilds Date again in
                // sorted order.
                Dates = new ObservableCollection<DateTime>(dates.Select(s => DateTime.ParseExact(s, "dd/MM/yyyy", null)).ToList());
            }
            // Hands the selection to the calendar control, which listens for the
            // "SetupCalendarCEM" token.
            var msg = new NotificationMessage(Dates, "SetupCalendarCEM");
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Delegates to the owned JobDescriptionViewModel so that it reloads its company data.
        /// </summary>
        public override void UpdateJobDescription()
        {
            this.JobDescriptionViewModel.SetupCompany();
        }

        /// <summary>
        /// Called from the constructor and from every CompanySelected change. It resets the chosen
        /// job descriptions and loads the selected company's entries keyed by name.
        /// </summary>
        public override void SetupJobDescriptionHelper()
        {
            // The fields are assigned directly, so the notifications below are raised by hand
            // after both dictionaries have been replaced.
            _jobDescriptionHelper = new SerializableDictionary<string, object>();
            _selectedJobDescription = new SerializableDictionary<string, object>();
            // Only the company ID is passed to the lookup. Each entry becomes a new JobDescription
            // that holds just its name and description.
            if (CompanySelected != null) _jobDescriptionViewModel.JDH.GetJobDescriptions(new CompanyDBModel() { ID = CompanySelected.ID }).ForEach(jd => _jobDescriptionHelper.Add(jd.Name, new JobDescription() { Name = jd.Name, Description = jd.Description }));
            OnPropertyChanged("JobDescriptionHelper");
            OnPropertyChanged("SelectedJobDescription");
        }

        /// <summary>
        /// True only if the file named by FinalPlanImageStr exists right now. The result is read
        /// again before every use, because the file can be removed at any time.
        /// </summary>
        private bool CheckIfPlanImageIsReady()
        {
            return File.Exists(this.FinalPlanImageStr);
        }

        #region SHOW PLANIMETRY
        private bool CanShowPlanimetry()
        {
            return true;
        }

        /// <summary>
        /// Updates the plan-image flags before opening the planimetry view. A missing file turns
        /// IsPlanImageActive off, so a later report leaves out the image.
        /// </summary>
        private void ShowPlanimetryCommandAction()
        {
            IsPlanImageReady = CheckIfPlanImageIsReady();
            if (IsPlanImageReady == false) IsPlanImageActive = false;
            var msg = new NotificationMessage(this, "ShowPlanimetryView");
            Messenger.Default.Send(msg);
        }
        #endregion

        #region POINTS FUNCTION
        private bool CanAddMeasuresPoint()
        {
            return true;
        }
        private void AddMeasuresPointCommandAction()
        {
            //Dalla GUI può essere che alcuni parametri restano vuoti, per tanto metto il valore di default a "n.d." che è poi
            //quello usato nella stessa GUI e nei casi di dati mancanti poi all'interno del docX
            if (string.IsNullOrWhiteSpace(MeasuresPointPlace)) MeasuresPointPlace = "n.d.";
            // The blank edit fields are overwritten with "n.d." here. That is harmless because
            // ClearFields empties them once the point is stored.
            if (string.IsNullOrWhiteSpace(MeasuresPointType)) MeasuresPointType = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointRole)) MeasuresPointRole = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointBrandModel)) MeasuresPointBrandModel = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointSn)) MeasuresPointSn = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointMatricola)) MeasuresPointMatricola = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointWorkingFrequence)) MeasuresPointWorkingFrequence = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointPowerMaxMean)) MeasuresPointPowerMaxMean = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointCurrentMax)) MeasuresPointCurrentMax = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointYear)) MeasuresPointYear = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointTension)) MeasuresPointTension = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointHigh)) MeasuresPointHigh = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointDistance)) MeasuresPointDistance = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointNote)) MeasuresPointNote = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointVirtualReason)) MeasuresPointVirtualReason = "n.d.";
            if (string.IsNullOrWhiteSpace(MeasuresPointVirtualSuggestedActions)) MeasuresPointVirtualSuggestedActions = "n.d.";

            // Builds a new point with an empty DescList. The measurement descriptors are added
            // later in the measure-point view.
            _measurePoint = new MeasurePointCEM()
            {
                DescList = new ObservableCollection<MeasureDescriptorCEM>(),
                IsVirtual = this.MeasuresPointIsVirtual,
                Place = this.MeasuresPointPlace,
                Type = this.MeasuresPointType,
                Role = this.MeasuresPointRole,
                BrandModel = this.MeasuresPointBrandModel,
                Sn = this.MeasuresPointSn,
                Matricola = this.MeasuresPointMatricola,
                WorkingFrequence = this.MeasuresPointWorkingFrequence,
                PowerMaxMean = this.MeasuresPointPowerMaxMean,
                CurrentMax = this.MeasuresPointCurrentMax,
                Year = this.MeasuresPointYear,
                Tension = this.MeasuresPointTension,
                High = this.MeasuresPointHigh,
                Distance = this.MeasuresPointDistance,
                Note = this.MeasuresPointNote,
                VirtualReason = this.MeasuresPointVirtualReason,
                VirtualSuggestedActions = this.MeasuresPointVirtualSuggestedActions,
            };
            // MeasurePoint returns _measurePoint, which was just assigned, so the conversion runs
            // on the new point itself.
            _measurePoint.SelectedJobDescription = MeasurePoint.DictionaryConvert(SelectedJobDescription);
            // Only real points open the measure-point view. The message carries the 1-based
            // position: adding to a list of two points sends 3.
            if (MeasuresPointIsVirtual == false)
            {
                _list.Add(_measurePoint);

                var msg = new NotificationMessage(MeasurePoint, _list.IndexOf(MeasurePoint) + 1, "ShowMeasurePointCEMView");
                Messenger.Default.Send(msg);
            }
            else
            {
                _virtualPointsList.Add(_measurePoint);
            }
            // Bumped after either branch, because neither collection setter is used.
            ListUpdateTrigger++;
            // Resets the edit fields and the chosen job descriptions so the next point starts
            // blank.
            ClearFields();
        }

        private bool CanUpdateMeasuresPoint()
        {
            return true;
        }
        /// <summary>
        /// Writes the edit fields into the selected point after a confirmation. It takes a snapshot
        /// first, so the undo command can restore the previous values.
        /// </summary>
        private async void UpdateMeasuresPointCommandActionAsync()
        {
            if (SelectedMeasurePoint != null)
            {
                //Alert mode
                var message = "Si intende davvero aggiornare i dati del punto di misura?";
                MetroDialogSettings mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                };

                // Any answer other than OK, including a dismissed dialog, leaves the point
                // unchanged.
                var res = await _dialCoord.ShowMessageAsync(this, "Attenzione", message,
                    MessageDialogStyle.AffirmativeAndNegative, mySettings);
                if (res != MessageDialogResult.Affirmative) return;

                // The snapshot copies the scalar fields and the SelectedJobDescription reference.
                // DescList is not copied, so undo never touches the measurement descriptors.
                MeasurePointCEM lastModifiedMeasurePoint = new MeasurePointCEM()
                {
                    IsVirtual = this.SelectedMeasurePoint.IsVirtual,
                    Place = this.SelectedMeasurePoint.Place,
                    Type = this.SelectedMeasurePoint.Type,
                    Role = this.SelectedMeasurePoint.Role,
                    BrandModel = this.SelectedMeasurePoint.BrandModel,
                    Sn = this.SelectedMeasurePoint.Sn,
                    Matricola = this.SelectedMeasurePoint.Matricola,
                    WorkingFrequence = this.SelectedMeasurePoint.WorkingFrequence,
                    PowerMaxMean = this.SelectedMeasurePoint.PowerMaxMean,
                    CurrentMax = this.SelectedMeasurePoint.CurrentMax,
                    Year = this.SelectedMeasurePoint.Year,
                    Tension = this.SelectedMeasurePoint.Tension,
                    High = this.SelectedMeasurePoint.High,
                    Distance = this.SelectedMeasurePoint.Distance,
                    Note = this.SelectedMeasurePoint.Note,
                    VirtualReason = this.SelectedMeasurePoint.VirtualReason,
                    VirtualSuggestedActions = this.SelectedMeasurePoint.VirtualSuggestedActions,
                    SelectedJobDescription = this.SelectedMeasurePoint.SelectedJobDescription,
                };
                // Both references are set together. Undo writes into LastSelectedMeasurePoint,
                // which may no longer be the selected point when undo runs.
                LastModifiedMeasurePoint = lastModifiedMeasurePoint;
                LastSelectedMeasurePoint = SelectedMeasurePoint;

                // Only the flag changes here; the point stays in whichever of List or
                // VirtualPointsList already holds it.
                SelectedMeasurePoint.IsVirtual = this.MeasuresPointIsVirtual;

                // Unlike the add command, blanks become "n.d." on the point alone, not in the edit
                // fields. The sync at the end then shows "n.d." in the form.
                if (string.IsNullOrWhiteSpace(MeasuresPointPlace)) SelectedMeasurePoint.Place = "n.d.";
                else SelectedMeasurePoint.Place = this.MeasuresPointPlace;
                if (string.IsNullOrWhiteSpace(MeasuresPointType)) SelectedMeasurePoint.Type = "n.d.";
                else SelectedMeasurePoint.Type = this.MeasuresPointType;
                if (string.IsNullOrWhiteSpace(MeasuresPointRole)) SelectedMeasurePoint.Role = "n.d.";
                else SelectedMeasurePoint.Role = this.MeasuresPointRole;
                if (string.IsNullOrWhiteSpace(MeasuresPointBrandModel)) SelectedMeasurePoint.BrandModel = "n.d.";
                else SelectedMeasurePoint.BrandModel = this.MeasuresPointBrandModel;
                if (string.IsNullOrWhiteSpace(MeasuresPointSn)) SelectedMeasurePoint.Sn = "n.d.";
                else SelectedMeasurePoint.Sn = this.MeasuresPointSn;
                if (string.IsNullOrWhiteSpace(MeasuresPointMatricola)) SelectedMeasurePoint.Matricola = "n.d.";
                else SelectedMeasurePoint.Matricola = this.MeasuresPointMatricola;
                if (string.IsNullOrWhiteSpace(MeasuresPointWorkingFrequence)) SelectedMeasurePoint.WorkingFrequence = "n.d.";
                else SelectedMeasurePoint.WorkingFrequence = this.MeasuresPointWorkingFrequence;
                if (string.IsNullOrWhiteSpace(MeasuresPointPowerMaxMean)) SelectedMeasurePoint.PowerMaxMean = "n.d.";
                else SelectedMeasurePoint.PowerMaxMean = this.MeasuresPointPowerMaxMean;
                if (string.IsNullOrWhiteSpace(MeasuresPointCurrentMax)) SelectedMeasurePoint.CurrentMax = "n.d.";
                else SelectedMeasurePoint.CurrentMax = this.MeasuresPointCurrentMax;
                if (string.IsNullOrWhiteSpace(MeasuresPointYear)) SelectedMeasurePoint.Year = "n.d.";
                else SelectedMeasurePoint.Year = this.MeasuresPointYear;
                if (string.IsNullOrWhiteSpace(MeasuresPointTension)) SelectedMeasurePoint.Tension = "n.d.";
                else SelectedMeasurePoint.Tension = this.MeasuresPointTension;
                if (string.IsNullOrWhiteSpace(MeasuresPointHigh)) SelectedMeasurePoint.High = "n.d.";
                else SelectedMeasurePoint.High = this.MeasuresPointHigh;
                if (string.IsNullOrWhiteSpace(MeasuresPointDistance)) SelectedMeasurePoint.Distance = "n.d.";
                else SelectedMeasurePoint.Distance = this.MeasuresPointDistance;
                if (string.IsNullOrWhiteSpace(MeasuresPointNote)) SelectedMeasurePoint.Note = "n.d.";
                else SelectedMeasurePoint.Note = this.MeasuresPointNote;
                if (string.IsNullOrWhiteSpace(MeasuresPointVirtualReason)) SelectedMeasurePoint.VirtualReason = "n.d.";
                else SelectedMeasurePoint.VirtualReason = this.MeasuresPointVirtualReason;
                if (string.IsNullOrWhiteSpace(MeasuresPointVirtualSuggestedActions)) SelectedMeasurePoint.VirtualSuggestedActions = "n.d.";
                else SelectedMeasurePoint.VirtualSuggestedActions = this.MeasuresPointVirtualSuggestedActions;


                // The chosen job descriptions are converted onto the point just like on add.
                SelectedMeasurePoint.SelectedJobDescription = SelectedMeasurePoint.DictionaryConvert(SelectedJobDescription);

                // Reloads the edit fields from the point, so the form shows exactly what was
                // stored.
                SyncFieldsCommandAction();
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima il punto di misura che si vuole aggiornare!", MessageDialogStyle.Affirmative);
            }
        }

        private bool CanUndoUpdatesOnMeasurePoint()
        {
            return true;
        }
        /// <summary>
        /// Restores the snapshot from the last confirmed update into the point it came from.
        /// Without a snapshot it only shows an error.
        /// </summary>
        private void UndoUpdatesOnMeasurePointCommandAction()
        {
            if (LastModifiedMeasurePoint != null)
            {
                // The snapshot is kept afterwards, so running undo again writes the same values a
                // second time.
                LastSelectedMeasurePoint.IsVirtual = LastModifiedMeasurePoint.IsVirtual;
                LastSelectedMeasurePoint.Place = LastModifiedMeasurePoint.Place;
                LastSelectedMeasurePoint.Type = LastModifiedMeasurePoint.Type;
                LastSelectedMeasurePoint.Role = LastModifiedMeasurePoint.Role;
                LastSelectedMeasurePoint.BrandModel = LastModifiedMeasurePoint.BrandModel;
                LastSelectedMeasurePoint.Sn = LastModifiedMeasurePoint.Sn;
                LastSelectedMeasurePoint.Matricola = LastModifiedMeasurePoint.Matricola;
                LastSelectedMeasurePoint.WorkingFrequence = LastModifiedMeasurePoint.WorkingFrequence;
                LastSelectedMeasurePoint.PowerMaxMean = LastModifiedMeasurePoint.PowerMaxMean;
                LastSelectedMeasurePoint.CurrentMax = LastModifiedMeasurePoint.CurrentMax;
                LastSelectedMeasurePoint.Year = LastModifiedMeasurePoint.Year;
                LastSelectedMeasurePoint.Tension = LastModifiedMeasurePoint.Tension;
                LastSelectedMeasurePoint.High = LastModifiedMeasurePoint.High;
                LastSelectedMeasurePoint.Distance = LastModifiedMeasurePoint.Distance;
                LastSelectedMeasurePoint.Note = LastModifiedMeasurePoint.Note;
                LastSelectedMeasurePoint.VirtualReason = LastModifiedMeasurePoint.VirtualReason;
                LastSelectedMeasurePoint.VirtualSuggestedActions = LastModifiedMeasurePoint.VirtualSuggestedActions;
                LastSelectedMeasurePoint.SelectedJobDescription = LastModifiedMeasurePoint.SelectedJobDescription;

                // The sync reads SelectedMeasurePoint, so the edit fields show the restored values
                // only if that point is still selected.
                SyncFieldsCommandAction();
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna azione da annullare!", MessageDialogStyle.Affirmative);
            }
        }

        private bool CanMoveUpMeasurePoint()
        {
            return true;
        }

        /// <summary>
        /// Moves the selection one place up within its own collection. Points at the top, or found
        /// in neither collection, stay put.
        /// </summary>
        private void MoveUpMeasurePointCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {

                // The IsVirtual flag decides which collection is searched, so the point has to
                // live in the collection that matches its flag.
                if (!SelectedMeasurePoint.IsVirtual)
                {
                    int idx = List.IndexOf(SelectedMeasurePoint);
                    int newIdx = idx - 1;
                    // At index 0 the target is -1, so nothing moves. A point missing from the list
                    // gives IndexOf -1 and a target of -2, which is skipped too.
                    if (newIdx >= 0)
                    {
                        List.Move(idx, newIdx);
                    }
                }
                else
                {
                    int idx = VirtualPointsList.IndexOf(SelectedMeasurePoint);
                    int newIdx = idx - 1;
                    if (newIdx >= 0)
                    {
                        VirtualPointsList.Move(idx, newIdx);
                    }
                }

                // The trigger is bumped and the fields re-synced even when nothing moved.
                ListUpdateTrigger++;
                SyncFieldsCommandAction();
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessun punto di misura selezionato!", MessageDialogStyle.Affirmative);
            }
        }

        private bool CanMoveDownMeasurePoint()
        {
            return true;
        }

        /// <summary>
        /// Mirror of the move-up command, moving one place toward the end of the collection.
        /// </summary>
        private void MoveDownMeasurePointCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                if (!SelectedMeasurePoint.IsVirtual)
                {
                    int idx = List.IndexOf(SelectedMeasurePoint);
                    int newIdx = idx + 1;
                    // The last valid index is Count - 1. In a three-point list, a point at index 2
                    // gets target 3 and stays put.
                    if (newIdx <= List.Count - 1)
                    {
                        List.Move(idx, newIdx);
                    }
                }
                else
                {
                    int idx = VirtualPointsList.IndexOf(SelectedMeasurePoint);
                    int newIdx = idx + 1;
                    if (newIdx <= VirtualPointsList.Count - 1)
                    {
                        VirtualPointsList.Move(idx, newIdx);
                    }
                }

                ListUpdateTrigger++;
                SyncFieldsCommandAction();
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessun punto di misura selezionato!", MessageDialogStyle.Affirmative);
            }
        }

        private bool CanDeleteMeasurePoint()
        {
            return true;
        }
        /// <summary>
        /// Removes the selected point after a confirmation. Any answer other than OK keeps it.
        /// </summary>
        private async void DeleteSelectedMeasurePointCommandActionAsync()
        {
            if (SelectedMeasurePoint != null)
            {
                var message = "Si intende davvero eliminare il punto di misura selezionato?";
                MetroDialogSettings mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                };

                var res = await _dialCoord.ShowMessageAsync(this, "Attenzione", message,
                    MessageDialogStyle.AffirmativeAndNegative, mySettings);
                if (res != MessageDialogResult.Affirmative) return;

                // The flag picks the collection, as in the move commands.
                if (SelectedMeasurePoint.IsVirtual)
                {
                    _virtualPointsList.Remove(SelectedMeasurePoint);
                }
                else
                {
                    _list.Remove(SelectedMeasurePoint);
                }
                ListUpdateTrigger++;
                // Only the edit fields are reset; the selection itself is left to the binding.
                ClearFields();
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima il punto di misura che si vuole eliminare!", MessageDialogStyle.Affirmative);
            }
        }

        private bool CanSyncFields()
        {
            return true;
        }
        /// <summary>
        /// Copies every field of the selected point into the edit fields and announces each one.
        /// With no selection it does nothing.
        /// </summary>
        private void SyncFieldsCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                // This must stay first. If the flag changes, its setter clears the device-specific
                // fields, and the assignments below then refill them from the point.
                MeasuresPointIsVirtual = SelectedMeasurePoint.IsVirtual;
                OnPropertyChanged("MeasuresPointVirtual");

                MeasuresPointPlace = SelectedMeasurePoint.Place;
                OnPropertyChanged("MeasuresPointPlace");

                MeasuresPointType = SelectedMeasurePoint.Type;
                OnPropertyChanged("MeasuresPointType");

                MeasuresPointRole = SelectedMeasurePoint.Role;
                OnPropertyChanged("MeasuresPointRole");

                MeasuresPointBrandModel = SelectedMeasurePoint.BrandModel;
                OnPropertyChanged("MeasuresPointBrandModel");

                MeasuresPointSn = SelectedMeasurePoint.Sn;
                OnPropertyChanged("MeasuresPointSn");

                MeasuresPointMatricola = SelectedMeasurePoint.Matricola;
                OnPropertyChanged("MeasuresPointMatricola");

                MeasuresPointWorkingFrequence = SelectedMeasurePoint.WorkingFrequence;
                OnPropertyChanged("MeasuresPointWorkingFrequence");

                MeasuresPointPowerMaxMean = SelectedMeasurePoint.PowerMaxMean;
                OnPropertyChanged("MeasuresPointPowerMaxMean");

                MeasuresPointCurrentMax = SelectedMeasurePoint.CurrentMax;
                OnPropertyChanged("MeasuresPointCurrentMax");

                MeasuresPointYear = SelectedMeasurePoint.Year;
                OnPropertyChanged("MeasuresPointYear");

                MeasuresPointTension = SelectedMeasurePoint.Tension;
                OnPropertyChanged("MeasuresPointTension");

                MeasuresPointHigh = SelectedMeasurePoint.High;
                OnPropertyChanged("MeasuresPointHigh");

                MeasuresPointDistance = SelectedMeasurePoint.Distance;
                OnPropertyChanged("MeasuresPointDistance");

                MeasuresPointNote = SelectedMeasurePoint.Note;
                OnPropertyChanged("MeasuresPointNote");

                MeasuresPointVirtualReason = SelectedMeasurePoint.VirtualReason;
                OnPropertyChanged("MeasuresPointVirtualReason");

                MeasuresPointVirtualSuggestedActions = SelectedMeasurePoint.VirtualSuggestedActions;
                OnPropertyChanged("MeasuresPointVirtualSuggestedActions");

                // Turns the stored job-description form back into the dictionary the view binds
                // to.
                SelectedJobDescription = SelectedMeasurePoint.DictionaryConvertBack(SelectedMeasurePoint.SelectedJobDescription);
            }
        }

        private bool CanOpenMeasurePoint()
        {
            // With no selection, the null-conditional gives null, which is not equal to false, so
            // the command is disabled. Virtual points give true, which also disables it.
            return SelectedMeasurePoint?.IsVirtual == false;
        }
        private void OpenMeasurePointCommandAction()
        {
            if (SelectedMeasurePoint != null && SelectedMeasurePoint.IsVirtual == false)
            {
                // Same message as on add: the view gets the point and its 1-based position in
                // List.
                var msg = new NotificationMessage(this.SelectedMeasurePoint, _list.IndexOf(SelectedMeasurePoint) + 1, "ShowMeasurePointCEMView");
                Messenger.Default.Send(msg);
            }
        }
        private bool CanDeselect()
        {
            return true;
        }
        /// <summary>
        /// Clears the selection and the edit fields. The next add then creates a new point instead
        /// of targeting the old selection.
        /// </summary>
        private void DeselectCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                SelectedMeasurePoint = null;
                ClearFields();
                OnPropertyChanged("SelectedMeasurePoint");
            }
        }
        #endregion

        #region GENERATE DOCX
        private bool CanGenerateDocX()
        {
            return true;
        }

        /// <summary>
        /// Report entry point for .docx. It fills empty header fields, refuses an empty List, asks
        /// for confirmation when a calibration is out of date, then asks for a path and runs
        /// CreateDocX under a progress dialog.
        /// </summary>
        private async void GenerateDocXCommandAction()
        {
            // The header fields are auto-properties, so each "n.d." default is announced by hand
            // for the form to show it. Filled fields are announced too, which is harmless.
            if (string.IsNullOrWhiteSpace(Place)) Place = "n.d.";
            OnPropertyChanged("Place");
            if (string.IsNullOrWhiteSpace(PlaceAddress)) PlaceAddress = "n.d.";
            OnPropertyChanged("PlaceAddress");
            if (string.IsNullOrWhiteSpace(PlaceAddress1)) PlaceAddress1 = "n.d.";
            OnPropertyChanged("PlaceAddress1");
            if (string.IsNullOrWhiteSpace(Customer)) Customer = "n.d.";
            OnPropertyChanged("Customer");
            if (string.IsNullOrWhiteSpace(CustomerAddress)) CustomerAddress = "n.d.";
            OnPropertyChanged("CustomerAddress");
            if (string.IsNullOrWhiteSpace(CustomerAddress1)) CustomerAddress1 = "n.d.";
            OnPropertyChanged("CustomerAddress1");
            if (string.IsNullOrWhiteSpace(Responsible)) Responsible = "n.d.";
            OnPropertyChanged("Responsible");
            if (string.IsNullOrWhiteSpace(DocumentNumber)) DocumentNumber = "n.d.";
            OnPropertyChanged("DocumentNumber");
            if (string.IsNullOrWhiteSpace(MeasuresResponsible)) MeasuresResponsible = "n.d.";
            OnPropertyChanged("MeasuresResponsible");
            if (string.IsNullOrWhiteSpace(Name)) Name = "n.d.";
            OnPropertyChanged("Name");
            if (string.IsNullOrWhiteSpace(Headquarter)) Headquarter = "n.d.";
            OnPropertyChanged("Headquarter");
            if (string.IsNullOrWhiteSpace(Boss)) Boss = "n.d.";
            OnPropertyChanged("Boss");
            if (string.IsNullOrWhiteSpace(RSPP)) RSPP = "n.d.";
            OnPropertyChanged("RSPP");
            if (string.IsNullOrWhiteSpace(RLS)) RLS = "n.d.";
            OnPropertyChanged("RLS");
            if (string.IsNullOrWhiteSpace(Doctor)) Doctor = "n.d.";
            OnPropertyChanged("Doctor");
            if (string.IsNullOrWhiteSpace(SafetyDelegate)) SafetyDelegate = "n.d.";
            OnPropertyChanged("SafetyDelegate");
            if (string.IsNullOrWhiteSpace(GeneralField)) GeneralField = "n.d.";
            OnPropertyChanged("GeneralField");
            if (string.IsNullOrWhiteSpace(ProductiveField)) ProductiveField = "n.d.";
            OnPropertyChanged("ProductiveField");

            // Virtual points don't count: a report with only virtual points is refused.
            if (List.Count > 0)
            {
                // The warning can be overridden. OK continues with the same save flow as the
                // branch below.
                if (AreAnyDevicesInUseOutOfDate())
                {
                    MetroDialogSettings mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "OK",
                        NegativeButtonText = "Annulla",
                    };

                    var res = await _dialCoord.ShowMessageAsync(this, "Attenzione", "E' stato rilevato che uno o più strumenti di misura selezionati come utilizzati hanno il certificato di taratura scaduto.\nSi intende proseguire ugualmente?",
                    MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    if (res == MessageDialogResult.Affirmative)
                    {
                        //Creazione nuovo .doc
                        SaveFileDialog dialog = new SaveFileDialog();
                        // The filter keeps the dialog to .docx files.
                        dialog.Filter = "Docx-File | *.docx";
                        dialog.ShowDialog();
                        string filepath = dialog.FileName;
                        // A cancelled save dialog leaves FileName empty, so nothing is generated.
                        if (filepath != "")
                        {
                            // The generator runs in a continuation after the progress dialog is
                            // shown. The progress controller is passed along so the generator can
                            // report through it, then the continuation closes it.
                            await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...").ContinueWith(progressTask =>
                            {
                                this.CreateDocX(progressTask.Result, filepath);
                                progressTask.Result.CloseAsync();
                            });
                        }
                        else return;
                    }
                    else return;
                }
                else
                {
                    //Creazione nuovo .doc
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "Docx-File | *.docx";
                    dialog.ShowDialog();
                    string filepath = dialog.FileName;
                    if (filepath != "")
                    {
                        await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...").ContinueWith(progressTask =>
                        {
                            this.CreateDocX(progressTask.Result, filepath);
                            progressTask.Result.CloseAsync();
                        });
                    }
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Non è possibile generare il documento in quanto la lista dei punti di misura risulta vuota.", MessageDialogStyle.Affirmative);
            }
        }

        /// <summary>
        /// Controlla se tra gli strumenti di misura selezionati (utilizzati) sono presenti tarature fuori data
        /// </summary>
        /// <returns></returns>
        private bool AreAnyDevicesInUseOutOfDate()
        {
            // Builds a new DevicesViewModel and scans its CEM device list. It does not reuse a
            // device view model that is already open.
            DevicesViewModel dupl_devVM = new DevicesViewModel();
            foreach(var item in dupl_devVM.CEMDevicesList)
            {
                // A device counts only if it is marked for use. A next-calibration moment at or
                // before now, time of day included, flags it, and the first such device ends the
                // scan.
                if (item.ToUse && item.DateOfNextCalibration <= DateTime.Now) return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the generator and reports the outcome. All dialogs go through the application
        /// Dispatcher because this can run in the continuation of GenerateDocXCommandAction.
        /// </summary>
        private async void CreateDocX(ProgressDialogController p, string filepath)
        {
            string planImagePath = string.Empty;
            IsPlanImageReady = CheckIfPlanImageIsReady();
            // The plan image goes into the report only if a path is set, the user kept it active
            // and the file still exists. Otherwise the generator gets an empty path.
            if (!string.IsNullOrEmpty(this.FinalPlanImageStr) && IsPlanImageActive && IsPlanImageReady)
            {
                planImagePath = this.FinalPlanImageStr;
            }

            bool noProblem = true;
            List<string> warningMessages = new List<string>();
            try
            {
                // The generator does all its work inside its constructor. The flag true selects
                // .docx output; CreatePDF passes false. Any warnings it collects end up in
                // warningMessages.
                new PelnoDor.Models.CEMDocXGenerator(this, p, filepath, planImagePath, true, warningMessages);
            }
            catch (Exception e)
            {
                noProblem = false;
                await p.CloseAsync();
                // The message is matched in English and Italian, capitalised or not, to spot
                // memory failures, which are then explained as image size problems. Any other
                // error is shown with its own message.
                if (e.Message.Contains("memory") || e.Message.Contains("Memory") || e.Message.Contains("memoria") || e.Message.Contains("Memoria"))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", "Lo spazio su disco richiesto dalle immagini per grafici/foto è troppo grande. Provare a cambiarne il formato e/o a ridurne le dimensioni.", MessageDialogStyle.Affirmative);
                    });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                    });
                }
            }
            // The success dialog appears only when the generator did not throw. The progress
            // dialog is closed before it opens.
            if (noProblem)
            {
                await p.CloseAsync();
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(async delegate
                {
                    MetroDialogSettings mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = $"Apri {Path.GetFileName(filepath)}",
                        NegativeButtonText = "Chiudi"
                    };

                    // The generator's warnings follow the success line, one per line. With no
                    // warnings only an empty line is added.
                    var res = await _dialCoord.ShowMessageAsync(this, "Complimenti", $"Il documento è stato generato con successo.\n{string.Join("\n", warningMessages)}",
                        MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    if (res == MessageDialogResult.Affirmative)
                    {
                        // Opens the new file with the program that the system associates with its
                        // extension.
                        System.Diagnostics.Process.Start(filepath);
                    }
                }));
            }
        }
        #endregion

        #region GENERATE PDF
        private bool CanGeneratePDF()
        {
            return true;
        }

        /// <summary>
        /// Report entry point for PDF. It follows the same steps as the .docx command, but first
        /// requires Word to be registered on the machine.
        /// </summary>
        private async void GeneratePDFCommandAction()
        {
            // GetTypeFromProgID returns null when no COM class is registered under
            // "Word.Application", so the check fails without an exception.
            var officeType = Type.GetTypeFromProgID("Word.Application");
            if (officeType == null)
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Per poter utilizzare la funzione di conversione a PDF, è necessario aver istallato Microsoft Word. Sul pc in uso non risulta essere installato.", MessageDialogStyle.Affirmative);
            }
            else
            {
                // Same "n.d." defaults and notifications as the .docx command.
                if (string.IsNullOrWhiteSpace(Place)) Place = "n.d.";
                OnPropertyChanged("Place");
                if (string.IsNullOrWhiteSpace(PlaceAddress)) PlaceAddress = "n.d.";
                OnPropertyChanged("PlaceAddress");
                if (string.IsNullOrWhiteSpace(PlaceAddress1)) PlaceAddress1 = "n.d.";
                OnPropertyChanged("PlaceAddress1");
                if (string.IsNullOrWhiteSpace(Customer)) Customer = "n.d.";
                OnPropertyChanged("Customer");
                if (string.IsNullOrWhiteSpace(CustomerAddress)) CustomerAddress = "n.d.";
                OnPropertyChanged("CustomerAddress");
                if (string.IsNullOrWhiteSpace(CustomerAddress1)) CustomerAddress1 = "n.d.";
                OnPropertyChanged("CustomerAddress1");
                if (string.IsNullOrWhiteSpace(Responsible)) Responsible = "n.d.";
                OnPropertyChanged("Responsible");
                if (string.IsNullOrWhiteSpace(DocumentNumber)) DocumentNumber = "n.d.";
                OnPropertyChanged("DocumentNumber");
                if (string.IsNullOrWhiteSpace(MeasuresResponsible)) MeasuresResponsible = "n.d.";
                OnPropertyChanged("MeasuresResponsible");
                if (string.IsNullOrWhiteSpace(Name)) Name = "n.d.";
                OnPropertyChanged("Name");
                if (string.IsNullOrWhiteSpace(Headquarter)) Headquarter = "n.d.";
                OnPropertyChanged("Headquarter");
                if (string.IsNullOrWhiteSpace(Boss)) Boss = "n.d.";
                OnPropertyChanged("Boss");
                if (string.IsNullOrWhiteSpace(RSPP)) RSPP = "n.d.";
                OnPropertyChanged("RSPP");
                if (string.IsNullOrWhiteSpace(RLS)) RLS = "n.d.";
                OnPropertyChanged("RLS");
                if (string.IsNullOrWhiteSpace(Doctor)) Doctor = "n.d.";
                OnPropertyChanged("Doctor");
                if (string.IsNullOrWhiteSpace(SafetyDelegate)) SafetyDelegate = "n.d.";
                OnPropertyChanged("SafetyDelegate");
                if (string.IsNullOrWhiteSpace(GeneralField)) GeneralField = "n.d.";
                OnPropertyChanged("GeneralField");
                if (string.IsNullOrWhiteSpace(ProductiveField)) ProductiveField = "n.d.";
                OnPropertyChanged("ProductiveField");

                // As for .docx, only real points count toward a non-empty report.
                if (List.Count > 0)
                {
                    if (AreAnyDevicesInUseOutOfDate())
                    {
                        //SONO PRESENTI STRUMENTI DI MISURA CON TARATURA SCADUTA
                        //Alert mode
                        MetroDialogSettings mySettings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "OK",
                            NegativeButtonText = "Annulla",
                        };

                        var res = await _dialCoord.ShowMessageAsync(this, "Attenzione", "E' stato rilevato che uno o più strumenti di misura selezionati come utilizzati hanno il certificato di taratura scaduto.\nSi intende proseguire ugualmente?",
                        MessageDialogStyle.AffirmativeAndNegative, mySettings);

                        if (res == MessageDialogResult.Affirmative)
                        {
                            //Creazione nuovo .pdf
                            SaveFileDialog dialog = new SaveFileDialog();
                            // The filter keeps the dialog to .pdf files.
                            dialog.Filter = "PDF-File | *.pdf";
                            dialog.ShowDialog();
                            string filepath = dialog.FileName;
                            if (filepath != "")
                            {
                                await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...").ContinueWith(progressTask =>
                                {
                                    this.CreatePDF(progressTask.Result, filepath);
                                    progressTask.Result.CloseAsync();
                                });
                            }
                        }
                        else return;
                    }
                    else
                    {
                        //Creazione nuovo .pdf
                        SaveFileDialog dialog = new SaveFileDialog();
                        dialog.Filter = "PDF-File | *.pdf";
                        dialog.ShowDialog();
                        string filepath = dialog.FileName;
                        if (filepath != "")
                        {
                            await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...").ContinueWith(progressTask =>
                            {
                                this.CreatePDF(progressTask.Result, filepath);
                                progressTask.Result.CloseAsync();
                            });
                        }
                    }
                }
                else
                {
                    await _dialCoord.ShowMessageAsync(this, "Errore", "Non è possibile generare il documento in quanto la lista dei punti di misura risulta vuota.", MessageDialogStyle.Affirmative);
                }
            }
        }

        #endregion

        #region JOB DESCRIPTION NAVIGATION
        private bool CanMoveToJobDescription()
        {
            return true;
        }
        /// <summary>
        /// Opens the job-description view with the shared JobDescriptionViewModel, so edits there
        /// show up in this view's job-description choices.
        /// </summary>
        private void MoveToJobDescriptionCommandAction()
        {
            var msg = new NotificationMessage(this._jobDescriptionViewModel, "ShowJobDescriptionView");
            Messenger.Default.Send(msg);
        }
        #endregion

        #region CALENDAR COMMANDS
        private bool CanChangeCalendarSelection(ObservableCollection<DateTime> dates)
        {
            return true;
        }

        /// <summary>
        /// Assigns through the Dates setter, so the report text in Date is rebuilt in sorted order
        /// at once.
        /// </summary>
        private void ChangeCalendarSelectionCommandAction(ObservableCollection<DateTime> dates)
        {
            Dates = dates;
        }

        private bool CanRefreshCalendarData()
        {
            return true;
        }

        /// <summary>
        /// Makes SetupCalendar available to the view as a command.
        /// </summary>
        private void RefreshCalendarDataCommandAction()
        {
            SetupCalendar();
        }
        #endregion
        #endregion

        #region CUSTOM FUNCTIONS

        /// <summary>
        /// PDF counterpart of CreateDocX, with the same plan-image selection, error handling and
        /// success dialog. It passes false to the generator instead of true.
        /// </summary>
        private async void CreatePDF(ProgressDialogController p, string filepath)
        {
            string planImagePath = string.Empty;
            IsPlanImageReady = CheckIfPlanImageIsReady();
            if (!string.IsNullOrEmpty(this.FinalPlanImageStr) && IsPlanImageActive && IsPlanImageReady)
            {
                planImagePath = this.FinalPlanImageStr;
            }

            bool noProblem = true;
            List<string> warningMessages = new List<string>();
            try
            {
                // The generator with its output flag false writes the PDF directly to the chosen
                // path.
                new PelnoDor.Models.CEMDocXGenerator(this, p, filepath, planImagePath, false, warningMessages);
            }
            catch (Exception e)
            {
                noProblem = false;
                await p.CloseAsync();
                if (e.Message.Contains("memory") || e.Message.Contains("Memory") || e.Message.Contains("memoria") || e.Message.Contains("Memoria"))
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", "Lo spazio su disco richiesto dalle immagini per grafici/foto è troppo grande. Provare a cambiarne il formato e/o a ridurne le dimensioni.", MessageDialogStyle.Affirmative);
                    });
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(delegate
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                    });
                }
            }
            if (noProblem)
            {
                await p.CloseAsync();
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(async delegate
                {
                    MetroDialogSettings mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = $"Apri {Path.GetFileName(filepath)}",
                        NegativeButtonText = "Chiudi"
                    };

                    var res = await _dialCoord.ShowMessageAsync(this, "Complimenti", $"Il documento è stato generato con successo.\n{string.Join("\n", warningMessages)}",
                        MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    if (res == MessageDialogResult.Affirmative)
                    {
                        System.Diagnostics.Process.Start(filepath);
                    }
                }));
            }
        }

        /// <summary>
        /// Pulizia testo nelle caselle relative ai punti di misura
        /// </summary>
        private void ClearFields()
        {
            // Resetting the flag first may trigger ClearFieldsOnVirtualChange. The assignments
            // below clear every field anyway, so the result is the same either way.
            MeasuresPointIsVirtual = false;
            OnPropertyChanged("MeasuresPointVirtual");

            MeasuresPointPlace = "";
            OnPropertyChanged("MeasuresPointPlace");

            MeasuresPointType = "";
            OnPropertyChanged("MeasuresPointType");

            MeasuresPointRole = "";
            OnPropertyChanged("MeasuresPointRole");

            MeasuresPointBrandModel = "";
            OnPropertyChanged("MeasuresPointBrandModel");

            MeasuresPointSn = "";
            OnPropertyChanged("MeasuresPointSn");

            MeasuresPointMatricola = "";
            OnPropertyChanged("MeasuresPointMatricola");

            MeasuresPointWorkingFrequence = "";
            OnPropertyChanged("MeasuresPointWorkingFrequence");

            MeasuresPointPowerMaxMean = "";
            OnPropertyChanged("MeasuresPointPowerMaxMean");

            MeasuresPointCurrentMax = "";
            OnPropertyChanged("MeasuresPointCurrentMax");

            MeasuresPointYear = "";
            OnPropertyChanged("MeasuresPointYear");

            MeasuresPointTension = "";
            OnPropertyChanged("MeasuresPointTension");

            MeasuresPointHigh = "";
            OnPropertyChanged("MeasuresPointHigh");

            MeasuresPointDistance = "";
            OnPropertyChanged("MeasuresPointDistance");

            MeasuresPointNote = "";
            OnPropertyChanged("MeasuresPointNote");

            MeasuresPointVirtualReason = "";
            OnPropertyChanged("MeasuresPointVirtualReason");

            MeasuresPointVirtualSuggestedActions = "";
            OnPropertyChanged("MeasuresPointVirtualSuggestedActions");

            // A new empty dictionary, so the next point starts with no job descriptions and
            // doesn't share the previous point's dictionary.
            SelectedJobDescription = new SerializableDictionary<string, object>();
        }

        /// <summary>
        /// Checks before generation that every image referenced by the real points still exists on
        /// disk. Empty locations are skipped, and the first missing graph or photo file returns
        /// false. Points in VirtualPointsList are not checked.
        /// </summary>
        public bool CheckIfGraphsAndPhotoAreOk()
        {
            foreach (MeasurePointCEM mp in this.List)
            {
                foreach (MeasureDescriptorCEM md in mp.DescList)
                {
                    foreach (Graph g in md.GraphsList)
                    {
                        // Each graph and photo of every descriptor is checked in order. One
                        // missing file is enough to fail the whole check.
                        if (!string.IsNullOrEmpty(g.Location) && !File.Exists(g.Location)) return false;
                    }
                    foreach (Photo p in md.PhotosList)
                    {
                        if (!string.IsNullOrEmpty(p.Location) && !File.Exists(p.Location)) return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs only when the virtual flag actually changes. It empties the device-specific fields
        /// that don't carry over between real and virtual points. Place, type, role, model, serial,
        /// note and the virtual reason and actions are kept.
        /// </summary>
        private void ClearFieldsOnVirtualChange()
        {
            MeasuresPointMatricola = "";
            OnPropertyChanged("MeasuresPointMatricola");

            MeasuresPointPowerMaxMean = "";
            OnPropertyChanged("MeasuresPointPowerMaxMean");

            MeasuresPointCurrentMax = "";
            OnPropertyChanged("MeasuresPointCurrentMax");

            MeasuresPointYear = "";
            OnPropertyChanged("MeasuresPointYear");

            MeasuresPointTension = "";
            OnPropertyChanged("MeasuresPointTension");

            MeasuresPointHigh = "";
            OnPropertyChanged("MeasuresPointHigh");

            MeasuresPointDistance = "";
            OnPropertyChanged("MeasuresPointDistance");
        }
        #endregion
    }
}
