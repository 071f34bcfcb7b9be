/*
 * Backs the preferences window: it loads settings from the shared cache, or from an XML
 * preferences file when asked, exposes them as bindable properties, and writes them back through
 * the cache on save. It also installs or removes custom report templates extracted from
 * password-protected 7z archives, and it rebuilds the logo preview. It can rewrite the shared
 * leading folder of image paths in the open ROA or CEM document. It exports and imports the job
 * description tables as an encrypted XML file. Each constructor creates the dialog coordinator
 * before loading settings and calls CheckModels last, so the template lists match the disk when
 * the window opens.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows;
using System.Xml.Serialization;
using PelnoDor.Helpers;
using PelnoDor.Models;
using PelnoDor.Shared;
using SevenZip;
using System.Windows.Media;
using GalaSoft.MvvmLight.Messaging;
using System.Xml;
using PelnoDor.DAL;
using static PelnoDor.DAL.Enums;

namespace PelnoDor.ViewModels
{
    public class PreferencesViewModel : ViewModelBase
    {
        #region Private Vars
        /// <summary>
        /// Each list holds at most one display line. CheckModels adds it only while both the base
        /// and the final template file of that report type are on disk.
        /// </summary>
        private ObservableCollection<string> _ROAModelsList;
        private ObservableCollection<string> _CEMModelsList;
        /// <summary>
        /// Packaged logo used by default, and as the fallback whenever a chosen path is empty or
        /// cannot be loaded as an image.
        /// </summary>
        private string _logoImageStr = "pack://application:,,,/logo.png";
        private BitmapImage _logoImage = new BitmapImage();
        private string _header;
        private string _footer;
        /// <summary>
        /// The "---" text marks a path not chosen yet; ChangeCommonPathCommandAction refuses to run
        /// while either path still holds it.
        /// </summary>
        private string _pathFound = "---";
        private string _newPath = "---";
        private MahApps.Metro.Controls.Dialogs.DialogCoordinator _dialCoord;
        private bool _isPathFound = false;
        private bool _isDocumentLoaded = false;
        private bool _roaUseDistance;
        private bool _cemImplicitPercentage;
        private bool _cemAutoGraph;
        private bool _cemUseDistance;
        private bool _cemDoubleClickOnLimitToSelectFile;
        private bool _cemGraphWithoutZoom;
        private bool _cemNewLawE2023;
        private bool _cemAverageFeature;
        private bool _zonizationEnable;
        private int _cemZonizationThresholdLevel;
        private bool _cemWarningThresholdHighlight;
        private EncryptionHandler _encryptionHandler;
        /// <summary>
        /// Open document whose image paths the common-path commands read and rewrite. It is null
        /// when the window is opened without a document, which also leaves IsDocumentLoaded false.
        /// </summary>
        private ViewModelBase _currentDocument = null;
        private List<bool> _modules = new List<bool>();
        /// <summary>
        /// Shared instance from Cache.GetInstance, used both to read every setting on load and to
        /// store each one on save.
        /// </summary>
        private Cache _cache;
        #endregion

        #region Public Properties
        /// <summary>
        /// Flags stored as given by the second constructor; no code in this class reads them.
        /// </summary>
        public List<bool> Modules
        {
            get
            {
                return this._modules;
            }
            set
            {
                this._modules = value;
            }
        }

        /// <summary>
        /// Builds the commands, loads the settings and scans the templates. The dialog coordinator
        /// is created before the settings load because the CemZonizationThresholdLevel setter uses
        /// it to report an out-of-range stored value. With readFromFile the XML file is read,
        /// otherwise the cache.
        /// </summary>
        public PreferencesViewModel(ViewModelBase currentDocument, bool readFromFile = false)
        {
            this._encryptionHandler = new EncryptionHandler();
            this._cache = Cache.GetInstance();
            if (currentDocument != null)
            {
                // IsDocumentLoaded becomes true only when a document is passed, and nothing in
                // this class sets it back to false.
                this.IsDocumentLoaded = true;
                this._currentDocument = currentDocument;
            }
            _ROAModelsList = new ObservableCollection<string>();
            _CEMModelsList = new ObservableCollection<string>();
            DecompressROA = new DelegateCommand(DecompressROACommandAction, CanDecompressROA);
            ResetROA = new DelegateCommand(ResetROACommandAction, CanResetROA);
            DecompressCEM = new DelegateCommand(DecompressCEMCommandAction, CanDecompressCEM);
            ResetCEM = new DelegateCommand(ResetCEMCommandAction, CanResetCEM);
            LoadLogo = new DelegateCommand(LoadLogoCommandAction, CanLoadLogo);
            ResetLogo = new DelegateCommand(ResetLogoCommandAction, CanResetLogo);
            SaveAndExit = new DelegateCommand(SaveAndExitCommandAction, CanSaveAndExit);
            LookForCommonPath = new DelegateCommand(LookForCommonPathCommandAction, CanLookForCommonPath);
            ChooseNewPath = new DelegateCommand(ChooseNewPathCommandAction, CanChooseNewPath);
            ChangeCommonPath = new DelegateCommand(ChangeCommonPathCommandAction, CanChangeCommonPath);
            ExportJobDescriptionDB = new DelegateCommand(ExportJobDescriptionDBCommandAction, CanExportJobDescriptionDB);
            ImportJobDescriptionDB = new DelegateCommand(ImportJobDescriptionDBCommandAction, CanImportJobDescriptionDB);

            this._dialCoord = new MahApps.Metro.Controls.Dialogs.DialogCoordinator();
            if (readFromFile)
            {
                this.OpenPref();
            }
            else
            {
                this.RetrievePrefFromDB();
            }
            // Runs after the settings load so the ROA and CEM lists reflect the template files on
            // disk when the window opens.
            CheckModels();
        }
        /// <summary>
        /// Same steps as the other constructor, plus storing the given module flags before the
        /// settings are loaded.
        /// </summary>
        public PreferencesViewModel(List<bool> modules, ViewModelBase currentDocument, bool readFromFile = false)
        {
            this._encryptionHandler = new EncryptionHandler();
            this._cache = Cache.GetInstance();
            if (currentDocument != null)
            {
                this.IsDocumentLoaded = true;
                this._currentDocument = currentDocument;
            }
            this._modules = modules;
            _ROAModelsList = new ObservableCollection<string>();
            _CEMModelsList = new ObservableCollection<string>();
            DecompressROA = new DelegateCommand(DecompressROACommandAction, CanDecompressROA);
            ResetROA = new DelegateCommand(ResetROACommandAction, CanResetROA);
            DecompressCEM = new DelegateCommand(DecompressCEMCommandAction, CanDecompressCEM);
            ResetCEM = new DelegateCommand(ResetCEMCommandAction, CanResetCEM);
            LoadLogo = new DelegateCommand(LoadLogoCommandAction, CanLoadLogo);
            ResetLogo = new DelegateCommand(ResetLogoCommandAction, CanResetLogo);
            SaveAndExit = new DelegateCommand(SaveAndExitCommandAction, CanSaveAndExit);
            LookForCommonPath = new DelegateCommand(LookForCommonPathCommandAction, CanLookForCommonPath);
            ChooseNewPath = new DelegateCommand(ChooseNewPathCommandAction, CanChooseNewPath);
            ChangeCommonPath = new DelegateCommand(ChangeCommonPathCommandAction, CanChangeCommonPath);
            ExportJobDescriptionDB = new DelegateCommand(ExportJobDescriptionDBCommandAction, CanExportJobDescriptionDB);
            ImportJobDescriptionDB = new DelegateCommand(ImportJobDescriptionDBCommandAction, CanImportJobDescriptionDB);

            this._dialCoord = new MahApps.Metro.Controls.Dialogs.DialogCoordinator();
            if (readFromFile)
            {
                this.OpenPref();
            }
            else
            {
                this.RetrievePrefFromDB();
            }
            CheckModels();
        }

        //----------Common Begin View-----------
        /// <summary>
        /// Path of the logo displayed in the document
        /// </summary>
        public string LogoImageStr
        {
            get { return _logoImageStr; }
            // The setter raises no change notification. Callers rebuild the preview with
            // BuildImagePanel after changing the path, as LoadLogo and ResetLogo do.
            set { _logoImageStr = value;}
        }

        /// <summary>
        ///  BitmapImage useful during view renders (load and update)
        /// </summary>
        public BitmapImage LogoImage
        {
            get { return _logoImage; }
            set { _logoImage = value; OnPropertyChanged("LogoImage"); }
        }

        /// <summary>
        /// Creates a new frozen bitmap from LogoImageStr. OnLoad caching reads the whole file
        /// during EndInit, so the file is not kept open afterwards. Freeze makes the bitmap
        /// read-only so it can be shared across threads. Any failure, such as a missing file or a
        /// string that is not a valid URI, switches to the packaged logo and builds again.
        /// </summary>
        public void BuildImagePanel()
        {
            try
            {
                this.LogoImage = new BitmapImage();
                this.LogoImage.BeginInit();
                this.LogoImage.CacheOption = BitmapCacheOption.OnLoad;
                this.LogoImage.UriSource = new Uri(this._logoImageStr);
                this.LogoImage.EndInit();
                this.LogoImage.Freeze();
            }
            catch (Exception)
            {
                // Retrying with the packaged logo also leaves LogoImageStr holding that URI, so a
                // later save stores it instead of the unreadable path.
                _logoImageStr = "pack://application:,,,/logo.png";
                this.BuildImagePanel();
            }
        }

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                OnPropertyChanged("Header");
            }
        }
        public string Footer
        {
            get { return _footer; }
            set
            {
                _footer = value;
                OnPropertyChanged("Footer");
            }
        }

        //----------Common End View-------------
        //----------ROA Begin View-----------
        /// <summary>
        /// Boolean value that describes (if true) the user of distance noise's calculation instead of average noise used in ROA.
        /// </summary>
        public bool RoaUseDistance
        {
            get { return _roaUseDistance; }
            set {
                _roaUseDistance = value;
                OnPropertyChanged("RoaUseDistance");
            }
        }

        public ObservableCollection<string> ROAModelsList
        {
            get
            {
                return this._ROAModelsList;
            }
            set
            {
                this._ROAModelsList = value;
                OnPropertyChanged("ROAModelsList");
            }
        }
        //------------ROA End View-----------
        //------------CEM Begin View-------------

        public bool CemImplicitPercentage
        {
            get { return _cemImplicitPercentage; }
            set
            {
                _cemImplicitPercentage = value;
                OnPropertyChanged("CemImplicitPercentage");
            }
        }
        public bool CemAutoGraph
        {
            get { return _cemAutoGraph; }
            set
            {
                _cemAutoGraph = value;
                OnPropertyChanged("CemAutoGraph");
            }
        }
        public bool CemUseDistance
        {
            get { return _cemUseDistance; }
            set
            {
                _cemUseDistance = value;
                OnPropertyChanged("CemUseDistance");
            }
        }
        public bool CemDoubleClickOnLimitToSelectFile
        {
            get { return _cemDoubleClickOnLimitToSelectFile; }
            set 
            { 
                _cemDoubleClickOnLimitToSelectFile = value;
                OnPropertyChanged("CemDoubleClickOnLimitToSelectFile");
            }
        }
        /// <summary>
        /// Boolean value that describes (if true) the user to show graphs without zoom and pan effect.
        /// </summary>
        public bool CemGraphWithoutZoom
        {
            get { return _cemGraphWithoutZoom; }
            set
            {
                _cemGraphWithoutZoom = value;
                OnPropertyChanged("CemGraphWithoutZoom");
            }
        }
        /// <summary>
        /// Boolean value that describes (if true) the user to use the new formulas declared by the new "EU Limit Values Directive 2023/854 of 26 April 2023 amending Appendices I, II, III and V to Directive 2006/42/EC" - Published on 03-05-2023.
        /// </summary>
        public bool CemNewLawE2023
        {
            get { return _cemNewLawE2023; }
            set
            {
                _cemNewLawE2023 = value;
                OnPropertyChanged("CemNewLawE2023");
            }
        }
        /// <summary>
        /// Boolean value that describes (if true) the user to show the graph with the average calculation. Only a customized report can use this feature / variable.
        /// </summary>
        public bool CemAverageFeature
        {
            get { return _cemAverageFeature; }
            set
            {
                _cemAverageFeature = value;
                OnPropertyChanged("CemAverageFeature");
            }
        }
        /// <summary>
        /// Boolean value that describes (if true) the user to show or hide the slider to choose the value to use as threshold in the graph zonization.
        /// </summary>
        public bool ZonizationEnable
        {
            get { return _zonizationEnable; }
            set
            {
                _zonizationEnable = value;
                OnPropertyChanged("ZonizationEnable");
                // Enabling and the threshold are tied together. Turning zonization off stores 0.
                // Turning it on while the level is 0 stores 100, and an existing level such as 40
                // is kept.
                if (!value) CemZonizationThresholdLevel = 0;
                else
                {
                    if(CemZonizationThresholdLevel == 0) CemZonizationThresholdLevel = 100;
                }
            }
        }
        /// <summary>
        /// Integer value, in the range 0 to 100, used as threshold in the graph zonization. If value is equal to 0, zonization is disabled.
        /// </summary>
        public int CemZonizationThresholdLevel
        {
            get { return _cemZonizationThresholdLevel; }
            set 
            {
                // Values outside 0 to 100 are rejected: an error dialog is started without being
                // awaited, the stored level stays as it was and no change notification is raised.
                // For example, 150 coming from the cache leaves the level at 0.
                if (value < 0 || value > 100)
                {
                    this._dialCoord.ShowMessageAsync(this, "Errore", "Valore soglia di confidenza non valido (sono ammessi valori nel range 0-100).");
                    return;
                }
                _cemZonizationThresholdLevel = value;
                // Raised only for accepted values, so bindings never receive a rejected one.
                OnPropertyChanged("CemZonizationThresholdLevel");
            }
        }
        /// <summary>
        /// Boolean value that describes (if true) the user to highlight the points outside the zonification.
        /// </summary>
        public bool CemWarningThresholdHighlight
        {
            get { return _cemWarningThresholdHighlight; }
            set
            {
                _cemWarningThresholdHighlight = value;
                OnPropertyChanged("CemWarningThresholdHighlight");
            }
        }
        public ObservableCollection<string> CEMModelsList
        {
            get
            {
                return this._CEMModelsList;
            }
            set
            {
                this._CEMModelsList = value;
                OnPropertyChanged("CEMModelsList");
            }
        }
        //------------CEM End View---------------

        //------------------General Begin View----------
        public string PathFound
        {
            get { return _pathFound; }
            set { _pathFound = value; OnPropertyChanged("PathFound"); }
        }
        public string NewPath
        {
            get { return _newPath; }
            set { _newPath = value; OnPropertyChanged("NewPath"); }
        }

        public bool IsPathFound
        {
            get { return _isPathFound; }
            set { _isPathFound = value; OnPropertyChanged("IsPathFound"); }
        }
        public bool IsDocumentLoaded
        {
            get { return _isDocumentLoaded; }
            set { _isDocumentLoaded = value; OnPropertyChanged("IsDocumentLoaded"); }
        }
        


        #endregion

        #region Commands Properties

        public DelegateCommand DecompressROA { get; set; }
        public DelegateCommand ResetROA { get; set; }
        public DelegateCommand DecompressCEM { get; set; }
        public DelegateCommand ResetCEM { get; set; }
        public DelegateCommand LoadLogo { get; set; }
        public DelegateCommand ResetLogo { get; set; }
        public DelegateCommand SaveAndExit { get; set; }
        public DelegateCommand LookForCommonPath { get; set; }
        public DelegateCommand ChooseNewPath { get; set; }
        public DelegateCommand ChangeCommonPath { get; set; }
        public DelegateCommand ExportJobDescriptionDB { get; set; }
        public DelegateCommand ImportJobDescriptionDB { get; set; }

        #endregion

        #region Can command actions 
        /// <summary>
        /// Every can-execute check returns true, so all twelve commands are always enabled.
        /// </summary>
        private bool CanDecompressROA()
        {
            return true;
        }

        private bool CanResetROA()
        {
            return true;
        }

        private bool CanDecompressCEM()
        {
            return true;
        }

        private bool CanResetCEM()
        {
            return true;
        }

        private bool CanLoadLogo()
        {
            return true;
        }

        private bool CanResetLogo()
        {
            return true;
        }

        private bool CanSaveAndExit()
        {
            return true;
        }
        private bool CanLookForCommonPath()
        {
            return true;
        }
        private bool CanChooseNewPath()
        {
            return true;
        }
        private bool CanChangeCommonPath()
        {
            return true;
        }
        private bool CanExportJobDescriptionDB()
        {
            return true;
        }
        private bool CanImportJobDescriptionDB()
        {
            return true;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Method regarding the Decompress command, it calls DecompressROAFileLZMA.
        /// </summary>
        private void DecompressROACommandAction()
        {
            // The native 7z library is chosen by the bitness of the operating system and must be
            // set before DecompressROAFileLZMA creates an extractor.
            if (Environment.Is64BitOperatingSystem)
                SevenZipCompressor.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64/7za64.dll"));
            else
                SevenZipCompressor.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x86/7za32.dll"));

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // ShowDialog's result is not checked. FileName stays empty when the dialog is
            // cancelled, so no extraction is attempted, while CheckModels still refreshes the
            // list.
            openFileDialog.Filter = "7z-FILES | *.7z";
            openFileDialog.ShowDialog();
            string inputFilePath = openFileDialog.FileName;
            if (inputFilePath != string.Empty)
            {
                DecompressROAFileLZMA(inputFilePath, "<ARCHIVE_PASSWORD>");
            }
            CheckModels();
        }

        /// <summary>
        /// Method regarding the Reset command, it deletes the ROA template file.
        /// </summary>
        private void ResetROACommandAction()
        {
            // Both the base and the final template are removed, and File.Delete does nothing for a
            // file that is already missing. CheckModels then clears the ROA list because the pair
            // is incomplete.
            File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models\\relazioneROAPDK.docx"));
            File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models\\relazioneROAfinalPDK.docx"));
            CheckModels();
        }

        /// <summary>
        /// Method regarding the Decompress command, it calls DecompressCEMFileLZMA.
        /// </summary>
        private void DecompressCEMCommandAction()
        {
            // Same library selection as for ROA; the archive entries are then checked for CEM
            // instead.
            if (Environment.Is64BitOperatingSystem)
                SevenZipCompressor.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x64/7za64.dll"));
            else
                SevenZipCompressor.SetLibraryPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x86/7za32.dll"));

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "7z-FILES | *.7z";
            openFileDialog.ShowDialog();
            string inputFilePath = openFileDialog.FileName;
            if (inputFilePath != string.Empty)
            {
                DecompressCEMFileLZMA(inputFilePath, "<ARCHIVE_PASSWORD>");
            }
            CheckModels();
        }

        /// <summary>
        /// Method regarding the Reset command, it deletes the CEM template file.
        /// </summary>
        private void ResetCEMCommandAction()
        {
            // Removing either file is enough for CheckModels to clear the CEM list, since it lists
            // the model only when both files are present.
            File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models\\relazioneCEMPDK.docx"));
            File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models\\relazioneCEMfinalPDK.docx"));
            CheckModels();
        }

        /// <summary>
        /// Method regarding the LoadLogo command, it opens a file dialog to choose the logo image.
        /// </summary>
        private void LoadLogoCommandAction()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image files (*.jpg, *.jpeg, *.png) | *.jpg; *.jpeg; *.png";
            dlg.ShowDialog();
            string path = dlg.FileName;
            // A cancelled dialog leaves FileName empty and keeps the current logo. Otherwise the
            // new path is stored and the preview rebuilt, falling back to the packaged logo if the
            // file cannot be read as an image.
            if (dlg.FileName != "")
            {
                LogoImageStr = path;
                this.BuildImagePanel();
            }
        }
        /// <summary>
        /// Method regarding the ResetLogo command.
        /// </summary>
        private void ResetLogoCommandAction()
        {
            // Restores the packaged logo URI; the change reaches the cache only when SaveAndExit
            // runs.
            LogoImageStr = "pack://application:,,,/logo.png";
            this.BuildImagePanel();
        }

        /// <summary>
        /// Method regarding the SaveAndExit command.
        /// </summary>
        private void SaveAndExitCommandAction()
        {
            // Each setting is written through the cache. The &= operator does not short-circuit,
            // so every update is attempted even after one fails, and saved ends true only when all
            // thirteen succeed.
            bool saved = this._cache.UpdateConstant(Constant.LogoImageStr, LogoImageStr);
            saved &= this._cache.UpdateConstant(Constant.Header, Header);
            saved &= this._cache.UpdateConstant(Constant.Footer, Footer);
            saved &= this._cache.UpdateConstant(Constant.RoaUseDistance, RoaUseDistance);
            saved &= this._cache.UpdateConstant(Constant.CemImplicitPercentage, CemImplicitPercentage);
            saved &= this._cache.UpdateConstant(Constant.CemAutoGraph, CemAutoGraph);
            saved &= this._cache.UpdateConstant(Constant.CemUseDistance, CemUseDistance);
            saved &= this._cache.UpdateConstant(Constant.CemDoubleClickOnLimitToSelectFile, CemDoubleClickOnLimitToSelectFile);
            saved &= this._cache.UpdateConstant(Constant.CemGraphWithoutZoom, CemGraphWithoutZoom);
            saved &= this._cache.UpdateConstant(Constant.CemUseNew2023ELaw, CemNewLawE2023);
            saved &= this._cache.UpdateConstant(Constant.CemAverageFeature, CemAverageFeature);
            // The threshold is saved as is. A stored 0 is what RetrievePrefFromDB turns back into
            // zonization switched off.
            saved &= this._cache.UpdateConstant(Constant.CemZonizationThresholdLevel, CemZonizationThresholdLevel);
            saved &= this._cache.UpdateConstant(Constant.CemWarningThresholdHighlight, CemWarningThresholdHighlight);
            // On any failed update the window stays open and an error dialog is shown. Values
            // already written by this method are not rolled back.
            if (!saved)
            {
                this._dialCoord.ShowMessageAsync(this, "Errore", "Non è stato possibile salvare le preferenze.");
                return;
            }

            // Closing is requested by broadcasting a notification through the default MVVM Light
            // messenger. Whatever is registered for the "ClosePreferenceWindow" text handles it.
            NotificationMessage message = new NotificationMessage(this, "ClosePreferenceWindow");
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// Method regarding the LookForCommonPath command, search in document resource paths for find the first common path.
        /// </summary>
        private void LookForCommonPathCommandAction()
        {
            // Collects every non-empty Location of the graphs and photos under each description of
            // each entry, then reduces them to their shared leading folders. With no document, or
            // one that is neither ROA nor CEM, nothing happens and no message is shown.
            List<string> pathsList = new List<string>();
            string commonPath = String.Empty;

            if (this._currentDocument is ROAViewModel roaDocument)
            {
                foreach (var a in roaDocument.List)
                {
                    foreach (var b in a.DescList)
                    {
                        foreach (var c in b.GraphsList)
                        {
                            if (!String.IsNullOrEmpty(c.Location))
                            {
                                pathsList.Add(c.Location);
                            }
                        }
                        foreach (var c in b.PhotosList)
                        {
                            if (!String.IsNullOrEmpty(c.Location))
                            {
                                pathsList.Add(c.Location);
                            }
                        }
                    }
                }
                if (pathsList.Count > 0)
                {
                    // FindCommonPath runs only with at least one path. With none, commonPath stays
                    // empty and the warning below is shown.
                    commonPath = FindCommonPath(@"\", pathsList);
                }

                if (commonPath.Length > 0)
                {
                    // PathFound receives the prefix without a trailing separator, for example
                    // C:\Data, which ChangeCommonPathCommandAction later replaces.
                    IsPathFound = true;
                    PathFound = commonPath;
                }
                else this._dialCoord.ShowMessageAsync(this, "Attenzione", "Nessun percorso comune trovato nel documento corrente");
            }
            else if (this._currentDocument is CEMViewModel cemDocument)
            {
                // Same collection as in the ROA branch, over the CEM document's entries.
                foreach (var a in cemDocument.List)
                {
                    foreach (var b in a.DescList)
                    {
                        foreach (var c in b.GraphsList)
                        {
                            if (!String.IsNullOrEmpty(c.Location))
                            {
                                pathsList.Add(c.Location);
                            }
                        }
                        foreach (var c in b.PhotosList)
                        {
                            if (!String.IsNullOrEmpty(c.Location))
                            {
                                pathsList.Add(c.Location);
                            }
                        }
                    }
                }
                if (pathsList.Count > 0)
                {
                    commonPath = FindCommonPath(@"\", pathsList);
                    
                }

                if (commonPath.Length > 0)
                {
                    IsPathFound = true;
                    PathFound = commonPath;
                }
                else this._dialCoord.ShowMessageAsync(this, "Attenzione", "Nessun percorso comune trovato nel documento corrente");
            }
        }
        /// <summary>
        /// Uses the Windows Forms folder picker. A cancelled dialog leaves path empty and NewPath
        /// unchanged.
        /// </summary>
        private void ChooseNewPathCommandAction()
        {
            string path = "";
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                System.Windows.Forms.DialogResult result = dialog.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    path = dialog.SelectedPath;
                }
            }
            if (path != "")
            {
                NewPath = path;
            }
        }

        /// <summary>
        /// Method regarding the ChangeCommonPath command, search in document resource paths and update the paths from PathFound to NewPath.
        /// </summary>
        private void ChangeCommonPathCommandAction()
        {
            // Both paths must be non-empty and differ from the "---" placeholder. The non-empty
            // check also matters because String.Replace throws when the text to replace is empty.
            if (!(string.IsNullOrEmpty(PathFound))
                && !(string.IsNullOrEmpty(NewPath))
                && PathFound != "---"
                && NewPath != "---")
            {
                if (this._currentDocument is ROAViewModel roaDocument)
                {
                    foreach (var a in roaDocument.List)
                    {
                        foreach (var b in a.DescList)
                        {
                            foreach (var c in b.GraphsList)
                            {
                                if (!String.IsNullOrEmpty(c.Location))
                                {
                                    // Replace swaps every occurrence of PathFound, matched with
                                    // case, anywhere in the location. For example, with PathFound
                                    // C:\Data and NewPath D:\Archive, C:\Data\Job\a.png becomes
                                    // D:\Archive\Job\a.png. Only the in-memory document changes.
                                    c.Location = c.Location.Replace(PathFound, NewPath);
                                }
                            }
                            foreach (var c in b.PhotosList)
                            {
                                if (!String.IsNullOrEmpty(c.Location))
                                {
                                    c.Location = c.Location.Replace(PathFound, NewPath);
                                }
                            }
                        }
                    }
                }
                else if (this._currentDocument is CEMViewModel cemDocument)
                {
                    // Same rewrite as in the ROA branch, applied to the CEM document.
                    foreach (var a in cemDocument.List)
                    {
                        foreach (var b in a.DescList)
                        {
                            foreach (var c in b.GraphsList)
                            {
                                if (!String.IsNullOrEmpty(c.Location))
                                {
                                    c.Location = c.Location.Replace(PathFound, NewPath);
                                }
                            }
                            foreach (var c in b.PhotosList)
                            {
                                if (!String.IsNullOrEmpty(c.Location))
                                {
                                    c.Location = c.Location.Replace(PathFound, NewPath);
                                }
                            }
                        }
                    }
                }
                // The dialog is not awaited; the rewritten paths persist only once the document
                // itself is saved.
                this._dialCoord.ShowMessageAsync(this, "Avviso", "Operazione avvenuta correttamente; si consiglia di salvare il file per mantenere le modifiche appena effettuate anche per utilizzi futuri.");
            }
            else this._dialCoord.ShowMessageAsync(this, "Errore", "Percorsi di origine e/o destinazione errati o incompleti.");
        }

        /// <summary>
        /// Method regarding the ExportJobDescriptionDB command, dumps and encrypts the DB tables (Company, JobDescriptionCompany and JobDescriptions) and stores them in the chosen xml file.
        /// </summary>
        private async void ExportJobDescriptionDBCommandAction()
        {
            // A cancelled dialog yields an empty FileName, and then nothing is dumped or written.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Job Description DB files (*.xml) | *.xml";
            dlg.ShowDialog();
            string path = dlg.FileName;
            if (path != "")
            {
               
                // Each table is dumped to a script and encrypted separately.
                // ImportJobDescriptionDBCommandAction decrypts the three values and executes them
                // as commands. Export and import must therefore agree on the DocJobDescriptionDB
                // shape and on how EncryptionHandler encrypts.
                string companyDump = SqliteManager.DumpDBOrTable(SqliteTables.Company.ToString());
                string jobDescriptionDump = SqliteManager.DumpDBOrTable(SqliteTables.JobDescriptions.ToString());
                string jobDescriptionCompanyDump = SqliteManager.DumpDBOrTable(SqliteTables.JobDescriptionCompany.ToString());

                string companyEncrypt = this._encryptionHandler.Encrypt(companyDump);
                string jobDescriptionEncrypt = this._encryptionHandler.Encrypt(jobDescriptionDump);
                string jobDescriptionCompanyEncrypt = this._encryptionHandler.Encrypt(jobDescriptionCompanyDump);

                // StreamWriter creates the file or overwrites an existing one. The three encrypted
                // scripts are stored as properties of a single serialized DocJobDescriptionDB.
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(path))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DocJobDescriptionDB));
                    DocJobDescriptionDB obj = new DocJobDescriptionDB()
                    {
                        CompanyScript = companyEncrypt,
                        JobDescriptionsScript = jobDescriptionEncrypt,
                        JobDescriptionCompanyScript = jobDescriptionCompanyEncrypt
                    };
                    serializer.Serialize(writer, obj);
                    writer.Close();
                }
                // The success dialog is awaited, so the handler ends only after the user dismisses
                // it.
                await this._dialCoord.ShowMessageAsync(this, "Complimenti", "Mansionario esportato con successo!");
            }
        }
        /// <summary>
        /// Method regarding the ImportJobDescriptionDB command, loads the DB tables (Company, JobDescriptionCompany and JobDescriptions) from the chosen xml file.
        /// </summary>
        private async void ImportJobDescriptionDBCommandAction()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Job Description DB files (*.xml) | *.xml";
            dlg.ShowDialog();
            string path = dlg.FileName;
            if (path != "")
            {
                // DTD processing is prohibited, so a file carrying a DTD fails while being read
                // and ends in the error dialog.
                System.IO.Stream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit };
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DocJobDescriptionDB));
                    // CanDeserialize checks that the root element matches DocJobDescriptionDB
                    // before any table is touched. Every failure branch below shows the same
                    // corrupt-file message.
                    if (serializer.CanDeserialize(reader))
                    {
                        DocJobDescriptionDB objDS = serializer.Deserialize(reader) as DocJobDescriptionDB;
                        if (objDS != null)
                        {
                            // gli script si decifrano prima di toccare le tabelle: un file corrotto non cancella il mansionario
                            string companyScript = _encryptionHandler.Decrypt(objDS.CompanyScript);
                            string jobDescriptionsScript = _encryptionHandler.Decrypt(objDS.JobDescriptionsScript);
                            string jobDescriptionCompanyScript = _encryptionHandler.Decrypt(objDS.JobDescriptionCompanyScript);

                            // Backups of the current tables are taken just before dropping them,
                            // so they can be re-executed if the imported scripts fail.
                            string companyBAK = SqliteManager.DumpDBOrTable(SqliteTables.Company.ToString());
                            string jobDescriptionBAK = SqliteManager.DumpDBOrTable(SqliteTables.JobDescriptions.ToString());
                            string jobDescriptionCompanyBAK = SqliteManager.DumpDBOrTable(SqliteTables.JobDescriptionCompany.ToString());

                            // Tables are dropped in the reverse of the order in which the scripts
                            // recreate them.
                            SqliteManager.ExecuteCommand(SqliteCommands.DropTable, SqliteTables.JobDescriptionCompany.ToString());
                            SqliteManager.ExecuteCommand(SqliteCommands.DropTable, SqliteTables.JobDescriptions.ToString());
                            SqliteManager.ExecuteCommand(SqliteCommands.DropTable, SqliteTables.Company.ToString());

                            // The && operator stops at the first failing script: later scripts are
                            // skipped and outcome stays false.
                            bool outcome = true;
                            outcome = outcome && SqliteManager.ExecuteCommand(companyScript);
                            outcome = outcome && SqliteManager.ExecuteCommand(jobDescriptionsScript);
                            outcome = outcome && SqliteManager.ExecuteCommand(jobDescriptionCompanyScript);

                            if (!outcome)
                            {
                                // via le tabelle già ricreate dal file, altrimenti il backup non si può rieseguire
                                SqliteManager.ExecuteCommand(SqliteCommands.DropTable, SqliteTables.JobDescriptionCompany.ToString());
                                SqliteManager.ExecuteCommand(SqliteCommands.DropTable, SqliteTables.JobDescriptions.ToString());
                                SqliteManager.ExecuteCommand(SqliteCommands.DropTable, SqliteTables.Company.ToString());
                                // The backup dumps are re-run in creation order, and their results
                                // are not checked.
                                SqliteManager.ExecuteCommand(companyBAK);
                                SqliteManager.ExecuteCommand(jobDescriptionBAK);
                                SqliteManager.ExecuteCommand(jobDescriptionCompanyBAK);
                            }

                            // The open document is refreshed after success and after restore
                            // alike, so it reflects whichever tables are now in place.
                            if (this._currentDocument != null) this._currentDocument.UpdateJobDescription();

                            // outcome reflects the imported scripts only, so a restored database
                            // still reports the file as corrupt.
                            if (outcome)
                                await this._dialCoord.ShowMessageAsync(this, "Complimenti", "Mansionario importato con successo!");
                            else
                                await this._dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        }
                        else
                        {
                            await this._dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        }
                    }
                    else
                    {
                        await this._dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                    }
                }
                catch (Exception)
                {
                    // Any exception, including a decryption or deserialization failure, reports a
                    // corrupt file, closes both readers and returns. The closes after the try
                    // block run only when no exception occurred.
                    await this._dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                    reader.Close();
                    fs.Close();
                    return;
                }
                reader.Close();
                fs.Close();
            }
            return;
        }

        /// <summary>
        /// Method that open the pre-exist prefences file xml or create a new preferences file with some default configurations.
        /// </summary>
        private void OpenPref()
        {
            // When the preferences folder is missing, a CommonApplicationData instance is
            // constructed for it before pref.xml is opened or created.
            if (!(System.IO.Directory.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Pref"))))
            {
                new CommonApplicationData("ALRARO", "Pref", true);
            }
            string docPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + "\\ALRARO\\Pref\\pref.xml";
            System.IO.Stream fs = null;
            // A missing file is created holding an empty DocPreference root, and the properties
            // keep their field defaults.
            if (!(File.Exists(docPath)))
            {
                fs = new FileStream(docPath, FileMode.Create);
                using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fs, System.Text.Encoding.Default)) 
                {
                    // Only the XML declaration and an empty root with the standard xsd and xsi
                    // namespaces are written, so a later read finds no stored values.
                    string xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + "<DocPreference xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" + "</DocPreference>";
                    writer.Write(xmlString);
                    writer.Close();
                }
            }
            else
            {
                fs = new FileStream(docPath, FileMode.Open, FileAccess.ReadWrite);
                XmlReader reader = new XmlTextReader(fs) { DtdProcessing = DtdProcessing.Prohibit };
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DocPreference));
                    // Only eight values are read from the file; the other settings keep their
                    // field defaults. An empty stored logo path falls back to the packaged logo.
                    DocPreference obj = serializer.Deserialize(reader) as DocPreference;
                    //--------Common Preferences------------
                    if (String.IsNullOrEmpty(obj.LogoImageStr))
                    {
                        LogoImageStr = "pack://application:,,,/logo.png";
                    }
                    else
                    {
                        LogoImageStr = obj.LogoImageStr;
                    }
                    Header = obj.Header;
                    Footer = obj.Footer;
                    //----------ROA Preferences------------
                    RoaUseDistance = obj.RoaUseDistance;
                    //----------CEM Preferences------------
                    CemImplicitPercentage = obj.CemImplicitPercentage;
                    CemAutoGraph = obj.CemAutoGraph;
                    CemUseDistance = obj.CemUseDistance;
                    CemDoubleClickOnLimitToSelectFile = obj.CemDoubleClickOnLimitToSelectFile;
                }
                catch (Exception)
                {
                    // Any failure, such as malformed XML or a root other than DocPreference,
                    // closes the streams and overwrites pref.xml with the empty document.
                    // Properties already assigned before the failure keep those values.
                    reader.Close();
                    fs.Close();
                    fs = new FileStream(docPath, FileMode.Create);
                    using (System.IO.StreamWriter writer = new System.IO.StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        string xmlString = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" + "<DocPreference xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" + "</DocPreference>";
                        writer.Write(xmlString);
                        writer.Close();
                    }
                    return;
                }
                reader.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Loads every setting from the cache. The threshold is read before ZonizationEnable is
        /// derived from it. A stored 40 gives true and keeps 40, while 0 gives false and stores 0
        /// again. An out-of-range stored value is rejected by the setter, leaves the level at 0,
        /// and so turns zonization off.
        /// </summary>
        private void RetrievePrefFromDB()
        {
            //----------Common Preferences------------
            LogoImageStr = this._cache.GetConstant<string>(Constant.LogoImageStr);
            Header = this._cache.GetConstant<string>(Constant.Header);
            Footer = this._cache.GetConstant<string>(Constant.Footer);
            //----------ROA Preferences------------
            RoaUseDistance = this._cache.GetConstant<bool>(Constant.RoaUseDistance);
            //----------CEM Preferences------------
            CemImplicitPercentage = this._cache.GetConstant<bool>(Constant.CemImplicitPercentage);
            CemAutoGraph = this._cache.GetConstant<bool>(Constant.CemAutoGraph);
            CemUseDistance = this._cache.GetConstant<bool>(Constant.CemUseDistance);
            CemDoubleClickOnLimitToSelectFile = this._cache.GetConstant<bool>(Constant.CemDoubleClickOnLimitToSelectFile);
            CemGraphWithoutZoom = this._cache.GetConstant<bool>(Constant.CemGraphWithoutZoom);
            CemNewLawE2023 = this._cache.GetConstant<bool>(Constant.CemUseNew2023ELaw);
            CemAverageFeature = this._cache.GetConstant<bool>(Constant.CemAverageFeature);
            CemZonizationThresholdLevel = this._cache.GetConstant<int>(Constant.CemZonizationThresholdLevel);
            CemWarningThresholdHighlight = this._cache.GetConstant<bool>(Constant.CemWarningThresholdHighlight);

            ZonizationEnable = CemZonizationThresholdLevel > 0;

        }

        /// <summary>
        /// Method for decompress the ROA 7z file.
        /// </summary>
        /// <param name="inFile">Path of 7z file.</param>
        /// <param name="password">Password to decompress.</param>
        private void DecompressROAFileLZMA(string inFile, string password)
        {
            // Opens the archive with the given password and checks every entry name before
            // extracting anything.
            FileStream fs = null;
            SevenZipExtractor extractor = null;
            try
            {
                fs = new FileStream(inFile, FileMode.Open, FileAccess.Read);
                string workFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models");
                extractor = new SevenZipExtractor(fs, password);
                foreach (var item in extractor.ArchiveFileNames)
                {
                    // Every entry name must contain both PDK and ROA, matched with case. A name
                    // such as relazioneCEMPDK.docx aborts the whole extraction, while an archive
                    // with no entries passes the check.
                    if (!item.Contains("PDK") || !item.Contains("ROA")) throw new Exception();
                }

                // Files land in the Models folder, which is where CheckModels looks for the fixed
                // template names.
                extractor.ExtractArchive(workFolder);
                extractor.Dispose();
                fs.Close();
            }
            catch (Exception)
            {
                // A wrong password, an unreadable archive or a rejected entry all end here with a
                // warning, and the extractor and stream are released if they were created.
                this._dialCoord.ShowMessageAsync(this, "Attenzione", "Il modello ROA non è riconosciuto o non può essere letto.");
                if (extractor != null)
                    extractor.Dispose();
                if (fs != null)
                    fs.Close();
                return;
            }
        }
        /// <summary>
        /// Method for decompress the CEM 7z file.
        /// </summary>
        /// <param name="inFile">Path of 7z file.</param>
        /// <param name="password">Password to decompress.</param>
        private void DecompressCEMFileLZMA(string inFile, string password)
        {
            // Same flow as DecompressROAFileLZMA, with CEM in place of ROA in the entry check and
            // the warning.
            FileStream fs = null;
            SevenZipExtractor extractor = null;
            try
            {
                fs = new FileStream(inFile, FileMode.Open, FileAccess.Read);
                string workFolder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models");
                extractor = new SevenZipExtractor(fs, password);
                foreach (var item in extractor.ArchiveFileNames)
                {
                    // Both PDK and CEM must appear in each entry name, matched with case.
                    if (!item.Contains("PDK") || !item.Contains("CEM")) throw new Exception();
                }

                extractor.ExtractArchive(workFolder);
                extractor.Dispose();
                fs.Close();
            }
            catch (Exception)
            {
                this._dialCoord.ShowMessageAsync(this, "Attenzione", "Il modello CEM non è riconosciuto o non può essere letto.");
                if (extractor != null)
                    extractor.Dispose();
                if (fs != null)
                    fs.Close();
                return;
            }
        }

        /// <summary>
        /// Support method that checks which custom report models are installed and updates the models lists.
        /// </summary>
        private void CheckModels()
        {
            // Ensures the Models folder exists, then records which of the four fixed template
            // names are present.
            bool pdkModelRoa = false;
            bool pdkModelRoaFinal = false;
            bool pdkModelCem = false;
            bool pdkModelCemFinal = false;
            if (!(System.IO.Directory.Exists(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models"))))
            {
                new CommonApplicationData("ALRARO", "Models", true);
            }

            DirectoryInfo d = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "ALRARO\\Models"));
            FileInfo[] files = d.GetFiles("*.docx");
            foreach (FileInfo file in files)
            {
                // Names are compared exactly, with case; any other .docx file in the folder is
                // ignored.
                if (file.Name == "relazioneROAPDK.docx") pdkModelRoa = true;
                else if (file.Name == "relazioneROAfinalPDK.docx") pdkModelRoaFinal = true;
                else if (file.Name == "relazioneCEMPDK.docx") pdkModelCem = true;
                else if (file.Name == "relazioneCEMfinalPDK.docx") pdkModelCemFinal = true;
            }
            // A model is listed only when both its base and final files exist. The Count check
            // keeps the single line from being added again on later calls. A missing file clears
            // the list, for example after a reset.
            if(pdkModelRoa & pdkModelRoaFinal)
            {
                if(this._ROAModelsList.Count == 0) this._ROAModelsList.Add("Modello ROA personalizzato in uso");
            }
            else
            {
                this._ROAModelsList.Clear();
            }
            if (pdkModelCem & pdkModelCemFinal)
            {
                if (this._CEMModelsList.Count == 0) this._CEMModelsList.Add("Modello CEM personalizzato in uso");
            }
            else
            {
                this._CEMModelsList.Clear();
            }
        }
        /// <summary>
        /// Returns the leading folders shared by all paths, joined with separator and without a
        /// trailing one. With several paths it walks the segments of the first longest path, adding
        /// each segment while every path starts with the prefix so far plus that segment and a
        /// separator.
        /// </summary>
        public static string FindCommonPath(string separator, List<string> paths)
        {
            string commonPath = String.Empty;  
            if(paths.Count() == 1)
            {
                // Path.GetDirectoryName drops the file name, so the single path C:\Data\Job\a.png
                // yields C:\Data\Job.
                commonPath = Path.GetDirectoryName(paths.First());
            }
            else
            {
                // Segments come from the first path of maximum length. RemoveEmptyEntries drops
                // the empty pieces produced by leading or doubled separators.
                foreach (string pathSegment in
                paths.First(str => str.Length == paths.Max(st2 => st2.Length))
                .Split(new String[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .ToList()
                .AsEnumerable())

                {
                    // The first segment is tested as a bare prefix. Tracing C:\Data\Job\a.png and
                    // C:\Data\Img\b.png: C: is taken, C:\Data\ is shared so Data is added, and
                    // C:\Data\Job\ is not, so the loop stops with C:\Data. For drive-letter paths
                    // whose first segment differs, the loop breaks with an empty result.
                    if (commonPath.Length == 0 && paths.All(str => str.StartsWith(pathSegment)))
                        commonPath = pathSegment;

                    else if (paths.All(str => str.StartsWith(commonPath + separator + pathSegment + separator)))
                        commonPath += separator + pathSegment;

                    else break;
                }
            }
            

            return commonPath;
        }
        #endregion
    }
}
