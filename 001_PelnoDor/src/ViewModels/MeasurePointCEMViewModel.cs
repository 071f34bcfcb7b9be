/*
 * Drives the editing screen for one CEM measure point (MeasurePointCEM). The user picks a measure
 * descriptor from Mp.DescList, then one of its methods, then one measure, and each command acts on
 * whatever is currently selected. Selection setters cascade downward: choosing a descriptor clears
 * the method and the measure, and choosing a method clears the measure. Loading a file goes
 * through AddMeasureCommandAction, which clears the measure, lets FileHandlerCEM read the file,
 * places a graph image, and restores or clears the measure if that fails. AddMultipleMeasures
 * reuses that path with a file name to load dropped files without dialogs, and can first group
 * them into averaged measures. Other views are told to refresh or open through MVVM Light's
 * Messenger with string notifications, and messages are shown through a MahApps DialogCoordinator.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using PelnoDor.ViewModels.Handlers;
using PelnoDor.DAL.DbModels;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using FastExcel;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// Holds the selection state, flags and commands that the view binds to. Every change is made
    /// on the MeasurePointCEM held in Mp and on its descriptors, methods, measures, graphs and
    /// photos; the view model keeps no separate copy of that data.
    /// </summary>
    class MeasurePointCEMViewModel : ViewModelBase
    {
        /// <summary>
        /// Module key passed to JobDescriptionHandler both when the suggested description names are
        /// loaded and when a newly used name is saved, so suggestions are kept apart per module.
        /// </summary>
        private string _module = "CEM";
        /// <summary>
        /// Reads and stores description suggestions. The constructor uses it to fill
        /// DescriptionHelper, and AddMeasureDescriptor uses it to save each new descriptor name.
        /// </summary>
        private JobDescriptionHandler _jDH = new JobDescriptionHandler();

        /// <summary>
        /// Suggested descriptor names, filled in the constructor from the stored task place
        /// descriptions. NewDescriptionHelper adds a name when the user types one that is not yet
        /// in the list.
        /// </summary>
        private ObservableCollection<string> _descriptionHelper;
        private DialogCoordinator _dialCoord;
        private MeasurePointCEM _measurePoint;
        private MeasureDescriptorCEM _mDSelected;
        private MethodCEM _methodSelected;
        private MeasureCEM _mSelected;
        private Graph _graphSelected;
        private Photo _photoSelected;
        private string _indexAndPlace;
        private string _descriptionToModify;
        /// <summary>
        /// Messages collected while files are loaded with a path argument, where dialogs are not
        /// shown. AddMultipleMeasures replaces this with a new list before each batch and shows the
        /// distinct entries once at the end.
        /// </summary>
        private List<string> _outputMessages = new List<string>();
        /// <summary>
        /// Preference flags, copied once by InsertPreference. They control automatic graph
        /// placement next to the measure file, opening the file picker when a limit is
        /// double-clicked, and grouping dropped files into averaged measures.
        /// </summary>
        private bool _autoGraph = false;
        private bool _doubleClickOnLimitToSelectFile = false;
        private bool _averageFeature = false;

        private string _measureDescription;
        /// <summary>
        /// Raw distance text typed by the user. It is parsed only when a descriptor is added or its
        /// distance is updated. There, empty text means no distance and is stored as -1.
        /// </summary>
        private string _distance;
        private UnitDistanceEnum _unitDistanceSelected;

        /// <summary>
        /// Flags that mirror whether each selection is non-null. The selection setters keep them in
        /// step, and the Deselect commands also set them directly and raise their notifications
        /// again.
        /// </summary>
        private bool _isMeasureDescriptorSelected = false;
        private bool _isMethodSelected = false;
        /// <summary>
        /// True when any measure of the selected method is the result of an averaging. It is
        /// recalculated when a method is chosen, when a measure is cleared and after averaged files
        /// are handled.
        /// </summary>
        private bool _isAverageMeasurePresent = false;
        private bool _isMeasureSelected = false;
        private bool _isGraphSelected = false;
        private bool _isPhotoSelected = false;

        public ObservableCollection<string> DescriptionHelper
        {
            get { return _descriptionHelper; }
            set
            {
                _descriptionHelper = value;
                OnPropertyChanged("DescriptionHelper");
            }
        }
        /// <summary>
        /// Takes a name typed by the user. A value that is not blank and not already suggested is
        /// added to DescriptionHelper and becomes MeasureDescription. Blank or already listed
        /// values are ignored here, so picking an existing suggestion does not change
        /// MeasureDescription through this setter. Reading it returns MeasureDescription.
        /// </summary>
        public string NewDescriptionHelper
        {
            get { return this.MeasureDescription; }
            set
            {
                if (string.IsNullOrWhiteSpace(value) == false && DescriptionHelper.Contains(value) == false)
                {
                    this.DescriptionHelper.Add(value);
                    this.MeasureDescription = value;
                }
            }
        }


        /// <summary>
        /// Description used when a new descriptor is created and in duplicate checks. Selecting a
        /// descriptor overwrites it with that descriptor's Description.
        /// </summary>
        public string MeasureDescription
        {
            get
            {
                return this._measureDescription;
            }
            set
            {
                this._measureDescription = value;
                OnPropertyChanged("MeasureDescription");
            }
        }
        public string Distance
        {
            get
            {
                return this._distance;
            }
            set
            {
                this._distance = value;
                OnPropertyChanged("Distance");
            }
        }
        /// <summary>
        /// Every UnitDistanceEnum value, in declaration order, for binding. The selected unit is
        /// stored with a descriptor and takes part in its duplicate check.
        /// </summary>
        public IEnumerable<UnitDistanceEnum> UnitDistances => Enum.GetValues(typeof(UnitDistanceEnum)).Cast<UnitDistanceEnum>();
        public UnitDistanceEnum UnitDistanceSelected
        {
            get
            {
                return this._unitDistanceSelected;
            }
            set
            {
                this._unitDistanceSelected = value;
                OnPropertyChanged("UnitDistanceSelected");
            }
        }

        /// <summary>
        /// Reads and writes Mp.DescList directly, so Mp must be set before this is used. The
        /// constructor assigns the point field before anything reads MDList.
        /// </summary>
        public ObservableCollection<MeasureDescriptorCEM> MDList
        {
            get
            {
                return this.Mp.DescList;
            }
            set
            {
                this.Mp.DescList = value;
                OnPropertyChanged("MDList");
            }
        }
        /// <summary>
        /// Choosing a descriptor copies its Description into MeasureDescription. It always clears
        /// the method and measure below it, because those belong to the previous descriptor. Null
        /// clears them as well but leaves MeasureDescription unchanged. All six notifications are
        /// raised again after the nested setters have run.
        /// </summary>
        public MeasureDescriptorCEM MDSelected
        {
            get
            {
                return this._mDSelected;
            }
            set
            {
                this._mDSelected = value;
                this.IsMeasureDescriptorSelected = value != null;

                if (value != null)
                {
                    this.MeasureDescription = value.Description;
                }

                this.MethodSelected = null;
                this.IsMethodSelected = false;
                this.MSelected = null;
                this.IsMeasureSelected = false;

                OnPropertyChanged("MDSelected");
                OnPropertyChanged("IsMeasureDescriptorSelected");
                OnPropertyChanged("MethodSelected");
                OnPropertyChanged("IsMethodSelected");
                OnPropertyChanged("MSelected");
                OnPropertyChanged("IsMeasureSelected");
            }
        }
        /// <summary>
        /// Setting a method recalculates IsAverageMeasurePresent from that method's measures; the
        /// value is left unchanged when null is set. It also clears the measure selection, because
        /// each measure belongs to one method.
        /// </summary>
        public MethodCEM MethodSelected
        {
            get
            {
                return this._methodSelected;
            }
            set
            {
                this._methodSelected = value;
                this.IsMethodSelected = value != null;
                if (this.MethodSelected != null)
                {
                    this.IsAverageMeasurePresent = this.MethodSelected.MeasuresList.Any(m => m.IsResultOfAverageMeasure);
                }
                this.MSelected = null;
                this.IsMeasureSelected = false;
                OnPropertyChanged("MethodSelected");
                OnPropertyChanged("IsMethodSelected");
                OnPropertyChanged("MSelected");
                OnPropertyChanged("IsMeasureSelected");
            }
        }
        /// <summary>
        /// Only this setter keeps IsMeasureSelected in step. CheckCompatibilityWithinMeasures and
        /// the add and delete commands test that flag before they use MSelected.
        /// </summary>
        public MeasureCEM MSelected
        {
            get
            {
                return this._mSelected;
            }
            set
            {
                this._mSelected = value;
                this.IsMeasureSelected = value != null;
                OnPropertyChanged("MSelected");
                OnPropertyChanged("IsMeasureSelected");
            }
        }

        /// <summary>
        /// Graph and photo selections are separate from the descriptor, method and measure cascade.
        /// Changing the descriptor does not clear them; DeleteSelectedMeasure and the Deselect
        /// commands do.
        /// </summary>
        public Graph GraphSelected
        {
            get
            {
                return this._graphSelected;
            }
            set
            {
                this._graphSelected = value;
                this.IsGraphSelected = value != null;
                OnPropertyChanged("GraphSelected");
                OnPropertyChanged("IsGraphSelected");
            }
        }

        public Photo PhotoSelected
        {
            get
            {
                return this._photoSelected;
            }
            set
            {
                this._photoSelected = value;
                this.IsPhotoSelected = value != null;
                OnPropertyChanged("PhotoSelected");
                OnPropertyChanged("IsPhotoSelected");
            }
        }

        /// <summary>
        /// New name typed for renaming the selected descriptor. UpdateDescriptionToModify empties
        /// it after a rename, and also when the new name clashes.
        /// </summary>
        public string DescriptionToModify
        {
            get
            {
                return this._descriptionToModify;
            }
            set
            {
                this._descriptionToModify = value;
                OnPropertyChanged("DescriptionToModify");
            }
        }

        /// <summary>
        /// Each command is built in the constructor from an action and a CanExecute method. Every
        /// CanExecute here returns true, so the actions themselves check the selection and either
        /// return or show an error.
        /// </summary>
        public DelegateCommand AddMeasureDescriptor { get; set; }
        public DelegateCommand DeleteSelectedMeasureDescriptor { get; set; }
        public DelegateCommand UpdateDistance { get; set; }
        /// <summary>
        /// These two commands take an object argument. Null means a user action through the view; a
        /// file path means a load called from AddMultipleMeasures, which suppresses dialogs and
        /// per-file refresh messages.
        /// </summary>
        public DelegateCommand<object> AddMeasure { get; set; }
        public DelegateCommand<object> DeleteSelectedMeasure { get; set; }
        public DelegateCommand DeselectMeasureDescriptor { get; set; }
        public DelegateCommand DeselectMethod { get; set; }
        public DelegateCommand DeselectMeasure { get; set; }
        public DelegateCommand DeselectGraph { get; set; }
        public DelegateCommand DeselectPhoto { get; set; }
        public DelegateCommand AddGraphLocation { get; set; }
        public DelegateCommand SetOrViewGraph { get; set; }
        public DelegateCommand ClearGraphLocation { get; set; }
        public DelegateCommand ViewGraph { get; set; }
        public DelegateCommand AddPhoto { get; set; }
        public DelegateCommand DeleteSelectedPhoto { get; set; }
        public DelegateCommand AddPhotoLocation { get; set; }
        public DelegateCommand ClearPhotoLocation { get; set; }
        public DelegateCommand ModifyMeasureCEM { get; set; }
        public DelegateCommand ModifyMeasureCEMLookingPreferences { get; set; }
        public DelegateCommand CalculateRMSThreeHighs { get; set; }
        public DelegateCommand MoveUpMeasureDescriptor { get; set; }
        public DelegateCommand MoveDownMeasureDescriptor { get; set; }
        public DelegateCommand MoveUpGraph { get; set; }
        public DelegateCommand MoveDownGraph { get; set; }
        public DelegateCommand MoveUpPhoto { get; set; }
        public DelegateCommand MoveDownPhoto { get; set; }
        public DelegateCommand AddHSpectrum { get; set; }
        public DelegateCommand AddESpectrum { get; set; }
        public DelegateCommand DeleteHSpectrum { get; set; }
        public DelegateCommand DeleteESpectrum { get; set; }
        public DelegateCommand LookForFirstNotEmptyValue { get; set; }
        public DelegateCommand UpdateDescriptionToModify { get; set; }

        /// <summary>
        /// The measure point being edited. Commands read its DescList both through MDList and
        /// directly through the field.
        /// </summary>
        public MeasurePointCEM Mp
        {
            get
            {
                return this._measurePoint;
            }
            set
            {
                this._measurePoint = value;
                OnPropertyChanged("Mp");
            }
        }
        /// <summary>
        /// Heading text built once in the constructor from the index and the point's details.
        /// </summary>
        public string IndexAndPlace
        {
            get
            {
                return _indexAndPlace;
            }
            set
            {
                _indexAndPlace = value;
                OnPropertyChanged("IndexAndPlace");
            }
        }

        public bool IsMeasureDescriptorSelected
        {
            get
            {
                return this._isMeasureDescriptorSelected;
            }
            set
            {
                this._isMeasureDescriptorSelected = value;
                OnPropertyChanged("IsMeasureDescriptorSelected");
            }
        }
        public bool IsMethodSelected
        {
            get
            {
                return this._isMethodSelected;
            }
            set
            {
                this._isMethodSelected = value;
                OnPropertyChanged("IsMethodSelected");
            }
        }
        /// <summary>
        /// Recalculated from MethodSelected.MeasuresList wherever averaging state can change. It is
        /// not derived automatically.
        /// </summary>
        public bool IsAverageMeasurePresent
        {
            get
            {
                return this._isAverageMeasurePresent;
            }
            set
            {
                this._isAverageMeasurePresent = value;
                OnPropertyChanged("IsAverageMeasurePresent");
            }
        }
        public bool IsMeasureSelected
        {
            get
            {
                return this._isMeasureSelected;
            }
            set
            {
                this._isMeasureSelected = value;
                OnPropertyChanged("IsMeasureSelected");
            }
        }
        public bool IsGraphSelected
        {
            get
            {
                return this._isGraphSelected;
            }
            set
            {
                this._isGraphSelected = value;
                OnPropertyChanged("IsGraphSelected");
            }
        }
        public bool IsPhotoSelected
        {
            get
            {
                return this._isPhotoSelected;
            }
            set
            {
                this._isPhotoSelected = value;
                OnPropertyChanged("IsPhotoSelected");
            }
        }
        /// <summary>
        /// Order matters in the constructor. The point is stored before IndexAndPlace and MDList
        /// read it. The commands and the dialog coordinator exist before the first selection is
        /// made. Preferences are loaded last.
        /// </summary>
        public MeasurePointCEMViewModel(MeasurePointCEM point, int index)
        {
            // Only the Name of each stored description for this module is kept.
            this._descriptionHelper = new ObservableCollection<string>(_jDH.GetTaskPlaceDescriptions(_module).Select(tpd => { return tpd.Name; }));

            this._measurePoint = point;
            // Heading example: index 2 with Place "A", Type "B" and BrandModel "C" gives "2. A - B
            // - C".
            this.IndexAndPlace = index + ". " + this.Mp.Place + " - " + this.Mp.Type + " - " + this.Mp.BrandModel;

            this.AddMeasureDescriptor = new DelegateCommand(this.AddMeasureDescriptorCommandAction, this.CanAddMeasureDescriptor);
            this.DeleteSelectedMeasureDescriptor = new DelegateCommand(this.DeleteSelectedMeasureDescriptorCommandAction, this.CanDeleteMeasureDescriptor);
            this.UpdateDistance = new DelegateCommand(this.UpdateDistanceCommandAction, this.CanUpdateDistance);
            this.AddMeasure = new DelegateCommand<object >(this.AddMeasureCommandAction, this.CanAddMeasure);
            this.DeleteSelectedMeasure = new DelegateCommand<object>(this.DeleteSelectedMeasureCommandAction, this.CanDeleteMeasure);
            this.DeselectMeasureDescriptor = new DelegateCommand(this.DeselectMeasureDescriptorCommandAction, this.CanDeselectMeasureDescriptor);
            this.DeselectMethod = new DelegateCommand(this.DeselectMethodCommandAction, this.CanDeselectMethod);
            this.DeselectMeasure = new DelegateCommand(this.DeselectMeasureCommandAction, this.CanDeselectMeasure);
            this.DeselectGraph = new DelegateCommand(this.DeselectGraphCommandAction, this.CanDeselectGraph);
            this.DeselectPhoto = new DelegateCommand(this.DeselectPhotoCommandAction, this.CanDeselectPhoto);
            this.AddGraphLocation = new DelegateCommand(this.AddGraphLocationCommandAction, this.CanAddGraphLocation);
            this.SetOrViewGraph = new DelegateCommand(this.SetOrViewGraphCommandAction, this.CanSetOrViewGraph);
            this.ClearGraphLocation = new DelegateCommand(this.ClearGraphLocationCommandAction, this.CanClearGraphLocation);
            this.ViewGraph = new DelegateCommand(this.ViewGraphCommandAction, this.CanViewGraph);
            this.AddPhoto = new DelegateCommand(this.AddPhotoCommandAction, this.CanAddPhoto);
            this.DeleteSelectedPhoto = new DelegateCommand(this.DeleteSelectedPhotoCommandAction, this.CanDeletePhoto);
            this.AddPhotoLocation = new DelegateCommand(this.AddPhotoLocationCommandAction, this.CanAddPhotoLocation);
            this.ClearPhotoLocation = new DelegateCommand(this.ClearPhotoLocationCommandAction, this.CanClearPhotoLocation);
            this.ModifyMeasureCEM = new DelegateCommand(this.ModifyMeasureCEMCommandAction, this.CanModifyMeasureCEM);
            this.ModifyMeasureCEMLookingPreferences = new DelegateCommand(this.ModifyMeasureCEMLookingPreferencesCommandAction, this.CanModifyMeasureCEMLookingPreferences);
            this.CalculateRMSThreeHighs = new DelegateCommand(this.CalculateRMSThreeHighsCommandAction, this.CanCalculateRMSThreeHighs);
            this.MoveUpMeasureDescriptor = new DelegateCommand(this.MoveUpMeasureDescriptorCommandAction, this.CanMoveUpMeasureDescriptor);
            this.MoveDownMeasureDescriptor = new DelegateCommand(this.MoveDownMeasureDescriptorCommandAction, this.CanMoveDownMeasureDescriptor);
            this.MoveUpGraph = new DelegateCommand(this.MoveUpGraphCommandAction, this.CanMoveUpGraph);
            this.MoveDownGraph = new DelegateCommand(this.MoveDownGraphCommandAction, this.CanMoveDownGraph);
            this.MoveUpPhoto = new DelegateCommand(this.MoveUpPhotoCommandAction, this.CanMoveUpPhoto);
            this.MoveDownPhoto = new DelegateCommand(this.MoveDownPhotoCommandAction, this.CanMoveDownPhoto);
            this.AddHSpectrum = new DelegateCommand(this.AddHSpectrumCommandAction, this.CanAddHSpectrum);
            this.AddESpectrum = new DelegateCommand(this.AddESpectrumCommandAction, this.CanAddESpectrum);
            this.DeleteHSpectrum = new DelegateCommand(this.DeleteHSpectrumCommandAction, this.CanDeleteHSpectrum);
            this.DeleteESpectrum = new DelegateCommand(this.DeleteESpectrumCommandAction, this.CanDeleteESpectrum);
            this.LookForFirstNotEmptyValue = new DelegateCommand(this.LookForFirstNotEmptyValueCommandAction, this.CanLookForFirstNotEmptyValue);
            this.UpdateDescriptionToModify = new DelegateCommand(this.UpdateDescriptionToModifyCommandAction, this.CanUpdateDescriptionToModify);
            this._dialCoord = new DialogCoordinator();

            // Preselects the first descriptor and the first measure in it that already holds data,
            // if there is one.
            this.LookForFirstDescription();

            // Repeats the average check for the method chosen above. The MethodSelected setter has
            // already computed the same value.
            if (this.IsMethodSelected == true)
            {
                this.IsAverageMeasurePresent = this.MethodSelected.MeasuresList.Any(m => m.IsResultOfAverageMeasure);
            }

            // Listens for Messenger notifications with this instance as the recipient. Only
            // "FileNotFound" is acted on.
            Messenger.Default.Register<NotificationMessage>(this, this.NotificationMessageReceived);
            this.InsertPreference();
        }

        private bool CanAddMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Creates a descriptor from MeasureDescription, the optional Distance and the selected
        /// unit. A blank description is refused, and so is any descriptor that already has the same
        /// description, distance and unit. A new descriptor always gets the same five methods in
        /// the same order. It is then appended to MDList, its name is saved as a suggestion for the
        /// module, and it becomes the selection, which clears the method and the measure.
        /// </summary>
        private void AddMeasureDescriptorCommandAction()
        {
            if (string.IsNullOrWhiteSpace(this.MeasureDescription) == false)
            {
                if (string.IsNullOrEmpty(this.Distance) == true)
                {
                    // -1 marks "no distance". Graph labels elsewhere test Distance >= 0 to decide
                    // whether the distance and unit are appended.
                    double noDistance = -1;
                    // The duplicate check compares the stored number, so an empty field only
                    // clashes with an existing descriptor that also has no distance, the same
                    // description and the same unit.
                    if (this.MDList.Any(p => p.Description == this.MeasureDescription && p.Distance == noDistance && p.UnitDistance == this.UnitDistanceSelected) == false)
                    {
                        MeasureDescriptorCEM measureDescriptor = new MeasureDescriptorCEM
                        {
                            Description = this.MeasureDescription,
                            Distance = noDistance,
                            UnitDistance = this.UnitDistanceSelected
                        };
                        // The method names are matched elsewhere as literal strings: "24 ore" in
                        // CheckCompatibilityWithinMeasures, "Alta frequenza" for copying electric
                        // values, "Campo statico" for the double-click preference and "Picco
                        // ponderato" for multiple files. They must stay identical.
                        MethodCEM peakMethod = new MethodCEM("Picco ponderato");
                        MethodCEM waveformMethod = new MethodCEM("Analisi in frequenza o Wideband");
                        MethodCEM statMethod = new MethodCEM("Campo statico");
                        MethodCEM highMethod = new MethodCEM("Alta frequenza");
                        MethodCEM fullDayMethod = new MethodCEM("24 ore");

                        measureDescriptor.MethodsList.Add(peakMethod);
                        measureDescriptor.MethodsList.Add(waveformMethod);
                        measureDescriptor.MethodsList.Add(statMethod);
                        measureDescriptor.MethodsList.Add(highMethod);
                        measureDescriptor.MethodsList.Add(fullDayMethod);

                        this.MDList.Add(measureDescriptor);

                        // Saves the name so it is suggested next time. DescriptionHelper in this
                        // instance is not updated here.
                        this._jDH.UpdateTaskPlaceDescription(new TaskPlaceDescriptionDBModel { Module = _module, Name = MeasureDescription });

                        // Selecting the new descriptor also copies its description back into
                        // MeasureDescription and clears the method and the measure.
                        this.MDSelected = measureDescriptor;
                    }
                    else
                    {
                        // The dialog is started without awaiting, so the command returns while the
                        // message is still open.
                        this._dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione di questo tipo!");
                    }
                }
                else
                {
                    try
                    {
                        // Spaces are removed and dots turned into commas before Double.Parse,
                        // which uses the current culture. For example "1 .5" becomes "1,5". The
                        // cleaned text is written back to Distance.
                        if (this.Distance.Contains(" "))
                        {
                            this.Distance = this.Distance.Replace(" ", "");
                        }

                        if (this.Distance.Contains("."))
                        {
                            this.Distance = this.Distance.Replace(".", ",");
                        }

                        double tmpDist = Double.Parse(this.Distance);

                        // Zero is accepted and only values below zero are refused. This also stops
                        // the -1 "no distance" value from being typed in.
                        if (tmpDist < 0)
                        {
                            this._dialCoord.ShowMessageAsync(this, "Errore", "Non sono ammessi valori negativi!");
                        }
                        else
                        {
                            // Same duplicate rule as above, using the parsed number. For example 2
                            // and "2,0" count as the same distance.
                            if (this.MDList.Any(p => p.Description == this.MeasureDescription && p.Distance == tmpDist && p.UnitDistance == this.UnitDistanceSelected) == false)
                            {
                                MeasureDescriptorCEM measureDescriptor = new MeasureDescriptorCEM()
                                {
                                    Description = this.MeasureDescription,
                                    Distance = tmpDist,
                                    UnitDistance = this.UnitDistanceSelected
                                };
                                MethodCEM peakMethod = new MethodCEM("Picco ponderato");
                                MethodCEM waveformMethod = new MethodCEM("Analisi in frequenza o Wideband");
                                MethodCEM statMethod = new MethodCEM("Campo statico");
                                MethodCEM highMethod = new MethodCEM("Alta frequenza");
                                MethodCEM fullDayMethod = new MethodCEM("24 ore");

                                measureDescriptor.MethodsList.Add(peakMethod);
                                measureDescriptor.MethodsList.Add(waveformMethod);
                                measureDescriptor.MethodsList.Add(statMethod);
                                measureDescriptor.MethodsList.Add(highMethod);
                                measureDescriptor.MethodsList.Add(fullDayMethod);

                                // The distance field is emptied only after a successful add. After
                                // a refused negative value or a duplicate it keeps the cleaned
                                // text.
                                this.Distance = "";

                                this.MDList.Add(measureDescriptor);

                                this._jDH.UpdateTaskPlaceDescription(new TaskPlaceDescriptionDBModel { Module = _module, Name = MeasureDescription });

                                this.MDSelected = measureDescriptor;
                            }
                            else
                            {
                                this._dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione con distanza di questo tipo!");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Any parse failure ends here, including text that is not a number. The
                        // field is cleared and an error is shown.
                        this.Distance = "";
                        this._dialCoord.ShowMessageAsync(this, "Errore", "Valore di distanza non valido!");
                    }
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Il campo descrizione deve essere compilato!");
            }
        }
        private bool CanDeleteMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Removes the selected descriptor and sends "RefreshList" with the removed descriptor. It
        /// then clears the measure, method and descriptor selections, from the innermost outward.
        /// </summary>
        private void DeleteSelectedMeasureDescriptorCommandAction()
        {
            if (this.IsMeasureDescriptorSelected == true)
            {
                this.MDList.Remove(this.MDSelected);

                // MDSelected still refers to the removed descriptor at this point, because
                // selection is cleared only afterwards.
                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);

                this.DeselectMeasureCommandAction();
                this.DeselectMethodCommandAction();
                this.DeselectMeasureDescriptorCommandAction();
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la descrizione che si vuole eliminare!");
            }
        }

        private bool CanUpdateDistance()
        {
            return true;
        }
        /// <summary>
        /// Changes the distance and unit of the selected descriptor, using the same parsing and
        /// duplicate rules as adding. Every outcome, including refusals and parse errors, ends by
        /// sending "RefreshList" and clearing all selections, so the descriptor has to be selected
        /// again.
        /// </summary>
        private void UpdateDistanceCommandAction()
        {
            if (this.IsMeasureDescriptorSelected == true)
            {
                if (string.IsNullOrEmpty(this.Distance) == true)
                {
                    // Empty text stores the -1 "no distance" value together with the chosen unit.
                    double noDistance = -1;
                    if (this.MDList.Any(p => p.Description == this.MeasureDescription && p.Distance == noDistance && p.UnitDistance == this.UnitDistanceSelected) == false)
                    {
                        this.MDSelected.Distance = noDistance;
                        this.MDSelected.UnitDistance = this.UnitDistanceSelected;
                    }
                    else
                    {
                        this._dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione di questo tipo!");
                    }
                }
                else
                {
                    try
                    {
                        if (this.Distance.Contains(" "))
                        {
                            this.Distance = this.Distance.Replace(" ", "");
                        }

                        if (this.Distance.Contains("."))
                        {
                            this.Distance = this.Distance.Replace(".", ",");
                        }

                        double tmpDist = Double.Parse(this.Distance);

                        if (tmpDist < 0)
                        {
                            this._dialCoord.ShowMessageAsync(this, "Errore", "Non sono ammessi valori negativi!");
                        }
                        else
                        {
                            // The duplicate check runs over the whole list, including the selected
                            // descriptor with its current values.
                            if (this.MDList.Any(p => p.Description == this.MeasureDescription && p.Distance == tmpDist && p.UnitDistance == this.UnitDistanceSelected) == false)
                            {
                                this.MDSelected.Distance = tmpDist;
                                this.MDSelected.UnitDistance = this.UnitDistanceSelected;
                                this.Distance = "";

                                // Graph Parent labels contain the description and the distance, so
                                // every measure graph and every descriptor graph is relabelled.
                                // For example description "A" with distance 2 gives "A - 2 "
                                // followed by the unit enum name; a negative distance gives just
                                // "A".
                                foreach (MethodCEM method in this.MDSelected.MethodsList)
                                {
                                    foreach (MeasureCEM measure in method.MeasuresList)
                                    {
                                        if (this.MDSelected.Distance >= 0)
                                        {
                                            measure.Graph.Parent = this.MDSelected.Description + " - " + this.MDSelected.Distance + " " + this.MDSelected.UnitDistance;
                                        }
                                        else
                                        {
                                            measure.Graph.Parent = this.MDSelected.Description;
                                        }
                                    }
                                }

                                foreach (Graph graph in this.MDSelected.GraphsList)
                                {
                                    if (this.MDSelected.Distance >= 0)
                                    {
                                        graph.Parent = this.MDSelected.Description + " - " + this.MDSelected.Distance + " " + this.MDSelected.UnitDistance;
                                    }
                                    else
                                    {
                                        graph.Parent = this.MDSelected.Description;
                                    }
                                }
                                // On this path two "RefreshList" messages are sent: this one and
                                // the one after the branches.
                                NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.MDSelected, "RefreshList");
                                Messenger.Default.Send(notificationMessageUpdateTreeView);
                            }
                            else
                            {
                                this._dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione con distanza di questo tipo!");
                            }
                        }
                    }
                    catch (Exception)
                    {
                        this.Distance = "";
                        this._dialCoord.ShowMessageAsync(this, "Errore", "Valore di distanza non valido!");
                    }
                }

                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);

                // Clearing selection after every update forces a fresh selection, which reloads
                // MeasureDescription from the edited descriptor.
                this.DeselectMeasureCommandAction();
                this.DeselectMethodCommandAction();
                this.DeselectMeasureDescriptorCommandAction();
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la descrizione di cui si vuole aggiornare la distanza!");
            }
        }
        private bool CanAddMeasure(object fileName = null)
        {
            return true;
        }
        /// <summary>
        /// Loads a measurement file into MSelected. A "24 ore" measure may not be mixed with other
        /// measures, and both a descriptor and a measure must be selected. The measure is saved,
        /// emptied if it held data, and read by FileHandlerCEM. Graph placement follows the
        /// automatic-graph preference or asks the user. When fileName is given, every await is in a
        /// branch taken only when fileName is null, so the call finishes synchronously and messages
        /// go to _outputMessages.
        /// </summary>
        private async void AddMeasureCommandAction(object fileName = null)
        {
            if (this.CheckCompatibilityWithinMeasures() == true)
            {
                // These remember a graph image the measure had before, so the user can keep it
                // after declining a new automatic graph.
                bool isGraphAlreadyAdded = false;
                string tempGraphPath = "";

                if (this.IsMeasureDescriptorSelected == true && this.IsMeasureSelected == true)
                {
                    // Saved state of the measure before any change. Graph is rebuilt as a separate
                    // object so later edits to MSelected.Graph do not reach it; the other
                    // properties are assigned as they are.
                    Graph tmpGraph = new Graph()
                    {
                        GraphType = MSelected.Graph.GraphType,
                        IsMain = MSelected.Graph.IsMain,
                        Location = MSelected.Graph.Location,
                        LocationShort = MSelected.Graph.LocationShort,
                        Parent = MSelected.Graph.Parent,
                        Status = MSelected.Graph.Status,
                    };
                    MeasureCEM oldm = new MeasureCEM()
                    {
                        FileLoc = MSelected.FileLoc,
                        Graph = tmpGraph,
                        Hz = MSelected.Hz,
                        HzStr = MSelected.HzStr,
                        IsMeasureFound = MSelected.IsMeasureFound,
                        IsPossibleGraph = MSelected.IsPossibleGraph,
                        IsUsed = MSelected.IsUsed,
                        IsUsefull = MSelected.IsUsefull,
                        IsWantedAutoGraph = MSelected.IsWantedAutoGraph,
                        LawLimits = MSelected.LawLimits,
                        LawLimitsUM = MSelected.LawLimitsUM,
                        LawLimitsValues = MSelected.LawLimitsValues,
                        Limit = MSelected.Limit,
                        OutCome = MSelected.OutCome,
                        OutComes = MSelected.OutComes,
                        ParentMethod = MSelected.ParentMethod,
                        SecondValue = MSelected.SecondValue,
                        SecondYsForGraph = MSelected.SecondYsForGraph,
                        Type = MSelected.Type,
                        TypeSecondValue = MSelected.TypeSecondValue,
                        TypeValue = MSelected.TypeValue,
                        UnitFreq = MSelected.UnitFreq,
                        UnitValue = MSelected.UnitValue,
                        Value = MSelected.Value,
                        ValueStr = MSelected.ValueStr,
                        XsForGraph = MSelected.XsForGraph,
                        YsForGraph = MSelected.YsForGraph
                    };

                    // Only a previous graph whose Status is true counts as already added.
                    if (MSelected.Graph.Status == true)
                    {
                        isGraphAlreadyAdded = true;
                        tempGraphPath = MSelected.Graph.Location;
                    }

                    // Set once an error has been reported, so a second failure during recovery is
                    // not reported again and the high-frequency copy below is skipped.
                    bool exceptionOccurred = false;

                    string fN = string.Empty;

                    // A null fileName opens the picker for .txt, .r53 and .xlsx files. Cancelling
                    // leaves FileName empty, which skips loading and the high-frequency copy.
                    if (fileName == null)
                    {
                        var mesDiag = new OpenFileDialog
                        {
                            Filter = "Data files (*.txt, *.r53, *.xlsx) | *.txt; *.r53; *.xlsx"
                        };
                        bool? result = mesDiag.ShowDialog();
                        fN = mesDiag.FileName;
                    }
                    else
                    {
                        fN = fileName.ToString();
                    }

                    string fileLocation = fN;
                    if (fN != "")
                    {
                        // A measure that already holds data is emptied first, so nothing from the
                        // old file remains after the new file is read. UpdateGraphsAfterDeleting
                        // then lets the descriptor update its graphs for the emptied measure.
                        if (this.MSelected.IsUsed == true)
                        {
                            this.MSelected.FileLoc = "";
                            this.MSelected.IsMeasureFound = false;
                            this.MSelected.IsUsed = false;
                            this.MSelected.Hz = 0;
                            this.MSelected.Value = 0;
                            this.MSelected.HzStr = "---";
                            this.MSelected.ValueStr = "---";
                            this.MSelected.IsPossibleGraph = false;
                            this.MSelected.IsWantedAutoGraph = false;
                            this.MSelected.IsResultOfRMSThreeHighgCalculation = false;
                            this.MSelected.Graph.Location = "";
                            this.MSelected.XsForGraph = null;
                            this.MSelected.YsForGraph = null;
                            this.MSelected.LawLimits.Clear();
                            this.MSelected.LawLimitsValues.Clear();
                            this.MSelected.LawLimitsUM.Clear();
                            this.MSelected.OutComes.Clear();
                            this.MDSelected.UpdateGraphsAfterDeleting();

                            // In batch loading the refresh is left to AddMultipleMeasures, which
                            // sends a single one at the end.
                            if (fileName == null)
                            {
                                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                                Messenger.Default.Send(notificationMessage);
                            }
                        }

                        try
                        {
                            // FileLoc must be set before FileHandlerCEM is built, because the
                            // handler is given the measure itself. Afterwards the code reads
                            // IsPossibleGraph from the measure and OutputMessageFromParser from
                            // the handler.
                            this.MSelected.FileLoc = fileLocation;
                            FileHandlerCEM fileHandler = new FileHandlerCEM(this.MSelected);
                            if (this.MSelected.IsPossibleGraph)
                            {
                                // Automatic placement is used when the preference is on or during
                                // batch loading, so dropped files never open a save dialog.
                                if (this._autoGraph == true || fileName != null)
                                {
                                    // Example: "C:\dati\p1.a.txt" gives directory "C:\dati" and
                                    // name "p1.a". The dots are removed to give "p1a", then
                                    // "C:\dati\p1a.png", which CheckIfFileNameExist turns into
                                    // "p1a_1.png", "p1a_2.png" and so on while a file with that
                                    // name exists.
                                    string fullPath = string.Copy(this.MSelected.FileLoc);
                                    string directory = Path.GetDirectoryName(fullPath);
                                    fullPath = Path.GetFileNameWithoutExtension(fullPath);
                                    fullPath = fullPath.Replace(".", string.Empty);
                                    fullPath = directory + "\\" + fullPath + ".png";
                                    fullPath = CheckIfFileNameExist(fullPath, 0);

                                    // Whether or not a location was chosen,
                                    // UpdateGraphsAfterAdding is called so the descriptor can
                                    // rebuild its graphs from the measure. A chosen location is
                                    // stored with Status set to false.
                                    if (fullPath != "")
                                    {
                                        this.MSelected.IsWantedAutoGraph = true;
                                        this.MSelected.Graph.Location = fullPath;
                                        this.MSelected.Graph.Status = false;
                                        this.MDSelected.UpdateGraphsAfterAdding();
                                    }
                                    else
                                    {
                                        this.MSelected.IsWantedAutoGraph = false;
                                        this.MSelected.Graph.Location = "";
                                        this.MDSelected.UpdateGraphsAfterAdding();
                                    }
                                }
                                else
                                {
                                    // Focus starts on "Annulla", so pressing Enter declines the
                                    // automatic graph.
                                    MetroDialogSettings mySettings = new MetroDialogSettings
                                    {
                                        AffirmativeButtonText = "OK",
                                        NegativeButtonText = "Annulla",
                                        DefaultButtonFocus = MessageDialogResult.Negative
                                    };

                                    if (await this._dialCoord.ShowMessageAsync(this,
                                                                               "Avviso",
                                                                               "Dal file inserito risulta possibile generare un grafico in automatico. " +
                                                                                   "Se si intende procedere con l'inserimento, premere ok e indicare dove si desira salvare il grafico.",
                                                                                MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                                    {
                                        // The user chooses the image path here. Cancelling gives
                                        // an empty name, which leaves the measure without a graph
                                        // location.
                                        SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Image files (*.png) | *.png" };
                                        bool? result = saveFileDialog.ShowDialog();
                                        string fullPath = saveFileDialog.FileName;

                                        if (fullPath != "")
                                        {
                                            this.MSelected.IsWantedAutoGraph = true;
                                            this.MSelected.Graph.Location = fullPath;
                                            this.MSelected.Graph.Status = false;
                                            this.MDSelected.UpdateGraphsAfterAdding();
                                        }
                                        else
                                        {
                                            this.MSelected.IsWantedAutoGraph = false;
                                            this.MSelected.Graph.Location = "";
                                            this.MDSelected.UpdateGraphsAfterAdding();
                                        }
                                    }
                                    else
                                    {
                                        // When the user declines a new graph and one existed
                                        // before, they are asked whether to keep its path.
                                        // Refusing also clears the plot data arrays of the
                                        // measure.
                                        if (isGraphAlreadyAdded == true && tempGraphPath != "")
                                        {
                                            if (await this._dialCoord.ShowMessageAsync(this,
                                                                                    "Avviso",
                                                                                    "Si desidera mantenere il grafico già inserito in precedenza?",
                                                                                    MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                                            {
                                                this.MSelected.IsWantedAutoGraph = false;
                                                this.MSelected.Graph.Location = tempGraphPath;
                                                this.MDSelected.UpdateGraphsAfterAdding();
                                            }
                                            else
                                            {
                                                this.MSelected.IsWantedAutoGraph = false;
                                                this.MSelected.Graph.Location = "";
                                                this.MSelected.XsForGraph = null;
                                                this.MSelected.YsForGraph = null;
                                                this.MSelected.SecondYsForGraph = null;
                                                this.MDSelected.UpdateGraphsAfterAdding();
                                            }
                                        }
                                        else
                                        {
                                            this.MSelected.IsWantedAutoGraph = false;
                                            this.MSelected.Graph.Location = "";
                                            this.MDSelected.UpdateGraphsAfterAdding();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                this.MSelected.IsWantedAutoGraph = false;
                                this.MSelected.Graph.Location = "";
                                this.MDSelected.UpdateGraphsAfterAdding();
                            }

                            // A non-empty parser message is shown as a warning in interactive use
                            // and collected in batch use. The load itself still counts as
                            // successful.
                            if (fileHandler.OutputMessageFromParser != "")
                            {
                                if (fileName == null)
                                {
                                    await this._dialCoord.ShowMessageAsync(this, "Attenzione", fileHandler.OutputMessageFromParser);
                                }
                                else
                                {
                                    this._outputMessages.Add(fileHandler.OutputMessageFromParser);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // How a failure is handled depends on the saved measure. If it held
                            // data, every saved property is put back and CalculatorCEM is run on
                            // the restored measure. If it did not, the measure is cleared through
                            // DeleteSelectedMeasureCommandAction.
                            if (oldm.IsUsed == true)
                            {
                                this.MSelected.FileLoc = oldm.FileLoc;
                                this.MSelected.Graph = oldm.Graph;
                                this.MSelected.Hz = oldm.Hz;
                                this.MSelected.HzStr = oldm.HzStr;
                                this.MSelected.IsMeasureFound = oldm.IsMeasureFound;
                                this.MSelected.IsPossibleGraph = oldm.IsPossibleGraph;
                                this.MSelected.IsUsed = oldm.IsUsed;
                                this.MSelected.IsUsefull = oldm.IsUsefull;
                                this.MSelected.IsWantedAutoGraph = oldm.IsWantedAutoGraph;
                                this.MSelected.IsResultOfRMSThreeHighgCalculation = oldm.IsResultOfRMSThreeHighgCalculation;
                                this.MSelected.LawLimits = oldm.LawLimits;
                                this.MSelected.LawLimitsUM = oldm.LawLimitsUM;
                                this.MSelected.LawLimitsValues = oldm.LawLimitsValues;
                                this.MSelected.Limit = oldm.Limit;
                                this.MSelected.OutCome = oldm.OutCome;
                                this.MSelected.OutComes = oldm.OutComes;
                                this.MSelected.ParentMethod = oldm.ParentMethod;
                                this.MSelected.SecondValue = oldm.SecondValue;
                                this.MSelected.SecondYsForGraph = oldm.SecondYsForGraph;
                                this.MSelected.Type = oldm.Type;
                                this.MSelected.TypeSecondValue = oldm.TypeSecondValue;
                                this.MSelected.TypeValue = oldm.TypeValue;
                                this.MSelected.UnitFreq = oldm.UnitFreq;
                                this.MSelected.UnitValue = oldm.UnitValue;
                                this.MSelected.Value = oldm.Value;
                                this.MSelected.ValueStr = oldm.ValueStr;
                                this.MSelected.XsForGraph = oldm.XsForGraph;
                                this.MSelected.YsForGraph = oldm.YsForGraph;

                                try
                                {
                                    // Only the constructor of CalculatorCEM is used, for its
                                    // effect on the measure. An error here is reported only if
                                    // none was reported before, and then exceptionOccurred stops
                                    // the outer error from being shown as well.
                                    new CalculatorCEM(this.MSelected);
                                }
                                catch (Exception e1)
                                {
                                    if (exceptionOccurred == false)
                                    {
                                        if (fileName == null)
                                        {
                                            await this._dialCoord.ShowMessageAsync(this, "Errore", e1.Message);
                                        }
                                        else
                                        {
                                            this._outputMessages.Add(e1.Message);
                                        }
                                    }
                                    exceptionOccurred = true;
                                }
                                this.MDSelected.UpdateGraphsAfterAdding();
                            }
                            else
                            {
                                // fileName is passed on so that a failed batch load does not send
                                // its own "RefreshList".
                                DeleteSelectedMeasureCommandAction(fileName);
                            }

                            if (exceptionOccurred == false)
                            {
                                if (fileName == null)
                                {
                                    await this._dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                                }
                                else
                                {
                                    this._outputMessages.Add(e.Message);
                                }
                            }
                            // exceptionOccurred also stops the high-frequency copy below after a
                            // failed load.
                            exceptionOccurred = true;
                            this.MDSelected.UpdateGraphsAfterAdding();
                        }
                    }

                    // After a successful load of an electric "Alta frequenza" measure, the same
                    // reading is copied to every other useful electric measure of the selected
                    // method, and each is recalculated. For example, a method with three useful
                    // electric limits gets one file applied to all three. The user is told about
                    // this only outside batch loading.
                    if (this.MSelected.ParentMethod == "Alta frequenza" && this.MSelected.Type == "Elettrico" && fN != "" && exceptionOccurred == false)
                    {
                        foreach (MeasureCEM m in this.MethodSelected.MeasuresList)
                        {
                            // Measures of type "Magnetico", measures not marked useful, and the
                            // loaded measure itself are skipped.
                            if (m.IsUsefull && m.Type == "Elettrico" && m != this.MSelected)
                            {
                                m.IsResultOfRMSThreeHighgCalculation = this.MSelected.IsResultOfRMSThreeHighgCalculation;
                                m.FileLoc = this.MSelected.FileLoc;
                                m.Hz = this.MSelected.Hz;
                                m.HzStr = this.MSelected.HzStr;
                                m.IsMeasureFound = this.MSelected.IsMeasureFound;
                                m.IsUsed = this.MSelected.IsUsed;
                                m.UnitFreq = this.MSelected.UnitFreq;
                                m.UnitValue = this.MSelected.UnitValue;
                                m.Value = this.MSelected.Value;
                                m.ValueStr = this.MSelected.ValueStr;
                                // Only the image path is shared; each measure keeps its own Graph
                                // object.
                                m.Graph.Location = this.MSelected.Graph.Location;

                                new CalculatorCEM(m);
                            }
                        }
                        this.MDSelected.UpdateGraphsAfterAdding();

                        if (fileName == null)
                        {
                            await this._dialCoord.ShowMessageAsync(this, "Avviso", "Il valore è stato esteso a tutti i limiti di legge per il campo elettrico. Rimane possibile eliminarli singolarmente.");
                        }
                    }
                }
                else
                {
                    // Without a descriptor and a measure selected, a batch load does nothing and
                    // shows no message.
                    if (fileName == null)
                    {
                        await this._dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima un limite di campo magnetico o elettrico!");
                    }
                }
            }
            else
            {
                if (fileName == null)
                {
                    await this._dialCoord.ShowMessageAsync(this, "Attenzione", "Non è possibile inserire nello stesso punto di misura una misura di 24 ore insieme ad altre di altro tipo. Creare punti di misura diversi.");
                }
            }
        }
        private bool CanDeleteMeasure(object fileName = null)
        {
            return true;
        }
        /// <summary>
        /// Returns the selected measure to its empty state: no file, zero values, "---" display
        /// text, no graph data and empty limit lists.
        /// </summary>
        private void DeleteSelectedMeasureCommandAction(object fileName = null)
        {
            if (this.IsMeasureDescriptorSelected == true && this.IsMeasureSelected == true)
            {
                this.MSelected.FileLoc = "";
                this.MSelected.IsMeasureFound = false;
                this.MSelected.IsUsed = false;
                this.MSelected.Hz = 0;
                this.MSelected.Value = 0;
                this.MSelected.TypeValue = "";
                this.MSelected.SecondValue = 0;
                this.MSelected.TypeSecondValue = "";
                this.MSelected.HzStr = "---";
                this.MSelected.ValueStr = "---";
                this.MSelected.IsPossibleGraph = false;
                this.MSelected.IsWantedAutoGraph = false;
                this.MSelected.Graph.Location = "";
                this.MSelected.XsForGraph = null;
                this.MSelected.YsForGraph = null;
                this.MSelected.SecondYsForGraph = null;
                this.MSelected.LawLimits.Clear();
                this.MSelected.LawLimitsValues.Clear();
                this.MSelected.LawLimitsUM.Clear();
                this.MSelected.OutComes.Clear();
                // An empty measure counts as having a passing outcome.
                this.MSelected.OutCome = true;

                // Averaging data is dropped as well, so IsAverageMeasurePresent is recalculated
                // for the whole method straight after.
                this.MSelected.AverageMeasures = new ObservableCollection<MeasureCEM>();
                this.MSelected.IsResultOfAverageMeasure = false;

                this.IsAverageMeasurePresent = this.MethodSelected.MeasuresList.Any(m => m.IsResultOfAverageMeasure);

                // The descriptor rebuilds its graphs, and the graph selection is cleared.
                this.MDSelected.UpdateGraphsAfterDeleting();

                this.GraphSelected = null;
                this.IsGraphSelected = false;

                // fileName only decides whether "RefreshList" is sent. AddMeasureCommandAction
                // passes its own argument, so a failed batch load does not send one.
                if (fileName == null)
                {
                    NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessage);
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la misura che si vuole eliminare!");
            }
        }

        private bool CanAddPhoto()
        {
            return true;
        }
        /// <summary>
        /// Adds an empty Photo to the selected descriptor; its image is chosen later with
        /// AddPhotoLocation. Without a descriptor selected nothing happens and no message is shown.
        /// </summary>
        private void AddPhotoCommandAction()
        {
            if (this.IsMeasureDescriptorSelected == true)
            {
                Photo photo = new Photo();
                this.MDSelected.PhotosList.Add(photo);
            }
        }
        private bool CanDeletePhoto()
        {
            return true;
        }
        /// <summary>
        /// Removes the selected photo from the selected descriptor and clears the photo selection
        /// before notifying listeners.
        /// </summary>
        private void DeleteSelectedPhotoCommandAction()
        {
            if (this.IsPhotoSelected == true)
            {
                this.MDSelected.PhotosList.Remove(this.PhotoSelected);
                this.PhotoSelected = null;
                this.IsPhotoSelected = false;

                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la foto che si vuole eliminare!");
            }
        }

        private bool CanDeselectMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Clears the descriptor selection, whose setter also clears the method and the measure,
        /// and resets every flag below it. The GraphSelected and PhotoSelected references are left
        /// as they are.
        /// </summary>
        private void DeselectMeasureDescriptorCommandAction()
        {
            if (this.IsMeasureDescriptorSelected == true)
            {
                this.MDSelected = null;

                this.IsMeasureDescriptorSelected = false;
                this.IsMethodSelected = false;
                this.IsAverageMeasurePresent = false;
                this.IsMeasureSelected = false;
                this.IsGraphSelected = false;
                this.IsPhotoSelected = false;

                OnPropertyChanged("MDSelected");
                OnPropertyChanged("IsMeasureDescriptorSelected");
                OnPropertyChanged("IsMethodSelected");
                OnPropertyChanged("IsMeasureSelected");
                OnPropertyChanged("IsGraphSelected");
                OnPropertyChanged("IsPhotoSelected");
            }
        }
        private bool CanDeselectMethod()
        {
            return true;
        }
        /// <summary>
        /// Each Deselect command does nothing when its flag is already false, so calling one again
        /// is harmless.
        /// </summary>
        private void DeselectMethodCommandAction()
        {
            if (this.IsMethodSelected == true)
            {
                this.MethodSelected = null;

                this.IsMethodSelected = false;
                this.IsMeasureSelected = false;

                OnPropertyChanged("MethodSelected");
                OnPropertyChanged("IsMethodSelected");
                OnPropertyChanged("IsMeasureSelected");
            }
        }
        private bool CanDeselectMeasure()
        {
            return true;
        }
        /// <summary>
        /// Used after deleting or updating a descriptor, before the method and the descriptor are
        /// cleared.
        /// </summary>
        private void DeselectMeasureCommandAction()
        {
            if (this.IsMeasureSelected == true)
            {
                this.MSelected = null;

                this.IsMeasureSelected = false;

                OnPropertyChanged("MSelected");
                OnPropertyChanged("IsMeasureSelected");
            }
        }


        private bool CanDeselectGraph()
        {
            return true;
        }
        private void DeselectGraphCommandAction()
        {
            if (this.IsGraphSelected == true)
            {
                this.GraphSelected = null;
                this.IsGraphSelected = false;
                OnPropertyChanged("GraphSelected");
                OnPropertyChanged("IsGraphSelected");
            }
        }

        private bool CanDeselectPhoto()
        {
            return true;
        }
        private void DeselectPhotoCommandAction()
        {
            if (this.IsPhotoSelected == true)
            {
                this.PhotoSelected = null;
                this.IsPhotoSelected = false;
                OnPropertyChanged("PhotoSelected");
                OnPropertyChanged("IsPhotoSelected");
            }
        }

        private bool CanAddGraphLocation()
        {
            return true;
        }
        /// <summary>
        /// Lets the user pick an image file for the selected graph. If any graph in the point
        /// already uses the same path, a warning is shown once, and the path is assigned anyway.
        /// </summary>
        private async void AddGraphLocationCommandAction()
        {
            if (this.IsGraphSelected == true)
            {
                bool sayOnce = true;

                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "Image files (*.jpg, *.jpeg, *.png, *.bmp) | *.jpg; *.jpeg; *.png; *.bmp" };
                bool? result = openFileDialog.ShowDialog();
                string fullPath = openFileDialog.FileName;

                if (openFileDialog.FileName != "")
                {
                    // Every graph of every descriptor in the point is checked, including the
                    // selected graph. sayOnce limits the warning to a single dialog.
                    foreach (MeasureDescriptorCEM md in this._measurePoint.DescList)
                    {
                        foreach (Models.Graph graph in md.GraphsList)
                        {
                            if (graph.Location == fullPath & sayOnce == true)
                            {
                                sayOnce = false;
                                await this._dialCoord.ShowMessageAsync(this,
                                                                       "Avviso",
                                         "Il grafico che si sta inserendo è già in uso relativamente ad un'altra misura!");
                            }
                        }
                    }

                    // An existing location is cleared first and UpdateMeasuresAfterClearingGraph
                    // is called, so measures tied to the old image are updated before the new path
                    // is stored.
                    if (this.GraphSelected.Location != "")
                    {
                        this.GraphSelected.Location = "";
                        this.MDSelected.UpdateMeasuresAfterClearingGraph();
                    }

                    this.GraphSelected.Location = fullPath;
                }
            }
        }
        private bool CanSetOrViewGraph()
        {
            return true;
        }
        /// <summary>
        /// A graph with Status true is opened by sending "ShowGraphView". Otherwise the user picks
        /// an image exactly as in AddGraphLocation.
        /// </summary>
        private async void SetOrViewGraphCommandAction()
        {
            if (this.IsGraphSelected == true)
            {
                if (this.GraphSelected.Status == true)
                {
                    NotificationMessage notificationMessage = new NotificationMessage(this.GraphSelected, "ShowGraphView");
                    // Messenger.Default.Send calls recipients synchronously, so an exception
                    // thrown while opening the view reaches this catch and is shown.
                    try
                    {
                        Messenger.Default.Send(notificationMessage);
                    }
                    catch (Exception e)
                    {
                        await this._dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                    }
                }
                else
                {
                    bool sayOnce = true;

                    OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "Image files (*.jpg, *.jpeg, *.png, *.bmp) | *.jpg; *.jpeg; *.png; *.bmp" };
                    bool? result = openFileDialog.ShowDialog();
                    string fullPath = openFileDialog.FileName;

                    if (openFileDialog.FileName != "")
                    {
                        foreach (MeasureDescriptorCEM md in this._measurePoint.DescList)
                        {
                            foreach (Models.Graph graph in md.GraphsList)
                            {
                                if (graph.Location == fullPath & sayOnce == true)
                                {
                                    sayOnce = false;
                                    await this._dialCoord.ShowMessageAsync(this,
                                                                           "Avviso",
                                             "Il grafico che si sta inserendo è già in uso relativamente ad un'altra misura!");
                                }
                            }
                        }

                        if (this.GraphSelected.Location != "")
                        {
                            this.GraphSelected.Location = "";
                            this.MDSelected.UpdateMeasuresAfterClearingGraph();
                        }

                        this.GraphSelected.Location = fullPath;
                    }
                }
            }
        }
        private bool CanClearGraphLocation()
        {
            return true;
        }
        /// <summary>
        /// Clearing the path also lets the descriptor update measures that refer to this graph.
        /// </summary>
        private void ClearGraphLocationCommandAction()
        {
            if (this.IsGraphSelected == true)
            {
                this.GraphSelected.Location = "";
                this.MDSelected.UpdateMeasuresAfterClearingGraph();
            }
        }
        private bool CanViewGraph()
        {
            return true;
        }
        /// <summary>
        /// Unlike SetOrViewGraph, a graph whose Status is false is ignored here and no picker
        /// opens.
        /// </summary>
        private void ViewGraphCommandAction()
        {
            if (this.IsGraphSelected == true && this.GraphSelected.Status == true)
            {
                NotificationMessage notificationMessage = new NotificationMessage(this.GraphSelected, "ShowGraphView");
                Messenger.Default.Send(notificationMessage);
            }
        }
        private bool CanClearPhotoLocation()
        {
            return true;
        }
        /// <summary>
        /// Only the stored path is emptied; the Photo stays in the list.
        /// </summary>
        private void ClearPhotoLocationCommandAction()
        {
            if (this.IsPhotoSelected == true)
            {
                this.PhotoSelected.Location = "";
            }
        }
        private bool CanAddPhotoLocation()
        {
            return true;
        }
        /// <summary>
        /// Only JPEG images are offered for photos, while graph pickers also accept PNG and BMP.
        /// </summary>
        private void AddPhotoLocationCommandAction()
        {
            if (this.IsPhotoSelected == true)
            {
                OpenFileDialog openFileDialog = new OpenFileDialog { Filter = "Image files (*.jpg, *.jpeg) | *.jpg; *.jpeg" };
                bool? result = openFileDialog.ShowDialog();
                string fullPath = openFileDialog.FileName;

                if (openFileDialog.FileName != "")
                {
                    this.PhotoSelected.Location = fullPath;
                }
            }
        }
        private bool CanModifyMeasureCEM()
        {
            return true;
        }
        /// <summary>
        /// Sends "ShowMeasureCEMView" with the measure and its descriptor so another view can edit
        /// the measure. The "24 ore" compatibility rule is checked first; with no measure selected
        /// nothing happens.
        /// </summary>
        private void ModifyMeasureCEMCommandAction()
        {
            if (this.CheckCompatibilityWithinMeasures() == true)
            {
                if (this.MSelected != null)
                {
                    NotificationMessage notificationMessage = new NotificationMessage(this.MSelected, this.MDSelected, "ShowMeasureCEMView");
                    Messenger.Default.Send(notificationMessage);
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Attenzione", "Non è possibile inserire nello stesso punto di misura una misura di 24 ore insieme ad altre di altro tipo. Creare punti di misura diversi.");
            }
        }
        private bool CanModifyMeasureCEMLookingPreferences()
        {
            return true;
        }
        /// <summary>
        /// With the double-click preference on, a selected measure outside "Campo statico" goes
        /// straight to the file picker of AddMeasureCommandAction. That async call is not awaited,
        /// so this method returns at once. Otherwise it behaves like ModifyMeasureCEM.
        /// </summary>
        private void ModifyMeasureCEMLookingPreferencesCommandAction()
        {
            if (this._doubleClickOnLimitToSelectFile == true && this.MSelected != null && this.MSelected.ParentMethod != "Campo statico") 
            {
                this.AddMeasureCommandAction();
                return;
            }
            if (this.CheckCompatibilityWithinMeasures() == true)
            {
                if (this.MSelected != null)
                {
                    NotificationMessage notificationMessage = new NotificationMessage(this.MSelected, this.MDSelected, "ShowMeasureCEMView");
                    Messenger.Default.Send(notificationMessage);
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Attenzione", "Non è possibile inserire nello stesso punto di misura una misura di 24 ore insieme ad altre di altro tipo. Creare punti di misura diversi.");
            }

        }
        private bool CanCalculateRMSThreeHighs()
        {
            return true;
        }
        /// <summary>
        /// Sends "ShowRMSThreeHighsCalculation" with the measure and its descriptor. The "24 ore"
        /// compatibility rule is checked first, and with no measure selected nothing happens.
        /// </summary>
        private void CalculateRMSThreeHighsCommandAction()
        {
            if (this.CheckCompatibilityWithinMeasures() == true)
            {
                if (this.MSelected != null)
                {
                    NotificationMessage notificationMessage = new NotificationMessage(this.MSelected, this.MDSelected, "ShowRMSThreeHighsCalculation");
                    Messenger.Default.Send(notificationMessage);
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Attenzione", "Non è possibile inserire nello stesso punto di misura una misura di 24 ore insieme ad altre di altro tipo. Creare punti di misura diversi.");
            }
        }

        private bool CanMoveUpMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected descriptor one place towards the start. At index 0 the new index is
        /// -1 and nothing moves. After a move, "RefreshList" is sent and MDSelected is raised again
        /// for bound views.
        /// </summary>
        private void MoveUpMeasureDescriptorCommandAction()
        {
            if (this.MDSelected != null)
            {
                int oldIndex = this.MDList.IndexOf(this.MDSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    this.MDList.Move(oldIndex, newIndex);
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.MDSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                    this.OnPropertyChanged("MDSelected");
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Nessuna descrizione selezionata!");
            }
        }
        private bool CanMoveDownMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Example: with three descriptors and the last one selected, newIndex 3 is greater than
        /// Count - 1 = 2, so nothing moves.
        /// </summary>
        private void MoveDownMeasureDescriptorCommandAction()
        {
            if (this.MDSelected != null)
            {
                int oldIndex = this.MDList.IndexOf(this.MDSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= this.MDList.Count - 1)
                {
                    this.MDList.Move(oldIndex, newIndex);
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.MDSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                    this.OnPropertyChanged("MDSelected");
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Nessuna decrizione selezionata!");
            }
        }
        private bool CanMoveUpGraph()
        {
            return true;
        }
        /// <summary>
        /// Graph order is changed within the selected descriptor's GraphsList. The refresh message
        /// carries the graph, not the descriptor.
        /// </summary>
        private void MoveUpGraphCommandAction()
        {
            if (this.GraphSelected != null)
            {
                int oldIndex = this.MDSelected.GraphsList.IndexOf(this.GraphSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    this.MDSelected.GraphsList.Move(oldIndex, newIndex);
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.GraphSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                    this.OnPropertyChanged("GraphSelected");
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Nessun grafico selezionato!");
            }
        }
        private bool CanMoveDownGraph()
        {
            return true;
        }
        private void MoveDownGraphCommandAction()
        {
            if (this.GraphSelected != null)
            {
                int oldIndex = this.MDSelected.GraphsList.IndexOf(this.GraphSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= this.MDSelected.GraphsList.Count - 1)
                {
                    this.MDSelected.GraphsList.Move(oldIndex, newIndex);
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.GraphSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                    this.OnPropertyChanged("GraphSelected");
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Nessun grafico selezionato!");
            }
        }
        private bool CanMoveUpPhoto()
        {
            return true;
        }
        /// <summary>
        /// Photos are reordered within the selected descriptor in the same way, and the message
        /// carries the photo.
        /// </summary>
        private void MoveUpPhotoCommandAction()
        {
            if (this.PhotoSelected != null)
            {
                int oldIndex = this.MDSelected.PhotosList.IndexOf(this.PhotoSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    this.MDSelected.PhotosList.Move(oldIndex, newIndex);
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.PhotoSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                    this.OnPropertyChanged("PhotoSelected");
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Nessuna foto selezionata!");
            }
        }
        private bool CanMoveDownPhoto()
        {
            return true;
        }
        private void MoveDownPhotoCommandAction()
        {
            if (this.PhotoSelected != null)
            {
                int oldIndex = this.MDSelected.PhotosList.IndexOf(this.PhotoSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= this.MDSelected.PhotosList.Count - 1)
                {
                    this.MDSelected.PhotosList.Move(oldIndex, newIndex);
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.PhotoSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                    this.OnPropertyChanged("PhotoSelected");
                }
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Nessuna foto selezionata!");
            }
        }
        private bool CanAddHSpectrum()
        {
            return true;
        }
        /// <summary>
        /// Adds one magnetic spectrum graph to the selected descriptor; only one may have a Parent
        /// equal to the descriptor's Description. The user may pick a .txt file to build the plot
        /// from. The graph is added and "RefreshList" sent even if the user declines, cancels, or
        /// the file fails, which leaves a graph without a location.
        /// </summary>
        private async void AddHSpectrumCommandAction()
        {
            if (this.MDSelected.GraphsList.Any(g => g.Parent == this.MDSelected.Description && g.GraphType == "Spettro Magnetico"))
            {
                await this._dialCoord.ShowMessageAsync(this, "Errore", "Grafico già presente!");
            }
            else
            {
                Graph tmpGraph = new Graph();
                tmpGraph.Parent = this.MDSelected.Description;
                tmpGraph.GraphType = "Spettro Magnetico";
                tmpGraph.IsMain = true;

                MetroDialogSettings mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                    DefaultButtonFocus = MessageDialogResult.Negative
                };

                if (
                    await
                        this._dialCoord.ShowMessageAsync(
                            this,
                            "Avviso",
                            "Si intende indicare il file di misura da cui generare lo spettro?",
                            MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                {
                    // A MeasureCEM used only here, marked as "Analisi in frequenza o Wideband" and
                    // "Magnetico". FileHandlerCEM fills it only to supply the plot data and units;
                    // it is never added to the point.
                    MeasureCEM tmpM = new MeasureCEM();
                    tmpM.ParentMethod = "Analisi in frequenza o Wideband";
                    tmpM.Type = "Magnetico";

                    OpenFileDialog mesDiag = new OpenFileDialog { Filter = "Data files (*.txt) | *.txt" };
                    bool? result = mesDiag.ShowDialog();
                    string fileLocation = mesDiag.FileName;
                    if (mesDiag.FileName != "")
                    {
                        try
                        {
                            tmpM.FileLoc = fileLocation;
                            FileHandlerCEM fileHandler = new FileHandlerCEM(tmpM);
                            if (tmpM.IsPossibleGraph)
                            {
                                if (this._autoGraph == true)
                                {
                                    // Example: "C:\dati\s1.txt" becomes "C:\dati\s1.png", then
                                    // "C:\dati\s1 (spettro).png", then a numbered name if that
                                    // file already exists.
                                    string fileName = tmpM.FileLoc;
                                    fileName = System.IO.Path.ChangeExtension(fileName, ".png");
                                    fileName = this.AddSuffix(fileName, " (spettro)");
                                    fileName = this.CheckIfFileNameExist(fileName, 0);
                                    if (fileName != "")
                                    {
                                        tmpGraph.Location = fileName;
                                        // Here the image is drawn and written at once, and Status
                                        // is true. This differs from a measure graph placed by
                                        // AddMeasure, whose Status is set to false.
                                        tmpGraph.Status = true;
                                        tmpGraph.GenerateGraph(tmpM.XsForGraph, tmpM.YsForGraph, null, tmpM.UnitFreq.ToString(), MeasureCEM.GetEnumDescription(tmpM.UnitValue),
                                                            0,
                                                            "none",
                                                            0,
                                                            "");

                                        tmpGraph.ExportPlotToPng(fileName);
                                    }
                                }
                                else
                                {
                                    if (
                                        await
                                            this._dialCoord.ShowMessageAsync(
                                                this,
                                                "Avviso",
                                                "Dal file inserito risulta possibile generare un grafico in automatico. " +
                                                "Se si intende procedere con l'inserimento, premere ok e indicare dove si desira salvare il grafico.",
                                                MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                                    {
                                        SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Image files (*.png) | *.png" };
                                        bool? result1 = saveFileDialog.ShowDialog();
                                        string fileName = saveFileDialog.FileName;
                                        if (fileName != "")
                                        {
                                            tmpGraph.Location = fileName;
                                            tmpGraph.Status = true;
                                            tmpGraph.GenerateGraph(tmpM.XsForGraph,
                                                                tmpM.YsForGraph,
                                                                null,
                                                                tmpM.UnitFreq.ToString(),
                                                                MeasureCEM.GetEnumDescription(tmpM.UnitValue),
                                                                0,
                                                                "none",
                                                                0,
                                                                "");

                                            tmpGraph.ExportPlotToPng(fileName);
                                        }
                                    }
                                }
                            }
                            if (fileHandler.OutputMessageFromParser != "")
                            {
                                await this._dialCoord.ShowMessageAsync(this, "Attenzione", fileHandler.OutputMessageFromParser);
                            }
                        }
                        catch (Exception e)
                        {
                            // A read error is shown, but the empty spectrum graph is still added
                            // below.
                            await this._dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                        }
                    }
                }
                this.MDSelected.GraphsList.Add(tmpGraph);

                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);
            }
        }
        private bool CanAddESpectrum()
        {
            return true;
        }

        /// <summary>
        /// Same steps as the magnetic spectrum, with "Spettro Elettrico" and "Elettrico". The
        /// duplicate rule applies per type, so one graph of each kind may exist side by side.
        /// </summary>
        private async void AddESpectrumCommandAction()
        {
            if (this.MDSelected.GraphsList.Any(g => g.Parent == this.MDSelected.Description && g.GraphType == "Spettro Elettrico"))
            {
                await this._dialCoord.ShowMessageAsync(this, "Errore", "Grafico già presente!");
            }
            else
            {
                Graph tmpGraph = new Graph();
                tmpGraph.Parent = this.MDSelected.Description;
                tmpGraph.GraphType = "Spettro Elettrico";
                tmpGraph.IsMain = true;

                MetroDialogSettings mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                    DefaultButtonFocus = MessageDialogResult.Negative
                };

                if (await this._dialCoord.ShowMessageAsync(this,
                                                        "Avviso",
                                                        "Si intende indicare il file di misura da cui generare lo spettro?",
                                                        MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                {
                    MeasureCEM tmpM = new MeasureCEM();
                    tmpM.ParentMethod = "Analisi in frequenza o Wideband";
                    tmpM.Type = "Elettrico";

                    OpenFileDialog mesDiag = new OpenFileDialog { Filter = "Data files (*.txt) | *.txt" };
                    bool? result = mesDiag.ShowDialog();
                    string fileLocation = mesDiag.FileName;
                    if (mesDiag.FileName != "")
                    {
                        try
                        {
                            tmpM.FileLoc = fileLocation;
                            FileHandlerCEM fileHandler = new FileHandlerCEM(tmpM);
                            if (tmpM.IsPossibleGraph)
                            {
                                if (this._autoGraph == true)
                                {
                                    string fileName = tmpM.FileLoc;
                                    fileName = System.IO.Path.ChangeExtension(fileName, ".png");
                                    fileName = this.AddSuffix(fileName, " (spettro)");
                                    fileName = this.CheckIfFileNameExist(fileName, 0);
                                    if (fileName != "")
                                    {
                                        tmpGraph.Location = fileName;
                                        tmpGraph.Status = true;
                                        tmpGraph.GenerateGraph(tmpM.XsForGraph, tmpM.YsForGraph, null, tmpM.UnitFreq.ToString(), MeasureCEM.GetEnumDescription(tmpM.UnitValue),
                                                            0,
                                                            "none",
                                                            0,
                                                            "");

                                        tmpGraph.ExportPlotToPng(fileName);
                                    }
                                }
                                else
                                {
                                    if (
                                        await
                                            this._dialCoord.ShowMessageAsync(
                                                this,
                                                "Avviso",
                                                "Dal file inserito risulta possibile generare un grafico in automatico. " +
                                                "Se si intende procedere con l'inserimento, premere ok e indicare dove si desira salvare il grafico.",
                                                MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                                    {
                                        SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Image files (*.png) | *.png" };
                                        bool? result1 = saveFileDialog.ShowDialog();
                                        string fileName = saveFileDialog.FileName;
                                        if (fileName != "")
                                        {
                                            tmpGraph.Location = fileName;
                                            tmpGraph.Status = true;
                                            tmpGraph.GenerateGraph(tmpM.XsForGraph,
                                                                tmpM.YsForGraph,
                                                                null,
                                                                tmpM.UnitFreq.ToString(),
                                                                MeasureCEM.GetEnumDescription(tmpM.UnitValue),
                                                                0,
                                                                "none",
                                                                0,
                                                                "");

                                            tmpGraph.ExportPlotToPng(fileName);
                                        }
                                    }
                                }
                            }
                            if (fileHandler.OutputMessageFromParser != "")
                            {
                                await this._dialCoord.ShowMessageAsync(this, "Attenzione", fileHandler.OutputMessageFromParser);
                            }
                        }
                        catch (Exception e)
                        {
                            await this._dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                        }
                    }
                }
                this.MDSelected.GraphsList.Add(tmpGraph);

                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);
            }
        }
        private bool CanDeleteHSpectrum()
        {
            return true;
        }
        /// <summary>
        /// Single requires exactly one match. Any has already ensured there is at least one, and
        /// AddHSpectrum refuses a second graph with the same Parent.
        /// </summary>
        private void DeleteHSpectrumCommandAction()
        {
            if (this.MDSelected.GraphsList.Any(g => g.Parent == this.MDSelected.Description && g.GraphType == "Spettro Magnetico"))
            {
                Graph graph = this.MDSelected.GraphsList.Single(g => g.Parent == this.MDSelected.Description && g.GraphType == "Spettro Magnetico");
                this.MDSelected.GraphsList.Remove(graph);
                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Grafico non presente!");
            }
        }
        private bool CanDeleteESpectrum()
        {
            return true;
        }
        /// <summary>
        /// Removes the electric spectrum graph in the same way as the magnetic one.
        /// </summary>
        private void DeleteESpectrumCommandAction()
        {
            if (this.MDSelected.GraphsList.Any(g => g.Parent == this.MDSelected.Description && g.GraphType == "Spettro Elettrico"))
            {
                Graph graph = this.MDSelected.GraphsList.Single(g => g.Parent == this.MDSelected.Description && g.GraphType == "Spettro Elettrico");
                this.MDSelected.GraphsList.Remove(graph);
                NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
                Messenger.Default.Send(notificationMessage);
            }
            else
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Grafico non presente!");
            }
        }

        private bool CanLookForFirstNotEmptyValue()
        {
            return true;
        }

        /// <summary>
        /// Finds the first measure that holds data, walking the methods in list order and each
        /// method's measures in order. MethodSelected is set before MSelected because the method
        /// setter clears the measure. If no measure is used, the selections are left as they were.
        /// </summary>
        private void LookForFirstNotEmptyValueCommandAction()
        {
            if (this.IsMeasureDescriptorSelected == true && this.MDSelected != null)
            {
                foreach (MethodCEM m in this.MDSelected.MethodsList)
                {
                    foreach (MeasureCEM mc in m.MeasuresList)
                    {
                        if (mc.IsUsed == true)
                        {
                            this.MethodSelected = m;
                            this.MSelected = mc;
                            return;
                        }
                    }
                }
            }
        }

        private bool CanUpdateDescriptionToModify()
        {
            return true;
        }

        /// <summary>
        /// Renames the selected descriptor. A name no descriptor uses is taken at once. A name
        /// already in use is allowed only if no descriptor with it has the same distance and unit
        /// as the selected one. For example, with "A" at distance 1, a descriptor at distance 2 in
        /// the same unit may become "A", but one at distance 1 may not.
        /// </summary>
        private async void UpdateDescriptionToModifyCommandAction()
        {
            if (this.IsMeasureDescriptorSelected == true && string.IsNullOrEmpty(this.DescriptionToModify) == false)
            {
                if (this.MDList.Any(p => p.Description == this.DescriptionToModify) == false)
                {
                    this.MDSelected.Description = this.DescriptionToModify;
                    this.DescriptionToModify = "";

                    // After the rename every graph label is rebuilt, because it embeds the
                    // description. The new name is not saved as a suggestion.
                    foreach (MethodCEM method in this.MDSelected.MethodsList)
                    {
                        foreach (MeasureCEM measure in method.MeasuresList)
                        {
                            if (this.MDSelected.Distance >= 0)
                            {
                                measure.Graph.Parent = this.MDSelected.Description + " - " + this.MDSelected.Distance + " " + this.MDSelected.UnitDistance;
                            }
                            else
                            {
                                measure.Graph.Parent = this.MDSelected.Description;
                            }
                        }
                    }

                    foreach (Graph graph in this.MDSelected.GraphsList)
                    {
                        if (this.MDSelected.Distance >= 0)
                        {
                            graph.Parent = this.MDSelected.Description + " - " + this.MDSelected.Distance + " " + this.MDSelected.UnitDistance;
                        }
                        else
                        {
                            graph.Parent = this.MDSelected.Description;
                        }
                    }
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.MDSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                }
                else
                {
                    // Only descriptors that already carry the new name are checked against the
                    // selected descriptor's distance and unit.
                    List<MeasureDescriptorCEM> duplicatedDescriptions = this.MDList.Where(p => p.Description == this.DescriptionToModify).ToList();
                    foreach (MeasureDescriptorCEM d in duplicatedDescriptions)
                    {
                        if (d.Distance == this.MDSelected.Distance && d.UnitDistance == this.MDSelected.UnitDistance)
                        {
                            // On a clash the typed name is cleared before the error is shown, and
                            // the descriptor keeps its old name.
                            this.DescriptionToModify = "";
                            await this._dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione di questo tipo!");
                            return;
                        }
                    }
                    this.MDSelected.Description = this.DescriptionToModify;
                    this.DescriptionToModify = "";

                    foreach (MethodCEM method in this.MDSelected.MethodsList)
                    {
                        foreach (MeasureCEM measure in method.MeasuresList)
                        {
                            if (this.MDSelected.Distance >= 0)
                            {
                                measure.Graph.Parent = this.MDSelected.Description + " - " + this.MDSelected.Distance + " " + this.MDSelected.UnitDistance;
                            }
                            else
                            {
                                measure.Graph.Parent = this.MDSelected.Description;
                            }
                        }
                    }

                    foreach (Graph graph in this.MDSelected.GraphsList)
                    {
                        if (this.MDSelected.Distance >= 0)
                        {
                            graph.Parent = this.MDSelected.Description + " - " + this.MDSelected.Distance + " " + this.MDSelected.UnitDistance;
                        }
                        else
                        {
                            graph.Parent = this.MDSelected.Description;
                        }
                    }
                    NotificationMessage notificationMessageUpdateTreeView = new NotificationMessage(this.MDSelected, "RefreshList");
                    Messenger.Default.Send(notificationMessageUpdateTreeView);
                }
            }
            else
            {
                // Both a missing descriptor and an empty new name lead to this same message.
                await this._dialCoord.ShowMessageAsync(this, "Errore", "Il campo descrizione deve essere compilato!");
            }
        }
        /// <summary>
        /// Loads dropped files into every non-averaged measure of the selected "Picco ponderato"
        /// method. Only .txt and .xlsx files are kept. A progress dialog stays open throughout and
        /// is closed on every exit path. Each file is tried on each measure by calling
        /// AddMeasureCommandAction with the path; with a path those calls finish synchronously and
        /// collect messages instead of showing dialogs.
        /// </summary>
        public async void AddMultipleMeasures(string[] fileNames)
        {
            // Extensions are compared in upper case. For example "a.TXT", "b.xlsx" and "c.r53"
            // leave "a.TXT" and "b.xlsx"; .r53 files can only be loaded through the picker.
            List<string> files = fileNames.Where(x => new DirectoryInfo(x).Extension.ToUpper() == ".TXT" || new DirectoryInfo(x).Extension.ToUpper() == ".XLSX").ToList();

            var load = await this._dialCoord.ShowProgressAsync(this,
                                                "Analisi file in corso",
                               "Attendere...l'operazione potrebbe richiedere diversi minuti...");

            load.SetIndeterminate();
            await Task.Delay(2000);

            // The method check runs after the progress dialog has opened, so that dialog is closed
            // before returning.
            if (this.MethodSelected == null || this.MethodSelected.Name != "Picco ponderato")
            {
                await this._dialCoord.ShowMessageAsync(this,
                                                       "Errore",
                                                       "La funzione di trascinamento è supportata solo su misure di picco ponderato!");
                await load.CloseAsync();
                return;
            }

            if (files.Any() == false)
            {
                await this._dialCoord.ShowMessageAsync(this,
                                                       "Errore",
                                                       "Nessun file selezionato è supportato!");
                await load.CloseAsync();
                return;
            }

            // Averaging runs only with the preference on, more than one file, and files all of one
            // type; the type condition is false only when both .xlsx and .txt files are present.
            // Files used by an average are removed from the returned list, so they are not loaded
            // again one by one.
            if (this._averageFeature == true && files.Count > 1)
            {
                if (files.Any(x => new DirectoryInfo(x).Extension.ToUpper() == ".XLSX") == false || files.Any(x => new DirectoryInfo(x).Extension.ToUpper() == ".TXT") == false)
                {
                    // Any exception while reading files for averaging stops the whole drop with a
                    // general message. This includes a workbook that does not have exactly one
                    // worksheet.
                    try
                    {
                        files = await this.ManagePossibleAverageMeasures(files);
                    }
                    catch (Exception)
                    {
                        await this._dialCoord.ShowMessageAsync(this,
                                                               "Errore",
                                                               "Uno o più file selezionati non sono validi o non possono essere letti!");
                        await load.CloseAsync();
                        return;
                    }
                }
            }

            // Starts a fresh message list so the summary covers only this batch.
            this._outputMessages = new List<string>();

            if (files.Any())
            {
                // MSelected is moved to each measure in turn because AddMeasureCommandAction works
                // on the selection. For example, three measures and two files make six load
                // attempts, and the selection ends on the last measure.
                foreach (MeasureCEM m in this.MethodSelected.MeasuresList.Where(meas => meas.IsAverageMeasure == false))
                {
                    this.MSelected = m;
                    foreach (string file in files)
                    {
                        this.AddMeasureCommandAction(file);
                    }
                }
            }

            // That parser message is removed before the summary and duplicates are dropped. A
            // single message is shown as it is; several are each placed in their own paragraph
            // with a bullet.
            this._outputMessages.RemoveAll(x => x == "Il file selezionato non è valido!");
            if (this._outputMessages.Any())
            {
                this._outputMessages = this._outputMessages.Distinct().ToList();

                StringBuilder outputMessage = new StringBuilder();
                if (this._outputMessages.Count == 1)
                {
                    outputMessage.Append(this._outputMessages.First());
                }
                else
                {
                    foreach (string msg in this._outputMessages)
                    {
                        outputMessage.Append("\n\n •   " + msg);
                    }
                }
                await this._dialCoord.ShowMessageAsync(this, "Attenzione", outputMessage.ToString());
            }

            await load.CloseAsync();
            // One refresh is sent for the whole batch, because loads with a path skip their own
            // refresh.
            NotificationMessage notificationMessage = new NotificationMessage(this.MDSelected, "RefreshList");
            Messenger.Default.Send(notificationMessage);
        }
        /// <summary>
        /// Keeps "24 ore" measures apart from other measures in a point. With no measure selected
        /// it returns true. If the selected measure belongs to "24 ore", any used measure of
        /// another method anywhere in the point makes it false; otherwise any used "24 ore" measure
        /// does. For example, selecting an unused "Picco ponderato" measure while a used "24 ore"
        /// measure exists returns false.
        /// </summary>
        private bool CheckCompatibilityWithinMeasures()
        {
            foreach (var md in this._measurePoint.DescList)
            {
                foreach (var method in md.MethodsList)
                {
                    foreach (var m in method.MeasuresList)
                    {
                        if (this.IsMeasureSelected == true)
                        {
                            if (this.MSelected.ParentMethod == "24 ore")
                            {
                                if (m.ParentMethod != "24 ore" && m.IsUsed)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                if (m.ParentMethod == "24 ore" && m.IsUsed)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns fullPath unchanged if no file exists there; otherwise it builds the next
        /// numbered name and tries again recursively. The last four characters are dropped as the
        /// extension, and a trailing "_n" or "_nn" equal to the current suffix is stripped. Then
        /// ".png" and "_" plus suffix+1 are added. For example, with "g.png" and "g_1.png"
        /// existing, "g.png" becomes "g_1.png", which is stripped back to "g" and becomes
        /// "g_2.png".
        /// </summary>
        private string CheckIfFileNameExist(string fullPath, int suffix)
        {
            if (File.Exists(fullPath))
            {
                StringBuilder stringBuilder = new StringBuilder(fullPath);

                stringBuilder.Remove((stringBuilder.Length - 4), 4);

                // A one-digit suffix is stripped only if it equals the current counter, so a name
                // that already ended in, say, "_5" before numbering began keeps those characters.
                if (stringBuilder[stringBuilder.Length - 2] == '_' && stringBuilder[stringBuilder.Length - 1].ToString() == suffix.ToString())
                {
                    stringBuilder.Remove((stringBuilder.Length - 2), 2);
                }
                else if (stringBuilder[stringBuilder.Length - 3] == '_')
                {
                    // The same rule for two-digit counters from 10 upward, where the underscore is
                    // three characters from the end.
                    if ((stringBuilder[stringBuilder.Length - 2].ToString() + stringBuilder[stringBuilder.Length - 1].ToString()) == suffix.ToString())
                    {
                        stringBuilder.Remove((stringBuilder.Length - 3), 3);
                    }
                }

                fullPath = stringBuilder.ToString();
                // With no extension left, AddSuffix simply appends ".png" to the stripped name.
                fullPath = AddSuffix(fullPath, ".png");
                suffix++;
                fullPath = CheckIfFileNameExist(AddSuffix(fullPath, "_" + suffix.ToString()), suffix);
            }
            return fullPath;
        }

        /// <summary>
        /// Inserts the suffix between the file name and its extension and keeps the directory. For
        /// example "C:\dati\g.png" with " (spettro)" gives "C:\dati\g (spettro).png". A name
        /// without an extension just gets the suffix at the end.
        /// </summary>
        private string AddSuffix(string filename, string suffix)
        {
            string fNameDirectory = Path.GetDirectoryName(filename);
            string fNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
            string fNameExtension = Path.GetExtension(filename);
            return Path.Combine(fNameDirectory, fNameWithoutExtension + suffix + fNameExtension);
        }

        /// <summary>
        /// Groups dropped files by the measure they match so that several readings of one limit can
        /// be averaged. For each measure of the selected method the averaging state is reset and
        /// every file is checked. An .xlsx export must match the limit and field type through its
        /// key rows; a .txt file must contain "WEIGHTED PEAK", every word of the limit and the
        /// matching field word. Measures with two or more matches go to the averaging view once the
        /// user confirms.
        /// </summary>
        private async Task<List<string>> ManagePossibleAverageMeasures(List<string> files)
        {
            bool isWCFileType = false;
            this.IsAverageMeasurePresent = false;
            // Set when any weighted-peak text file contains an asterisk. The user is told once
            // after every measure has been checked.
            bool isOverRange = false;

            if (files.Any())
            {
                // The first file decides the parser for every file; the caller reaches this method
                // only when all files share one type.
                isWCFileType = new DirectoryInfo(files.First()).Extension.ToUpper() == ".XLSX";
            }

            foreach (MeasureCEM m in this.MethodSelected.MeasuresList)
            {
                // Every measure's averaging state is reset, so matches from an earlier drop never
                // mix with this one.
                m.AverageMeasures = new ObservableCollection<MeasureCEM>();
                m.IsResultOfAverageMeasure = false;
                // Each file is read once per measure, so the work grows with the number of
                // measures times the number of files.
                foreach (string file in files)
                {
                    if (file != string.Empty)
                    {
                        if (isWCFileType == true)
                        {
                            FileInfo excelFile = new FileInfo(file);
                            Dictionary<string, string> allVals = new Dictionary<string, string>();
                            using (FastExcel.FastExcel fastExcel = new FastExcel.FastExcel(excelFile, true))
                            {
                                // A workbook that does not have exactly one worksheet throws, and
                                // the caller reports this with its general error.
                                if (fastExcel.Worksheets.Count() != 1)
                                {
                                    throw new ApplicationException("Il file selezionato non è valido!");
                                }

                                Worksheet worksheet = fastExcel.Worksheets[0];
                                worksheet.Read();

                                Row[] rows = worksheet.Rows.ToArray();
                                // Each row is read with the key in the second cell and the value
                                // in the third. Only five keys are kept, and a key that appears
                                // twice makes Dictionary.Add throw.
                                foreach (Row row in rows)
                                {
                                    string cellVal = string.Empty;
                                    string key = string.Empty;

                                    if (row.Cells != null)
                                    {
                                        var cells = row.Cells.ToArray();
                                        if (cells.Count() > 1)
                                        {
                                            key = cells[1].Value.ToString();
                                        }
                                        if (cells.Count() > 2)
                                        {
                                            cellVal = cells[2].Value.ToString();
                                            if (cells.Count() > 4)
                                            {
                                                cells[4].Value.ToString();
                                            }
                                        }

                                        if (string.IsNullOrEmpty(key) == false && string.IsNullOrEmpty(cellVal) == false)
                                        {
                                            if (key == "Probe frequencies" || key == "Limit" || key == "Units" || key == "Maximum" || key == "Last average")
                                            {
                                                allVals.Add(key, cellVal);
                                            }
                                        }
                                    }
                                }
                            }

                            // Only files whose Units value is "%H" or "%E" qualify.
                            // GetLimitFromFile turns the Limit text into the words used in measure
                            // limits, and every word of m.Limit, upper-cased and split on
                            // whitespace, must occur there. For example "ICNIRP 2010 Occupational
                            // LF" maps to "OCCUPATIONAL '10", which matches a limit written
                            // "Occupational '10".
                            if (allVals.ContainsKey("Limit") && allVals.ContainsKey("Maximum") && (allVals["Units"] == "%H" || allVals["Units"] == "%E"))
                            {
                                string limit = this.GetLimitFromFile(allVals["Limit"]);
                                if (m.Limit.ToUpper().Split().ToList().All(limit.Contains))
                                {
                                    // "%H" pairs with "Magnetico" and "%E" with "Elettrico".
                                    if ((m.Type == "Magnetico" && allVals["Units"] == "%H") || (m.Type == "Elettrico" && allVals["Units"] == "%E"))
                                    {
                                        // A matching file becomes a child measure that records the
                                        // file and copies the limit and type of its parent. Its
                                        // value is read later, only if the user agrees to
                                        // averaging.
                                        m.AverageMeasures.Add(new MeasureCEM
                                        {
                                            FileLoc = file,
                                            ParentMethod = m.ParentMethod,
                                            Type = m.Type,
                                            Limit = m.Limit,
                                            IsUsefull = true,
                                            IsAverageMeasure = true
                                        });
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The text is read as ISO-8859-1. "Highest" and "/EU" are removed
                            // before upper-casing, so only those exact-case forms are stripped.
                            string allFileText = File.ReadAllText(file, System.Text.Encoding.GetEncoding("iso-8859-1")).Replace("Highest", string.Empty).Replace("/EU", string.Empty).ToUpper();
                            if (allFileText.Contains("WEIGHTED PEAK"))
                            {
                                // An asterisk marks the file as over range. It is skipped for this
                                // measure and later reported once.
                                if(allFileText.Contains("*"))
                                {
                                    isOverRange = true;
                                    continue;
                                }
                            
                                // The measure limit is upper-cased and two-digit years are
                                // expanded before its words are matched against the file text. For
                                // example "General Public '98" becomes "GENERAL PUBLIC 1998", and
                                // all three words must appear.
                                if (m.Limit.ToUpper().Replace("'98", "1998").Replace("'10", "2010").Split().ToList().All(allFileText.Contains))
                                {
                                    // The field word "MAGNETIC" or "ELECTRIC" must also match the
                                    // measure type.
                                    if ((m.Type == "Magnetico" && allFileText.Contains("MAGNETIC")) || (m.Type == "Elettrico" && allFileText.Contains("ELECTRIC")))
                                    {
                                        m.AverageMeasures.Add(new MeasureCEM()
                                        {
                                            FileLoc = file,
                                            ParentMethod = m.ParentMethod,
                                            Type = m.Type,
                                            Limit = m.Limit,
                                            IsUsefull = true,
                                            IsAverageMeasure = true
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (isOverRange == true)
            {
                await this._dialCoord.ShowMessageAsync(this, "Errore", "Una o più misure inserite risultano overrange; esse verranno escluse dall'analisi.");
            }

            // A deferred query over the method's measures, evaluated again each time it is
            // enumerated. A measure qualifies only with at least two matching files.
            var averageMeasuresList = this.MethodSelected.MeasuresList.Where(m => m.AverageMeasures.Count > 1);

            if (averageMeasuresList.Any() == true)
            {
                MetroDialogSettings mySettings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                    DefaultButtonFocus = MessageDialogResult.Negative
                };

                // Confirming sends each qualifying measure to the averaging view. Declining clears
                // its averaging data, and its files stay in the returned list for normal loading.
                if (await this._dialCoord.ShowMessageAsync(this,
                                   "Avviso",
                                   "Dai file rilasciati risultano molteplici misure di uno stesso limite. E' possibile calcolare tramite apposita funzione la misura media risultante. Confermando si procederà all'inserimento dei dati per l'attivazione di questa funzione. Annullando i file verranno gestiti singolarmente e saranno ignorati i file ridondanti.",
                                   MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                {
                    foreach (MeasureCEM m in averageMeasuresList)
                    {
                        // MSelected follows the measure being prepared, so the later checks and
                        // graph placement act on it. The measure is marked used before its files
                        // are parsed.
                        this.MSelected = m;

                        m.IsUsed = true;

                        // Each file keeps its own Value and UnitValue. The first file also
                        // supplies FileLoc, IsPossibleGraph and the main plot arrays, and the
                        // second supplies the second plot arrays; any further files contribute
                        // only their values.
                        int measureIndex = 0;
                        foreach (var x in m.AverageMeasures)
                        {
                            if (isWCFileType == true)
                            {
                                FileParserCEMWC fp = new FileParserCEMWC(x); // calcola misura a partire da un file
                                x.Value = fp.Value;
                                x.UnitValue = fp.UnitValue;
                                if (measureIndex == 0)
                                {
                                    m.IsPossibleGraph = fp.IsPossibleGraph;
                                    m.FileLoc = x.FileLoc;
                                    m.XsForGraph = fp.XsForGraph;
                                    m.YsForGraph = fp.YsForGraph;
                                }
                                else if (measureIndex == 1)
                                {
                                    m.SecondXsForGraph = fp.XsForGraph;
                                    m.SecondYsForGraph = fp.YsForGraph;
                                }
                            }
                            else
                            {
                                FileParserCEM fp = new FileParserCEM(x); // calcola misura a partire da un file
                                x.Value = fp.Value;
                                x.UnitValue = fp.UnitValue;
                                if (measureIndex == 0)
                                {
                                    m.IsPossibleGraph = fp.IsPossibleGraph;
                                    m.FileLoc = x.FileLoc;
                                    m.XsForGraph = fp.XsForGraph;
                                    m.YsForGraph = fp.YsForGraph;
                                }
                                else if (measureIndex == 1)
                                {
                                    m.SecondXsForGraph = fp.XsForGraph;
                                    m.SecondYsForGraph = fp.YsForGraph;
                                }
                            }
                            measureIndex++;

                            // Stores only the file name for display, without its directory.
                            x.FileName = Path.GetFileName(x.FileLoc);
                        }

                        // Messenger.Default.Send calls recipients synchronously, so
                        // IsResultOfAverageMeasure below is read only after they have handled this
                        // measure.
                        NotificationMessage notification = new NotificationMessage(m, this.MDSelected, "ShowMeasureCEMAverageView");
                        Messenger.Default.Send(notification);

                        if (this.IsMeasureDescriptorSelected == true && this.IsMeasureSelected == true)
                        {
                            // Only when the measure comes back marked as an averaging result are
                            // its files removed from the returned list. Otherwise its matches are
                            // cleared and the files stay for normal loading.
                            if (this.MSelected.IsResultOfAverageMeasure == true)
                            {
                                foreach (var x in m.AverageMeasures)
                                {
                                    files.Remove(x.FileLoc);
                                }

                                // Graph handling runs only when exactly two files were averaged.
                                // It follows the same placement rules as AddMeasureCommandAction,
                                // using the FileLoc taken from the first file.
                                if (this.MSelected.AverageMeasures.Count == 2)
                                {
                                    try
                                    {
                                        if (this._autoGraph == true)
                                        {
                                            string fullPath = string.Copy(this.MSelected.FileLoc);
                                            string directory = Path.GetDirectoryName(fullPath);
                                            fullPath = Path.GetFileNameWithoutExtension(fullPath);
                                            fullPath = fullPath.Replace(".", string.Empty);
                                            fullPath = directory + "\\" + fullPath + ".png";
                                            fullPath = this.CheckIfFileNameExist(fullPath, 0);
                                            if (fullPath != "")
                                            {
                                                this.MSelected.IsWantedAutoGraph = true;
                                                this.MSelected.Graph.Location = fullPath;
                                                this.MSelected.Graph.Status = false;
                                                this.MDSelected.UpdateGraphsAfterAdding();
                                            }
                                            else
                                            {
                                                this.MSelected.IsWantedAutoGraph = false;
                                                this.MSelected.Graph.Location = "";
                                                this.MDSelected.UpdateGraphsAfterAdding();
                                            }
                                        }
                                        else
                                        {
                                            mySettings = new MetroDialogSettings
                                            {
                                                AffirmativeButtonText = "OK",
                                                NegativeButtonText = "Annulla",
                                                DefaultButtonFocus = MessageDialogResult.Negative
                                            };

                                            if (await this._dialCoord.ShowMessageAsync(this,
                                                                                        "Avviso",
                                                                                        "Dal file inserito risulta possibile generare un grafico in automatico. " +
                                                                                            "Se si intende procedere con l'inserimento, premere ok e indicare dove si desira salvare il grafico.",
                                                                                        MessageDialogStyle.AffirmativeAndNegative, mySettings) == MessageDialogResult.Affirmative)
                                            {
                                                SaveFileDialog saveFileDialog = new SaveFileDialog { Filter = "Image files (*.png) | *.png" };
                                                bool? result = saveFileDialog.ShowDialog();
                                                string fullPath = saveFileDialog.FileName;

                                                if (fullPath != "")
                                                {
                                                    this.MSelected.IsWantedAutoGraph = true;
                                                    this.MSelected.Graph.Location = fullPath;
                                                    this.MSelected.Graph.Status = false;
                                                    this.MDSelected.UpdateGraphsAfterAdding();
                                                }
                                                else
                                                {
                                                    this.MSelected.IsWantedAutoGraph = false;
                                                    this.MSelected.Graph.Location = "";
                                                    this.MDSelected.UpdateGraphsAfterAdding();
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception e1)
                                    {
                                        // A graph placement error is shown, and the averaging
                                        // result is kept.
                                        await this._dialCoord.ShowMessageAsync(this,
                                                                               "Errore",
                                                                               e1.Message);
                                    }
                                }

                                // The summary lists the distance of each averaged file with its
                                // unit, one per line, under the heading "Distanze:".
                                m.AverageMeasuresSummary = "Distanze:" + "\n" + string.Join("\n", m.AverageMeasures.Select(x => x.DistanceForAverageMeasure.ToString() + " " + x.UnitDistanceForAverageMeasure.ToString()));
                                
                            }
                            else
                            {
                                m.AverageMeasures.Clear();
                            }
                        }
                    }
                }
                else
                {
                    // After a decline, every qualifying measure loses its matches, its summary and
                    // its averaging mark, so its files are loaded one by one like any others.
                    foreach (MeasureCEM m in averageMeasuresList)
                    {
                        m.AverageMeasures.Clear();
                        m.AverageMeasuresSummary = string.Empty;
                        m.IsResultOfAverageMeasure = false;
                    }

                }
            }

            // Recalculated at the end, because the reset at the start cleared
            // IsResultOfAverageMeasure on every measure of the method.
            this.IsAverageMeasurePresent = this.MethodSelected.MeasuresList.Any(m => m.IsResultOfAverageMeasure);

            return files;
        }
        /// <summary>
        /// Handles only "FileNotFound". Sender must be an Exception, because it is cast without a
        /// check and its Message is shown.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "FileNotFound")
            {
                Exception ex = (Exception)msg.Sender;
                this._dialCoord.ShowMessageAsync(this, "Errore", ex.Message);
            }
        }
        /// <summary>
        /// Selects the first descriptor, which clears the method and the measure, and then the
        /// first used measure inside it. An empty list leaves everything unselected.
        /// </summary>
        private void LookForFirstDescription()
        {
            if (this.MDList.Any())
            {
                this.MDSelected = this.MDList.First();
                this.LookForFirstNotEmptyValueCommandAction();
            }
        }
        /// <summary>
        /// Preferences come from a PreferencesViewModel created just for this. Because this runs
        /// only in the constructor, a later preference change affects only view models created
        /// afterwards.
        /// </summary>
        private void InsertPreference()
        {
            PreferencesViewModel pvm = new PreferencesViewModel(null, false);
            this._autoGraph = pvm.CemAutoGraph;
            this._doubleClickOnLimitToSelectFile = pvm.CemDoubleClickOnLimitToSelectFile;
            this._averageFeature = pvm.CemAverageFeature;
        }

        /// <summary>
        /// Turns the limit label of a spreadsheet export into the upper-case words that measure
        /// limits are matched against. The labels are checked in order and the first one contained
        /// wins; an unknown label gives an empty string.
        /// </summary>
        private string GetLimitFromFile(string content)
        {
            if (content.Contains("EU 2013/35/EU Low AL"))
            {
                return "2013/35 LOW";
            }
            else if(content.Contains("EU 2013/35/EU Limb AL"))
            {
                return "2013/35 LIMBS";
            }
            else if (content.Contains("EU 2013/35/EU High AL"))
            {
                return "2013/35 HIGH";
            }
            else if (content.Contains("ICNIRP 2010 Gen. Public LF"))
            {
                return "GENERAL PUBLIC '10";
            }
            else if (content.Contains("ICNIRP 2010 Occupational LF"))
            {
                return "OCCUPATIONAL '10";
            }
            else if (content.Contains("ICNIRP 1998 Gen. Public LF"))
            {
                return "GENERAL PUBLIC '98";
            }
            else if (content.Contains("ICNIRP 1998 Occupational LF"))
            {
                return "OCCUPATIONAL '98";
            }
            else
            {
                return "";
            }
        }
    }
}
