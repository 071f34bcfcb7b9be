/*
 * Runs the main window: it holds the page currently shown, which is either this object (the start
 * page) or a ROAViewModel or CEMViewModel for an open document, and it exposes the commands behind
 * menus and shortcuts. The constructor reads module flags from a LicenseHandler and fills a list
 * of warning strings from device-calibration, registration, trial and expiry checks. Saving copies
 * view-model properties into a DocROA or DocCEM and writes it as XML to an .rsf file. Loading
 * tries DocROA first and otherwise DocCEM, each gated by Modules[0] or Modules[1]. Every
 * navigation or load path sets CurrentPageViewModel, IsMain, _filePath and Title together, and
 * other windows are requested through MVVM Light NotificationMessage strings.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// Serves as both the shell and the start page: when CurrentPageViewModel references this
    /// instance, no document is open and IsMain is true.
    /// </summary>
    public class AllViewModels : ViewModelBase
    {
        /// <summary>
        /// Either this instance or the ROA/CEM view model of the open document; the Save paths
        /// branch on its runtime type.
        /// </summary>
        private ViewModelBase _currentPageViewModel;
        /// <summary>
        /// Shared by every dialog in the class. The first argument given to ShowMessageAsync
        /// selects the view that hosts the dialog, which is why calls pass either
        /// CurrentPageViewModel or this depending on which page is on screen at that moment.
        /// </summary>
        private DialogCoordinator _dialCoord;

        /// <summary>
        /// Every path that changes CurrentPageViewModel also updates this flag, so it stays true
        /// exactly while the shell itself is the page. Save, SaveDirect, Open and OpenFromDrop
        /// branch on it.
        /// </summary>
        private bool _isMain;                                       // Mi dice se sono nella pagina principale o meno

        /// <summary>
        /// Ten per-module flags, all false until the LicenseHandler supplies its own list. In this
        /// class index 0 gates ROA documents and index 1 gates CEM documents, while every index
        /// counts toward IsSomeModulesUnblocked.
        /// </summary>
        private List<bool> _modules = new List<bool>(10) { false, false, false, false, false, false, false, false, false, false };

        /// <summary>
        /// Created once in the constructor and exposed as LH. Its RemainingDays,
        /// RemainingTrialDays, HighJacking and GetCode values drive the startup warnings and the
        /// support link, and the instance itself is the sender of the register-window request.
        /// </summary>
        private LicenseHandler _lh;

        /// <summary>
        /// Only the first Save dialog of the session gets the Desktop as InitialDirectory; later
        /// Save dialogs leave InitialDirectory unset.
        /// </summary>
        private bool _isFirstRun = true;

        /// <summary>
        /// Warning texts shown by the start page. The check methods add or remove entries by
        /// substring match on the literal text, so a message's wording is also its lookup key: the
        /// add text and the matching Contains text must be changed together.
        /// </summary>
        private List<string> _messagesToDisplay = new List<string>();

        /// <summary>
        /// A mailto URI built in the constructor, with the customer code placed in the subject when
        /// one is available.
        /// </summary>
        private string _infoAndHelp;

        /// <summary>
        /// Path the current document was last saved to or loaded from, and empty for a new document
        /// or the start page. SaveDirect uses it to choose between overwriting in place and
        /// prompting. Navigation and load code assign this field directly, not through FilePath, so
        /// only the Title change is announced to bindings.
        /// </summary>
        private string _filePath = "";

        private string _title = "";

        /// <summary>
        /// Assembly version, appended after "PelnoDor " in every Title the class builds.
        /// </summary>
        private Version _version;

        /// <summary>
        /// Order matters here: the commands exist before the license is read, the three check
        /// methods all need _lh, and the HighJacking branch runs after them so its Clear discards
        /// whatever warnings they added. Messenger registration comes last.
        /// </summary>
        public AllViewModels()
        {
            // The shell starts as its own page, which is the start-page state every other path
            // tests through IsMain.
            CurrentPageViewModel = this;
            IsMain = true;

            // Read from the running assembly, so Title and the info dialog show the version of the
            // executing build.
            _version = Assembly.GetExecutingAssembly().GetName().Version;

            Title = "PelnoDor " + _version.ToString();

            // One coordinator serves every dialog shown by this instance.
            _dialCoord = new DialogCoordinator();

            // Prism DelegateCommand calls the CanExecute predicate when the UI queries it. In this
            // class RaiseCanExecuteChanged is called only for ShowMessages, so the ROA/CEM
            // predicates are re-read only when the UI asks on its own.
            MoveToRoa = new DelegateCommand(MoveToRoaCommandAction, CanMoveToRoa);
            MoveToCem = new DelegateCommand(MoveToCemCommandAction, CanMoveToCem);
            MoveToMain = new DelegateCommand(MoveToMainCommandAction, CanMoveToMain);
            Save = new DelegateCommand(SaveCommandAction, CanSave);
            SaveDirect = new DelegateCommand(SaveDirectCommandAction, CanSaveDirect);
            Open = new DelegateCommand(OpenCommandAction, CanOpen);
            Register = new DelegateCommand(RegisterCommandAction, CanRegister);

            // The four window and dialog commands; every predicate returns true except
            // CanShowMessages, which follows AreMessages.
            ShowDevices = new DelegateCommand(ShowDevicesCommandAction, CanShowDevices);
            ShowPreferences = new DelegateCommand(ShowPreferencesCommandAction, CanShowPreferences);
            ShowMessages = new DelegateCommand(ShowMessagesCommandAction, CanShowMessages);
            ShowInfo = new DelegateCommand(ShowInfoCommandAction, CanShowInfo);

            // controllo moduli e licenza se ci sono degli errori provvedo a far fare il crash al programma
            try
            {
                // Also supplies RemainingDays, RemainingTrialDays, HighJacking and GetCode, which
                // the constructor reads after this block.
                _lh = new LicenseHandler();

                // Replaces the list reference with the handler's own list and raises "Modules"
                // once; later writes to _modules[i] go into the handler's list.
                Modules = _lh.Modules;
            }
            catch (Exception)
            {
                // Runs on any exception from creating the handler or reading its flags. All ten
                // indices are set to false in whatever list _modules references at that point, so
                // ROA and CEM creation and loading are disabled.
                _modules[0] = false;
                _modules[1] = false;
                _modules[2] = false;
                _modules[3] = false;
                _modules[4] = false;
                _modules[5] = false;
                _modules[6] = false;
                _modules[7] = false;
                _modules[8] = false;
                _modules[9] = false;
            }

            // Controlli sullo stato dei devices

            CheckDevicesCalibrationAlarms();

            // Controlli sul se ho la licenza o se è scaduta la licenza

            CheckIfIsUnblocked();

            // Adds trial and expiry warnings. For example, RemainingTrialDays 12 and RemainingDays
            // 5 add "Giorni di prova rimanenti: 12" and the plural "5 giorni" expiry message.
            CalculateRemainingDays();

            // When the handler reports HighJacking, all ten flags are cleared in place and every
            // earlier warning is replaced by a single message. Because the list reference does not
            // change, the Modules setter raises nothing, so only the two counter properties are
            // announced.
            if (LH.HighJacking)
            {
                _modules[0] = false;
                _modules[1] = false;
                _modules[2] = false;
                _modules[3] = false;
                _modules[4] = false;
                _modules[5] = false;
                _modules[6] = false;
                _modules[7] = false;
                _modules[8] = false;
                _modules[9] = false;
                _messagesToDisplay.Clear();
                _messagesToDisplay.Add("Tentativo di falsificazione licenza in atto");
                OnPropertyChanged("NumberOfMessagesToDisplay");
                OnPropertyChanged("AreMessages");
            }
            
            // The literal "code" is treated as having no customer code to show. Any other value
            // returned by GetCode is embedded in the support mail subject line.
            if(LH.GetCode() != "code")
            {
                InfoAndHelp = "mailto:support@vendor.example?subject=Codice Cliente " + LH.GetCode() + ": Richiesta Informazioni/Assistenza";
            }
            else
            {
                InfoAndHelp = "mailto:support@vendor.example?subject=Richiesta Informazioni/Assistenza";
            }

            // Registers this instance for every NotificationMessage sent through the default
            // messenger; NotificationMessageReceived acts only on "CloseDeviceWindow".
            Messenger.Default.Register<NotificationMessage>(this, NotificationMessageReceived);
        }

        public DelegateCommand MoveToRoa { get; set; }
        public DelegateCommand MoveToCem { get; set; }

        public DelegateCommand MoveToMain { get; set; }
        public DelegateCommand Open { get; set; }

        public DelegateCommand Save { get; set; }

        public DelegateCommand SaveDirect { get; set; }

        public DelegateCommand Register { get; set; }

        public DelegateCommand ShowDevices { get; set; }

        public DelegateCommand ShowMessages { get; set; }

        public DelegateCommand ShowPreferences { get; set; }

        public DelegateCommand ShowInfo { get; set; }

        /// <summary>
        /// The main view is expected to render whichever view model this returns. The setter
        /// compares references, so assigning the page that is already shown raises no change.
        /// </summary>
        public ViewModelBase CurrentPageViewModel
        {
            get
            {
                return _currentPageViewModel;
            }

            set
            {
                if (_currentPageViewModel != value)
                {
                    _currentPageViewModel = value;
                    OnPropertyChanged("CurrentPageViewModel");
                }
            }
        }

        public bool IsMain
        {
            get
            {
                return _isMain;
            }
            set
            {
                if(_isMain != value)
                {
                    _isMain = value;
                    OnPropertyChanged("IsMain");
                }
            }
        }

        /// <summary>
        /// The setter compares list references, not contents. Mutating elements of the current
        /// list, as the constructor's clearing does, raises no "Modules" notification.
        /// </summary>
        public List<bool> Modules
        {
            get
            {
                return _modules;
            }
            set
            {
                if (_modules != value)
                {
                    _modules = value;
                    OnPropertyChanged("Modules");
                }
            }
        }

        /// <summary>
        /// True as soon as any flag is set; for example {false, true, false, …} gives true, while
        /// all false or an empty list gives false. The class never raises a change notification for
        /// this property.
        /// </summary>
        public bool IsSomeModulesUnblocked
        {
            get
            {               
                foreach(bool t in Modules)
                {
                    if (t)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The setter stores a different handler but raises no PropertyChanged and does not
        /// recompute Modules or the warnings.
        /// </summary>
        public LicenseHandler LH
        {
            get
            {
                return _lh;
            }
            set
            {
                if (_lh != value)
                {
                    _lh = value;
                }
            }
        }

        /// <summary>
        /// Returns the field's own List, which sends no collection notifications. Views learn about
        /// changes only through the NumberOfMessagesToDisplay and AreMessages notifications that
        /// each check method raises after editing the list.
        /// </summary>
        public List<string> MessagesToDisplay
        {
            get
            {
                return _messagesToDisplay;
            }
        }

        /// <summary>
        /// Count-based label with Italian singular or plural: 1 gives "1 Avviso", while 0 gives "0
        /// Avvisi" and 3 gives "3 Avvisi".
        /// </summary>
        public string NumberOfMessagesToDisplay
        {
            get
            {
                if(_messagesToDisplay.Count == 1)
                    return _messagesToDisplay.Count + " Avviso";
                return _messagesToDisplay.Count + " Avvisi";
            }
        }

        /// <summary>
        /// True when at least one warning exists; CanShowMessages returns the same value to enable
        /// the ShowMessages command.
        /// </summary>
        public bool AreMessages
        {
            get
            {
                if (_messagesToDisplay.Count > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Raises "InfoAndHelp" only when the text actually changes; it is set once, in the
        /// constructor.
        /// </summary>
        public string InfoAndHelp
        {
            get
            {
                return _infoAndHelp;
            }
            set
            {
                if (_infoAndHelp != value)
                {
                    _infoAndHelp = value;
                    OnPropertyChanged("InfoAndHelp");
                }             
            }
        }

        /// <summary>
        /// Notifying wrapper over _filePath; the methods in this class write the field directly
        /// instead.
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                if (_filePath != value)
                {
                    _filePath = value;
                    OnPropertyChanged("FilePath");
                }
            }
        }

        /// <summary>
        /// Every title change in the class goes through this setter, so the bound window caption
        /// follows navigation, saves and loads.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Only "CloseDeviceWindow" is handled. Device data may have changed while that window was
        /// open, so the calibration warning is recomputed, and ShowMessages is re-queried because
        /// the list may have become empty or non-empty.
        /// </summary>
        private void NotificationMessageReceived(NotificationMessage msg)
        {
            if (msg.Notification == "CloseDeviceWindow")
            {
                CheckDevicesCalibrationAlarms();

                ShowMessages.RaiseCanExecuteChanged();
            }   
        }

        /// <summary>
        /// Enabled only when the ROA module flag (index 0) is set.
        /// </summary>
        private bool CanMoveToRoa()
        {
            return Modules[0];
        }

        /// <summary>
        /// With a document open, the user must confirm before it is replaced, because nothing is
        /// saved first. On the start page the same steps run without asking. FirstOrDefault selects
        /// the first company template, or null if the template list is empty.
        /// </summary>
        private async void MoveToRoaCommandAction()
        {
            if (!IsMain)
            {
                MetroDialogSettings mds = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla"
                };

                if (await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Confermando verrà creato un nuovo documento Roa.", MessageDialogStyle.AffirmativeAndNegative, mds) == MessageDialogResult.Affirmative)
                {
                    var roa = new ROAViewModel();

                    roa.CompanySelected = roa.CompanyTemplateList.FirstOrDefault(); // default

                    CurrentPageViewModel = roa;

                    IsMain = false;

                    // Clearing the path makes the next Ctrl+S on this new document prompt for a
                    // file instead of overwriting the previous document's file.
                    _filePath = "";

                    // A fixed label stands in for the path until the document is first saved.
                    Title = "PelnoDor " + _version.ToString() + " - Nuovo documento ROA";
                }
            }
            else
            {
                var roa = new ROAViewModel();

                roa.CompanySelected = roa.CompanyTemplateList.FirstOrDefault(); // default

                CurrentPageViewModel = roa;

                IsMain = false;

                _filePath = "";

                Title = "PelnoDor " + _version.ToString() + " - Nuovo documento ROA";
            }
        }

        /// <summary>
        /// Enabled only when the CEM module flag (index 1) is set.
        /// </summary>
        private bool CanMoveToCem()
        {
            return Modules[1];
        }

        /// <summary>
        /// Mirrors MoveToRoaCommandAction for CEM documents: confirm only when leaving an open
        /// document, preselect the first company template, and clear the path so the first save
        /// prompts.
        /// </summary>
        private async void MoveToCemCommandAction()
        {
            if (!IsMain)
            {
                MetroDialogSettings mds = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla"
                };

                if (await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Confermando verrà creato un nuovo documento Cem.", MessageDialogStyle.AffirmativeAndNegative, mds) == MessageDialogResult.Affirmative)
                {
                    var cem = new CEMViewModel();

                    cem.CompanySelected = cem.CompanyTemplateList.FirstOrDefault();     // default

                    CurrentPageViewModel = cem;

                    IsMain = false;

                    _filePath = "";

                    Title = "PelnoDor " + _version.ToString() + " - Nuovo documento CEM";
                }
            }
            else
            {
                var cem = new CEMViewModel();

                cem.CompanySelected = cem.CompanyTemplateList.FirstOrDefault();     // default

                CurrentPageViewModel = cem;

                IsMain = false;

                _filePath = "";

                Title = "PelnoDor " + _version.ToString() + " - Nuovo documento CEM";
            }
        }

        /// <summary>
        /// Always enabled; on the start page the command still asks for confirmation and then
        /// leaves the state as it is.
        /// </summary>
        private bool CanMoveToMain()
        {
            return true;
        }

        /// <summary>
        /// After confirmation, the shell becomes the page again and the path is cleared. Unsaved
        /// changes in the closed document are dropped, since nothing is written here.
        /// </summary>
        private async void MoveToMainCommandAction()
        {
            MetroDialogSettings mds = new MetroDialogSettings()
            {
                AffirmativeButtonText = "OK",
                NegativeButtonText = "Annulla"
            };

            if(await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Si è sicuri di voler chiudere il documento corrente?", MessageDialogStyle.AffirmativeAndNegative, mds) == MessageDialogResult.Affirmative)
            {
                CurrentPageViewModel = this;
                IsMain = true;

                _filePath = "";

                Title = "PelnoDor " + _version.ToString();
            }            
        }

        /// <summary>
        /// Always enabled; SaveCommandAction itself ignores the call while the start page is shown.
        /// </summary>
        private bool CanSave()
        {
            return true;
        }

        /// <summary>
        /// Prompts for a target .rsf file and writes the open document there as XML. On success the
        /// document adopts that path, so later Ctrl+S overwrites it. A cancelled dialog leaves
        /// FileName empty, and the method then does nothing.
        /// </summary>
        private async void SaveCommandAction()
        {
            if (!IsMain)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();

                // The flag is cleared the first time through, so only the session's first save
                // dialog opens on the Desktop.
                if (_isFirstRun)
                {
                    _isFirstRun = false;
                    saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); 
                }

                //filtro solo x rsf file
                saveFileDialog.Filter = "RSF-File | *.rsf";

                // The dialog's return value is not checked; an empty FileName is what marks a
                // cancel.
                saveFileDialog.ShowDialog();

                string pathAndFileName = saveFileDialog.FileName;

                if (pathAndFileName != "")
                {            
                    // Creating the writer creates the file, or truncates an existing one, before
                    // the page type is examined.
                    using (StreamWriter sw = new StreamWriter(pathAndFileName))
                    {
                        // The type check is exact, so a subclass of ROAViewModel or CEMViewModel
                        // would match neither branch.
                        if (CurrentPageViewModel.GetType() == typeof(ROAViewModel))
                        {
                            var rorp = (ROAViewModel)CurrentPageViewModel;

                            var serializer = new XmlSerializer(typeof(DocROA));

                            // Snapshot of every persisted ROA property. A property added to the
                            // document must also be added to SaveDirect's copy and to the four
                            // load paths (Open, OpenFromStart and both OpenFromDrop branches), or
                            // it will not round-trip.
                            var dr = new DocROA()
                            {
                                PlanImageStr = rorp.PlanImageStr,
                                FinalPlanImageStr = rorp.FinalPlanImageStr,
                                IsPlanImageActive = rorp.IsPlanImageActive,
                                Customer = rorp.Customer,
                                CustomerAddress = rorp.CustomerAddress,
                                CustomerAddress1 = rorp.CustomerAddress1,
                                Responsible = rorp.Responsible,
                                DocumentNumber = rorp.DocumentNumber,
                                Place = rorp.Place,
                                PlaceAddress = rorp.PlaceAddress,
                                PlaceAddress1 = rorp.PlaceAddress1,
                                Date = rorp.Date,
                                DocList = rorp.List,
                                DocVirtualPointsList = rorp.VirtualPointsList,
                                MeasuresResponsible = rorp.MeasuresResponsible,
                                Name = rorp.Name,
                                Headquarter = rorp.Headquarter,
                                Boss = rorp.Boss,
                                SafetyDelegate = rorp.SafetyDelegate,
                                RSPP = rorp.RSPP,
                                RLS = rorp.RLS,
                                Doctor = rorp.Doctor,
                                GeneralField = rorp.GeneralField,
                                ProductiveField = rorp.ProductiveField,
                                CompanySelected = rorp.CompanySelected
                            };

                            serializer.Serialize(sw, dr);

                            // The path and title change only after Serialize returns, so a
                            // serialization exception leaves the previous path in place.
                            _filePath = pathAndFileName;
                            Title = "PelnoDor " + _version.ToString() + " - " + _filePath;
                        }
                        else if (CurrentPageViewModel.GetType() == typeof(CEMViewModel))
                        {
                            var cem = (CEMViewModel)CurrentPageViewModel;

                            var serializer = new XmlSerializer(typeof(DocCEM));

                            // CEM counterpart of the DocROA snapshot; the same rule applies to
                            // keeping it in step with SaveDirect and the loaders.
                            var dc = new DocCEM()
                            {
                                PlanImageStr = cem.PlanImageStr,
                                FinalPlanImageStr = cem.FinalPlanImageStr,
                                IsPlanImageActive = cem.IsPlanImageActive,
                                Customer = cem.Customer,
                                CustomerAddress = cem.CustomerAddress,
                                CustomerAddress1 = cem.CustomerAddress1,
                                Responsible = cem.Responsible,
                                DocumentNumber = cem.DocumentNumber,
                                Place = cem.Place,
                                PlaceAddress = cem.PlaceAddress,
                                PlaceAddress1 = cem.PlaceAddress1,
                                Date = cem.Date,
                                MeasuresResponsible = cem.MeasuresResponsible,
                                Name = cem.Name,
                                Headquarter = cem.Headquarter,
                                Boss = cem.Boss,
                                SafetyDelegate = cem.SafetyDelegate,
                                RSPP = cem.RSPP,
                                RLS = cem.RLS,
                                Doctor = cem.Doctor,
                                GeneralField = cem.GeneralField,
                                ProductiveField = cem.ProductiveField,
                                DocList = cem.List,
                                DocVirtualPointsList = cem.VirtualPointsList,
                                CompanySelected = cem.CompanySelected
                            };

                            serializer.Serialize(sw, dc);

                            // From here on SaveDirect overwrites this path without prompting.
                            _filePath = pathAndFileName;
                            Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                        }

                        sw.Close();
                    }

                    // Shown after the using block has disposed the writer, so the file is fully
                    // written before the user sees the message.
                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Complimenti", "File salvato con successo!");
                }
            }
        }

        // ctrl + s save shortcut
        private bool CanSaveDirect()
        {
            // Always enabled; the action decides between prompting and overwriting.
            return true;
        }

        /// <summary>
        /// If no path is known, or the file has disappeared since it was loaded or saved, this
        /// falls back to the prompting save. Otherwise, while a document is open, it overwrites
        /// _filePath in place. SaveCommandAction is async void, so the call cannot be awaited.
        /// </summary>
        private async void SaveDirectCommandAction()
        {
            if (string.IsNullOrEmpty(_filePath) || !File.Exists(_filePath))
            {
                SaveCommandAction();
            }
            else if (!IsMain)
            {
                // At this point _filePath is non-empty and existed when the first condition was
                // tested.
                string pathAndFileName = _filePath;

                if (pathAndFileName != "")
                {
                    // The writer truncates the existing file before the new XML is written.
                    using (StreamWriter sw = new StreamWriter(pathAndFileName))
                    {
                        if (CurrentPageViewModel.GetType() == typeof(ROAViewModel))
                        {
                            var rorp = (ROAViewModel)CurrentPageViewModel;

                            var serializer = new XmlSerializer(typeof(DocROA));

                            // Must list the same properties as SaveCommandAction's DocROA snapshot
                            // so both save routes produce identical files.
                            var dr = new DocROA()
                            {
                                PlanImageStr = rorp.PlanImageStr,
                                FinalPlanImageStr = rorp.FinalPlanImageStr,
                                IsPlanImageActive = rorp.IsPlanImageActive,
                                Customer = rorp.Customer,
                                CustomerAddress = rorp.CustomerAddress,
                                CustomerAddress1 = rorp.CustomerAddress1,
                                Responsible = rorp.Responsible,
                                DocumentNumber = rorp.DocumentNumber,
                                Place = rorp.Place,
                                PlaceAddress = rorp.PlaceAddress,
                                PlaceAddress1 = rorp.PlaceAddress1,
                                Date = rorp.Date,
                                DocList = rorp.List,
                                DocVirtualPointsList = rorp.VirtualPointsList,
                                MeasuresResponsible = rorp.MeasuresResponsible,
                                Name = rorp.Name,
                                Headquarter = rorp.Headquarter,
                                Boss = rorp.Boss,
                                SafetyDelegate = rorp.SafetyDelegate,
                                RSPP = rorp.RSPP,
                                RLS = rorp.RLS,
                                Doctor = rorp.Doctor,
                                GeneralField = rorp.GeneralField,
                                ProductiveField = rorp.ProductiveField,
                                CompanySelected = rorp.CompanySelected
                            };

                            // Title and _filePath are left as they are, because the file is the
                            // one already shown.
                            serializer.Serialize(sw, dr);
                        }
                        else if (CurrentPageViewModel.GetType() == typeof(CEMViewModel))
                        {
                            var cem = (CEMViewModel)CurrentPageViewModel;

                            var serializer = new XmlSerializer(typeof(DocCEM));

                            // Same DocCEM property set as in SaveCommandAction.
                            var dc = new DocCEM()
                            {
                                PlanImageStr = cem.PlanImageStr,
                                FinalPlanImageStr = cem.FinalPlanImageStr,
                                IsPlanImageActive = cem.IsPlanImageActive,
                                Customer = cem.Customer,
                                CustomerAddress = cem.CustomerAddress,
                                CustomerAddress1 = cem.CustomerAddress1,
                                Responsible = cem.Responsible,
                                DocumentNumber = cem.DocumentNumber,
                                Place = cem.Place,
                                PlaceAddress = cem.PlaceAddress,
                                PlaceAddress1 = cem.PlaceAddress1,
                                Date = cem.Date,
                                MeasuresResponsible = cem.MeasuresResponsible,
                                Name = cem.Name,
                                Headquarter = cem.Headquarter,
                                Boss = cem.Boss,
                                SafetyDelegate = cem.SafetyDelegate,
                                RSPP = cem.RSPP,
                                RLS = cem.RLS,
                                Doctor = cem.Doctor,
                                GeneralField = cem.GeneralField,
                                ProductiveField = cem.ProductiveField,
                                DocList = cem.List,
                                DocVirtualPointsList = cem.VirtualPointsList,
                                CompanySelected = cem.CompanySelected
                            };

                            serializer.Serialize(sw, dc);
                        }

                        sw.Close();
                    }

                    // Confirmation shown on the document page after the writer is disposed.
                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Complimenti", "File salvato con successo!");
                }
            }
        }

        private bool CanOpen()
        {
            // Always enabled, including while a document is open; the action asks for confirmation
            // in that case.
            return true;
        }

        /// <summary>
        /// Loads an .rsf file chosen in a dialog. If a document is open, the user must first
        /// confirm discarding it. The reader prohibits DTDs and has no resolver, so a file
        /// containing a DOCTYPE throws and reaches the corrupted-file message. CanDeserialize
        /// checks whether the root element fits DocROA; any other root is treated as CEM, and a
        /// root that fits neither makes Deserialize throw.
        /// </summary>
        private async void OpenCommandAction()
        {
            if (!IsMain)
            {
                MetroDialogSettings mds = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla"
                };

                // Declining leaves the current document untouched and shows no file dialog.
                if (await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Confermando verrà chiuso il documento corrente e caricato un documento precedentemente salvato.", MessageDialogStyle.AffirmativeAndNegative, mds) == MessageDialogResult.Affirmative)
                {
                    
                    //filtro
                    OpenFileDialog openFileDialog = new OpenFileDialog()
                    {                       
                        Filter = "RSF-File | *.rsf"
                    };

                    // As with saving, a cancelled dialog leaves FileName empty and the next check
                    // skips loading.
                    openFileDialog.ShowDialog();

                    string fullPath = openFileDialog.FileName;

                    if (fullPath != "")
                    {
                        // Read-only stream; it and the reader are closed explicitly on both the
                        // normal path and the exception path.
                        System.IO.Stream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
                        XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                        try
                        {
                            var ser = new XmlSerializer(typeof(DocROA));

                            // Selects the document type from the root element alone, before any
                            // license check, so the module gate applies to the type actually found
                            // in the file.
                            if (ser.CanDeserialize(reader))
                            {
                                // A ROA file with the ROA module disabled produces only an error,
                                // and the current page stays as it was.
                                if(Modules[0])
                                {
                                    var rorp = new ROAViewModel();

                                    // The default company is set first; it survives only when the
                                    // file has no CompanySelected.
                                    rorp.CompanySelected = rorp.CompanyTemplateList.FirstOrDefault();   // default

                                    // Deserializes from the same reader CanDeserialize just
                                    // checked, so the reader must not be advanced in between.
                                    var docRoa = (DocROA)ser.Deserialize(reader);

                                    rorp.PlanImageStr = docRoa.PlanImageStr;

                                    rorp.FinalPlanImageStr = docRoa.FinalPlanImageStr;

                                    rorp.IsPlanImageActive = docRoa.IsPlanImageActive;

                                    rorp.Customer = docRoa.Customer;
                                    rorp.CustomerAddress = docRoa.CustomerAddress;
                                    rorp.CustomerAddress1 = docRoa.CustomerAddress1;

                                    rorp.Responsible = docRoa.Responsible;

                                    rorp.DocumentNumber = docRoa.DocumentNumber;

                                    rorp.Place = docRoa.Place;
                                    rorp.PlaceAddress = docRoa.PlaceAddress;
                                    rorp.PlaceAddress1 = docRoa.PlaceAddress1;

                                    rorp.Date = docRoa.Date;

                                    rorp.List = docRoa.DocList;

                                    rorp.VirtualPointsList = docRoa.DocVirtualPointsList;

                                    rorp.MeasuresResponsible = docRoa.MeasuresResponsible;

                                    rorp.Name = docRoa.Name;
                                    rorp.Headquarter = docRoa.Headquarter;

                                    rorp.Boss = docRoa.Boss;
                                    rorp.SafetyDelegate = docRoa.SafetyDelegate;

                                    rorp.RSPP = docRoa.RSPP;

                                    rorp.RLS = docRoa.RLS;

                                    rorp.Doctor = docRoa.Doctor;

                                    rorp.GeneralField = docRoa.GeneralField;

                                    rorp.ProductiveField = docRoa.ProductiveField;

                                    // The company is matched by ID in the page's current
                                    // CompanyList, so the selection refers to a list item rather
                                    // than the deserialized copy. For example, a file with ID 7
                                    // and a list holding IDs 3 and 7 selects the list's item 7; if
                                    // the list lacks 7, FirstOrDefault replaces the default with
                                    // null.
                                    if(docRoa.CompanySelected != null)
                                    {
                                        rorp.CompanySelected = rorp.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docRoa.CompanySelected.ID).FirstOrDefault();
                                    }

                                    // On this confirmed-replace path the warning is hosted on the
                                    // old page, and the page switches only afterwards. The
                                    // notification is sent after CurrentPageViewModel changes, so
                                    // its sender is the newly loaded document.
                                    if (!rorp.CheckIfGraphsAndPhotoAreOk())
                                    {
                                        await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                        CurrentPageViewModel = rorp;

                                        IsMain = false;

                                        _filePath = fullPath;
                                        Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                                        // Asks whichever listener handles it to open preferences
                                        // focused on the paths section, where the missing or
                                        // outdated graph and image references can be repaired.
                                        var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                        Messenger.Default.Send(msg);
                                    }
                                    else
                                    {
                                        CurrentPageViewModel = rorp;

                                        IsMain = false;

                                        _filePath = fullPath;
                                        Title = "PelnoDor " + _version.ToString() + " - " + _filePath;
                                    }

                                    // Runs after the page is assigned, whether or not the graphs
                                    // check passed.
                                    rorp.SetupCalendar();
                                }
                                else
                                {
                                    // Shown on the still-current page; nothing has changed by this
                                    // point.
                                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo ROA non è incluso nella licenza acquistata.");
                                }                                
                            }
                            else
                            {
                                // Any root that is not DocROA is assumed to be CEM. If the CEM
                                // module is disabled, the file is never parsed, so an
                                // unrecognisable file yields this license error rather than the
                                // corrupted-file message.
                                if(Modules[1])
                                {
                                    // Built only in this branch; the shared reader is still
                                    // positioned at the root element.
                                    var ser1 = new XmlSerializer(typeof(DocCEM));

                                    var cem = new CEMViewModel();

                                    cem.CompanySelected = cem.CompanyTemplateList.FirstOrDefault();     // default

                                    // Throws InvalidOperationException when the root is not a
                                    // DocCEM element either, which the catch below reports as a
                                    // corrupted or unsupported file.
                                    var docCem = (DocCEM)ser1.Deserialize(reader);

                                    cem.PlanImageStr = docCem.PlanImageStr;

                                    cem.FinalPlanImageStr = docCem.FinalPlanImageStr;

                                    cem.IsPlanImageActive = docCem.IsPlanImageActive;

                                    cem.Customer = docCem.Customer;
                                    cem.CustomerAddress = docCem.CustomerAddress;
                                    cem.CustomerAddress1 = docCem.CustomerAddress1;

                                    cem.Responsible = docCem.Responsible;

                                    cem.DocumentNumber = docCem.DocumentNumber;

                                    cem.Place = docCem.Place;
                                    cem.PlaceAddress = docCem.PlaceAddress;
                                    cem.PlaceAddress1 = docCem.PlaceAddress1;

                                    cem.Date = docCem.Date;

                                    cem.MeasuresResponsible = docCem.MeasuresResponsible;

                                    cem.Name = docCem.Name;
                                    cem.Headquarter = docCem.Headquarter;

                                    cem.Boss = docCem.Boss;
                                    cem.SafetyDelegate = docCem.SafetyDelegate;

                                    cem.RSPP = docCem.RSPP;

                                    cem.RLS = docCem.RLS;

                                    cem.Doctor = docCem.Doctor;

                                    cem.GeneralField = docCem.GeneralField;

                                    cem.ProductiveField = docCem.ProductiveField;

                                    cem.List = docCem.DocList;

                                    cem.VirtualPointsList = docCem.DocVirtualPointsList;

                                    if (docCem.CompanySelected != null)
                                    {
                                        // ID lookup as in the ROA branch; no match leaves
                                        // CompanySelected null.
                                        cem.CompanySelected = cem.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docCem.CompanySelected.ID).FirstOrDefault();
                                    }

                                    // Warning shown on the old page, then the switch and the
                                    // preferences request, exactly as in the ROA branch above.
                                    if (!cem.CheckIfGraphsAndPhotoAreOk())
                                    {
                                        await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                        CurrentPageViewModel = cem;

                                        IsMain = false;

                                        _filePath = fullPath;
                                        Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                                        var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                        Messenger.Default.Send(msg);
                                    }
                                    else
                                    {
                                        CurrentPageViewModel = cem;

                                        IsMain = false;

                                        _filePath = fullPath;
                                        Title = "PelnoDor " + _version.ToString() + " - " + _filePath;
                                    }

                                    // Run after the page switch in both outcomes of the graphs
                                    // check.
                                    cem.SetupCalendar();
                                }
                                else
                                {
                                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo CEM non è incluso nella licenza acquistata.");
                                }                                
                            }
                        }
                        catch (Exception e)
                        {
                            // The error dialog is hosted on the document page if one is shown,
                            // otherwise on the shell. The reader and stream are closed here
                            // because the normal-path Close calls below are skipped by the return.
                            if (CurrentPageViewModel is CEMViewModel || CurrentPageViewModel is ROAViewModel)
                                await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "File corrotto o formato non supportato.");
                            else
                                await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                            reader.Close();
                            fs.Close();
                            return;
                        }

                        
                        // Also reached after the license-error dialogs, so the file is released in
                        // every non-throwing case.
                        reader.Close();
                        fs.Close();
                    }
                }
            }
            else
            {
                //filtro
                OpenFileDialog openFileDialog = new OpenFileDialog()
                {
                    Filter = "RSF-File | *.rsf"
                };

                // From the start page there is nothing to discard, so the file dialog opens
                // without asking.
                openFileDialog.ShowDialog();

                string fullPath = openFileDialog.FileName;

                if (fullPath != "")
                {
                    // Same hardened reader settings as the confirmed branch: a DOCTYPE in the file
                    // ends up in the catch.
                    System.IO.Stream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read);
                    XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                    try
                    {
                        var ser = new XmlSerializer(typeof(DocROA));

                        // The same root-element routing as above: DocROA if it fits, otherwise an
                        // attempt as DocCEM.
                        if (ser.CanDeserialize(reader))
                        {
                            // Module gate for ROA; with it off, the shell stays the page and only
                            // an error is shown.
                            if(Modules[0])
                            {
                                var rorp = new ROAViewModel();

                                // Default template first; replaced below only when the file names
                                // a company.
                                rorp.CompanySelected = rorp.CompanyTemplateList.FirstOrDefault();   // default

                                var docRoa = (DocROA)ser.Deserialize(reader);

                                rorp.PlanImageStr = docRoa.PlanImageStr;

                                rorp.FinalPlanImageStr = docRoa.FinalPlanImageStr;

                                rorp.IsPlanImageActive = docRoa.IsPlanImageActive;

                                rorp.Customer = docRoa.Customer;
                                rorp.CustomerAddress = docRoa.CustomerAddress;
                                rorp.CustomerAddress1 = docRoa.CustomerAddress1;

                                rorp.Responsible = docRoa.Responsible;

                                rorp.DocumentNumber = docRoa.DocumentNumber;

                                rorp.Place = docRoa.Place;
                                rorp.PlaceAddress = docRoa.PlaceAddress;
                                rorp.PlaceAddress1 = docRoa.PlaceAddress1;

                                rorp.Date = docRoa.Date;

                                rorp.List = docRoa.DocList;

                                rorp.VirtualPointsList = docRoa.DocVirtualPointsList;

                                rorp.MeasuresResponsible = docRoa.MeasuresResponsible;

                                rorp.Name = docRoa.Name;
                                rorp.Headquarter = docRoa.Headquarter;

                                rorp.Boss = docRoa.Boss;
                                rorp.SafetyDelegate = docRoa.SafetyDelegate;

                                rorp.RSPP = docRoa.RSPP;

                                rorp.RLS = docRoa.RLS;

                                rorp.Doctor = docRoa.Doctor;

                                rorp.GeneralField = docRoa.GeneralField;

                                rorp.ProductiveField = docRoa.ProductiveField;

                                if (docRoa.CompanySelected != null)
                                {
                                    // se la companyselezionata è nullo faccio il default, altrimenti
                                    //imposto quella del file
                                    rorp.CompanySelected = rorp.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docRoa.CompanySelected.ID).FirstOrDefault();
                                }

                                // Unlike the confirmed branch, the page switches before the graphs
                                // check here, so the document is already visible when the warning
                                // appears.
                                CurrentPageViewModel = rorp;

                                IsMain = false;

                                _filePath = fullPath;
                                Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                                // The warning is hosted on the shell, which is still the dialog
                                // host registered for this window.
                                if (!rorp.CheckIfGraphsAndPhotoAreOk())
                                {
                                    await _dialCoord.ShowMessageAsync(this, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                    var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                    Messenger.Default.Send(msg);
                                }

                                // Called after the page switch, matching every other load path.
                                rorp.SetupCalendar();
                            }
                            else
                            {
                                await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo ROA non è incluso nella licenza acquistata.");
                            }                            
                        }
                        else
                        {
                            // Non-ROA root with the CEM module disabled: the license error appears
                            // and the file is never parsed.
                            if(Modules[1])
                            {
                                var ser1 = new XmlSerializer(typeof(DocCEM));

                                var cem = new CEMViewModel();

                                cem.CompanySelected = cem.CompanyTemplateList.FirstOrDefault();     // default

                                // Throws if the root is not DocCEM either, which sends control to
                                // the corrupted-file catch.
                                var docCem = (DocCEM)ser1.Deserialize(reader);

                                cem.PlanImageStr = docCem.PlanImageStr;

                                cem.FinalPlanImageStr = docCem.FinalPlanImageStr;

                                cem.IsPlanImageActive = docCem.IsPlanImageActive;

                                cem.Customer = docCem.Customer;
                                cem.CustomerAddress = docCem.CustomerAddress;
                                cem.CustomerAddress1 = docCem.CustomerAddress1;

                                cem.Responsible = docCem.Responsible;

                                cem.DocumentNumber = docCem.DocumentNumber;

                                cem.Place = docCem.Place;
                                cem.PlaceAddress = docCem.PlaceAddress;
                                cem.PlaceAddress1 = docCem.PlaceAddress1;

                                cem.Date = docCem.Date;

                                cem.MeasuresResponsible = docCem.MeasuresResponsible;

                                cem.Name = docCem.Name;
                                cem.Headquarter = docCem.Headquarter;

                                cem.Boss = docCem.Boss;
                                cem.SafetyDelegate = docCem.SafetyDelegate;

                                cem.RSPP = docCem.RSPP;

                                cem.RLS = docCem.RLS;

                                cem.Doctor = docCem.Doctor;

                                cem.GeneralField = docCem.GeneralField;

                                cem.ProductiveField = docCem.ProductiveField;

                                cem.List = docCem.DocList;

                                cem.VirtualPointsList = docCem.DocVirtualPointsList;

                                if (docCem.CompanySelected != null)
                                {
                                    // An ID with no match in CompanyList overwrites the default
                                    // with null.
                                    cem.CompanySelected = cem.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docCem.CompanySelected.ID).FirstOrDefault();
                                }

                                // Page, flag, path and title are set together before the graphs
                                // check, as in the ROA branch of this start-page path.
                                CurrentPageViewModel = cem;

                                IsMain = false;

                                _filePath = fullPath;
                                Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                                // Warning hosted on the shell, followed by the request to open
                                // preferences at the paths section for the new document.
                                if (!cem.CheckIfGraphsAndPhotoAreOk())
                                {
                                    await _dialCoord.ShowMessageAsync(this, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                    var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                    Messenger.Default.Send(msg);
                                }

                                cem.SetupCalendar();
                            }
                            else
                            {
                                await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo CEM non è incluso nella licenza acquistata.");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The start page is shown in this branch unless the page switch above had
                        // already happened before the exception, so the host is chosen by the
                        // current page's type.
                        if (CurrentPageViewModel is CEMViewModel || CurrentPageViewModel is ROAViewModel)
                            await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "File corrotto o formato non supportato.");
                        else
                            await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        reader.Close();
                        fs.Close();
                        return;
                    }


                    // Normal-path release of the file, reached also after a license-error dialog.
                    reader.Close();
                    fs.Close();
                }
            }
        }

        private bool CanRegister()
        {
            // Always enabled.
            return true;
        }

        /// <summary>
        /// The LicenseHandler is sent as the message sender, so whichever listener opens the
        /// register view receives the handler instance.
        /// </summary>
        private void RegisterCommandAction()
        {
            var msg = new NotificationMessage(LH, "ShowRegisterView");

            // Send notification 
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Always enabled, even while a document is open.
        /// </summary>
        private bool CanShowDevices()
        {
            return true;
        }

        /// <summary>
        /// Requests the devices window. This class reacts to a later "CloseDeviceWindow"
        /// notification by recomputing the calibration warning.
        /// </summary>
        private void ShowDevicesCommandAction()
        {
            var msg = new NotificationMessage(this, "ShowDevicesView");

            // Send notification 
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool CanShowPreferences()
        {
            return true;
        }

        /// <summary>
        /// Requests the general preferences view. Load paths send a different notification string
        /// to open the same area focused on paths.
        /// </summary>
        private void ShowPreferencesCommandAction()
        {
            var msg = new NotificationMessage(this, "ShowPreferencesView");

            // Send notification 
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Mirrors AreMessages. Its state is re-queried here only after the devices window closes,
        /// via RaiseCanExecuteChanged.
        /// </summary>
        private bool CanShowMessages()
        {
            if (AreMessages)
                return true;
            return false;
        }

        /// <summary>
        /// Joins the warnings into one dialog body, each preceded by a blank line and a bullet. For
        /// example, two messages A and B produce "\n\n •   A\n\n •   B". The dialog task is not
        /// awaited, so the command returns at once.
        /// </summary>
        private void ShowMessagesCommandAction()
        {
            StringBuilder sb = new StringBuilder();

            foreach (string msg in _messagesToDisplay)
            {
                sb.Append("\n\n" + " •   " + msg);
            }

            _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Avvisi importanti", sb.ToString());
        }

        private bool CanShowInfo()
        {
            return true;
        }

        /// <summary>
        /// Shows the version in the dialog title and fixed credit text in the body; the dialog task
        /// is not awaited.
        /// </summary>
        private void ShowInfoCommandAction()
        {
            _dialCoord.ShowMessageAsync(CurrentPageViewModel, "PelnoDor " + _version, 
                "_______________________________________________________\n" + "Prodotto e sviluppato da: " + "Nordvale Software" + "\n" + "Validato da: " + "Certlab Verifiche " + "(Id: Val/corr/00/0000)");
        }

        /// <summary>
        /// Each read of this property builds a new command. Cancel is set before the first await
        /// because the window's closing handler returns at that point; the window therefore always
        /// stays open, and Application.Shutdown runs only when the user confirms.
        /// </summary>
        public ICommand WindowClosing
        {
            get
            {
                return new DelegateCommand<CancelEventArgs>(async args =>
                {
                    // Unconditional: closing is always vetoed here and reissued through Shutdown
                    // only after confirmation.
                    args.Cancel = true;

                    MetroDialogSettings mds = new MetroDialogSettings()
                    {
                        AffirmativeButtonText = "OK",
                        NegativeButtonText = "Annulla"
                    };

                    if (await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Si intende davvero chiudere il programma?", MessageDialogStyle.AffirmativeAndNegative, mds) == MessageDialogResult.Affirmative)
                    {
                        // Ends the application directly; the closed document is not saved.
                        System.Windows.Application.Current.Shutdown();
                    }
                    return;
                });
            }
        }


        // self written methods

        private void CheckDevicesCalibrationAlarms()
        {
            // A fresh DevicesViewModel is built on each call just to read its MessageAlarm state.
            // The calibration text is added at most once, checked by substring, and every entry
            // containing it is removed when the alarm is off. For example, an alarm raised twice
            // in a row still leaves one entry.
            var dev = new DevicesViewModel();
            
            if (dev.MessageAlarm)
            {
                if (!_messagesToDisplay.Exists(s => s.Contains("Si avvisa che le tarature di alcuni strumenti di misura inseriti sono in scadenza o sono scadute.")))
                {
                    _messagesToDisplay.Add("Si avvisa che le tarature di alcuni strumenti di misura inseriti sono in scadenza o sono scadute.");
                }
            }
            else
            {
                _messagesToDisplay.RemoveAll(delegate (string u)
                {
                    return u.Contains("Si avvisa che le tarature di alcuni strumenti di misura inseriti sono in scadenza o sono scadute.");

                });
            }

            // The plain List raises nothing, so the counter label and visibility bindings are
            // refreshed here explicitly.
            OnPropertyChanged("NumberOfMessagesToDisplay");
            OnPropertyChanged("AreMessages");
        }

        /// <summary>
        /// Negative RemainingDays adds the not-registered warning, while zero or more removes every
        /// entry containing it. For example, -1 adds it and 0 removes it. The add does not check
        /// for an existing copy.
        /// </summary>
        private void CheckIfIsUnblocked()
        {
            if(_lh.RemainingDays < 0)
            {
                _messagesToDisplay.Add("Il prodotto non risulta correttamente registrato.");
            }
            else
            {
                _messagesToDisplay.RemoveAll(delegate (string u)
                {
                    return u.Contains("Il prodotto non risulta correttamente registrato.");

                });
            }

            OnPropertyChanged("NumberOfMessagesToDisplay");
            OnPropertyChanged("AreMessages");
        }

        /// <summary>
        /// Runs two independent checks on the handler: trial days above zero add a trial-day line,
        /// otherwise every trial line is removed; an expiry between 0 and 29 days adds a renewal
        /// notice, otherwise every renewal notice is removed.
        /// </summary>
        private void CalculateRemainingDays()
        {
            // Trial days of 0 or below remove every entry starting with the trial-day prefix,
            // whatever number it carried.
            if(_lh.RemainingTrialDays > 0)
            {
                _messagesToDisplay.Add("Giorni di prova rimanenti: " + _lh.RemainingTrialDays);
            }
            else
            {
                _messagesToDisplay.RemoveAll(delegate (string u)
                {
                    return u.Contains("Giorni di prova rimanenti: ");

                });
            }

            // The range is 0 to 29 inclusive. For example, 29 adds the plural "29 giorni" text, 30
            // removes the notice, and -5 removes it as well (CheckIfIsUnblocked reports the
            // negative case instead).
            if( (_lh.RemainingDays < 30) && (_lh.RemainingDays >= 0) )
            {
                // Exactly one remaining day takes the singular "giorno"; 0 and 2 to 29 take the
                // plural "giorni".
                if(_lh.RemainingDays == 1)
                {
                    _messagesToDisplay.Add("La licenza in uso scadrà fra " + _lh.RemainingDays + " giorno. Contattare il proprio rivenditore per rinnovarla.");
                }
                else
                {
                    _messagesToDisplay.Add("La licenza in uso scadrà fra " + _lh.RemainingDays + " giorni. Contattare il proprio rivenditore per rinnovarla.");
                }                
            }
            else
            {
                _messagesToDisplay.RemoveAll(delegate (string u)
                {
                    // Removal matches the shared prefix, so a notice carrying any day count is
                    // removed.
                    return u.Contains("La licenza in uso scadrà fra ");                  

                });
            }

            OnPropertyChanged("NumberOfMessagesToDisplay");
            OnPropertyChanged("AreMessages");
        }

        /// <summary>
        /// Loads the file at the given path with no confirmation and no IsMain check, so a
        /// successful load always replaces the current page. The same DTD-prohibiting reader and
        /// the same root-based ROA/CEM routing are used. The stream and reader are closed at the
        /// end of the try and again in the catch.
        /// </summary>
        public async void OpenFromStart(string path)
        {
            System.IO.Stream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }; //create file reader

            try
            {
                // Root check first; non-ROA roots fall through to the CEM attempt, as in the other
                // load paths.
                var ser = new XmlSerializer(typeof(DocROA));

                if (ser.CanDeserialize(reader))
                {
                    // With the ROA module off, only an error dialog is shown and the page is left
                    // unchanged.
                    if(Modules[0])
                    {
                        var rorp = new ROAViewModel();

                        // The default company, kept only when the file names none.
                        rorp.CompanySelected = rorp.CompanyTemplateList.FirstOrDefault();   // default

                        var docRoa = (DocROA)ser.Deserialize(reader);

                        rorp.PlanImageStr = docRoa.PlanImageStr;

                        rorp.FinalPlanImageStr = docRoa.FinalPlanImageStr;

                        rorp.IsPlanImageActive = docRoa.IsPlanImageActive;

                        rorp.Customer = docRoa.Customer;
                        rorp.CustomerAddress = docRoa.CustomerAddress;
                        rorp.CustomerAddress1 = docRoa.CustomerAddress1;

                        rorp.Responsible = docRoa.Responsible;

                        rorp.DocumentNumber = docRoa.DocumentNumber;

                        rorp.Place = docRoa.Place;
                        rorp.PlaceAddress = docRoa.PlaceAddress;
                        rorp.PlaceAddress1 = docRoa.PlaceAddress1;

                        rorp.Date = docRoa.Date;

                        rorp.List = docRoa.DocList;

                        rorp.VirtualPointsList = docRoa.DocVirtualPointsList;

                        rorp.MeasuresResponsible = docRoa.MeasuresResponsible;

                        rorp.Name = docRoa.Name;
                        rorp.Headquarter = docRoa.Headquarter;

                        rorp.Boss = docRoa.Boss;
                        rorp.SafetyDelegate = docRoa.SafetyDelegate;

                        rorp.RSPP = docRoa.RSPP;

                        rorp.RLS = docRoa.RLS;

                        rorp.Doctor = docRoa.Doctor;

                        rorp.GeneralField = docRoa.GeneralField;

                        rorp.ProductiveField = docRoa.ProductiveField;

                        if (docRoa.CompanySelected != null)
                        {
                            // ID lookup against the page's current company list; a missing ID
                            // yields null.
                            rorp.CompanySelected = rorp.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docRoa.CompanySelected.ID).FirstOrDefault();
                        }

                        // The page switches before the graphs check, so the warning below is
                        // hosted on the new document page.
                        CurrentPageViewModel = rorp;

                        IsMain = false;

                        _filePath = path;
                        Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                        // The notification is sent after the switch, so its sender is the loaded
                        // ROA document.
                        if (!rorp.CheckIfGraphsAndPhotoAreOk())
                        {
                            await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                            var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                            Messenger.Default.Send(msg);
                        }

                        // Called once the page is shown, as in every load path.
                        rorp.SetupCalendar();
                    }
                    else
                    {
                        await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo ROA non è incluso nella licenza acquistata.");
                    }                    
                }
                else
                {
                    // Non-ROA root with CEM disabled produces the license error without parsing
                    // the file.
                    if(Modules[1])
                    {
                        var ser1 = new XmlSerializer(typeof(DocCEM));

                        var cem1 = new CEMViewModel();

                        cem1.CompanySelected = cem1.CompanyTemplateList.FirstOrDefault();       // default

                        // Throws on a root that is neither type; the catch reports the file as
                        // corrupted or unsupported.
                        var docCem = (DocCEM)ser1.Deserialize(reader);

                        cem1.PlanImageStr = docCem.PlanImageStr;

                        cem1.FinalPlanImageStr = docCem.FinalPlanImageStr;

                        cem1.IsPlanImageActive = docCem.IsPlanImageActive;

                        cem1.Customer = docCem.Customer;
                        cem1.CustomerAddress = docCem.CustomerAddress;
                        cem1.CustomerAddress1 = docCem.CustomerAddress1;

                        cem1.Responsible = docCem.Responsible;

                        cem1.DocumentNumber = docCem.DocumentNumber;

                        cem1.Place = docCem.Place;
                        cem1.PlaceAddress = docCem.PlaceAddress;
                        cem1.PlaceAddress1 = docCem.PlaceAddress1;

                        cem1.Date = docCem.Date;

                        cem1.MeasuresResponsible = docCem.MeasuresResponsible;

                        cem1.Name = docCem.Name;
                        cem1.Headquarter = docCem.Headquarter;

                        cem1.Boss = docCem.Boss;
                        cem1.SafetyDelegate = docCem.SafetyDelegate;

                        cem1.RSPP = docCem.RSPP;

                        cem1.RLS = docCem.RLS;

                        cem1.Doctor = docCem.Doctor;

                        cem1.GeneralField = docCem.GeneralField;

                        cem1.ProductiveField = docCem.ProductiveField;

                        cem1.List = docCem.DocList;

                        cem1.VirtualPointsList = docCem.DocVirtualPointsList;

                        if(docCem.CompanySelected != null)
                        {
                            // A missing ID replaces the default company with null.
                            cem1.CompanySelected = cem1.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docCem.CompanySelected.ID).FirstOrDefault();
                        }

                        // State is switched before the graphs check, so CurrentPageViewModel
                        // already hosts the warning dialog.
                        CurrentPageViewModel = cem1;

                        IsMain = false;

                        _filePath = path;
                        Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                        if (!cem1.CheckIfGraphsAndPhotoAreOk())
                        {
                            await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                            var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                            Messenger.Default.Send(msg);
                        }

                        // Runs whether or not the preferences request was sent.
                        cem1.SetupCalendar();
                    }
                    else
                    {
                        await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo CEM non è incluso nella licenza acquistata.");
                    }
                    
                }

                // Reached after a successful load and after either license-error dialog.
                reader.Close();
                fs.Close();
            }
            catch(Exception e)
            {
                // Host chosen by the page type at the moment of the failure; both handles are then
                // closed.
                if (CurrentPageViewModel is CEMViewModel || CurrentPageViewModel is ROAViewModel)
                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "File corrotto o formato non supportato.");
                else
                    await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                reader.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Same flow as OpenCommandAction, but the path comes from the caller instead of a file
        /// dialog. With a document open, declining the confirmation returns before the file is
        /// touched.
        /// </summary>
        public async void OpenFromDrop(string path)
        {
            if (!IsMain)
            {
                MetroDialogSettings mds = new MetroDialogSettings()
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla"
                };

                // Confirmation guards the open document, which is discarded without saving.
                if (await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Confermando verrà chiuso il documento corrente e caricato un documento precedentemente salvato.", MessageDialogStyle.AffirmativeAndNegative, mds) == MessageDialogResult.Affirmative)
                {
                    // Opened only after confirmation, so a declined drop never opens the file.
                    System.IO.Stream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                    try
                    {
                        var ser = new XmlSerializer(typeof(DocROA));

                        // Routes by root element, the same way as the other loaders.
                        if (ser.CanDeserialize(reader))
                        {
                            // ROA gate; with it off, the current document stays shown.
                            if(Modules[0])
                            {
                                var rorp = new ROAViewModel();

                                // Default template selection, replaced below when the file names a
                                // company.
                                rorp.CompanySelected = rorp.CompanyTemplateList.FirstOrDefault();   // default

                                var docRoa = (DocROA)ser.Deserialize(reader);

                                rorp.PlanImageStr = docRoa.PlanImageStr;

                                rorp.FinalPlanImageStr = docRoa.FinalPlanImageStr;

                                rorp.IsPlanImageActive = docRoa.IsPlanImageActive;

                                rorp.Customer = docRoa.Customer;
                                rorp.CustomerAddress = docRoa.CustomerAddress;
                                rorp.CustomerAddress1 = docRoa.CustomerAddress1;

                                rorp.Responsible = docRoa.Responsible;

                                rorp.DocumentNumber = docRoa.DocumentNumber;

                                rorp.Place = docRoa.Place;
                                rorp.PlaceAddress = docRoa.PlaceAddress;
                                rorp.PlaceAddress1 = docRoa.PlaceAddress1;

                                rorp.Date = docRoa.Date;

                                rorp.List = docRoa.DocList;

                                rorp.VirtualPointsList = docRoa.DocVirtualPointsList;

                                rorp.MeasuresResponsible = docRoa.MeasuresResponsible;

                                rorp.Name = docRoa.Name;
                                rorp.Headquarter = docRoa.Headquarter;

                                rorp.Boss = docRoa.Boss;
                                rorp.SafetyDelegate = docRoa.SafetyDelegate;

                                rorp.RSPP = docRoa.RSPP;

                                rorp.RLS = docRoa.RLS;

                                rorp.Doctor = docRoa.Doctor;

                                rorp.GeneralField = docRoa.GeneralField;

                                rorp.ProductiveField = docRoa.ProductiveField;

                                if (docRoa.CompanySelected != null)
                                {
                                    rorp.CompanySelected = rorp.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docRoa.CompanySelected.ID).FirstOrDefault();
                                }

                                // As in the confirmed Open path, the warning appears on the old
                                // page and the switch follows, so the preferences request carries
                                // the new document as sender.
                                if (!rorp.CheckIfGraphsAndPhotoAreOk())
                                {
                                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                    CurrentPageViewModel = rorp;

                                    IsMain = false;

                                    _filePath = path;
                                    Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                                    var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                    Messenger.Default.Send(msg);
                                }
                                else
                                {
                                    CurrentPageViewModel = rorp;

                                    IsMain = false;

                                    _filePath = path;
                                    Title = "PelnoDor " + _version.ToString() + " - " + _filePath;
                                }

                                // Called after the switch in both outcomes.
                                rorp.SetupCalendar();
                            }
                            else
                            {
                                await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo ROA non è incluso nella licenza acquistata.");
                            }
                        }
                        else
                        {
                            // Non-ROA root: the CEM license is checked before any parsing.
                            if(Modules[1])
                            {
                                var ser1 = new XmlSerializer(typeof(DocCEM));

                                var cem = new CEMViewModel();

                                cem.CompanySelected = cem.CompanyTemplateList.FirstOrDefault();     // default

                                // Throws on a root that fits neither document type; the catch
                                // reports it.
                                var docCem = (DocCEM)ser1.Deserialize(reader);

                                cem.PlanImageStr = docCem.PlanImageStr;

                                cem.FinalPlanImageStr = docCem.FinalPlanImageStr;

                                cem.IsPlanImageActive = docCem.IsPlanImageActive;

                                cem.Customer = docCem.Customer;
                                cem.CustomerAddress = docCem.CustomerAddress;
                                cem.CustomerAddress1 = docCem.CustomerAddress1;

                                cem.Responsible = docCem.Responsible;

                                cem.DocumentNumber = docCem.DocumentNumber;

                                cem.Place = docCem.Place;
                                cem.PlaceAddress = docCem.PlaceAddress;
                                cem.PlaceAddress1 = docCem.PlaceAddress1;

                                cem.Date = docCem.Date;

                                cem.MeasuresResponsible = docCem.MeasuresResponsible;

                                cem.Name = docCem.Name;
                                cem.Headquarter = docCem.Headquarter;

                                cem.Boss = docCem.Boss;
                                cem.SafetyDelegate = docCem.SafetyDelegate;

                                cem.RSPP = docCem.RSPP;

                                cem.RLS = docCem.RLS;

                                cem.Doctor = docCem.Doctor;

                                cem.GeneralField = docCem.GeneralField;

                                cem.ProductiveField = docCem.ProductiveField;

                                cem.List = docCem.DocList;

                                cem.VirtualPointsList = docCem.DocVirtualPointsList;

                                if (docCem.CompanySelected != null)
                                {
                                    // No match in CompanyList sets CompanySelected to null.
                                    cem.CompanySelected = cem.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docCem.CompanySelected.ID).FirstOrDefault();
                                }

                                // The warning precedes the switch here as well;
                                // CurrentPageViewModel is still the old document when the dialog
                                // opens.
                                if (!cem.CheckIfGraphsAndPhotoAreOk())
                                {
                                    await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                    CurrentPageViewModel = cem;

                                    IsMain = false;

                                    _filePath = path;
                                    Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                                    var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                    Messenger.Default.Send(msg);
                                }
                                else
                                {
                                    CurrentPageViewModel = cem;

                                    IsMain = false;

                                    _filePath = path;
                                    Title = "PelnoDor " + _version.ToString() + " - " + _filePath;
                                }

                                // Run after the page becomes the loaded CEM document.
                                cem.SetupCalendar();
                            }
                            else
                            {
                                await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo CEM non è incluso nella licenza acquistata.");
                            }                            
                        }

                        // Normal-path release of the dropped file.
                        reader.Close();
                        fs.Close();
                    }
                    catch (Exception e)
                    {
                        // The host is the old document page, or the shell if that is the page at
                        // failure time; the file is then released.
                        if (CurrentPageViewModel is CEMViewModel || CurrentPageViewModel is ROAViewModel)
                            await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "File corrotto o formato non supportato.");
                        else
                            await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        reader.Close();
                        fs.Close();
                        return;
                    }
                }
                else
                {
                    // Declined confirmation: the file is never opened and the current document
                    // stays as it was.
                    return;
                }
            }
            else
            {
                // Start-page branch: no confirmation, since no document would be lost.
                System.IO.Stream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                try
                {
                    var ser = new XmlSerializer(typeof(DocROA));

                    // Same root-element routing as every loader in this class.
                    if (ser.CanDeserialize(reader))
                    {
                        // ROA gate; the start page stays shown if the module is off.
                        if(Modules[0])
                        {
                            var rorp = new ROAViewModel();

                            // Default company before the file's values are copied.
                            rorp.CompanySelected = rorp.CompanyTemplateList.FirstOrDefault();   // default

                            var docRoa = (DocROA)ser.Deserialize(reader);

                            rorp.PlanImageStr = docRoa.PlanImageStr;

                            rorp.FinalPlanImageStr = docRoa.FinalPlanImageStr;

                            rorp.IsPlanImageActive = docRoa.IsPlanImageActive;

                            rorp.Customer = docRoa.Customer;
                            rorp.CustomerAddress = docRoa.CustomerAddress;
                            rorp.CustomerAddress1 = docRoa.CustomerAddress1;

                            rorp.Responsible = docRoa.Responsible;

                            rorp.DocumentNumber = docRoa.DocumentNumber;

                            rorp.Place = docRoa.Place;
                            rorp.PlaceAddress = docRoa.PlaceAddress;
                            rorp.PlaceAddress1 = docRoa.PlaceAddress1;

                            rorp.Date = docRoa.Date;

                            rorp.List = docRoa.DocList;

                            rorp.VirtualPointsList = docRoa.DocVirtualPointsList;

                            rorp.MeasuresResponsible = docRoa.MeasuresResponsible;

                            rorp.Name = docRoa.Name;
                            rorp.Headquarter = docRoa.Headquarter;

                            rorp.Boss = docRoa.Boss;
                            rorp.SafetyDelegate = docRoa.SafetyDelegate;

                            rorp.RSPP = docRoa.RSPP;

                            rorp.RLS = docRoa.RLS;

                            rorp.Doctor = docRoa.Doctor;

                            rorp.GeneralField = docRoa.GeneralField;

                            rorp.ProductiveField = docRoa.ProductiveField;

                            if (docRoa.CompanySelected != null)
                            {
                                rorp.CompanySelected = rorp.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docRoa.CompanySelected.ID).FirstOrDefault();
                            }

                            // The switch comes before the graphs check in this start-page branch,
                            // matching Open's start-page behaviour.
                            CurrentPageViewModel = rorp;

                            IsMain = false;

                            _filePath = path;
                            Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                            // Warning hosted on the shell, then preferences are requested at the
                            // paths section with the new document as sender.
                            if (!rorp.CheckIfGraphsAndPhotoAreOk())
                            {
                                await _dialCoord.ShowMessageAsync(this, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                Messenger.Default.Send(msg);
                            }

                            // Runs after the page is assigned.
                            rorp.SetupCalendar();
                        }
                        else
                        {
                            await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo ROA non è incluso nella licenza acquistata.");
                        }
                    }
                    else
                    {
                        // CEM gate checked before parsing, so with CEM off an unknown file
                        // produces the license message.
                        if(Modules[1])
                        {
                            var ser1 = new XmlSerializer(typeof(DocCEM));

                            var cem = new CEMViewModel();

                            cem.CompanySelected = cem.CompanyTemplateList.FirstOrDefault();     // default

                            // Throws for a root matching neither document type.
                            var docCem = (DocCEM)ser1.Deserialize(reader);

                            cem.PlanImageStr = docCem.PlanImageStr;

                            cem.FinalPlanImageStr = docCem.FinalPlanImageStr;

                            cem.IsPlanImageActive = docCem.IsPlanImageActive;

                            cem.Customer = docCem.Customer;
                            cem.CustomerAddress = docCem.CustomerAddress;
                            cem.CustomerAddress1 = docCem.CustomerAddress1;

                            cem.Responsible = docCem.Responsible;

                            cem.DocumentNumber = docCem.DocumentNumber;

                            cem.Place = docCem.Place;
                            cem.PlaceAddress = docCem.PlaceAddress;
                            cem.PlaceAddress1 = docCem.PlaceAddress1;

                            cem.Date = docCem.Date;

                            cem.MeasuresResponsible = docCem.MeasuresResponsible;

                            cem.Name = docCem.Name;
                            cem.Headquarter = docCem.Headquarter;

                            cem.Boss = docCem.Boss;
                            cem.SafetyDelegate = docCem.SafetyDelegate;

                            cem.RSPP = docCem.RSPP;

                            cem.RLS = docCem.RLS;

                            cem.Doctor = docCem.Doctor;

                            cem.GeneralField = docCem.GeneralField;

                            cem.ProductiveField = docCem.ProductiveField;

                            cem.List = docCem.DocList;

                            cem.VirtualPointsList = docCem.DocVirtualPointsList;

                            if (docCem.CompanySelected != null)
                            {
                                // Company matched by ID; a missing ID leaves null.
                                cem.CompanySelected = cem.JobDescriptionViewModel.CompanyList.Where(com => com.ID == docCem.CompanySelected.ID).FirstOrDefault();
                            }

                            // Page, flag, path and title are set together before the graphs check.
                            CurrentPageViewModel = cem;

                            IsMain = false;

                            _filePath = path;
                            Title = "PelnoDor " + _version.ToString() + " - " + _filePath;

                            // Warning on the shell, followed by the request to open preferences at
                            // the paths section.
                            if (!cem.CheckIfGraphsAndPhotoAreOk())
                            {
                                await _dialCoord.ShowMessageAsync(this, "Attenzione", "Nel file che si desidera aprire è stato rilevato che non tutti i grafici e le immagini sono presenti o aggiornati. E' possibile risolvere tramite la funzione \"percorsi\" che verrà ora aperta automaticamente.");

                                var msg = new NotificationMessage(CurrentPageViewModel, "ShowPreferencesViewPercorsiFocused");

                                Messenger.Default.Send(msg);
                            }

                            // Called once the CEM page is shown.
                            cem.SetupCalendar();
                        }
                        else
                        {
                            await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "Il modulo CEM non è incluso nella licenza acquistata.");
                        }
                    }

                    // Also reached after a license-error dialog, so the dropped file is released
                    // in every non-throwing case.
                    reader.Close();
                    fs.Close();
                }
                catch (Exception e)
                {
                    // Host chosen by the current page type; both handles are closed before
                    // returning.
                    if (CurrentPageViewModel is CEMViewModel || CurrentPageViewModel is ROAViewModel)
                        await _dialCoord.ShowMessageAsync(CurrentPageViewModel, "Errore", "File corrotto o formato non supportato.");
                    else
                        await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                    reader.Close();
                    fs.Close();
                    return;
                }
            }
        }
    }
}
