/*
 * Backs an editing view for one measure point: the point's descriptors (a description plus an
 * optional distance and unit) each hold measures, graphs and photos. Commands add, validate,
 * reorder, rename and delete these in place on the shared MeasurePointROA. Selection drives
 * everything: choosing a descriptor fills the description field and sets the flag the other
 * commands test, and the measure, graph and photo commands act on that descriptor's lists. Numbers
 * typed as text are cleaned and parsed inside the commands, and bad input shows a dialog instead
 * of changing data. After a change a "RefreshList" notification goes out through the default
 * messenger, and the graph and file-import views are requested the same way.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.DAL.DbModels;
using PelnoDor.ViewModels.Handlers;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// Edits the descriptor list of the MeasurePointROA passed to the constructor directly, so
    /// every change is visible at once to anything else holding that point; nothing here copies it
    /// or commits it separately.
    /// </summary>
    class MeasurePointViewModel : ViewModelBase
    {
        // --- FIELDS ---
        private readonly string _module = "ROA";

        /// <summary>
        /// Source of the suggested descriptions at construction, and the store each new
        /// descriptor's description name is sent to.
        /// </summary>
        private JobDescriptionHandler _jDH = new JobDescriptionHandler();

        /// <summary>
        /// Suggestions for the description field; filled once from the handler in the constructor,
        /// then grown by NewDescriptionHelper and never shrunk here.
        /// </summary>
        private ObservableCollection<string> _descriptionHelper;

        /// <summary>
        /// Shows every error and prompt in this class, with this instance as context so the dialog
        /// opens on the view bound to it.
        /// </summary>
        private DialogCoordinator _dialCoord;

        private MeasurePointROA _measurePoint;

        private MeasureDescriptor _mDSelected;

        private Measure _mSelected;

        private Graph _graphSelected;

        private Photo _photoSelected;

        private string _indexAndPlace;

        private string _descriptionToModify;

        private string _measureDescription;

        /// <summary>
        /// Raw distance text; empty means "no distance", which the descriptor commands store as -1,
        /// while any other text must parse as a non-negative number.
        /// </summary>
        private string _distance;

        private UnitDistanceEnum _unitDistanceSelected;

        private LawLimitEnum _lawLimitSelected;

        private UnitTimeEnum _unitTimeSelected;

        /// <summary>
        /// Preset choices for the time field; typed values not yet in the list are appended by
        /// NewTimeHelper.
        /// </summary>
        private ObservableCollection<string> _timeHelper = new ObservableCollection<string>() { "8", "30", "90", "1", "2" };

        /// <summary>
        /// Raw time and value text; both are parsed only in AddMeasureCommandAction, which writes
        /// cleaned text back into Value.
        /// </summary>
        private string _time;

        private string _value;

        /// <summary>
        /// These flags mirror the selections: each selected-item setter sets its flag to whether
        /// the new value is non-null, and most commands test the flag rather than the object.
        /// </summary>
        private bool _isMeasureDescriptorSelected;

        private bool _isMeasureSelected;

        private bool _isGraphSelected;

        private bool _isPhotoSelected;

        // --- CONSTRUCTORS ---
        public MeasurePointViewModel(MeasurePointROA point, int index)
        {
            // Suggestions are loaded first, keeping only the names of the descriptions stored for
            // the module.
            _descriptionHelper = new ObservableCollection<string>(from tpd in _jDH.GetTaskPlaceDescriptions(_module) select tpd.Name);
            _measurePoint = point;
            // Mp reads _measurePoint, so the header must be built after the assignment above; e.g.
            // index 3 with Place "Hall", Type "T1" and BrandModel "M2" gives "3. Hall - T1 - M2".
            IndexAndPlace = index + ". " + Mp.Place + " - " + Mp.Type + " - " + Mp.BrandModel;
            // Each command pairs its action with a CanExecute method that returns true, so the
            // buttons stay enabled and every precondition is checked inside the action, which
            // reports a failure with a dialog or silently does nothing.
            AddMeasureDescriptor = new DelegateCommand(AddMeasureDescriptorCommandAction, CanAddMeasureDescriptor);
            DeleteSelectedMeasureDescriptor = new DelegateCommand(DeleteSelectedMeasureDescriptorCommandAction, CanDeleteMeasureDescriptor);
            UpdateDistance = new DelegateCommand(UpdateDistanceCommandAction, CanUpdateDistance);
            AddMeasure = new DelegateCommand(AddMeasureCommandAction, CanAddMeasure);
            AddMeasuresFromFile = new DelegateCommand(AddMeasuresFromFileCommandAction, CanAddMeasuresFromFile);
            DeleteSelectedMeasure = new DelegateCommand(DeleteSelectedMeasureCommandAction, CanDeleteMeasure);
            DeselectMeasureDescriptor = new DelegateCommand(DeselectMeasureDescriptorCommandAction, CanDeselectMeasureDescriptor);
            DeselectMeasure = new DelegateCommand(DeselectMeasureCommandAction, CanDeselectMeasure);
            DeselectGraph = new DelegateCommand(DeselectGraphCommandAction, CanDeselectGraph);
            DeselectPhoto = new DelegateCommand(DeselectPhotoCommandAction, CanDeselectPhoto);
            AddGraphLocation = new DelegateCommand(AddGraphLocationCommandAction, CanAddGraphLocation);
            SetOrViewGraph = new DelegateCommand(SetOrViewGraphCommandAction, CanSetOrViewGraph);
            ClearGraphLocation = new DelegateCommand(ClearGraphLocationCommandAction, CanClearGraphLocation);
            ViewGraph = new DelegateCommand(ViewGraphCommandAction, CanViewGraph);
            AddPhoto = new DelegateCommand(AddPhotoCommandAction, CanAddPhoto);
            DeleteSelectedPhoto = new DelegateCommand(DeleteSelectedPhotoCommandAction, CanDeletePhoto);
            AddPhotoLocation = new DelegateCommand(AddPhotoLocationCommandAction, CanAddPhotoLocation);
            ClearPhotoLocation = new DelegateCommand(ClearPhotoLocationCommandAction, CanClearPhotoLocation);
            MoveUpMeasureDescriptor = new DelegateCommand(MoveUpMeasureDescriptorCommandAction, CanMoveUpMeasureDescriptor);
            MoveDownMeasureDescriptor = new DelegateCommand(MoveDownMeasureDescriptorCommandAction, CanMoveDownMeasureDescriptor);
            MoveUpMeasure = new DelegateCommand(MoveUpMeasureCommandAction, CanMoveUpMeasure);
            MoveDownMeasure = new DelegateCommand(MoveDownMeasureCommandAction, CanMoveDownMeasure);
            SetNoise = new DelegateCommand(SetNoiseCommandAction, CanSetNoise);
            MoveUpGraph = new DelegateCommand(MoveUpGraphCommandAction, CanMoveUpGraph);
            MoveDownGraph = new DelegateCommand(MoveDownGraphCommandAction, CanMoveDownGraph);
            MoveUpPhoto = new DelegateCommand(MoveUpPhotoCommandAction, CanMoveUpPhoto);
            MoveDownPhoto = new DelegateCommand(MoveDownPhotoCommandAction, CanMoveDownPhoto);
            UpdateDescriptionToModify = new DelegateCommand(UpdateDescriptionToModifyCommandAction, CanUpdateDescriptionToModify);
            _dialCoord = new DialogCoordinator();
            // Preselects the first descriptor, if there is one, which through the MDSelected
            // setter also fills MeasureDescription and sets IsMeasureDescriptorSelected.
            LookForFirstDescription();
            // Registers for broadcast notifications; only "FileNotFound" is acted on, in
            // NotificationMessageReceived. Each instance registers for itself, so each live
            // instance receives the message.
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        // --- PROPERTIES AND COMMANDS ---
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
        /// Bound to typed combo text: a non-blank value not yet among the suggestions is added to
        /// them and becomes the current description; blank or already known values are ignored by
        /// the setter. The getter mirrors MeasureDescription. A new name reaches the handler's
        /// store only when a descriptor using it is added.
        /// </summary>
        public string NewDescriptionHelper
        {
            get { return MeasureDescription; }
            set
            {
                if (!String.IsNullOrWhiteSpace(value) && !DescriptionHelper.Contains(value)){
                    DescriptionHelper.Add(value);
                    MeasureDescription = value;
                }
            }
        }
        /// <summary>
        /// Description for the next new descriptor; the MDSelected setter also copies the selected
        /// descriptor's Description here, and UpdateDistanceCommandAction uses this text in its
        /// duplicate check.
        /// </summary>
        public string MeasureDescription
        {
            get { return _measureDescription; }
            set
            {
                _measureDescription = value;
                OnPropertyChanged("MeasureDescription");
            }
        }
        public string Distance
        {
            get { return _distance; }
            set
            {
                _distance = value;
                OnPropertyChanged("Distance");
            }
        }
        /// <summary>
        /// Rebuilds the full list of enum values at each read so they can be bound as choices; the
        /// same holds for LawLimits and UnitTimes below.
        /// </summary>
        public IEnumerable<UnitDistanceEnum> UnitDistances { get { return Enum.GetValues(typeof(UnitDistanceEnum)).Cast<UnitDistanceEnum>(); } }
        public UnitDistanceEnum UnitDistanceSelected
        {
            get { return _unitDistanceSelected; }
            set
            {
                _unitDistanceSelected = value;
                OnPropertyChanged("UnitDistanceSelected");
            }
        }
        /// <summary>
        /// Passes straight through to the point's DescList, so adding, removing or moving items
        /// here changes the point itself; the setter swaps the point's whole collection.
        /// </summary>
        public ObservableCollection<MeasureDescriptor> MDList
        {
            get { return Mp.DescList; }

            set
            {
                Mp.DescList = value;
                OnPropertyChanged("MDList");
            }
        }
        public IEnumerable<LawLimitEnum> LawLimits { get { return Enum.GetValues(typeof(LawLimitEnum)).Cast<LawLimitEnum>(); } }
        public LawLimitEnum LawLimitSelected
        {
            get { return _lawLimitSelected; }
            set
            {
                _lawLimitSelected = value;
                OnPropertyChanged("LawLimitSelected");
            }

        }
        public IEnumerable<UnitTimeEnum> UnitTimes { get { return Enum.GetValues(typeof(UnitTimeEnum)).Cast<UnitTimeEnum>(); } }
        public UnitTimeEnum UnitTimeSelected
        {
            get { return _unitTimeSelected; }
            set
            {
                _unitTimeSelected = value;
                OnPropertyChanged("UnitTimeSelected");
            }
        }
        public ObservableCollection<string> TimeHelper
        {
            get { return _timeHelper; }
            set
            {
                _timeHelper = value;
                OnPropertyChanged("TimeHelper");
            }
        }
        /// <summary>
        /// Same pattern as NewDescriptionHelper: a non-blank unknown value is appended to the time
        /// presets and becomes the current Time.
        /// </summary>
        public string NewTimeHelper
        {
            get { return Time; }
            set
            {
                if (!String.IsNullOrWhiteSpace(value) && !TimeHelper.Contains(value)){
                    TimeHelper.Add(value);
                    Time = value;
                }
            }
        }
        public string Time
        {
            get { return _time; }
            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }
        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }
        /// <summary>
        /// Selecting a descriptor also copies its Description into MeasureDescription; setting null
        /// clears the flag but leaves the field text as it was.
        /// </summary>
        public MeasureDescriptor MDSelected
        {
            get { return _mDSelected; }
            set
            {
                _mDSelected = value;
                // Keeping the flag derived from null-ness here keeps the commands that test it in
                // step with selection changes made by the view.
                IsMeasureDescriptorSelected = value != null;
                if(value != null) MeasureDescription = value.Description;
                OnPropertyChanged("MDSelected");
            }

        }
        /// <summary>
        /// Updates IsMeasureSelected to match; DeleteSelectedMeasure tests the flag, while the move
        /// and noise commands test the object.
        /// </summary>
        public Measure MSelected
        {
            get { return _mSelected; }
            set
            {
                _mSelected = value;
                IsMeasureSelected = value != null;
                OnPropertyChanged("MSelected");
            }
        }
        public Graph GraphSelected
        {
            get { return _graphSelected; }
            set
            {
                _graphSelected = value;
                IsGraphSelected = value != null;
                OnPropertyChanged("GraphSelected");
            }
        }
        public Photo PhotoSelected
        {
            get { return _photoSelected; }
            set
            {
                _photoSelected = value;
                IsPhotoSelected = value != null;
                OnPropertyChanged("PhotoSelected");
            }
        }
        /// <summary>
        /// New name for the selected descriptor; UpdateDescriptionToModifyCommandAction empties it
        /// after a rename and after a refused one.
        /// </summary>
        public string DescriptionToModify
        {
            get { return _descriptionToModify; }
            set
            {
                _descriptionToModify = value;
                OnPropertyChanged("DescriptionToModify");
            }
        }
        public DelegateCommand AddMeasureDescriptor { get; set; }
        public DelegateCommand DeleteSelectedMeasureDescriptor { get; set; }
        public DelegateCommand UpdateDistance { get; set; }
        public DelegateCommand AddMeasure { get; set; }
        public DelegateCommand AddMeasuresFromFile { get; set; }
        public DelegateCommand DeleteSelectedMeasure { get; set; }
        public DelegateCommand DeselectMeasureDescriptor { get; set; }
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
        public DelegateCommand MoveUpMeasureDescriptor { get; set; }
        public DelegateCommand MoveDownMeasureDescriptor { get; set; }
        public DelegateCommand MoveUpMeasure { get; set; }
        public DelegateCommand MoveDownMeasure { get; set; }
        public DelegateCommand SetNoise { get; set; }
        public DelegateCommand MoveUpGraph { get; set; }
        public DelegateCommand MoveDownGraph { get; set; }
        public DelegateCommand MoveUpPhoto { get; set; }
        public DelegateCommand MoveDownPhoto { get; set; }
        public DelegateCommand UpdateDescriptionToModify { get; set; }
        /// <summary>
        /// Replacing the point raises only "Mp"; MDList and IndexAndPlace are neither rebuilt nor
        /// re-raised.
        /// </summary>
        public MeasurePointROA Mp
        {
            get { return _measurePoint; }
            set
            {
                _measurePoint = value;
                OnPropertyChanged("Mp");
            }
        }
        public string IndexAndPlace
        {
            get { return _indexAndPlace; }
            set
            {
                _indexAndPlace = value;
                OnPropertyChanged("IndexAndPlace");
            }
        }
        private bool CanAddMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Builds a descriptor from the description, the distance text and the selected unit. A
        /// blank description, an unparsable or negative distance, and a description, distance and
        /// unit triple already in the list are refused with a dialog. An empty distance is stored
        /// as -1. On success the description name is saved through the handler under the module and
        /// the new descriptor becomes the selection.
        /// </summary>
        private void AddMeasureDescriptorCommandAction()
        {
            if (!String.IsNullOrWhiteSpace(MeasureDescription))
            {
                if (String.IsNullOrEmpty(Distance))
                {
                    // -1 stands for no distance: a second descriptor with the same description and
                    // unit and no distance is a duplicate, while the same description with another
                    // unit is allowed.
                    double distance = -1;
                    if (!MDList.Any(p => p.Description == MeasureDescription && p.Distance == distance && p.UnitDistance == UnitDistanceSelected))
                    {
                        MeasureDescriptor desc = new MeasureDescriptor() { Description = MeasureDescription, Distance = distance, UnitDistance = UnitDistanceSelected };
                        MDList.Add(desc);
                        // Saves the description name for future suggestions; the handler decides
                        // what happens to a name it already stores.
                        _jDH.UpdateTaskPlaceDescription(new TaskPlaceDescriptionDBModel() { Module = _module, Name = MeasureDescription });
                        MDSelected = desc;
                    }
                    else _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione di questo tipo!", MessageDialogStyle.Affirmative);
                }
                else
                {
                    try {
                        // Spaces are removed and dots turned into commas before Double.Parse reads
                        // the text in the current culture; e.g. " 2.5" becomes "2,5". The cleaned
                        // text is written back to Distance, so the field shows it.
                        if (Distance.Contains(" ")) Distance = Distance.Replace(" ", "");
                        if (Distance.Contains(".")) Distance = Distance.Replace(".", ",");
                        double distance = Double.Parse(Distance);
                        // Zero passes; only values below zero are refused, and the field keeps its
                        // text for correction.
                        if (distance < 0) _dialCoord.ShowMessageAsync(this, "Errore", "Non sono ammessi valori negativi!", MessageDialogStyle.Affirmative);
                        else if (!MDList.Any(p => p.Description == MeasureDescription && p.Distance == distance && p.UnitDistance == UnitDistanceSelected))
                        {
                            MeasureDescriptor desc = new MeasureDescriptor() { Description = MeasureDescription, Distance = distance, UnitDistance = UnitDistanceSelected };
                            // Cleared only on success; after a duplicate dialog the text stays in
                            // the field.
                            Distance = "";
                            MDList.Add(desc);
                            _jDH.UpdateTaskPlaceDescription(new TaskPlaceDescriptionDBModel() { Module = _module, Name = MeasureDescription });
                            MDSelected = desc;
                        }
                        else _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione con distanza di questo tipo!", MessageDialogStyle.Affirmative);
                    }
                    catch (Exception) {
                        // Any parse failure lands here and empties the field, including text made
                        // only of spaces, which is not caught by IsNullOrEmpty and becomes ""
                        // after the replace.
                        Distance = "";
                        _dialCoord.ShowMessageAsync(this, "Errore", "Valore di distanza non valido!", MessageDialogStyle.Affirmative);
                    }
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Il campo descrizione deve essere compilato!", MessageDialogStyle.Affirmative);
        }
        private bool CanDeleteMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Removes the selected descriptor, and with it the measures, graphs and photos it holds.
        /// The removed descriptor is sent with "RefreshList" while MDSelected still refers to it,
        /// and the selection is cleared afterwards.
        /// </summary>
        private void DeleteSelectedMeasureDescriptorCommandAction()
        {
            if (IsMeasureDescriptorSelected)
            {
                MDList.Remove(MDSelected);
                NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                Messenger.Default.Send(msg);
                // Afterwards MDSelected is null, the four selection flags are false and Value is
                // empty.
                DeselectMeasureDescriptorCommandAction();
                ClearFields();
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la descrizione che si vuole eliminare!", MessageDialogStyle.Affirmative);
        }

        private bool CanUpdateDistance()
        {
            return true;
        }
        /// <summary>
        /// Changes the distance and unit of the selected descriptor in place and rewrites the
        /// Parent label of each of its graphs to match. Empty text sets the distance to -1 and the
        /// label to the bare description, while a number gives "description - distance unit".
        /// Whatever the outcome, error dialogs included, the method then sends "RefreshList" and
        /// clears both the measure and the descriptor selection.
        /// </summary>
        private void UpdateDistanceCommandAction()
        {
            if (IsMeasureDescriptorSelected)
            {
                MeasureDescriptor descriptor = MDSelected;
                if (String.IsNullOrEmpty(Distance)){
                    double newDist = -1;
                    // The check compares against MeasureDescription and runs over the whole list,
                    // the selected descriptor included, so submitting its current distance and
                    // unit again is refused.
                    if (!MDList.Any(p => p.Description == MeasureDescription && p.Distance == newDist && p.UnitDistance == UnitDistanceSelected)){
                        descriptor.Distance = newDist;
                        descriptor.UnitDistance = UnitDistanceSelected;
                        foreach (Graph g in descriptor.GraphsList)
                        {
                            g.Parent = descriptor.Description;
                        }
                    }
                    else _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione di questo tipo!", MessageDialogStyle.Affirmative);
                }
                else
                {
                    try {
                        if (Distance.Contains(" ")) Distance = Distance.Replace(" ", "");
                        if (Distance.Contains(".")) Distance = Distance.Replace(".", ",");
                        double newDist = Double.Parse(Distance);
                        if (newDist < 0) _dialCoord.ShowMessageAsync(this, "Errore", "Non sono ammessi valori negativi!", MessageDialogStyle.Affirmative);
                        else if (!MDList.Any(p => p.Description == MeasureDescription && p.Distance == newDist && p.UnitDistance == UnitDistanceSelected)){
                            descriptor.Distance = newDist;
                            descriptor.UnitDistance = UnitDistanceSelected;
                            foreach (Graph g in descriptor.GraphsList)
                            {
                                // The double is formatted in the current culture; e.g. description
                                // "Hall", distance 2.5 and unit U give "Hall - 2,5 U" where the
                                // decimal mark is a comma.
                                g.Parent = descriptor.Description + " - " + descriptor.Distance + " " + descriptor.UnitDistance;
                            }
                            Distance = "";
                        }
                        else _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione con distanza di questo tipo!", MessageDialogStyle.Affirmative);
                    }
                    catch (Exception) {
                        Distance = "";
                        _dialCoord.ShowMessageAsync(this, "Errore", "Valore di distanza non valido!", MessageDialogStyle.Affirmative);
                    }
                }
                // Reached after every branch above, so the selection is dropped even when the
                // update was refused; ShowMessageAsync is not awaited, so the method does not wait
                // for a dialog to close.
                NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                Messenger.Default.Send(msg);
                DeselectMeasureCommandAction();
                DeselectMeasureDescriptorCommandAction();
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la descrizione di cui si vuole aggiornare la distanza!", MessageDialogStyle.Affirmative);
        }

        private bool CanAddMeasure()
        {
            return true;
        }
        /// <summary>
        /// Adds one measure for the selected law limit to the selected descriptor. Time must parse
        /// as a non-negative integer and Value as a non-negative number, and limits a and b also
        /// require a duration of exactly 28800 seconds. The measure then goes through Calculator
        /// and is inserted with AddSorted. For limits n and m an o measure may be added
        /// automatically, and the descriptor's graphs are updated once all additions are done.
        /// </summary>
        private void AddMeasureCommandAction()
        {
            if (IsMeasureDescriptorSelected)
            {
                if (!String.IsNullOrWhiteSpace(Time) && !String.IsNullOrWhiteSpace(Value))
                {
                    // Allows one measure per LawLimit value in each descriptor; a second one for
                    // the same limit is refused before any parsing.
                    if (!MDSelected.List.Any(p => p.LawLimit == LawLimitSelected))
                    {
                        // LawLimit and UnitTime are set first because TransformTimeToSeconds below
                        // reads the unit and the time from this measure.
                        Measure misura = new Measure() { LawLimit = LawLimitSelected, UnitTime = UnitTimeSelected };
                        try {
                            // Int32.Parse refuses decimals such as "1.5" and values beyond int
                            // range; both end in the general catch with the numeric-values
                            // message.
                            int time = Int32.Parse(Time);
                            // An ApplicationException carries its own text to the first catch,
                            // which shows it as it is; any other exception gets the generic
                            // message.
                            if (time < 0) throw new ApplicationException("Inserito valore negativo!");
                            misura.Time = time;
                            if (Value.Contains(" ")) Value = Value.Replace(" ", "");
                            // Value is normalised to the invariant format: spaces removed, comma
                            // to dot, e to E; e.g. "3,2 e-3" becomes "3.2E-3", which parses to
                            // 0.0032. The cleaned text is written back into the field.
                            if (Value.Contains(",")) Value = Value.Replace(",", ".");
                            if (Value.Contains("e")) Value = Value.Replace("e", "E");
                            double measuredValue = Double.Parse(Value, CultureInfo.InvariantCulture.NumberFormat);
                            if (measuredValue < 0) throw new ApplicationException("Inserito valore negativo!");
                            int timeSeconds = new Calculator().TransformTimeToSeconds(misura.UnitTime, misura.Time);
                            // For a and b the converted duration must equal 28800 s, that is 8 ×
                            // 3600; any unit and time pair that converts to that value passes.
                            if (LawLimitSelected == LawLimitEnum.a || LawLimitSelected == LawLimitEnum.b)
                            {
                                if (timeSeconds != 28800) throw new ApplicationException("Per i limiti a e b è ammesso esclusivamente un tempo di 8 ore!");
                            }
                            // Value is set only after every check has passed, and the measure
                            // reaches the list only in the next block, so a refused input adds
                            // nothing.
                            misura.Value = measuredValue;
                        }
                        catch (ApplicationException e) {
                            _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                            return;
                        }
                        catch (Exception) {
                            _dialCoord.ShowMessageAsync(this, "Errore", "Ricontrollare i valori inseriti (alcuni devono essere solo numerici)!", MessageDialogStyle.Affirmative);
                            return;
                        }
                        try
                        {
                            // Replaces the measure with the calculator's analysed result; an
                            // exception from it, from AddSorted or from the graph update shows its
                            // message and skips ClearFields.
                            misura = new Calculator(misura).MeasureAnalyzed;
                            MDSelected.AddSorted(MDSelected.List, misura, null);
                            // The sender is the measure currently selected, which may be null, not
                            // the one just added.
                            NotificationMessage msg = new NotificationMessage(MSelected, "RefreshList");
                            Messenger.Default.Send(msg);
                            // An n measure brings an o measure at 10 s with the same value, unless
                            // the descriptor already has an o measure; the extra measure goes
                            // through the calculator like any other.
                            if (misura.LawLimit == LawLimitEnum.n)
                            {
                                if (!MDSelected.List.Any(p => p.LawLimit == LawLimitEnum.o))
                                {
                                    Measure peakMeasure = new Measure() { LawLimit = LawLimitEnum.o, UnitTime = UnitTimeEnum.s, Time = 10, Value = misura.Value };
                                    peakMeasure = new Calculator(peakMeasure).MeasureAnalyzed;
                                    MDSelected.AddSorted(MDSelected.List, peakMeasure, null);
                                }
                            }
                            if (misura.LawLimit == LawLimitEnum.m)
                            {
                                // For m the extra o measure is skipped only when the unit is
                                // seconds and the time is under 10; e.g. m at 5 s adds none, while
                                // m at 10 s, or at any time in another unit, adds one.
                                if (misura.UnitTime != UnitTimeEnum.s || misura.Time >= 10)
                                {
                                    if (!MDSelected.List.Any(p => p.LawLimit == LawLimitEnum.o))
                                    {
                                        Measure peakMeasure = new Measure() { LawLimit = LawLimitEnum.o, UnitTime = UnitTimeEnum.s, Time = 10, Value = misura.Value };
                                        peakMeasure = new Calculator(peakMeasure).MeasureAnalyzed;
                                        MDSelected.AddSorted(MDSelected.List, peakMeasure, null);
                                    }
                                }
                            }
                            // Called once after all additions, so it also covers the automatic o
                            // measure.
                            MDSelected.UpdateGraphsAfterAdding();
                            // Clears only Value; Time and the selected limit and unit stay for the
                            // next entry.
                            ClearFields();
                        }
                        catch (Exception e)
                        {
                            _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                        }
                    }
                    else _dialCoord.ShowMessageAsync(this, "Errore", "La descrizione selezionata contiene già un limite di questo tipo!", MessageDialogStyle.Affirmative);
                }
                else _dialCoord.ShowMessageAsync(this, "Errore", "Tutti i campi devono essere compilati!", MessageDialogStyle.Affirmative);
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima una descrizione!", MessageDialogStyle.Affirmative);
        }
        private bool CanAddMeasuresFromFile()
        {
            return true;
        }
        /// <summary>
        /// Fills the measures of a descriptor from a .txt or .xlsx file. FileParserROA reads the
        /// file. When it reports several records per limit, the user picks maximum values
        /// (affirmative) or averages (negative); otherwise maximums are used. The six values seed a
        /// MeasuresROAViewModel for the selected descriptor, which computes its results and is
        /// passed on through the messenger to be shown.
        /// </summary>
        private async void AddMeasuresFromFileCommandAction()
        {
            // Both conditions are needed: a descriptor must be selected and have no measures yet,
            // otherwise a dialog explains both requirements.
            if (IsMeasureDescriptorSelected && MDSelected.List.Count == 0)
            {
                OpenFileDialog op = new OpenFileDialog();
                op.Filter = "Data files (*.txt, *.xlsx) | *.txt; *.xlsx;";
                // The dialog result is not read; a cancel leaves FileName empty, which the next
                // test treats as no file chosen.
                op.ShowDialog();
                string file = op.FileName;
                if (op.FileName != "")
                {
                    try
                    {
                        // Parsing and the later calculation share one catch, so any failure in
                        // them shows its message and nothing is sent.
                        FileParserROA parser = new FileParserROA(file);
                        if (parser.IsPossibleAverage)
                        {
                            MetroDialogSettings settings = new MetroDialogSettings()
                            {
                                AffirmativeButtonText = "Valori massimi",
                                NegativeButtonText = "Media dei valori",
                                DefaultButtonFocus = MessageDialogResult.Affirmative
                            };

                            // Awaited, so the choice is known before the view model is built; the
                            // affirmative button, focused by default, selects maximums.
                            if (await _dialCoord.ShowMessageAsync(this, "Avviso", "Dal file inserito risultano presenti più record per ogni riferimento normativo; selezionare in che modo si desidera vengano salvati i dati:", MessageDialogStyle.AffirmativeAndNegative, settings) == MessageDialogResult.Affirmative)
                            {
                                MeasuresROAViewModel measuresViewModel = new MeasuresROAViewModel(MDSelected)
                                {
                                    AValue = parser.GetMaxAValue,
                                    BValue = parser.GetMaxBValue,
                                    CdValue = parser.GetMaxCdValue,
                                    GhiValue = parser.GetMaxGhiValue,
                                    JklValue = parser.GetMaxJklValue,
                                    MnoValue = parser.GetMaxMnoValue
                                };
                                // Results are computed before the message goes out, so the
                                // receiver gets a view model that has already run its calculation.
                                measuresViewModel.ExternalCalculate();
                                NotificationMessage msg = new NotificationMessage(measuresViewModel, "ShowMeasuresROAView");
                                Messenger.Default.Send(msg);
                            }
                            else
                            {
                                MeasuresROAViewModel measuresViewModel = new MeasuresROAViewModel(MDSelected)
                                {
                                    AValue = parser.GetMeanAValue,
                                    BValue = parser.GetMeanBValue,
                                    CdValue = parser.GetMeanCdValue,
                                    GhiValue = parser.GetMeanGhiValue,
                                    JklValue = parser.GetMeanJklValue,
                                    MnoValue = parser.GetMeanMnoValue
                                };
                                measuresViewModel.ExternalCalculate();
                                NotificationMessage msg = new NotificationMessage(measuresViewModel, "ShowMeasuresROAView");
                                Messenger.Default.Send(msg);
                            }
                        }
                        else
                        {
                            // Without the several-records report no choice is offered and the
                            // maximum getters are used.
                            MeasuresROAViewModel measuresViewModel = new MeasuresROAViewModel(MDSelected)
                            {
                                AValue = parser.GetMaxAValue,
                                BValue = parser.GetMaxBValue,
                                CdValue = parser.GetMaxCdValue,
                                GhiValue = parser.GetMaxGhiValue,
                                JklValue = parser.GetMaxJklValue,
                                MnoValue = parser.GetMaxMnoValue
                            };
                            measuresViewModel.ExternalCalculate();
                            NotificationMessage msg = new NotificationMessage(measuresViewModel, "ShowMeasuresROAView");
                            Messenger.Default.Send(msg);
                        }
                    }
                    catch (Exception e)
                    {
                        await _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                    }
                }
            }
            else await _dialCoord.ShowMessageAsync(this, "Errore", "Per leggere i dati da file è necessario selezionare una descrizione e non avere aggiunto misure in precedenza!", MessageDialogStyle.Affirmative);
        }

        private bool CanAddPhoto()
        {
            return true;
        }
        /// <summary>
        /// Adds a blank Photo to the selected descriptor; with no descriptor selected it does
        /// nothing and shows no message.
        /// </summary>
        private void AddPhotoCommandAction()
        {
            if (IsMeasureDescriptorSelected)
            {
                Photo p = new Photo();
                MDSelected.PhotosList.Add(p);
            }
        }
        private bool CanDeletePhoto()
        {
            return true;
        }
        /// <summary>
        /// Removes the selected photo, clears the selection and sends the descriptor with
        /// "RefreshList".
        /// </summary>
        private void DeleteSelectedPhotoCommandAction()
        {
            if (IsPhotoSelected)
            {
                MDSelected.PhotosList.Remove(PhotoSelected);
                PhotoSelected = null;
                IsPhotoSelected = false;
                NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                Messenger.Default.Send(msg);
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la foto che si vuole eliminare!", MessageDialogStyle.Affirmative);
        }
        private bool CanDeleteMeasure()
        {
            return true;
        }
        /// <summary>
        /// Removes the selected measure and lets the descriptor rebuild its graphs; the graph
        /// selection is cleared because the selected graph may have gone from the list. MSelected
        /// is sent with "RefreshList" but is not cleared here.
        /// </summary>
        private void DeleteSelectedMeasureCommandAction()
        {
            if (IsMeasureSelected)
            {
                MDSelected.List.Remove(MSelected);
                MDSelected.UpdateGraphsAfterDeleting();
                GraphSelected = null;
                IsGraphSelected = false;
                NotificationMessage msg = new NotificationMessage(MSelected, "RefreshList");
                Messenger.Default.Send(msg);
                ClearFields();
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima la misura che si vuole eliminare!", MessageDialogStyle.Affirmative);
        }
        private bool CanDeselectMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Clears the descriptor selection and the measure, graph and photo flags, so the commands
        /// that test those flags refuse to act until something is selected again. The selected
        /// measure, graph and photo objects are left as they are.
        /// </summary>
        private void DeselectMeasureDescriptorCommandAction()
        {
            if (IsMeasureDescriptorSelected)
            {
                MDSelected = null;
                IsMeasureDescriptorSelected = false;
                IsMeasureSelected = false;
                IsGraphSelected = false;
                IsPhotoSelected = false;
                ClearFields();
                OnPropertyChanged("MDSelected");
            }
        }
        private bool CanDeselectMeasure()
        {
            return true;
        }
        /// <summary>
        /// Clears the measure selection and the Value field; does nothing when no measure is
        /// flagged as selected.
        /// </summary>
        private void DeselectMeasureCommandAction()
        {
            if (IsMeasureSelected)
            {
                MSelected = null;
                IsMeasureSelected = false;
                ClearFields();
                OnPropertyChanged("MSelected");
            }
        }
        private bool CanDeselectGraph()
        {
            return true;
        }
        /// <summary>
        /// Clears the graph selection and the Value field; does nothing when no graph is flagged as
        /// selected.
        /// </summary>
        private void DeselectGraphCommandAction()
        {
            if (IsGraphSelected)
            {
                GraphSelected = null;
                IsGraphSelected = false;
                ClearFields();
                OnPropertyChanged("GraphSelected");
            }
        }
        private bool CanDeselectPhoto()
        {
            return true;
        }
        /// <summary>
        /// Unlike the other deselect commands, this one leaves Value untouched.
        /// </summary>
        private void DeselectPhotoCommandAction()
        {
            if (IsPhotoSelected)
            {
                PhotoSelected = null;
                IsPhotoSelected = false;
            }
        }

        private bool CanAddGraphLocation()
        {
            return true;
        }
        /// <summary>
        /// Lets the user pick an image for the selected graph. Every graph of every descriptor on
        /// this point is checked for the same path, and a match shows one awaited warning, but the
        /// path is still assigned. Status true marks the graph as having an image, which switches
        /// SetOrViewGraph to viewing and lets ViewGraph act.
        /// </summary>
        private async void AddGraphLocationCommandAction()
        {
            if (IsGraphSelected)
            {
                // Keeps the warning to a single dialog even when several graphs already use the
                // path.
                bool sayOnce = true;
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "Image files (*.jpg, *.jpeg, *.png, *.bmp) | *.jpg; *.jpeg; *.png; *.bmp";
                dialog.ShowDialog();
                string fullPath = dialog.FileName;
                if (dialog.FileName != "")
                {
                    // Only this point's descriptors are searched, read through the field rather
                    // than Mp; graphs on other points are not checked.
                    foreach (MeasureDescriptor md in _measurePoint.DescList)
                    {
                        foreach (Graph g in md.GraphsList)
                        {
                            if (g.Location == fullPath && sayOnce)
                            {
                                sayOnce = false;
                                await _dialCoord.ShowMessageAsync(this, "Avviso", "Il grafico che si sta inserendo è già in uso relativamente ad un'altra misura!", MessageDialogStyle.Affirmative);
                            }

                        }
                    }
                    GraphSelected.Location = fullPath;
                    GraphSelected.Status = true;
                }
            }
        }
        private bool CanSetOrViewGraph()
        {
            return true;
        }
        /// <summary>
        /// With an image already set, it asks for the graph view through the messenger; otherwise
        /// it runs the same pick-and-warn steps as AddGraphLocationCommandAction.
        /// </summary>
        private async void SetOrViewGraphCommandAction()
        {
            if (IsGraphSelected)
            {
                if (GraphSelected.Status)
                {
                    NotificationMessage msg = new NotificationMessage(GraphSelected, "ShowGraphView");
                    // The messenger calls recipients synchronously, so this try catches exceptions
                    // thrown while the graph view is opened.
                    try
                    {
                        Messenger.Default.Send(msg);
                    }
                    catch (Exception e)
                    {
                        await _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                    }
                }
                else
                {
                    bool sayOnce = true;
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = "Image files (*.jpg, *.jpeg, *.png, *.bmp) | *.jpg; *.jpeg; *.png; *.bmp";
                    dialog.ShowDialog();
                    string fullPath = dialog.FileName;
                    if (dialog.FileName != "")
                    {
                        foreach (MeasureDescriptor md in _measurePoint.DescList)
                        {
                            foreach (Graph g in md.GraphsList)
                            {
                                if (g.Location == fullPath && sayOnce)
                                {
                                    sayOnce = false;
                                    await _dialCoord.ShowMessageAsync(this, "Avviso", "Il grafico che si sta inserendo è già in uso relativamente ad un'altra misura!", MessageDialogStyle.Affirmative);
                                }
                                   
                            }
                        }
                        GraphSelected.Location = fullPath;
                        GraphSelected.Status = true;
                    }
                }
            }
        }
        private bool CanClearGraphLocation()
        {
            return true;
        }
        /// <summary>
        /// Empties the path and sets Status false, so the next SetOrViewGraph opens the file dialog
        /// and ViewGraph does nothing.
        /// </summary>
        private void ClearGraphLocationCommandAction()
        {
            if (IsGraphSelected)
            {
                GraphSelected.Location = "";
                GraphSelected.Status = false;
            }
        }
        private bool CanViewGraph()
        {
            return true;
        }
        /// <summary>
        /// Shows the graph only when one is selected and has an image; otherwise it does nothing
        /// and shows no message.
        /// </summary>
        private void ViewGraphCommandAction()
        {
            if (IsGraphSelected && GraphSelected.Status)
            {
                NotificationMessage msg = new NotificationMessage(GraphSelected, "ShowGraphView");
                try
                {
                    Messenger.Default.Send(msg);
                }
                catch (Exception e)
                {
                    _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
                }
            }
        }
        private bool CanClearPhotoLocation()
        {
            return true;
        }
        /// <summary>
        /// Empties the path of the selected photo; the Photo itself stays in the list.
        /// </summary>
        private void ClearPhotoLocationCommandAction()
        {
            if (IsPhotoSelected)
            {
                PhotoSelected.Location = "";
            }
        }
        private bool CanAddPhotoLocation()
        {
            return true;
        }
        /// <summary>
        /// Photos accept only .jpg and .jpeg, and unlike graphs there is no check for a path
        /// already in use.
        /// </summary>
        private void AddPhotoLocationCommandAction()
        {
            if (IsPhotoSelected)
            {
                OpenFileDialog op = new OpenFileDialog();
                op.Filter = "Image files (*.jpg, *.jpeg) | *.jpg; *.jpeg";
                op.ShowDialog();
                string file = op.FileName;
                if (op.FileName != "")
                {
                    PhotoSelected.Location = file;
                }
            }
        }
        private bool CanMoveUpMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected descriptor up by one place; at index 0 the new index is -1 and
        /// nothing happens. The order of MDList is the order of the point's DescList.
        /// </summary>
        private void MoveUpMeasureDescriptorCommandAction()
        {
            if (MDSelected != null)
            {
                int oldIndex = MDList.IndexOf(MDSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    MDList.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("MDSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna descrizione selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveDownMeasureDescriptor()
        {
            return true;
        }
        /// <summary>
        /// Moves down by one place; e.g. with 3 descriptors the one at index 2 would go to 3, which
        /// exceeds Count - 1 = 2, so nothing happens.
        /// </summary>
        private void MoveDownMeasureDescriptorCommandAction()
        {
            if (MDSelected != null)
            {
                int oldIndex = MDList.IndexOf(MDSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= MDList.Count - 1)
                {
                    MDList.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("MDSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna decrizione selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveUpMeasure()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected measure up by one place within the selected descriptor's list; at
        /// index 0 nothing happens. New measures are still placed by AddSorted.
        /// </summary>
        private void MoveUpMeasureCommandAction()
        {
            if (MSelected != null)
            {
                int oldIndex = MDSelected.List.IndexOf(MSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    MDSelected.List.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(MSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("MSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna misura selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveDownMeasure()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected measure down by one place; the last one stays where it is.
        /// </summary>
        private void MoveDownMeasureCommandAction()
        {
            if (MSelected != null)
            {
                int oldIndex = MDSelected.List.IndexOf(MSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= MDSelected.List.Count - 1)
                {
                    MDSelected.List.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(MSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("MSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna misura selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanSetNoise()
        {
            return true;
        }
        /// <summary>
        /// Sets CountsValue on the selected measure and updates the descriptor's graphs; this
        /// command only ever sets it to true.
        /// </summary>
        private void SetNoiseCommandAction() {
            if (MSelected != null) {
                MSelected.CountsValue = true;
                MDSelected.UpdateGraphsAfterAdding();
                NotificationMessage msg = new NotificationMessage(MSelected, "RefreshList");
                Messenger.Default.Send(msg);
                OnPropertyChanged("MSelected");
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna misura selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveUpGraph()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected graph up by one place in the selected descriptor's graph list; the
        /// first one stays where it is.
        /// </summary>
        private void MoveUpGraphCommandAction()
        {
            if (GraphSelected != null)
            {
                int oldIndex = MDSelected.GraphsList.IndexOf(GraphSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    MDSelected.GraphsList.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(GraphSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("GraphSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessun grafico selezionato!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveDownGraph()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected graph down by one place; the last one stays where it is.
        /// </summary>
        private void MoveDownGraphCommandAction()
        {
            if (GraphSelected != null)
            {
                int oldIndex = MDSelected.GraphsList.IndexOf(GraphSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= MDSelected.GraphsList.Count - 1)
                {
                    MDSelected.GraphsList.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(GraphSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("GraphSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessun grafico selezionato!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveUpPhoto()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected photo up by one place in the selected descriptor's photo list; the
        /// first one stays where it is.
        /// </summary>
        private void MoveUpPhotoCommandAction()
        {
            if (PhotoSelected != null)
            {
                int oldIndex = MDSelected.PhotosList.IndexOf(PhotoSelected);
                int newIndex = oldIndex - 1;
                if (newIndex >= 0)
                {
                    MDSelected.PhotosList.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(PhotoSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("PhotoSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna foto selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanMoveDownPhoto()
        {
            return true;
        }
        /// <summary>
        /// Moves the selected photo down by one place; the last one stays where it is.
        /// </summary>
        private void MoveDownPhotoCommandAction()
        {
            if (PhotoSelected != null)
            {
                int oldIndex = MDSelected.PhotosList.IndexOf(PhotoSelected);
                int newIndex = oldIndex + 1;
                if (newIndex <= MDSelected.PhotosList.Count - 1)
                {
                    MDSelected.PhotosList.Move(oldIndex, newIndex);
                    NotificationMessage msg = new NotificationMessage(PhotoSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                    OnPropertyChanged("PhotoSelected");
                }
            }
            else _dialCoord.ShowMessageAsync(this, "Errore", "Nessuna foto selezionata!", MessageDialogStyle.Affirmative);
        }
        private bool CanUpdateDescriptionToModify()
        {
            return true;
        }
        /// <summary>
        /// Renames the selected descriptor to DescriptionToModify and rewrites the Parent label of
        /// its graphs. A name no descriptor uses is applied at once. If other descriptors already
        /// use the name, the rename is refused only when one of them also has the same distance and
        /// unit, which keeps the description, distance and unit triple unique. The new name is not
        /// added to the suggestions or saved through the handler.
        /// </summary>
        private async void UpdateDescriptionToModifyCommandAction()
        {
            if (IsMeasureDescriptorSelected && !String.IsNullOrEmpty(DescriptionToModify))
            {
                if (!MDList.Any(p => p.Description == DescriptionToModify))
                {
                    MDSelected.Description = DescriptionToModify;
                    DescriptionToModify = "";
                    foreach (Graph g in MDSelected.GraphsList)
                    {
                        // A distance of -1, the no-distance value, leaves the label as the bare
                        // description; e.g. "Hall" at 2 with unit U gives "Hall - 2 U".
                        if (MDSelected.Distance >= 0) g.Parent = MDSelected.Description + " - " + MDSelected.Distance + " " + MDSelected.UnitDistance;
                        else g.Parent = MDSelected.Description;
                    }
                    NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                }
                else
                {
                    // When the new name equals the current one this list includes the selected
                    // descriptor, which matches its own distance and unit, so renaming to the same
                    // name is always refused.
                    var sameDescription = MDList.Where(p => p.Description == DescriptionToModify).ToList();
                    foreach (MeasureDescriptor md in sameDescription)
                    {
                        // The description alone may repeat; only a full match of description,
                        // distance and unit is refused.
                        if (md.Distance == MDSelected.Distance && md.UnitDistance == MDSelected.UnitDistance)
                        {
                            DescriptionToModify = "";
                            await _dialCoord.ShowMessageAsync(this, "Errore", "La lista contiene già una descrizione di questo tipo!", MessageDialogStyle.Affirmative);
                            return;
                        }
                    }
                    // Same steps as the branch above, reached only when no descriptor with the
                    // name shares the distance and unit.
                    MDSelected.Description = DescriptionToModify;
                    DescriptionToModify = "";
                    foreach (Graph g in MDSelected.GraphsList)
                    {
                        if (MDSelected.Distance >= 0) g.Parent = MDSelected.Description + " - " + MDSelected.Distance + " " + MDSelected.UnitDistance;
                        else g.Parent = MDSelected.Description;
                    }
                    NotificationMessage msg = new NotificationMessage(MDSelected, "RefreshList");
                    Messenger.Default.Send(msg);
                }
            }
            else await _dialCoord.ShowMessageAsync(this, "Errore", "Il campo descrizione deve essere compilato!", MessageDialogStyle.Affirmative);
        }
        /// <summary>
        /// Resets only the measured-value field; Time, Distance and the description fields keep
        /// their text.
        /// </summary>
        private void ClearFields()
        {
            Value = "";
            OnPropertyChanged("Value");
        }
        /// <summary>
        /// Handles notifications from anywhere in the app: for "FileNotFound" the sender is cast to
        /// Exception and its message is shown, and other notifications are ignored. A sender of
        /// another type would make the cast throw.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "FileNotFound")
            {
                Exception e = (Exception)msg.Sender;
                _dialCoord.ShowMessageAsync(this, "Errore", e.Message, MessageDialogStyle.Affirmative);
            }
        }
        /// <summary>
        /// Leaves everything unselected when the point has no descriptors.
        /// </summary>
        private void LookForFirstDescription()
        {
            if (MDList.Any())
            {
                MDSelected = MDList.First();
            }
        }

        // --- IS SELECTED PROPERTIES
        public bool IsMeasureDescriptorSelected
        {
            get { return _isMeasureDescriptorSelected; }
            // Setting a flag does not touch the matching selected object; the deselect commands
            // set both.
            set
            {
                _isMeasureDescriptorSelected = value;
                OnPropertyChanged("IsMeasureDescriptorSelected");
            }
        }
        public bool IsMeasureSelected
        {
            get { return _isMeasureSelected; }
            set
            {
                _isMeasureSelected = value;
                OnPropertyChanged("IsMeasureSelected");
            }
        }
        public bool IsGraphSelected
        {
            get { return _isGraphSelected; }
            set
            {
                _isGraphSelected = value;
                OnPropertyChanged("IsGraphSelected");
            }
        }
        public bool IsPhotoSelected
        {
            get { return _isPhotoSelected; }
            set
            {
                _isPhotoSelected = value;
                OnPropertyChanged("IsPhotoSelected");
            }
        }
    }
}
