/*
 * Backs a WPF screen that edits one ROA document: header fields for place, customer and staff, a
 * form of MeasuresPoint* fields, and two ordered collections of measure points, List for regular
 * ones and VirtualPointsList for virtual ones. The form and the points exchange data through
 * commands. Add builds a new point from the form. SyncFields copies the selected point back into
 * the form. Update writes the form into the selected point after a confirmation and keeps a
 * one-step snapshot that Undo restores. Views are reached through MVVM Light Messenger
 * notifications and MahApps dialogs. DocX and PDF output replaces blank header fields with "n.d.",
 * checks device calibration, asks for a path and runs DocXGenerator behind a progress dialog.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.DAL.DbModels;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZoomAndPan;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// The MeasuresPoint* auto-properties do not raise change notifications. Every method that
    /// assigns them in code raises OnPropertyChanged by hand afterwards, so a new assignment needs
    /// its own notification too.
    /// </summary>
    public class ROAViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in the constructor and handed this instance. SetupJobDescriptionHelper reads its
        /// JDH when loading descriptions, and UpdateJobDescription and MoveToJobDescription reach
        /// it as well.
        /// </summary>
        private JobDescriptionViewModel _jobDescriptionViewModel;

        private DialogCoordinator _dialCoord;

        /// <summary>
        /// While true, the Place, PlaceAddress and PlaceAddress1 setters copy their values into the
        /// matching Customer fields.
        /// </summary>
        private bool _isSamePlace;
        /// <summary>
        /// Non-virtual points in document order. The 1-based position sent to the measure point
        /// view is computed from this list.
        /// </summary>
        private ObservableCollection<MeasurePointROA> _list;
        /// <summary>
        /// Virtual points are kept apart from List. They can be moved and deleted, but they are
        /// never opened in the measure point view.
        /// </summary>
        private ObservableCollection<MeasurePointROA> _virtualPointsList;

        private ObservableCollection<MeasurePointROA> _displayList;

        /// <summary>
        /// Holds the point most recently built by AddMeasuresPointCommandAction, which is also the
        /// point sent in the notification that opens its view.
        /// </summary>
        private MeasurePointROA _measurePoint;

        /// <summary>
        /// Maps a job description name to a JobDescription with Name and Description.
        /// SetupJobDescriptionHelper rebuilds it each time the company changes.
        /// </summary>
        private SerializableDictionary<string, object> _jobDescriptionHelper;
        /// <summary>
        /// The job descriptions chosen in the form for the point being edited. DictionaryConvert
        /// turns them into the point's own format on Add and Update, and DictionaryConvertBack
        /// restores them in SyncFields.
        /// </summary>
        private SerializableDictionary<string, object> _selectedJobDescription;

        /// <summary>
        /// A counter with no meaning of its own. It is incremented after a move or delete so that
        /// bindings watching ListUpdateTrigger get a change notification; List and
        /// VirtualPointsList raise none from their setters.
        /// </summary>
        private int _listUpdateTrigger;

        private string _place;
        private string _placeAddress;
        private string _placeAddress1;
        private Company _companySelected;
        private bool _isCompanySelected;
        /// <summary>
        /// Dates and Date hold the same selection in two forms: a collection, and a ", "-joined
        /// "dd/MM/yyyy" string. The Dates setter rebuilds Date, and SetupCalendar parses Date back
        /// into Dates.
        /// </summary>
        private ObservableCollection<DateTime> _dates;
        private string _date;

        public ROAViewModel()
        {
            // Created before SetupJobDescriptionHelper runs, because that method reaches JDH
            // through this field whenever a company is set.
            _jobDescriptionViewModel = new JobDescriptionViewModel(this);

            // CompanySelected is still null here, so this leaves JobDescriptionHelper and
            // SelectedJobDescription as empty dictionaries.
            SetupJobDescriptionHelper();

            // Assigning through the property also sets Date to an empty string, since joining zero
            // dates gives "".
            Dates = new ObservableCollection<DateTime>();

            _isSamePlace = false;

            _list = new ObservableCollection<MeasurePointROA>();
            _virtualPointsList = new ObservableCollection<MeasurePointROA>();


            // Every command is created before any selection can be made. The SelectedMeasurePoint
            // setter calls OpenMeasurePoint.RaiseCanExecuteChanged, and that would fail on a null
            // command.
            AddMeasuresPoint = new DelegateCommand(AddMeasuresPointCommandAction, CanAddMeasuresPoint);
            UpdateMeasuresPoint = new DelegateCommand(UpdateMeasuresPointCommandAction, CanUpdateMeasuresPoint);
            UndoUpdatesOnMeasurePoint = new DelegateCommand(UndoUpdatesOnMeasurePointCommandAction, CanUndoUpdatesOnMeasurePoint);
            MoveUpMeasurePoint = new DelegateCommand(MoveUpMeasurePointCommandAction, CanMoveUpMeasurePoint);
            MoveDownMeasurePoint = new DelegateCommand(MoveDownMeasurePointCommandAction, CanMoveDownMeasurePoint);
            DeleteSelectedMeasurePoint = new DelegateCommand(DeleteSelectedMeasurePointCommandAction, CanDeleteMeasurePoint);
            SyncFields = new DelegateCommand(SyncFieldsCommandAction, CanSyncFields);
            OpenMeasurePoint = new DelegateCommand(OpenMeasurePointCommandAction, CanOpenMeasurePoint);
            Deselect = new DelegateCommand(DeselectCommandAction, CanDeselect);

            GenerateDocX = new DelegateCommand(GenerateDocXCommandAction, CanGenerateDocX);
            GeneratePDF = new DelegateCommand(GeneratePDFCommandAction, CanGeneratePDF);
            ShowPlanimetry = new DelegateCommand(ShowPlanimetryCommandAction, CanShowPlanimetry);
            MoveToJobDescription = new DelegateCommand(MoveToJobDescriptionCommandAction, CanMoveToJobDescription);

            ChangeCalendarSelectionCommand = new DelegateCommand<ObservableCollection<DateTime>>(ChangeCalendarSelectionCommandAction, CanChangeCalendarSelection);
            RefreshCalendarDataCommand = new DelegateCommand(RefreshCalendarDataCommandAction, CanRefreshCalendarData);

            // Every dialog in this class goes through this coordinator, with this view model as
            // the dialog context.
            _dialCoord = new DialogCoordinator();
        }

        public SerializableDictionary<string, object> JobDescriptionHelper
        {
            get
            {
                return _jobDescriptionHelper;
            }
            set
            {
                _jobDescriptionHelper = value;
                OnPropertyChanged("JobDescriptionHelper");
            }
        }

        public SerializableDictionary<string, object> SelectedJobDescription
        {
            get
            {
                return _selectedJobDescription;
            }
            set
            {
                _selectedJobDescription = value;
                OnPropertyChanged("SelectedJobDescription");
            }
        }

        /// <summary>
        /// Turning this on copies the current place fields into the customer fields once. Later
        /// edits to Place flow through the Place setters. Turning it off leaves the copied customer
        /// values as they are.
        /// </summary>
        public bool IsSamePlace
        {
            get
            {
                return _isSamePlace;
            }
            set
            {
                _isSamePlace = value;
                if (_isSamePlace)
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

        /// <summary>
        /// Neither list setter raises a change notification. Replacing a collection is therefore
        /// not seen by existing bindings; only changes inside the collection are.
        /// </summary>
        public ObservableCollection<MeasurePointROA> List
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
            }
        }

        public ObservableCollection<MeasurePointROA> VirtualPointsList
        {
            get
            {
                return _virtualPointsList;
            }
            set
            {
                _virtualPointsList = value;
            }
        }

        /// <summary>
        /// Bound views can react to this property to refresh their view of the point lists, whose
        /// order or contents have just changed.
        /// </summary>
        public int ListUpdateTrigger
        {
            get
            {
                return _listUpdateTrigger;
            }
            set
            {
                _listUpdateTrigger = value;
                OnPropertyChanged("ListUpdateTrigger");
            }
        }

        public MeasurePointROA MeasurePoint
        {
            get
            {
                return _measurePoint;
            }
            set
            {
                _measurePoint = value;
            }
        }

        public DialogCoordinator DialCoord
        {
            get
            {
                return _dialCoord;
            }
            set
            {
                _dialCoord = value;
            }
        }

        /// <summary>
        /// The Place setters raise no notification for themselves, only for the mirrored Customer
        /// field. That is why the generate commands call OnPropertyChanged("Place") after filling
        /// in "n.d.".
        /// </summary>
        public string Place
        {
            get
            {
                return _place;
            }
            set
            {
                _place = value;
                if (IsSamePlace)
                {
                    Customer = _place;
                    OnPropertyChanged("Customer");
                }
            }
        }

        public string PlaceAddress
        {
            get
            {
                return _placeAddress;
            }
            set
            {
                _placeAddress = value;
                if (IsSamePlace)
                {
                    CustomerAddress = _placeAddress;
                    OnPropertyChanged("CustomerAddress");
                }
            }
        }

        public string PlaceAddress1
        {
            get
            {
                return _placeAddress1;
            }
            set
            {
                _placeAddress1 = value;
                if (IsSamePlace)
                {
                    CustomerAddress1 = _placeAddress1;
                    OnPropertyChanged("CustomerAddress1");
                }
            }
        }

        /// <summary>
        /// A null value, or the placeholder entry named "---" with ID 0, counts as no company. The
        /// field is stored before SetupJobDescriptionHelper runs because that method reads
        /// CompanySelected.
        /// </summary>
        public Company CompanySelected
        {
            get
            {
                return _companySelected;
            }
            set
            {
                if (value == null || (value.Name == "---" && value.ID == 0))
                {
                    IsCompanySelected = false;
                }
                else
                {
                    IsCompanySelected = true;
                }
                _companySelected = value;
                OnPropertyChanged("CompanySelected");
                // The placeholder company is not null, so this still queries job descriptions with
                // its ID 0. Only a null value skips the query.
                SetupJobDescriptionHelper();
            }
        }

        public bool IsCompanySelected
        {
            set
            {
                _isCompanySelected = value;
                OnPropertyChanged("IsCompanySelected");
            }
            get
            {
                return _isCompanySelected;
            }
        }

        /// <summary>
        /// The setter reads Dates back after storing it, so a null collection throws in OrderBy.
        /// Callers must pass an empty collection to clear the selection.
        /// </summary>
        public ObservableCollection<DateTime> Dates
        {
            get
            {
                return _dates;
            }

            set
            {
                _dates = value;

                // Sorts by calendar day, ignoring the time, and joins the days as "dd/MM/yyyy".
                // Three selected days become a string of three such parts separated by ", ", with
                // the earliest first. The "/" in the pattern follows the current culture's date
                // separator, the same culture that SetupCalendar parses with.
                Date = string.Join(", ", this.Dates.OrderBy((DateTime d) => { return d.Date; }).Select((DateTime d) => { return d.ToString("dd/MM/yyyy"); }).ToArray());

                OnPropertyChanged("Dates");
            }
        }

        /// <summary>
        /// The string form of the selection. It is the value SetupCalendar parses when Dates has to
        /// be rebuilt, and it can be set directly without touching Dates.
        /// </summary>
        public string Date
        {
            get
            {

                return _date;
            }
            set
            {
                _date = value;

                OnPropertyChanged("Date");
            }
        }

        public JobDescriptionViewModel JobDescriptionViewModel
        {
            get
            {
                return _jobDescriptionViewModel;
            }
        }

        /// <summary>
        /// Rebuilds Dates from the Date string, which in turn rewrites Date in sorted form, and
        /// then tells the calendar view which days to show through a "SetupCalendarROA"
        /// notification.
        /// </summary>
        public void SetupCalendar()
        {
            // With an empty or null Date, Dates is left unchanged and the current collection is
            // sent as is. Each part must match "dd/MM/yyyy" exactly, or ParseExact throws a
            // FormatException.
            if (!string.IsNullOrEmpty(this.Date))
                Dates = new ObservableCollection<DateTime>(Date.Split(new string[] { ", " }, StringSplitOptions.None).Select((string s) =>
                {
                    return DateTime.ParseExact(s, "dd/MM/yyyy", null);
                }).ToList());

            // The message carries the Dates collection itself as its sender argument, so a
            // receiver gets the same instance this view model holds.
            var message = new NotificationMessage(Dates, "SetupCalendarROA");
            Messenger.Default.Send(message);
        }

        #region EditableProperties 

        /// <summary>
        /// Header fields of the document. The generate commands replace blank or whitespace-only
        /// values with "n.d." before output.
        /// </summary>
        public string Customer { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerAddress1 { get; set; }
        public string Responsible { get; set; }
        public string DocumentNumber { get; set; }
        public string MeasuresResponsible { get; set; }
        public string Name { get; set; }
        public string Headquarter { get; set; }
        public string Boss { get; set; }
        public string SafetyDelegate { get; set; }
        public string RSPP { get; set; }
        public string RLS { get; set; }
        public string Doctor { get; set; }
        public string GeneralField { get; set; }
        public string ProductiveField { get; set; }

        #region MeasurePoint properties

        private bool _measuresPointIsVirtual;
        /// <summary>
        /// Setting the same value is ignored. A real change clears the technical fields in
        /// ClearFieldsOnVirtualChange, so every caller that sets this flag and then fills fields
        /// must set the flag first.
        /// </summary>
        public bool MeasuresPointIsVirtual
        {
            get
            {
                return _measuresPointIsVirtual;
            }
            set
            {
                if (_measuresPointIsVirtual == value)
                    return;

                _measuresPointIsVirtual = value;

                OnPropertyChanged("MeasuresPointIsVirtual");

                // Runs only after the change notification, and only on an actual change of the
                // flag.
                ClearFieldsOnVirtualChange();
            }
        }
        public string MeasuresPointPlace { get; set; }
        public string MeasuresPointType { get; set; }
        public string MeasuresPointRole { get; set; }
        public string MeasuresPointBrandModel { get; set; }
        public string MeasuresPointSn { get; set; }
        public string MeasuresPointMatricola { get; set; }
        public string MeasuresPointHigh { get; set; }
        public string MeasuresPointDistance { get; set; }
        public string MeasuresPointWorkingFrequence { get; set; }
        public string MeasuresPointTemperature { get; set; }
        public string MeasuresPointCurrentMax { get; set; }
        public string MeasuresPointTension { get; set; }
        public string MeasuresPointYear { get; set; }
        public string MeasuresPointNote { get; set; }
        public string MeasuresPointVirtualReason { get; set; }
        public string MeasuresPointVirtualSuggestedActions { get; set; }

        #endregion

        #endregion




        #region Commands 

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

        private MeasurePointROA _selectedMeasurePoint;

        /// <summary>
        /// Setting the same point again does nothing. A new point, or null, notifies both this
        /// property and CanChangeVirtual, because CanChangeVirtual is derived from it.
        /// </summary>
        public MeasurePointROA SelectedMeasurePoint
        {
            get
            {
                return _selectedMeasurePoint;
            }
            set
            {
                if (_selectedMeasurePoint != value)
                {
                    _selectedMeasurePoint = value;
                    OnPropertyChanged("SelectedMeasurePoint");
                    OnPropertyChanged("CanChangeVirtual");
                    // Re-evaluates CanOpenMeasurePoint, so the open action is enabled only for a
                    // selected non-virtual point.
                    OpenMeasurePoint.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The point that the last Update changed. Undo writes the snapshot back into this
        /// instance, not into whatever point is selected when Undo runs.
        /// </summary>
        public MeasurePointROA LastSelectedMeasurePoint { get; set; }
        /// <summary>
        /// A snapshot of the point's fields taken just before the last Update. It is never cleared,
        /// so Undo can run again with the same values.
        /// </summary>
        public MeasurePointROA LastModifiedMeasurePoint { get; set; }

        /// <summary>
        /// The virtual flag is editable only while no point is selected. Add decides from that flag
        /// which list a new point goes to.
        /// </summary>
        public bool CanChangeVirtual
        {
            get
            {
                return SelectedMeasurePoint == null;
            }
        }

        public DelegateCommand<ObservableCollection<DateTime>> ChangeCalendarSelectionCommand { get; set; }

        public DelegateCommand RefreshCalendarDataCommand { get; set; }

        #endregion

        #region CommandsAction

        /// <summary>
        /// Overrides the base view model and hands company setup to the job description view model.
        /// </summary>
        public override void UpdateJobDescription()
        {
            JobDescriptionViewModel.SetupCompany();
        }

        /// <summary>
        /// Writes the backing fields directly rather than the properties, so it raises both
        /// notifications at the end by hand. Any earlier job description choice is dropped.
        /// </summary>
        public override void SetupJobDescriptionHelper()
        {
            _jobDescriptionHelper = new SerializableDictionary<string, object>();
            _selectedJobDescription = new SerializableDictionary<string, object>();
            if (CompanySelected != null)
            {
                // Loads the descriptions of the selected company by its ID and keys them by name.
                // The JobDescriptionDBModel rows are copied into JobDescription objects.
                _jobDescriptionViewModel.JDH.GetJobDescriptions(new CompanyDBModel { ID = CompanySelected.ID }).ForEach((JobDescriptionDBModel jd) =>
                {
                    _jobDescriptionHelper.Add(jd.Name, new JobDescription { Name = jd.Name, Description = jd.Description });
                });
            }

            OnPropertyChanged("JobDescriptionHelper");
            OnPropertyChanged("SelectedJobDescription");
        }

        #region ShowPlanimetry

        /// <summary>
        /// Readiness means only that FinalPlanImageStr names an existing file; its content is not
        /// checked.
        /// </summary>
        private bool CheckIfPlanImageIsReady()
        {
            return File.Exists(FinalPlanImageStr);
        }

        private bool CanShowPlanimetry()
        {
            return (true);
        }
        /// <summary>
        /// Refreshes IsPlanImageReady, switches the plan image off when its file is gone, and only
        /// then opens the planimetry view with this view model.
        /// </summary>
        private void ShowPlanimetryCommandAction()
        {
            IsPlanImageReady = CheckIfPlanImageIsReady();

            if (!IsPlanImageReady)
            {
                // Switching it off here keeps CreateDocX and CreatePDF from passing a missing
                // image path to the generator.
                IsPlanImageActive = false;
            }

            var message = new NotificationMessage(this, "ShowPlanimetryView");
            Messenger.Default.Send(message);
        }

        #endregion
        #region Add

        private bool CanAddMeasuresPoint()
        {
            return (true);
        }
        /// <summary>
        /// Blank form fields are replaced with "n.d." in the form properties themselves before the
        /// new point copies them. ClearFields wipes the form at the end either way.
        /// </summary>
        private void AddMeasuresPointCommandAction()
        {
            if (string.IsNullOrWhiteSpace(MeasuresPointPlace))
            {
                MeasuresPointPlace = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointType))
            {
                MeasuresPointType = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointRole))
            {
                MeasuresPointRole = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointBrandModel))
            {
                MeasuresPointBrandModel = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointSn))
            {
                MeasuresPointSn = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointMatricola))
            {
                MeasuresPointMatricola = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointWorkingFrequence))
            {
                MeasuresPointWorkingFrequence = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointTemperature))
            {
                MeasuresPointTemperature = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointCurrentMax))
            {
                MeasuresPointCurrentMax = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointYear))
            {
                MeasuresPointYear = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointTension))
            {
                MeasuresPointTension = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointHigh))
            {
                MeasuresPointHigh = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointDistance))
            {
                MeasuresPointDistance = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointNote))
            {
                MeasuresPointNote = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointVirtualReason))
            {
                MeasuresPointVirtualReason = "n.d.";
            }

            if (string.IsNullOrWhiteSpace(MeasuresPointVirtualSuggestedActions))
            {
                MeasuresPointVirtualSuggestedActions = "n.d.";
            }

            // A new point starts with an empty DescList. Measure descriptors are added later in
            // the measure point view.
            _measurePoint = new MeasurePointROA
            {
                DescList = new ObservableCollection<MeasureDescriptor>(),
                IsVirtual = MeasuresPointIsVirtual,
                Place = MeasuresPointPlace,
                Type = MeasuresPointType,
                Role = MeasuresPointRole,
                BrandModel = MeasuresPointBrandModel,
                Sn = MeasuresPointSn,
                Matricola = MeasuresPointMatricola,
                WorkingFrequence = MeasuresPointWorkingFrequence,
                Temperature = MeasuresPointTemperature,
                CurrentMax = MeasuresPointCurrentMax,
                Year = MeasuresPointYear,
                Tension = MeasuresPointTension,
                High = MeasuresPointHigh,
                Distance = MeasuresPointDistance,
                Note = MeasuresPointNote,
                VirtualReason = MeasuresPointVirtualReason,
                VirtualSuggestedActions = MeasuresPointVirtualSuggestedActions
            };

            // Stores the form's job description choice in the point's own format. SyncFields turns
            // it back with DictionaryConvertBack.
            _measurePoint.SelectedJobDescription = _measurePoint.DictionaryConvert(SelectedJobDescription);

            // A point created as virtual goes only to VirtualPointsList, and no view is opened for
            // it.
            if (!MeasuresPointIsVirtual)
            {
                _list.Add(_measurePoint);

                // Sends the new point with its 1-based position in List. Since it was just
                // appended, a list that held 2 points gives position 3.
                var message = new NotificationMessage(MeasurePoint, List.IndexOf(MeasurePoint) + 1, "ShowMeasurePointView");
                Messenger.Default.Send(message);
            }
            else
            {
                _virtualPointsList.Add(_measurePoint);
            }

            // Also resets the virtual flag to false, so the next Add builds a regular point unless
            // the user changes it.
            ClearFields();

        }

        #endregion

        #region Update

        private bool CanUpdateMeasuresPoint()
        {
            return (true);
        }
        /// <summary>
        /// Writes the form into the selected point in place after a confirmation, first keeping a
        /// copy of its old fields so Undo can restore them.
        /// </summary>
        private async void UpdateMeasuresPointCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                var mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla"
                };

                // Anything other than the affirmative answer leaves the point and the undo
                // snapshot untouched.
                var result = await _dialCoord.ShowMessageAsync(this, "Attenzione", "Si intende davvero aggiornare i dati del punto di misura?", MessageDialogStyle.AffirmativeAndNegative, mySettings);

                if (result != MessageDialogResult.Affirmative)
                {
                    return;
                }

                // The snapshot copies field values only. DescList is not copied, and
                // SelectedJobDescription is shared by reference with the point until it is
                // replaced below.
                MeasurePointROA lastModifiedMeasurePoint = new MeasurePointROA
                {
                    IsVirtual = SelectedMeasurePoint.IsVirtual,
                    Place = SelectedMeasurePoint.Place,
                    Type = SelectedMeasurePoint.Type,
                    Role = SelectedMeasurePoint.Role,
                    BrandModel = SelectedMeasurePoint.BrandModel,
                    Sn = SelectedMeasurePoint.Sn,
                    Matricola = SelectedMeasurePoint.Matricola,
                    WorkingFrequence = SelectedMeasurePoint.WorkingFrequence,
                    Temperature = SelectedMeasurePoint.Temperature,
                    CurrentMax = SelectedMeasurePoint.CurrentMax,
                    Year = SelectedMeasurePoint.Year,
                    Tension = SelectedMeasurePoint.Tension,
                    High = SelectedMeasurePoint.High,
                    Distance = SelectedMeasurePoint.Distance,
                    Note = SelectedMeasurePoint.Note,
                    VirtualReason = SelectedMeasurePoint.VirtualReason,
                    VirtualSuggestedActions = SelectedMeasurePoint.VirtualSuggestedActions,
                    SelectedJobDescription = SelectedMeasurePoint.SelectedJobDescription
                };

                // The snapshot and the target are stored together. Undo depends on both coming
                // from the same Update.
                LastModifiedMeasurePoint = lastModifiedMeasurePoint;

                LastSelectedMeasurePoint = SelectedMeasurePoint;


                // Only the flag on the point changes here.
                SelectedMeasurePoint.IsVirtual = MeasuresPointIsVirtual;

                // Each field follows the same rule as Add: a blank or whitespace-only form value
                // is stored as "n.d.", anything else is stored as typed.
                if (string.IsNullOrWhiteSpace(MeasuresPointPlace))
                {
                    SelectedMeasurePoint.Place = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Place = MeasuresPointPlace;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointType))
                {
                    SelectedMeasurePoint.Type = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Type = MeasuresPointType;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointRole))
                {
                    SelectedMeasurePoint.Role = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Role = MeasuresPointRole;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointBrandModel))
                {
                    SelectedMeasurePoint.BrandModel = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.BrandModel = MeasuresPointBrandModel;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointSn))
                {
                    SelectedMeasurePoint.Sn = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Sn = MeasuresPointSn;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointMatricola))
                {
                    SelectedMeasurePoint.Matricola = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Matricola = MeasuresPointMatricola;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointWorkingFrequence))
                {
                    SelectedMeasurePoint.WorkingFrequence = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.WorkingFrequence = MeasuresPointWorkingFrequence;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointTemperature))
                {
                    SelectedMeasurePoint.Temperature = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Temperature = MeasuresPointTemperature;
                }


                if (string.IsNullOrWhiteSpace(MeasuresPointCurrentMax))
                {
                    SelectedMeasurePoint.CurrentMax = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.CurrentMax = MeasuresPointCurrentMax;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointYear))
                {
                    SelectedMeasurePoint.Year = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Year = MeasuresPointYear;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointTension))
                {
                    SelectedMeasurePoint.Tension = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Tension = MeasuresPointTension;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointHigh))
                {
                    SelectedMeasurePoint.High = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.High = MeasuresPointHigh;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointDistance))
                {
                    SelectedMeasurePoint.Distance = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Distance = MeasuresPointDistance;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointNote))
                {
                    SelectedMeasurePoint.Note = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.Note = MeasuresPointNote;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointVirtualReason))
                {
                    SelectedMeasurePoint.VirtualReason = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.VirtualReason = MeasuresPointVirtualReason;
                }

                if (string.IsNullOrWhiteSpace(MeasuresPointVirtualSuggestedActions))
                {
                    SelectedMeasurePoint.VirtualSuggestedActions = "n.d.";
                }
                else
                {
                    SelectedMeasurePoint.VirtualSuggestedActions = MeasuresPointVirtualSuggestedActions;
                }

                // Replaces the point's job descriptions with a fresh conversion, so the snapshot
                // keeps the previous object.
                SelectedMeasurePoint.SelectedJobDescription = SelectedMeasurePoint.DictionaryConvert(SelectedJobDescription);

                // Reloads the form from the point, so fields that were blank now show "n.d." as
                // stored.
                SyncFieldsCommandAction();
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima il punto di misura che si vuole aggiornare!");
            }
        }

        #endregion

        #region Undo Update

        private bool CanUndoUpdatesOnMeasurePoint()
        {
            return (true);
        }
        /// <summary>
        /// One-step undo. It copies the snapshot back into the last updated point and refreshes the
        /// form from the current selection.
        /// </summary>
        private void UndoUpdatesOnMeasurePointCommandAction()
        {
            // Null only until the first confirmed Update. After that, Undo always has a snapshot.
            if (LastModifiedMeasurePoint != null)
            {
                LastSelectedMeasurePoint.IsVirtual = LastModifiedMeasurePoint.IsVirtual;
                LastSelectedMeasurePoint.Place = LastModifiedMeasurePoint.Place;
                LastSelectedMeasurePoint.Type = LastModifiedMeasurePoint.Type;
                LastSelectedMeasurePoint.Role = LastModifiedMeasurePoint.Role;
                LastSelectedMeasurePoint.BrandModel = LastModifiedMeasurePoint.BrandModel;
                LastSelectedMeasurePoint.Sn = LastModifiedMeasurePoint.Sn;
                LastSelectedMeasurePoint.Matricola = LastModifiedMeasurePoint.Matricola;
                LastSelectedMeasurePoint.WorkingFrequence = LastModifiedMeasurePoint.WorkingFrequence;
                LastSelectedMeasurePoint.Temperature = LastModifiedMeasurePoint.Temperature;
                LastSelectedMeasurePoint.CurrentMax = LastModifiedMeasurePoint.CurrentMax;
                LastSelectedMeasurePoint.Year = LastModifiedMeasurePoint.Year;
                LastSelectedMeasurePoint.Tension = LastModifiedMeasurePoint.Tension;
                LastSelectedMeasurePoint.High = LastModifiedMeasurePoint.High;
                LastSelectedMeasurePoint.Distance = LastModifiedMeasurePoint.Distance;
                LastSelectedMeasurePoint.Note = LastModifiedMeasurePoint.Note;
                LastSelectedMeasurePoint.VirtualReason = LastModifiedMeasurePoint.VirtualReason;
                LastSelectedMeasurePoint.VirtualSuggestedActions = LastModifiedMeasurePoint.VirtualSuggestedActions;
                LastSelectedMeasurePoint.SelectedJobDescription = LastModifiedMeasurePoint.SelectedJobDescription;

                // SyncFields reads SelectedMeasurePoint. If the selection has changed since the
                // update, the form shows that other point, not the restored one.
                SyncFieldsCommandAction();
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna azione da annullare!");
            }
        }

        #endregion

        #region Move Up

        private bool CanMoveUpMeasurePoint()
        {
            return (true);
        }
        /// <summary>
        /// Moves the selected point one place earlier within its own list, chosen by its IsVirtual
        /// flag.
        /// </summary>
        private void MoveUpMeasurePointCommandAction()
        {

            if (SelectedMeasurePoint != null)
            {
                if (!SelectedMeasurePoint.IsVirtual)
                {
                    int oldIndex = List.IndexOf(SelectedMeasurePoint);
                    int newIndex = oldIndex - 1;
                    // The first item has index 0 and would move to -1, so it stays where it is. A
                    // point not found gives index -1 and target -2, which is skipped too.
                    if (newIndex >= 0)
                    {
                        List.Move(oldIndex, newIndex);
                    }
                }
                else
                {
                    int oldIndex = VirtualPointsList.IndexOf(SelectedMeasurePoint);
                    int newIndex = oldIndex - 1;
                    if (newIndex >= 0)
                    {
                        VirtualPointsList.Move(oldIndex, newIndex);
                    }
                }
                // The counter is bumped and the form reloaded even when nothing moved.
                ListUpdateTrigger++;
                SyncFieldsCommandAction();
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessun punto di misura selezionato!");
            }
        }

        #endregion

        #region Move Down

        private bool CanMoveDownMeasurePoint()
        {
            return (true);
        }
        /// <summary>
        /// Moves the selected point one place later within its own list, chosen by its IsVirtual
        /// flag.
        /// </summary>
        private void MoveDownMeasurePointCommandAction()
        {

            if (SelectedMeasurePoint != null)
            {
                if (!SelectedMeasurePoint.IsVirtual)
                {
                    int oldIndex = List.IndexOf(SelectedMeasurePoint);
                    int newIndex = oldIndex + 1;
                    // The last item, at Count - 1, would move to Count, so it stays where it is.
                    // For 3 points, index 2 gives target 3, which is skipped.
                    if (newIndex <= List.Count - 1)
                    {
                        List.Move(oldIndex, newIndex);
                    }
                }
                else
                {
                    int oldIndex = VirtualPointsList.IndexOf(SelectedMeasurePoint);
                    int newIndex = oldIndex + 1;
                    if (newIndex <= VirtualPointsList.Count - 1)
                    {
                        VirtualPointsList.Move(oldIndex, newIndex);
                    }
                }
                ListUpdateTrigger++;
                SyncFieldsCommandAction();
            }
            else
            {
                _dialCoord.ShowMessageAsync(this, "Errore", "Nessun punto di misura selezionato!");
            }
        }

        #endregion

        #region Delete

        private bool CanDeleteMeasurePoint()
        {
            return (true);
        }
        /// <summary>
        /// Removes the selected point after confirmation, from the list named by its IsVirtual
        /// flag.
        /// </summary>
        private async void DeleteSelectedMeasurePointCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                var mySettings = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla"
                };

                var result = await _dialCoord.ShowMessageAsync(this, "Attenzione", "Si intende davvero eliminare il punto di misura selezionato?", MessageDialogStyle.AffirmativeAndNegative, mySettings);

                if (result != MessageDialogResult.Affirmative)
                {
                    return;
                }
                // The list is chosen from the point's current flag.
                if (SelectedMeasurePoint.IsVirtual)
                {
                    _virtualPointsList.Remove(SelectedMeasurePoint);
                }
                else
                {
                    _list.Remove(SelectedMeasurePoint);
                }
                ListUpdateTrigger++;
                // Empties the form so it no longer shows the removed point. SelectedMeasurePoint
                // itself is not set to null here.
                ClearFields();
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima il punto di misura che si vuole eliminare!");
            }
        }

        #endregion

        #region Sync Fields

        private bool CanSyncFields()
        {
            return (true);
        }
        /// <summary>
        /// Copies the selected point into the form and raises each notification by hand. It does
        /// nothing when no point is selected.
        /// </summary>
        private void SyncFieldsCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                // Must stay first: on a change, the flag setter clears the technical fields, and
                // the copies below then fill them from the point.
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

                MeasuresPointTemperature = SelectedMeasurePoint.Temperature;
                OnPropertyChanged("MeasuresPointTemperature");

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

                // Turns the point's stored job descriptions back into the dictionary form used by
                // the view.
                SelectedJobDescription = SelectedMeasurePoint.DictionaryConvertBack(SelectedMeasurePoint.SelectedJobDescription);
            }
        }
        #endregion

        #region Open

        /// <summary>
        /// The ?. operator makes a null selection yield null, which is not equal to false, so the
        /// command is disabled with nothing selected.
        /// </summary>
        private bool CanOpenMeasurePoint()
        {
            if (SelectedMeasurePoint?.IsVirtual == false)
            {
                return (true);
            }

            return (false);
        }
        private void OpenMeasurePointCommandAction()
        {
            if (SelectedMeasurePoint != null && SelectedMeasurePoint.IsVirtual == false)
            {
                // The position is 1-based within List. The first regular point is sent as 1.
                var message = new NotificationMessage(SelectedMeasurePoint, List.IndexOf(SelectedMeasurePoint) + 1, "ShowMeasurePointView");
                Messenger.Default.Send(message);
            }
        }

        #endregion

        #region Deselect

        private bool CanDeselect()
        {
            return (true);
        }
        /// <summary>
        /// Clears the selection and the form together, so the virtual flag becomes editable again
        /// through CanChangeVirtual.
        /// </summary>
        private void DeselectCommandAction()
        {
            if (SelectedMeasurePoint != null)
            {
                // The setter already raises SelectedMeasurePoint. The later call repeats the
                // notification after ClearFields.
                SelectedMeasurePoint = null;

                ClearFields();

                OnPropertyChanged("SelectedMeasurePoint");
            }
        }

        #endregion

        #region GenerateDocX

        private bool CanGenerateDocX()
        {
            return (true);
        }
        /// <summary>
        /// Fills blank header fields with "n.d.", requires at least one regular point, warns about
        /// expired calibrations, asks for a .docx path and runs CreateDocX behind a non-cancelable
        /// progress dialog.
        /// </summary>
        private async void GenerateDocXCommandAction()
        {
            // Because of the Place setters, filling Place while IsSamePlace is on also sets
            // Customer to "n.d." before Customer is checked.
            if (string.IsNullOrWhiteSpace(Place))
            {
                Place = "n.d.";
            }
            OnPropertyChanged("Place");

            if (string.IsNullOrWhiteSpace(PlaceAddress))
            {
                PlaceAddress = "n.d.";
            }
            OnPropertyChanged("PlaceAddress");

            if (string.IsNullOrWhiteSpace(PlaceAddress1))
            {
                PlaceAddress1 = "n.d.";
            }
            OnPropertyChanged("PlaceAddress1");

            if (string.IsNullOrWhiteSpace(Customer))
            {
                Customer = "n.d.";
            }
            OnPropertyChanged("Customer");

            if (string.IsNullOrWhiteSpace(CustomerAddress))
            {
                CustomerAddress = "n.d.";
            }
            OnPropertyChanged("CustomerAddress");

            if (string.IsNullOrWhiteSpace(CustomerAddress1))
            {
                CustomerAddress1 = "n.d.";
            }
            OnPropertyChanged("CustomerAddress1");

            if (string.IsNullOrWhiteSpace(Responsible))
            {
                Responsible = "n.d.";
            }
            OnPropertyChanged("Responsible");

            if (string.IsNullOrWhiteSpace(DocumentNumber))
            {
                DocumentNumber = "n.d.";
            }
            OnPropertyChanged("DocumentNumber");

            if (string.IsNullOrWhiteSpace(MeasuresResponsible))
            {
                MeasuresResponsible = "n.d.";
            }
            OnPropertyChanged("MeasuresResponsible");

            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = "n.d.";
            }
            OnPropertyChanged("Name");

            if (string.IsNullOrWhiteSpace(Headquarter))
            {
                Headquarter = "n.d.";
            }
            OnPropertyChanged("Headquarter");

            if (string.IsNullOrWhiteSpace(Boss))
            {
                Boss = "n.d.";
            }
            OnPropertyChanged("Boss");

            if (string.IsNullOrWhiteSpace(RSPP))
            {
                RSPP = "n.d.";
            }
            OnPropertyChanged("RSPP");

            if (string.IsNullOrWhiteSpace(RLS))
            {
                RLS = "n.d.";
            }
            OnPropertyChanged("RLS");

            if (string.IsNullOrWhiteSpace(Doctor))
            {
                Doctor = "n.d.";
            }
            OnPropertyChanged("Doctor");

            if (string.IsNullOrWhiteSpace(SafetyDelegate))
            {
                SafetyDelegate = "n.d.";
            }
            OnPropertyChanged("SafetyDelegate");

            if (string.IsNullOrWhiteSpace(GeneralField))
            {
                GeneralField = "n.d.";
            }
            OnPropertyChanged("GeneralField");

            if (string.IsNullOrWhiteSpace(ProductiveField))
            {
                ProductiveField = "n.d.";
            }
            OnPropertyChanged("ProductiveField");

            // Only List counts. Virtual points alone are not enough to generate a document.
            if (List.Count > 0)
            {
                // On an expired calibration, generation continues only after an explicit OK.
                // Annulla returns without asking for a file.
                if (AreAnyDevicesInUseOutOfDate())
                {
                    var mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "OK",
                        NegativeButtonText = "Annulla"
                    };

                    var result = await _dialCoord.ShowMessageAsync(this, "Attenzione", "E' stato rilevato che uno o più strumenti di misura selezionati come utilizzati hanno il certificato di taratura scaduto.\nSi intende proseguire ugualmente?", MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    if (result == MessageDialogResult.Affirmative)
                    {
                        Microsoft.Win32.SaveFileDialog fd = new Microsoft.Win32.SaveFileDialog
                        {
                            Filter = "Docx-File | *.docx"
                        };
                        // The result of ShowDialog is not read. A cancelled dialog leaves FileName
                        // empty, and the check below skips generation.
                        fd.ShowDialog();
                        string fullPath = fd.FileName;


                        if (fullPath != "")
                        {
                            // The progress dialog is awaited first. CreateDocX then runs in the
                            // ContinueWith continuation with the controller that the dialog task
                            // returned.
                            await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...", false).ContinueWith((progressTask) =>
                            {
                                CreateDocX(progressTask.Result, fullPath);
                                progressTask.Result.CloseAsync();
                            });
                        }
                    }
                    else return;
                }
                else
                {
                    // Same save-and-generate path as above, reached when no device in use has an
                    // expired calibration.
                    Microsoft.Win32.SaveFileDialog fd = new Microsoft.Win32.SaveFileDialog
                    {
                        Filter = "Docx-File | *.docx"
                    };
                    fd.ShowDialog();
                    string fullPath = fd.FileName;


                    if (fullPath != "")
                    {
                        await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...", false).ContinueWith((progressTask) =>
                        {
                            CreateDocX(progressTask.Result, fullPath);
                            progressTask.Result.CloseAsync();
                        });
                    }
                }
            }
            else
            {
                // Also reached when only virtual points exist.
                await _dialCoord.ShowMessageAsync(this, "Errore", "Non è possibile generare il documento in quanto la lista dei punti di misura risulta vuota.");
            }
        }

        /// <summary>
        /// Builds a fresh DevicesViewModel and looks only at devices in ROADevicesList marked
        /// ToUse. A next calibration date at or before the current moment counts as expired, so one
        /// due right now already triggers the warning.
        /// </summary>
        private bool AreAnyDevicesInUseOutOfDate()
        {
            DevicesViewModel devices = new DevicesViewModel();
            foreach (Device d in devices.ROADevicesList)
            {
                if (d.ToUse)
                {
                    if (d.DateOfNextCalibration <= DateTime.Now)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs inside a task continuation, which may be off the UI thread. All dialogs raised here
        /// are therefore marshalled through Application.Current.Dispatcher.
        /// </summary>
        private async void CreateDocX(ProgressDialogController p, string filepath)
        {
            string imgLocation = string.Empty;
            IsPlanImageReady = CheckIfPlanImageIsReady();
            // The plan image is passed only when a path is set, the user has it active and the
            // file exists. Otherwise the generator gets an empty string.
            if (!string.IsNullOrEmpty(FinalPlanImageStr) && IsPlanImageActive && IsPlanImageReady)
            {
                imgLocation = FinalPlanImageStr;
            }


            bool noProblem = true;
            try
            {
                // Generation happens entirely inside the constructor call; the object is not kept.
                // The final true argument is the only difference from CreatePDF, which passes
                // false.
                new DocXGenerator(this, p, filepath, imgLocation, true);
            }
            catch (Exception e)
            {
                noProblem = false;
                await p.CloseAsync();

                // Matches the exception text in two languages and both cases. Such errors get a
                // fixed hint about image sizes, and any other error shows its own message.
                if (e.Message.Contains("memory") || e.Message.Contains("Memory") || e.Message.Contains("memoria") || e.Message.Contains("Memoria"))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", "Lo spazio su disco richiesto dalle immagini per grafici/foto è troppo grande. Provare a cambiarne il formato e/o a ridurne le dimensioni.");
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                    }));
                }
            }
            // On success the progress dialog is closed first, then a dialog offers to open the new
            // file.
            if (noProblem)
            {
                await p.CloseAsync();
                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    var mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Apri " + Path.GetFileName(filepath),
                        NegativeButtonText = "Chiudi"
                    };

                    var result = await _dialCoord.ShowMessageAsync(this, "Complimenti", "Il documento è stato generato con successo.", MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    if (result == MessageDialogResult.Affirmative)
                    {
                        // Passes the generated file's path to Process.Start.
                        System.Diagnostics.Process.Start(filepath);
                    }
                }));
            }
        }

        #endregion

        #region GeneratePDF

        private bool CanGeneratePDF()
        {
            return (true);
        }

        /// <summary>
        /// Checks first that the Word.Application COM ProgID is registered; Type.GetTypeFromProgID
        /// returns null when it is not. After that the method follows the same steps as
        /// GenerateDocXCommandAction with a .pdf filter and CreatePDF.
        /// </summary>
        private async void GeneratePDFCommandAction()
        {
            if (Type.GetTypeFromProgID("Word.Application") == null)
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Per poter utilizzare la funzione di conversione a PDF, è necessario aver istallato Microsoft Word. Sul pc in uso non risulta essere installato.");
            }
            else
            {
                if (string.IsNullOrWhiteSpace(Place))
                {
                    Place = "n.d.";
                }
                OnPropertyChanged("Place");

                if (string.IsNullOrWhiteSpace(PlaceAddress))
                {
                    PlaceAddress = "n.d.";
                }
                OnPropertyChanged("PlaceAddress");

                if (string.IsNullOrWhiteSpace(PlaceAddress1))
                {
                    PlaceAddress1 = "n.d.";
                }
                OnPropertyChanged("PlaceAddress1");

                if (string.IsNullOrWhiteSpace(Customer))
                {
                    Customer = "n.d.";
                }
                OnPropertyChanged("Customer");

                if (string.IsNullOrWhiteSpace(CustomerAddress))
                {
                    CustomerAddress = "n.d.";
                }
                OnPropertyChanged("CustomerAddress");

                if (string.IsNullOrWhiteSpace(CustomerAddress1))
                {
                    CustomerAddress1 = "n.d.";
                }
                OnPropertyChanged("CustomerAddress1");

                if (string.IsNullOrWhiteSpace(Responsible))
                {
                    Responsible = "n.d.";
                }
                OnPropertyChanged("Responsible");

                if (string.IsNullOrWhiteSpace(DocumentNumber))
                {
                    DocumentNumber = "n.d.";
                }
                OnPropertyChanged("DocumentNumber");

                if (string.IsNullOrWhiteSpace(MeasuresResponsible))
                {
                    MeasuresResponsible = "n.d.";
                }
                OnPropertyChanged("MeasuresResponsible");

                if (string.IsNullOrWhiteSpace(Name))
                {
                    Name = "n.d.";
                }
                OnPropertyChanged("Name");

                if (string.IsNullOrWhiteSpace(Headquarter))
                {
                    Headquarter = "n.d.";
                }
                OnPropertyChanged("Headquarter");

                if (string.IsNullOrWhiteSpace(Boss))
                {
                    Boss = "n.d.";
                }
                OnPropertyChanged("Boss");

                if (string.IsNullOrWhiteSpace(RSPP))
                {
                    RSPP = "n.d.";
                }
                OnPropertyChanged("RSPP");

                if (string.IsNullOrWhiteSpace(RLS))
                {
                    RLS = "n.d.";
                }
                OnPropertyChanged("RLS");

                if (string.IsNullOrWhiteSpace(Doctor))
                {
                    Doctor = "n.d.";
                }
                OnPropertyChanged("Doctor");

                if (string.IsNullOrWhiteSpace(SafetyDelegate))
                {
                    SafetyDelegate = "n.d.";
                }
                OnPropertyChanged("SafetyDelegate");

                if (string.IsNullOrWhiteSpace(GeneralField))
                {
                    GeneralField = "n.d.";
                }
                OnPropertyChanged("GeneralField");

                if (string.IsNullOrWhiteSpace(ProductiveField))
                {
                    ProductiveField = "n.d.";
                }
                OnPropertyChanged("ProductiveField");

                // As with DocX output, only regular points in List count toward a non-empty list.
                if (List.Count > 0)
                {
                    if (AreAnyDevicesInUseOutOfDate())
                    {
                        var mySettings = new MetroDialogSettings()
                        {
                            AffirmativeButtonText = "OK",
                            NegativeButtonText = "Annulla"
                        };

                        var result = await _dialCoord.ShowMessageAsync(this, "Attenzione", "E' stato rilevato che uno o più strumenti di misura selezionati come utilizzati hanno il certificato di taratura scaduto.\nSi intende proseguire ugualmente?", MessageDialogStyle.AffirmativeAndNegative, mySettings);

                        if (result == MessageDialogResult.Affirmative)
                        {
                            Microsoft.Win32.SaveFileDialog fd = new Microsoft.Win32.SaveFileDialog
                            {
                                Filter = "PDF-File | *.pdf"
                            };
                            fd.ShowDialog();
                            string fullPath = fd.FileName;


                            if (fullPath != "")
                            {
                                await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...", false).ContinueWith((progressTask) =>
                                {
                                    CreatePDF(progressTask.Result, fullPath);
                                    progressTask.Result.CloseAsync();
                                });
                            }
                        }
                        else return;
                    }
                    else
                    {
                        Microsoft.Win32.SaveFileDialog fd = new Microsoft.Win32.SaveFileDialog
                        {
                            Filter = "PDF-File | *.pdf"
                        };

                        fd.ShowDialog();
                        string fullPath = fd.FileName;


                        if (fullPath != "")
                        {
                            await _dialCoord.ShowProgressAsync(this, "Creazione documento", "Attendere...l'operazione potrebbe richiedere diversi minuti...", false).ContinueWith((progressTask) =>
                            {
                                CreatePDF(progressTask.Result, fullPath);
                                progressTask.Result.CloseAsync();
                            });
                        }
                    }
                }
                else
                {
                    await _dialCoord.ShowMessageAsync(this, "Errore", "Non è possibile generare il documento in quanto la lista dei punti di misura risulta vuota.");
                }
            }
        }
        #endregion

        #region MoveToJobDescription

        private bool CanMoveToJobDescription()
        {
            return (true);
        }

        /// <summary>
        /// Opens the job description view with this view model's own JobDescriptionViewModel
        /// instance.
        /// </summary>
        private void MoveToJobDescriptionCommandAction()
        {
            var message = new NotificationMessage(_jobDescriptionViewModel, "ShowJobDescriptionView");
            Messenger.Default.Send(message);
        }

        #endregion

        #region CalendarCommand

        private bool CanChangeCalendarSelection(ObservableCollection<DateTime> dates)
        {
            return true;
        }

        /// <summary>
        /// Goes through the Dates setter, so the Date string is rebuilt sorted from the calendar's
        /// new selection.
        /// </summary>
        private void ChangeCalendarSelectionCommandAction(ObservableCollection<DateTime> dates)
        {
            Dates = dates;
        }

        #endregion

        #region CalendarRefreshCommand

        private bool CanRefreshCalendarData()
        {
            return true;
        }

        /// <summary>
        /// Re-parses Date into Dates and sends the result to the calendar view again.
        /// </summary>
        private void RefreshCalendarDataCommandAction()
        {
            SetupCalendar();
        }

        #endregion



        /// <summary>
        /// Same flow as CreateDocX, including the plan image rule and the error handling, but calls
        /// DocXGenerator with false as its last argument.
        /// </summary>
        private async void CreatePDF(ProgressDialogController p, string filepath)
        {
            string imgLocation = string.Empty;
            IsPlanImageReady = CheckIfPlanImageIsReady();
            if (!string.IsNullOrEmpty(FinalPlanImageStr) && IsPlanImageActive && IsPlanImageReady)
            {
                imgLocation = FinalPlanImageStr;
            }


            bool noProblem = true;
            try
            {
                new DocXGenerator(this, p, filepath, imgLocation, false);
            }
            catch (Exception e)
            {
                noProblem = false;
                await p.CloseAsync();

                if (e.Message.Contains("memory") || e.Message.Contains("Memory") || e.Message.Contains("memoria") || e.Message.Contains("Memoria"))
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", "Lo spazio su disco richiesto dalle immagini per grafici/foto è troppo grande. Provare a cambiarne il formato e/o a ridurne le dimensioni.");
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                    }));
                }
            }
            if (noProblem)
            {
                await p.CloseAsync();
                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    var mySettings = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "Apri " + Path.GetFileName(filepath),
                        NegativeButtonText = "Chiudi"
                    };

                    var result = await _dialCoord.ShowMessageAsync(this, "Complimenti", "Il documento è stato generato con successo.", MessageDialogStyle.AffirmativeAndNegative, mySettings);

                    if (result == MessageDialogResult.Affirmative)
                    {
                        System.Diagnostics.Process.Start(filepath);
                    }
                }));
            }
        }

        /// <summary>
        /// Resets every form field to an empty string, the virtual flag to false and the job
        /// description choice to an empty dictionary. The selected point and both lists are not
        /// touched.
        /// </summary>
        private void ClearFields()
        {
            // Set first, so that any clearing done by its setter is covered by the full reset
            // below.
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

            MeasuresPointTemperature = "";
            OnPropertyChanged("MeasuresPointTemperature");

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

            SelectedJobDescription = new SerializableDictionary<string, object>();
        }

        /// <summary>
        /// Walks every descriptor of every regular point in List and returns false at the first
        /// graph or photo whose non-empty Location names no existing file. Empty locations are
        /// skipped, and an empty List gives true.
        /// </summary>
        public bool CheckIfGraphsAndPhotoAreOk()
        {
            foreach (MeasurePointROA mp in List)
            {
                foreach (MeasureDescriptor md in mp.DescList)
                {
                    foreach (Graph g in md.GraphsList)
                    {
                        if (!string.IsNullOrEmpty(g.Location))
                        {
                            if (!File.Exists(g.Location))
                            {
                                return false;
                            }
                        }
                    }

                    foreach (Photo p in md.PhotosList)
                    {
                        if (!string.IsNullOrEmpty(p.Location))
                        {
                            if (!File.Exists(p.Location))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// On a change of the virtual flag, clears only Matricola, Temperature, CurrentMax, Year,
        /// Tension, High and Distance. Place, Type, Role, BrandModel, Sn, WorkingFrequence, Note
        /// and the virtual reason and action fields keep their values.
        /// </summary>
        private void ClearFieldsOnVirtualChange()
        {


            MeasuresPointMatricola = "";
            OnPropertyChanged("MeasuresPointMatricola");


            MeasuresPointTemperature = "";
            OnPropertyChanged("MeasuresPointTemperature");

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
