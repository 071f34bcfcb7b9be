/*
 * Manages two parallel device registers, ROA and CEM, each an observable list of Device records
 * shown in a window, plus flat edit-field properties that commands copy into and out of the
 * selected device. The constructor loads both lists from dev.xml in a Dev folder under the common
 * application data directory. It then scans that folder for attachment files named by list prefix
 * and serial number, and flags devices whose next calibration falls within 60 days. Add, update,
 * delete, attach and detach commands change the in-memory lists and the attachment files directly.
 * Import replaces one list from a chosen XML file and export writes both lists to a chosen file.
 * Only SaveAndExit writes the lists back to dev.xml, after which it broadcasts a close
 * notification; all user feedback goes through dialogs shown via the dialog coordinator.
 */
#region
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Win32;
using MahApps.Metro.Controls.Dialogs;
using System.Windows;
using PelnoDor.Models;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using PelnoDor.Helpers;
#endregion

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// Each instance holds all of its own state: the two lists, their current selections and the
    /// edit-field properties. ROA and CEM have the same shape, except that CEM carries a third and
    /// a fourth tolerance field.
    /// </summary>
    public class DevicesViewModel : ViewModelBase
    {
        ///<summary>
        ///Private parameter for ROA device selected from combo box. Send SelectedROADevice notification for all bound controls
        ///</summary>
        private Device _selectedROADevice;

        ///<summary>
        ///Private parameter for CEM device selected from combo box. Send SelectedCEMDevice notification for all bound controls
        ///</summary>
        private Device _selectedCEMDevice;

        ///<summary>
        ///Private parameter for ROA devices list (it contains ROA devices but is fill using ROADevicesList property). Send ROADevicesList notification for all bound controls
        ///</summary>
        private ObservableCollection<Device> _ROADevicesList;
        /// <summary>
        /// Loading and import replace the whole collection, and they do it through this setter so
        /// bound controls receive the new instance. Adding or removing items is reported by the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<Device> ROADevicesList
        {
            get { return _ROADevicesList; }
            set
            {
                _ROADevicesList = value;
                OnPropertyChanged("ROADevicesList");
            }
        }

        ///<summary>
        ///Private parameter for CEM devices list (it contains CEM devices but is fill using CEMDevicesList property). Send CEMDevicesList notification for all bound controls
        ///</summary>
        private ObservableCollection<Device> _CEMDevicesList;
        /// <summary>
        /// Same contract as ROADevicesList, for the CEM register.
        /// </summary>
        public ObservableCollection<Device> CEMDevicesList
        {
            get { return _CEMDevicesList; }
            set
            {
                _CEMDevicesList = value;
                OnPropertyChanged("CEMDevicesList");
            }
        }

        ///<summary>
        ///Private parameter for out of date device list. Devices in this list have an expiring date in less than calibration alarm date.
        ///</summary>
        private ObservableCollection<Device> _outOfDateDeviceList;

        /// <summary>
        /// Holds the list handed to the second constructor. The parameterless constructor leaves
        /// the empty list created by the field initializer, and replacing the list raises no change
        /// notification.
        /// </summary>
        public List<bool> Modules
        {
            get { return _modules; }
            set { _modules = value; }
        }
        private List<bool> _modules = new List<bool>();

        // checkbox Allarme scadenza tarature
        private bool _messageAlarm;

        // giorni di antecedenza per avvisare che si avvicina la scadenza delle tarature
        int _calibrationDevicesAlarmTresholdDays = 60;

        /// ROA section PROPERTIES

        ///<summary>
        ///ROA device's description. Descriptor for ROA device. 
        ///</summary>
        public string ROADevDescription { get; set; }

        ///<summary>
        ///ROA device's manufacturer. Device maker.
        ///</summary>
        public string ROADevManufacturer { get; set; }

        ///<summary>
        ///ROA device's model. Device model
        ///</summary>
        public string ROADevModel { get; set; }

        ///<summary>
        ///ROA device's serial. Unique serial number for ROA device.
        ///</summary>
        public string ROADevSerialNumber { get; set; }

        ///<summary>
        ///ROA device's Date of Calibration. This date is the last date of calibration.
        ///</summary>
        private DateTime _ROADevCalibrationDate;
        /// <summary>
        /// Setting a real calibration date also derives the next calibration date two years later,
        /// so the form fills the expiry from the first date alone. For example, a calibration date
        /// D sets the next date to D.AddYears(2).
        /// </summary>
        public DateTime ROADevCalibrationDate
        {
            get { return _ROADevCalibrationDate; }
            set
            {
                _ROADevCalibrationDate = value;
                // DateTime.MinValue is the cleared state written by ClearFields. Skipping it here
                // leaves the next date untouched, so ClearFields can reset that date separately.
                if (value != DateTime.MinValue)
                {
                    // The derived value goes through the property setter, so the next-date field
                    // also notifies its bindings.
                    ROADevNextCalibrationDate = value.AddYears(2);
                }
                OnPropertyChanged("ROADevCalibrationDate");
            }
        }

        ///<summary>
        ///ROA device's next calibration date. This date specifify expiring date of current calibration.
        ///</summary>
        private DateTime _ROADevNextCalibrationDate;
        /// <summary>
        /// Can be set directly, which overrides the derived two-year value. SyncFieldsCommandAction
        /// depends on that to show the date stored on the device.
        /// </summary>
        public DateTime ROADevNextCalibrationDate
        {
            get { return _ROADevNextCalibrationDate; }
            set
            {
                _ROADevNextCalibrationDate = value;
                OnPropertyChanged("ROADevNextCalibrationDate");
            }
        }

        ///<summary>
        ///ROA device's range1. Space for specify details (optional)
        ///</summary>
        public string ROADevRange1 { get; set; }

        ///<summary>
        ///ROA device's range2 (optional)
        ///</summary>
        public string ROADevRange2 { get; set; }

        ///<summary>
        ///ROA device's tolerance1 (optional)
        ///</summary>
        public string ROADevTolerance1 { get; set; }

        ///<summary>
        ///ROA device's tolerance2 (optional)
        ///</summary>
        public string ROADevTolerance2 { get; set; }
        /// END ROA section - PROPERTIES

        /// CEM section PROPERTIES

        ///<summary>
        ///CEM device's description. Descriptor for CEM device. 
        ///</summary>
        public string CEMDevDescription { get; set; }

        ///<summary>
        ///CEM device's manufacturer. Device maker.
        ///</summary>
        public string CEMDevManufacturer { get; set; }

        ///<summary>
        ///CEM device's model. Device model
        ///</summary>
        public string CEMDevModel { get; set; }

        ///<summary>
        ///CEM device's serial. Unique serial number for CEM device.
        ///</summary>
        public string CEMDevSerialNumber { get; set; }

        ///<summary>
        ///CEM device's Date of Calibration. This date is the last date of calibration.
        ///</summary>
        private DateTime _CEMDevCalibrationDate;
        /// <summary>
        /// Same derivation as the ROA calibration date: a date other than MinValue sets
        /// CEMDevNextCalibrationDate to the same day two years on.
        /// </summary>
        public DateTime CEMDevCalibrationDate
        {
            get { return _CEMDevCalibrationDate; }
            set
            {
                _CEMDevCalibrationDate = value;
                if (value != DateTime.MinValue)
                {
                    CEMDevNextCalibrationDate = value.AddYears(2);
                }
                OnPropertyChanged("CEMDevCalibrationDate");
            }
        }

        ///<summary>
        ///CEM device's next calibration date. This date specifify expiring date of current calibration.
        ///</summary>
        private DateTime _CEMDevNextCalibrationDate;
        /// <summary>
        /// Holds whichever value was written last: the two-year value derived from
        /// CEMDevCalibrationDate, or a value assigned directly.
        /// </summary>
        public DateTime CEMDevNextCalibrationDate
        {
            get { return _CEMDevNextCalibrationDate; }
            set
            {
                _CEMDevNextCalibrationDate = value;
                OnPropertyChanged("CEMDevNextCalibrationDate");
            }
        }

        ///<summary>
        ///CEM device's range1. Space for specify details (optional)
        ///</summary>
        public string CEMDevRange1 { get; set; }

        ///<summary>
        ///CEM device's range2 (optional)
        ///</summary>
        public string CEMDevRange2 { get; set; }

        ///<summary>
        ///CEM device's tolerance1 (optional)
        ///</summary>
        public string CEMDevTolerance1 { get; set; }

        ///<summary>
        ///CEM device's tolerance2 (optional)
        ///</summary>
        public string CEMDevTolerance2 { get; set; }

        ///<summary>
        ///CEM device's tolerance3 (optional)
        ///</summary>
        public string CEMDevTolerance3 { get; set; }

        ///<summary>
        ///CEM device's tolerance4 (optional)
        ///</summary>
        public string CEMDevTolerance4 { get; set; }

        /// END CEM section - PROPERTIES

        /// ROA and CEM section - PROPERTIES
        
        ///<summary>
        ///Public property for ROA selected device. Send notification for all bound controls
        ///</summary>
        public Device SelectedROADevice
        {
            get { return _selectedROADevice; }
            // Only the selection changes here. The edit fields keep their values until SyncFields
            // copies from the new selection or ClearFields empties them.
            set
            {
                _selectedROADevice = value;
                OnPropertyChanged("SelectedROADevice");
            }
        }

        ///<summary>
        ///Public property for CEM selected device. Send notification for all bound controls
        ///</summary>
        public Device SelectedCEMDevice
        {
            get { return _selectedCEMDevice; }
            // Same as the ROA selection: changing it does not touch the CEM edit fields.
            set
            {
                _selectedCEMDevice = value;
                OnPropertyChanged("SelectedCEMDevice");
            }
        }
        /// END ROA and CEM section - PROPERTIES


        /// END PROPERTIES — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - 

        #region commands
        ///<summary>
        ///Public command relative to filling fields button for ROA device
        ///</summary>
        public DelegateCommand SyncFields { get; set; }

        ///<summary>
        ///Public command relative to deselecting button for ROA device
        ///</summary>
        public DelegateCommand Deselect { get; set; }

        ///<summary>
        ///Public command relative to add ROA device button (to list)
        ///</summary>
        public DelegateCommand AddDevice { get; set; }

        ///<summary>
        ///Public command relative to update ROA device button (in list)
        ///</summary>
        public DelegateCommand UpdateDevice { get; set; }

        ///<summary>
        ///Public command relative to attach documents for ROA device button
        ///</summary>
        public DelegateCommand Attach { get; set; }

        ///<summary>
        ///Public command relative to remove attached documents for ROA device button
        ///</summary>
        public DelegateCommand Deattach { get; set; }

        ///<summary>
        ///Public command relative to delete ROA device button (from list)
        ///</summary>
        public DelegateCommand DeleteDevice { get; set; }

        ///<summary>
        ///Public command relative to export XML all lists button
        ///</summary>
        public DelegateCommand Export { get; set; }

        ///<summary>
        ///Public command relative to import XML for ROA device list button
        ///</summary>
        public DelegateCommand Import { get; set; }

        ///<summary>
        ///Public command relative to filling fields button for CEM device
        ///</summary>
        public DelegateCommand SyncFieldsCEM { get; set; }

        ///<summary>
        ///Public command relative to deselecting button for CEM device
        ///</summary>
        public DelegateCommand DeselectCEM { get; set; }

        ///<summary>
        ///Public command relative to add CEM device button (to list)
        ///</summary>
        public DelegateCommand AddDeviceCEM { get; set; }

        ///<summary>
        ///Public command relative to update CEM device button (in list)
        ///</summary>
        public DelegateCommand UpdateDeviceCEM { get; set; }

        ///<summary>
        ///Public command relative to attach documents for CEM device button
        ///</summary>
        public DelegateCommand AttachCEM { get; set; }

        ///<summary>
        ///Public command relative to remove attached documents for CEM device button
        ///</summary>
        public DelegateCommand DeattachCEM { get; set; }

        ///<summary>
        ///Public command relative to delete CEM device button (from list)
        ///</summary>
        public DelegateCommand DeleteDeviceCEM { get; set; }

        ///<summary>
        ///Public command relative to import XML for CEM device list button
        ///</summary>
        public DelegateCommand ImportCEM { get; set; }

        /// Save and exit
        public DelegateCommand SaveAndExit { get; set; }

        /// <summary>
        /// Backed by _messageAlarm, which the constructors set once from CheckDevicesCalibration.
        /// This property raises no change notification, so later assignments do not update bound
        /// controls.
        /// </summary>
        public bool MessageAlarm
        {
            get { return _messageAlarm; }
            set { _messageAlarm = value; }
        }

        #endregion

        /// <summary>
        /// One coordinator serves every dialog in this class. Each ShowMessageAsync call passes
        /// this view model as the context, which MahApps resolves to the window that registered it.
        /// </summary>
        private DialogCoordinator _dialCoord;

        /// <summary>
        /// The order of steps matters. The commands and dialog coordinator are created first, then
        /// OpenDev fills both lists, and only after that do the attachment scan and the calibration
        /// check walk the loaded devices. Run before OpenDev, those checks would see only the empty
        /// collections created just below.
        /// </summary>
        public DevicesViewModel()
        {
            // These empty collections stay in place if dev.xml is missing or cannot be read,
            // because OpenDev assigns the lists only when deserialization succeeds.
            _ROADevicesList = new ObservableCollection<Device>();
            _CEMDevicesList = new ObservableCollection<Device>();
            _outOfDateDeviceList = new ObservableCollection<Device>();
            // Each command pairs an action with a CanX predicate. Every predicate in this class
            // returns true, so the commands never disable their buttons, and each action checks
            // its own preconditions and reports problems through a dialog.
            SyncFields = new DelegateCommand(SyncFieldsCommandAction, CanSyncFields);
            Deselect = new DelegateCommand(DeselectCommandAction, CanDeselect);
            AddDevice = new DelegateCommand(AddDeviceCommandAction, CanAddDevice);
            UpdateDevice = new DelegateCommand(UpdateDeviceCommandAction, CanUpdateDevice);
            Attach = new DelegateCommand(AttachCommandAction, CanAttach);
            Deattach = new DelegateCommand(DeattachCommandAction, CanDeattach);
            Export = new DelegateCommand(ExportCommandAction, CanExport);
            DeleteDevice = new DelegateCommand(DeleteDeviceCommandAction, CanDeleteDevice);
            Import = new DelegateCommand(ImportCommandAction, CanImport);

            SyncFieldsCEM = new DelegateCommand(SyncFieldsCEMCommandAction, CanSyncFieldsCEM);
            DeselectCEM = new DelegateCommand(DeselectCEMCommandAction, CanDeselectCEM);
            AddDeviceCEM = new DelegateCommand(AddDeviceCEMCommandAction, CanAddDeviceCEM);
            UpdateDeviceCEM = new DelegateCommand(UpdateDeviceCEMCommandAction, CanUpdateDeviceCEM);
            AttachCEM = new DelegateCommand(AttachCEMCommandAction, CanAttachCEM);
            DeattachCEM = new DelegateCommand(DeattachCEMCommandAction, CanDeattachCEM);
            DeleteDeviceCEM = new DelegateCommand(DeleteDeviceCEMCommandAction, CanDeleteDeviceCEM);
            ImportCEM = new DelegateCommand(ImportCEMCommandAction, CanImportCEM);
            SaveAndExit = new DelegateCommand(SaveAndExitCommandAction, CanSaveAndExit);
            _dialCoord = new DialogCoordinator();

            OpenDev();

            //Check if a device serial number matches with a doc path
            CheckIfDeviceHasLoadedAttachDevicesCalibration();

            //Check out of date of calibrations and set a bool member functionMessageAlarm
            _messageAlarm = CheckDevicesCalibration();
        }

        /// <summary>
        /// Does the same work as the parameterless constructor, but stores the caller's module
        /// flags first.
        /// </summary>
        public DevicesViewModel(List<bool> modules)
        {
            // Keeps the caller's list reference rather than a copy, so changes the caller makes
            // later are visible through Modules.
            _modules = modules;
            _ROADevicesList = new ObservableCollection<Device>();
            _CEMDevicesList = new ObservableCollection<Device>();
            _outOfDateDeviceList = new ObservableCollection<Device>();
            SyncFields = new DelegateCommand(SyncFieldsCommandAction, CanSyncFields);
            Deselect = new DelegateCommand(DeselectCommandAction, CanDeselect);
            AddDevice = new DelegateCommand(AddDeviceCommandAction, CanAddDevice);
            UpdateDevice = new DelegateCommand(UpdateDeviceCommandAction, CanUpdateDevice);
            Attach = new DelegateCommand(AttachCommandAction, CanAttach);
            Deattach = new DelegateCommand(DeattachCommandAction, CanDeattach);
            Export = new DelegateCommand(ExportCommandAction, CanExport);
            DeleteDevice = new DelegateCommand(DeleteDeviceCommandAction, CanDeleteDevice);
            Import = new DelegateCommand(ImportCommandAction, CanImport);

            SyncFieldsCEM = new DelegateCommand(SyncFieldsCEMCommandAction, CanSyncFieldsCEM);
            DeselectCEM = new DelegateCommand(DeselectCEMCommandAction, CanDeselectCEM);
            AddDeviceCEM = new DelegateCommand(AddDeviceCEMCommandAction, CanAddDeviceCEM);
            UpdateDeviceCEM = new DelegateCommand(UpdateDeviceCEMCommandAction, CanUpdateDeviceCEM);
            AttachCEM = new DelegateCommand(AttachCEMCommandAction, CanAttachCEM);
            DeattachCEM = new DelegateCommand(DeattachCEMCommandAction, CanDeattachCEM);
            DeleteDeviceCEM = new DelegateCommand(DeleteDeviceCEMCommandAction, CanDeleteDeviceCEM);
            ImportCEM = new DelegateCommand(ImportCEMCommandAction, CanImportCEM);
            SaveAndExit = new DelegateCommand(SaveAndExitCommandAction, CanSaveAndExit);
            _dialCoord = new DialogCoordinator();

            OpenDev();

            //Check if a device serial number matches with a doc path
            CheckIfDeviceHasLoadedAttachDevicesCalibration();

            //Check out of date of calibrations and set a bool member functionMessageAlarm
            _messageAlarm = CheckDevicesCalibration();
        }

        //==============
        //Command method — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - 
        //==============

        #region commandmethod

        private bool CanSyncFields()
        {
            return true;
        }

        /// <summary>
        /// Copies every field of the selected ROA device into the edit properties so the form shows
        /// it. The string properties are auto-properties without notification, which is why an
        /// explicit OnPropertyChanged follows each assignment.
        /// </summary>
        private void SyncFieldsCommandAction()
        {
            // With nothing selected, the command does nothing and shows no message.
            if (SelectedROADevice != null)
            {
                ROADevDescription = SelectedROADevice.Description;
                OnPropertyChanged("ROADevDescription");
                ROADevManufacturer = SelectedROADevice.Manufacturer;
                OnPropertyChanged("ROADevManufacturer");
                ROADevModel = SelectedROADevice.Model;
                OnPropertyChanged("ROADevModel");
                ROADevSerialNumber = SelectedROADevice.SerialNumber;
                OnPropertyChanged("ROADevSerialNumber");
                // The calibration date must be assigned before the next date. Its setter first
                // writes a derived value two years later, and the next line replaces that with the
                // date actually stored on the device. If the two lines were swapped, a device
                // whose stored next date differs from calibration plus two years would show the
                // derived date instead.
                ROADevCalibrationDate = SelectedROADevice.DateOfCalibration;
                OnPropertyChanged("ROADevCalibrationDate");
                ROADevNextCalibrationDate = SelectedROADevice.DateOfNextCalibration;
                OnPropertyChanged("ROADevNextCalibrationDate");

                ROADevRange1 = SelectedROADevice.MeasureRangeFirst;
                OnPropertyChanged("ROADevRange1");
                ROADevRange2 = SelectedROADevice.MeasureRangeSecond;
                OnPropertyChanged("ROADevRange2");
                ROADevTolerance1 = SelectedROADevice.ToleranceFirst;
                OnPropertyChanged("ROADevTolerance1");
                ROADevTolerance2 = SelectedROADevice.ToleranceSecond;
                OnPropertyChanged("ROADevTolerance2");
            }
        }

        private bool CanSyncFieldsCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM counterpart of SyncFieldsCommandAction that also copies the third and fourth
        /// tolerances. The same calibration-then-next-date order keeps the stored next date.
        /// </summary>
        private void SyncFieldsCEMCommandAction()
        {
            if (SelectedCEMDevice != null)
            {
                CEMDevDescription = SelectedCEMDevice.Description;
                OnPropertyChanged("CEMDevDescription");
                CEMDevManufacturer = SelectedCEMDevice.Manufacturer;
                OnPropertyChanged("CEMDevManufacturer");
                CEMDevModel = SelectedCEMDevice.Model;
                OnPropertyChanged("CEMDevModel");
                CEMDevSerialNumber = SelectedCEMDevice.SerialNumber;
                OnPropertyChanged("CEMDevSerialNumber");
                CEMDevCalibrationDate = SelectedCEMDevice.DateOfCalibration;
                OnPropertyChanged("CEMDevCalibrationDate");

                CEMDevNextCalibrationDate = SelectedCEMDevice.DateOfNextCalibration;
                OnPropertyChanged("CEMDevNextCalibrationDate");
                CEMDevRange1 = SelectedCEMDevice.MeasureRangeFirst;
                OnPropertyChanged("CEMDevRange1");
                CEMDevRange2 = SelectedCEMDevice.MeasureRangeSecond;
                OnPropertyChanged("CEMDevRange2");
                CEMDevTolerance1 = SelectedCEMDevice.ToleranceFirst;
                OnPropertyChanged("CEMDevTolerance1");
                CEMDevTolerance2 = SelectedCEMDevice.ToleranceSecond;
                OnPropertyChanged("CEMDevTolerance2");
                CEMDevTolerance3 = SelectedCEMDevice.ToleranceThird;
                OnPropertyChanged("CEMDevTolerance3");
                CEMDevTolerance4 = SelectedCEMDevice.ToleranceFourth;
                OnPropertyChanged("CEMDevTolerance4");
            }
        }

        private bool CanDeselect()
        {
            return true;
        }

        /// <summary>
        /// Clears the selection and then the edit fields, leaving the form ready for a new entry.
        /// With nothing selected it does nothing, so fields already typed for a new device are
        /// kept.
        /// </summary>
        private void DeselectCommandAction()
        {
            if (SelectedROADevice != null)
            {
                SelectedROADevice = null;
                ClearFields();
                OnPropertyChanged("SelectedROADevice");
            }
        }

        private bool CanDeselectCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM counterpart of DeselectCommandAction, clearing the CEM fields through
        /// ClearFieldsCEM.
        /// </summary>
        private void DeselectCEMCommandAction()
        {
            if (SelectedCEMDevice != null)
            {
                SelectedCEMDevice = null;
                ClearFieldsCEM();
                OnPropertyChanged("SelectedCEMDevice");
            }
        }

        private bool CanAddDevice()
        {
            return true;
        }

        /// <summary>
        /// Builds a new Device from the edit fields and appends it to the ROA list. Description,
        /// manufacturer, model, serial and both dates are required, and a date still at
        /// DateTime.MinValue counts as not entered. Empty optional ranges and tolerances are
        /// replaced with the placeholder n.d. before the device is built.
        /// </summary>
        private async void AddDeviceCommandAction()
        {
            if (
                !string.IsNullOrEmpty(ROADevDescription) &&
                !string.IsNullOrEmpty(ROADevManufacturer) &&
                !string.IsNullOrEmpty(ROADevModel) &&
                !string.IsNullOrEmpty(ROADevSerialNumber) &&
                (ROADevCalibrationDate != DateTime.MinValue) &&
                (ROADevNextCalibrationDate != DateTime.MinValue)
                )
            {
                // The placeholders are written into the edit properties themselves, so they are
                // what the new Device receives. On success, ClearFields resets them to empty
                // strings.
                if (string.IsNullOrEmpty(ROADevRange1))
                {
                    ROADevRange1 = "n.d.";
                }
                if (string.IsNullOrEmpty(ROADevRange2))
                {
                    ROADevRange2 = "n.d.";
                }
                if (string.IsNullOrEmpty(ROADevTolerance1))
                {
                    ROADevTolerance1 = "n.d.";
                }
                if (string.IsNullOrEmpty(ROADevTolerance2))
                {
                    ROADevTolerance2 = "n.d.";
                }

                // The Device receives the current string references and date values. Strings are
                // immutable, so later edits to the form do not reach it.
                Device temp = new Device
                {
                    Description = ROADevDescription,
                    Manufacturer = ROADevManufacturer,
                    Model = ROADevModel,
                    SerialNumber = ROADevSerialNumber,
                    DateOfCalibration = ROADevCalibrationDate,
                    DateOfNextCalibration = ROADevNextCalibrationDate,
                    MeasureRangeFirst = ROADevRange1,
                    MeasureRangeSecond = ROADevRange2,
                    ToleranceFirst = ROADevTolerance1,
                    ToleranceSecond = ROADevTolerance2
                };
                
                //Verify if serial number isn't in use
                if(ROADevicesList.Any(r => (r.SerialNumber == temp.SerialNumber)))
                {
                    // Serial numbers are compared with ordinal, case-sensitive string equality, so
                    // ABC1 and abc1 count as different. When serials clash, nothing is added and
                    // the form keeps its values for correction.
                    await _dialCoord.ShowMessageAsync(this, "Attenzione", "Numero di serie già in uso per un altro strumento.");
                }
                else
                {
                    // After adding, the selection and fields are cleared and the attachment scan
                    // runs again. The scan sets the new device's attachment flag and path from any
                    // ROA file already in the Dev folder under its serial.
                    ROADevicesList.Add(temp);
                    SelectedROADevice = null;
                    OnPropertyChanged("SelectedROADevice");
                    ClearFields();
                    CheckIfDeviceHasLoadedAttachDevicesCalibration();
                }
            }
            else
            {
                // Reached when any required string is empty or either date is still MinValue; the
                // list is left unchanged.
                await _dialCoord.ShowMessageAsync(this, "Attenzione",
                    "Compilare tutti i campi obbligatori (contrassegnati con l'asterisco).");
            }
        }

        private bool CanAddDeviceCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM version of AddDeviceCommandAction, with the same required fields, duplicate-serial
        /// rule and n.d. placeholders, plus the third and fourth tolerances.
        /// </summary>
        private async void AddDeviceCEMCommandAction()
        {
            if (
                !string.IsNullOrEmpty(CEMDevDescription) &&
                !string.IsNullOrEmpty(CEMDevManufacturer) &&
                !string.IsNullOrEmpty(CEMDevModel) &&
                !string.IsNullOrEmpty(CEMDevSerialNumber) &&
                (CEMDevCalibrationDate != DateTime.MinValue) &&
                (CEMDevNextCalibrationDate != DateTime.MinValue)
                )
            {
                if (string.IsNullOrEmpty(CEMDevRange1))
                {
                    CEMDevRange1 = "n.d.";
                }
                if (string.IsNullOrEmpty(CEMDevRange2))
                {
                    CEMDevRange2 = "n.d.";
                }
                if (string.IsNullOrEmpty(CEMDevTolerance1))
                {
                    CEMDevTolerance1 = "n.d.";
                }
                if (string.IsNullOrEmpty(CEMDevTolerance2))
                {
                    CEMDevTolerance2 = "n.d.";
                }
                if (string.IsNullOrEmpty(CEMDevTolerance3))
                {
                    CEMDevTolerance3 = "n.d.";
                }
                if (string.IsNullOrEmpty(CEMDevTolerance4))
                {
                    CEMDevTolerance4 = "n.d.";
                }

                Device temp = new Device
                {
                    Description = CEMDevDescription,
                    Manufacturer = CEMDevManufacturer,
                    Model = CEMDevModel,
                    SerialNumber = CEMDevSerialNumber,
                    DateOfCalibration = CEMDevCalibrationDate,
                    DateOfNextCalibration = CEMDevNextCalibrationDate,
                    MeasureRangeFirst = CEMDevRange1,
                    MeasureRangeSecond = CEMDevRange2,
                    ToleranceFirst = CEMDevTolerance1,
                    ToleranceSecond = CEMDevTolerance2,
                    ToleranceThird = CEMDevTolerance3,
                    ToleranceFourth = CEMDevTolerance4
                };

                //Verify if serial number isn't in use
                if (CEMDevicesList.Any(c => (c.SerialNumber == temp.SerialNumber)))
                {
                    await _dialCoord.ShowMessageAsync(this, "Attenzione", "Numero di serie già in uso per un altro strumento.");
                }
                else
                {
                    CEMDevicesList.Add(temp);
                    SelectedCEMDevice = null;
                    OnPropertyChanged("SelectedCEMDevice");
                    ClearFieldsCEM();
                    CheckIfDeviceHasLoadedAttachDevicesCalibration();
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Attenzione",
                    "Compilare tutti i campi obbligatori (contrassegnati con l'asterisco).");
            }
        }

        private bool CanUpdateDevice()
        {
            return true;
        }

        /// <summary>
        /// Writes the edit fields back into the selected ROA device in place. A selection is
        /// required first, then the same required-field rule and n.d. placeholders as adding. The
        /// list holds that same object, so its entry changes without being replaced.
        /// </summary>
        private async void UpdateDeviceCommandAction()
        {
            if (SelectedROADevice != null)
            {
                if (
                !string.IsNullOrEmpty(ROADevDescription) &&
                !string.IsNullOrEmpty(ROADevManufacturer) &&
                !string.IsNullOrEmpty(ROADevModel) &&
                !string.IsNullOrEmpty(ROADevSerialNumber) &&
                (ROADevCalibrationDate != DateTime.MinValue) &&
                (ROADevNextCalibrationDate != DateTime.MinValue)
                )
                {
                    if (string.IsNullOrEmpty(ROADevRange1))
                    {
                        ROADevRange1 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(ROADevRange2))
                    {
                        ROADevRange2 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(ROADevTolerance1))
                    {
                        ROADevTolerance1 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(ROADevTolerance2))
                    {
                        ROADevTolerance2 = "n.d.";
                    }
                    
                    // Attachment files are looked up by serial number. After a serial change, the
                    // next attachment scan therefore matches files against the new serial.
                    SelectedROADevice.Description = ROADevDescription;
                    SelectedROADevice.Manufacturer = ROADevManufacturer;
                    SelectedROADevice.Model = ROADevModel;
                    SelectedROADevice.SerialNumber = ROADevSerialNumber;
                    SelectedROADevice.DateOfCalibration = ROADevCalibrationDate;
                    SelectedROADevice.DateOfNextCalibration = ROADevNextCalibrationDate;
                    SelectedROADevice.MeasureRangeFirst = ROADevRange1;
                    SelectedROADevice.MeasureRangeSecond = ROADevRange2;
                    SelectedROADevice.ToleranceFirst = ROADevTolerance1;
                    SelectedROADevice.ToleranceSecond = ROADevTolerance2;

                    // After a successful update the selection and the fields are reset, just as
                    // after adding.
                    SelectedROADevice = null;
                    OnPropertyChanged("SelectedROADevice");
                    ClearFields();
                }
                else
                {
                    await _dialCoord.ShowMessageAsync(this, "Attenzione", "Compilare tutti i campi obbligatori (contrassegnati con l'asterisco).");
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento che si vuole aggiornare!");
            }
        }

        private bool CanAttach()
        {
            return true;
        }
        //Attach command
        //Opens the attached document if present, otherwise copies the selected document into the Dev folder

        private async void AttachCommandAction()
        {
            // Has two roles, chosen by the selected device's IsPossibleToAttach flag. If the last
            // scan found an attachment, the file is opened with Process.Start, which hands the
            // path to the shell's default program. Otherwise the user picks a PDF or JPEG, which
            // is copied into the Dev folder as ROA plus serial plus the original extension. The
            // caught exception is stored here so its message can be shown after the try block.
            Exception myEx = default(Exception);

            if (SelectedROADevice != null)
            {
                if (SelectedROADevice.IsPossibleToAttach)
                {
                    // apri documento selezionato
                    Process.Start(SelectedROADevice.DocumentAttachedPath);
                }
                else
                {
                    //SETUP - open new dialog
                    OpenFileDialog openFileDialog = new OpenFileDialog
                    {
                        Filter = "Document files (*.pdf, *.jpg, *.jpeg) | *.pdf; *.jpg; *jpeg"
                    };
                    // The dialog result is not read. On cancel FileName stays empty, so
                    // Path.GetExtension returns an empty string and the formPath test below skips
                    // all file work, while the attachment scan still runs.
                    openFileDialog.ShowDialog();
                    string formPath = openFileDialog.FileName;
                    string docExt = Path.GetExtension(formPath);

                    //Check if Dev dir is available
                    if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Dev")))
                    {
                        // The helper is constructed only when the Dev folder is absent, and the
                        // instance is discarded. The call matters only for what its constructor
                        // does.
                        new CommonApplicationData("ALRARO", "Dev", true);
                    }
                    DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");
                    // For serial 42 and a chosen file report.pdf, the destination is the Dev
                    // folder plus ROA42.pdf. The ROA prefix keeps a ROA device and a CEM device
                    // with the same serial from sharing a file.
                    string destination = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\ROA" + SelectedROADevice.SerialNumber + docExt;


                    if (formPath != "")
                    {
                        //Remove precedent attached document (Ugly code design)
                        FileInfo[] oldAttachDocumentList = destDir.GetFiles("ROA" + SelectedROADevice.SerialNumber + ".*");
                        // The pattern needs a dot right after the serial, so for serial 42 it
                        // matches ROA42.pdf and ROA42.jpg but not ROA421.pdf. Deleting every match
                        // first means a device keeps only one attachment even when the new file
                        // has a different extension. It also means File.OpenWrite, which does not
                        // truncate an existing file, writes into a new one.
                        if (oldAttachDocumentList.Length != 0)
                        {
                            foreach (FileInfo oldAttachDoc in oldAttachDocumentList)
                            {
                                oldAttachDoc.Delete();
                            }
                        }

                        //Ready to copy files
                        int copyError = 0;
                        try
                        {
                            using (Stream sourceStream = new FileStream(formPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            using (FileStream destinationStream = File.OpenWrite(destination))
                            {
                                // Copies in 1024-byte blocks until Read returns 0 at end of file.
                                // Each Write uses only bytesRead bytes, so a 2500-byte file is
                                // written as 1024, 1024 and 452.
                                byte[] buffer = new byte[1024];
                                int bytesRead;
                                while ((bytesRead = sourceStream.Read(buffer, 0, 1024)) > 0)
                                {
                                    destinationStream.Write(buffer, 0, bytesRead);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure while opening or copying lands here. By then the earlier
                            // attachment files have already been deleted.
                            myEx = ex;
                            copyError = 1;
                        }

                        // catch exception
                        if (copyError == 1)
                        {
                            // The stored exception's message becomes the text of the error dialog.
                            await _dialCoord.ShowMessageAsync(this, "Errore", myEx.Message);
                        }
                    }
                    // check if a device has loaded attach calibration
                    CheckIfDeviceHasLoadedAttachDevicesCalibration();
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento!");
            }
        }
        private bool CanDeattach()
        {
            return true;
        }

        /// <summary>
        /// Removes the selected ROA device's attachment files using the same serial-based pattern
        /// as attaching, then rescans so IsPossibleToAttach turns false. When the device has no
        /// attachment, the command does nothing and shows no message.
        /// </summary>
        private async void DeattachCommandAction()
        {
            if (SelectedROADevice != null)
            {
                if (SelectedROADevice.IsPossibleToAttach)
                {
                    //Check if Dev dir is available
                    if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Dev")))
                    {
                        new CommonApplicationData("ALRARO", "Dev", true);
                    }
                    DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");

                    //Remove precedent attached document (Ugly code design)
                    FileInfo[] oldAttachDocumentList = destDir.GetFiles("ROA" + SelectedROADevice.SerialNumber + ".*");
                    if (oldAttachDocumentList.Length != 0)
                    {
                        foreach (FileInfo oldAttachDoc in oldAttachDocumentList)
                        {
                            oldAttachDoc.Delete();
                        }
                    }
                    // check if a device has loaded attach calibration
                    CheckIfDeviceHasLoadedAttachDevicesCalibration();
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento!");
            }
        }

        private bool CanAttachCEM()
        {
            return true;
        }
        //Attach command
        //Opens the attached document if present, otherwise copies the selected document into the Dev folder

        private async void AttachCEMCommandAction()
        {
            // CEM version of AttachCommandAction. It opens an existing attachment, or copies a
            // chosen PDF or JPEG into the Dev folder as CEM plus serial plus extension, replacing
            // any earlier CEM file for that serial.
            Exception myEx = default(Exception);

            if (SelectedCEMDevice != null)
            {
                if (SelectedCEMDevice.IsPossibleToAttach)
                {
                    // apri documento selezionato
                    Process.Start(SelectedCEMDevice.DocumentAttachedPath);
                }
                else
                {
                    //SETUP - open new dialog
                    OpenFileDialog openFileDialog = new OpenFileDialog
                    {
                        Filter = "Document files (*.pdf, *.jpg, *.jpeg) | *.pdf; *.jpg; *jpeg"
                    };
                    openFileDialog.ShowDialog();
                    string formPath = openFileDialog.FileName;
                    string docExt = Path.GetExtension(formPath);

                    //Check if Dev dir is available
                    if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Dev")))
                    {
                        new CommonApplicationData("ALRARO", "Dev", true);
                    }
                    DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");
                    string destination = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\CEM" + SelectedCEMDevice.SerialNumber + docExt;


                    if (formPath != "")
                    {
                        //Remove precedent attached document (Ugly code design)
                        FileInfo[] oldAttachDocumentList = destDir.GetFiles("CEM" + SelectedCEMDevice.SerialNumber + ".*");
                        if (oldAttachDocumentList.Length != 0)
                        {
                            foreach (FileInfo oldAttachDoc in oldAttachDocumentList)
                            {
                                oldAttachDoc.Delete();
                            }
                        }

                        //Ready to copy files
                        int copyError = 0;
                        try
                        {
                            using (Stream sourceStream = new FileStream(formPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                            using (FileStream destinationStream = File.OpenWrite(destination))
                            {
                                byte[] buffer = new byte[1024];
                                int bytesRead;
                                while ((bytesRead = sourceStream.Read(buffer, 0, 1024)) > 0)
                                {
                                    destinationStream.Write(buffer, 0, bytesRead);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            myEx = ex;
                            copyError = 1;
                        }

                        // catch exception
                        if (copyError == 1)
                        {
                            await _dialCoord.ShowMessageAsync(this, "Errore", myEx.Message);
                        }
                    }
                    // check if a device has loaded attach calibration
                    CheckIfDeviceHasLoadedAttachDevicesCalibration();
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento!");
            }
        }

        private bool CanDeattachCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM version of DeattachCommandAction, deleting the files that match CEM plus serial plus
        /// any extension.
        /// </summary>
        private async void DeattachCEMCommandAction()
        {
            if (SelectedCEMDevice != null)
            {
                if (SelectedCEMDevice.IsPossibleToAttach)
                {
                    //Check if Dev dir is available
                    if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Dev")))
                    {
                        new CommonApplicationData("ALRARO", "Dev", true);
                    }
                    DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");

                    //Remove precedent attached document (Ugly code design)
                    FileInfo[] oldAttachDocumentList = destDir.GetFiles("CEM" + SelectedCEMDevice.SerialNumber + ".*");
                    if (oldAttachDocumentList.Length != 0)
                    {
                        foreach (FileInfo oldAttachDoc in oldAttachDocumentList)
                        {
                            oldAttachDoc.Delete();
                        }
                    }
                    // check if a device has loaded attach calibration
                    CheckIfDeviceHasLoadedAttachDevicesCalibration();
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento!");
            }
        }

        private bool CanExport()
        {
            return true;
        }

        /// <summary>
        /// Serializes both lists into one DocDevice document at a path the user picks. This is the
        /// same root type that dev.xml and both import commands use, and each import takes only its
        /// own list from the file.
        /// </summary>
        private async void ExportCommandAction()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Filter = "Devices files (*.xml) | *.xml"
            };
            // Cancelling the dialog leaves FileName empty, which the check below treats as nothing
            // to export.
            saveFileDialog.ShowDialog();
            string formPath = saveFileDialog.FileName;

            if (formPath != "")
            {
                // A StreamWriter opened on a path replaces any existing file of that name.
                using (StreamWriter wr = new StreamWriter(formPath))
                {
                    // The DocDevice wrapper references the two live collections, so no copy of the
                    // lists is made before serializing.
                    XmlSerializer s = new XmlSerializer(typeof(DocDevice));
                    DocDevice d = new DocDevice
                    {
                        ROADevicesList = ROADevicesList,
                        CEMDevicesList = CEMDevicesList
                    };
                    s.Serialize(wr, d);
                    wr.Close();
                }
                // The success dialog appears only after the using block has disposed the writer,
                // so the file is complete when the user is told.
                await _dialCoord.ShowMessageAsync(this, "Complimenti", "Lista strumenti esportata con successo!");
            }
        }

        private bool CanUpdateDeviceCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM version of UpdateDeviceCommandAction. It writes all twelve fields back into the
        /// selected device object after the same selection and required-field checks.
        /// </summary>
        private async void UpdateDeviceCEMCommandAction()
        {
            if (SelectedCEMDevice != null)
            {
                if (
                !string.IsNullOrEmpty(CEMDevDescription) &&
                !string.IsNullOrEmpty(CEMDevManufacturer) &&
                !string.IsNullOrEmpty(CEMDevModel) &&
                !string.IsNullOrEmpty(CEMDevSerialNumber) &&
                (CEMDevCalibrationDate != DateTime.MinValue) &&
                (CEMDevNextCalibrationDate != DateTime.MinValue)
                )
                {
                    if (string.IsNullOrEmpty(CEMDevRange1))
                    {
                        CEMDevRange1 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(CEMDevRange2))
                    {
                        CEMDevRange2 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(CEMDevTolerance1))
                    {
                        CEMDevTolerance1 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(CEMDevTolerance2))
                    {
                        CEMDevTolerance2 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(CEMDevTolerance3))
                    {
                        CEMDevTolerance3 = "n.d.";
                    }
                    if (string.IsNullOrEmpty(CEMDevTolerance4))
                    {
                        CEMDevTolerance4 = "n.d.";
                    }

                    SelectedCEMDevice.Description = CEMDevDescription;
                    SelectedCEMDevice.Manufacturer = CEMDevManufacturer;
                    SelectedCEMDevice.Model = CEMDevModel;
                    SelectedCEMDevice.SerialNumber = CEMDevSerialNumber;
                    SelectedCEMDevice.DateOfCalibration = CEMDevCalibrationDate;

                    SelectedCEMDevice.DateOfNextCalibration = CEMDevNextCalibrationDate;
                    SelectedCEMDevice.MeasureRangeFirst = CEMDevRange1;
                    SelectedCEMDevice.MeasureRangeSecond = CEMDevRange2;
                    SelectedCEMDevice.ToleranceFirst = CEMDevTolerance1;
                    SelectedCEMDevice.ToleranceSecond = CEMDevTolerance2;
                    SelectedCEMDevice.ToleranceThird = CEMDevTolerance3;
                    SelectedCEMDevice.ToleranceFourth = CEMDevTolerance4;

                    SelectedCEMDevice = null;
                    OnPropertyChanged("SelectedCEMDevice");
                    ClearFieldsCEM();
                }
                else
                {
                    await _dialCoord.ShowMessageAsync(this, "Attenzione", "Compilare tutti i campi obbligatori (contrassegnati con l'asterisco).");
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento che si vuole aggiornare!");
            }
        }

        private bool CanDeleteDevice()
        {
            return true;
        }

        /// <summary>
        /// Deletes the selected ROA device's attachment files first, while its serial is still at
        /// hand, then removes the device from the list and resets the selection and fields.
        /// </summary>
        private async void DeleteDeviceCommandAction()
        {
            // With nothing selected, only the error dialog is shown.
            if (SelectedROADevice != null)
            {
                //Remove precedent attached document (Ugly code design)
                DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");
                // Unlike attach and detach, this path does not create the Dev folder first. It
                // relies on the constructor's OpenDev having done so, since GetFiles on a missing
                // folder throws.
                FileInfo[] oldAttachDocumentList = destDir.GetFiles("ROA" + SelectedROADevice.SerialNumber + ".*");
                if (oldAttachDocumentList.Length != 0)
                {
                    foreach (FileInfo oldAttachDoc in oldAttachDocumentList)
                    {
                        oldAttachDoc.Delete();
                    }
                }
                ROADevicesList.Remove(SelectedROADevice);
                SelectedROADevice = null;
                OnPropertyChanged("SelectedROADevice");
                ClearFields();
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento che si vuole eliminare!");
            }
        }

        private bool CanDeleteDeviceCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM version of DeleteDeviceCommandAction, removing the files that match CEM plus serial.
        /// </summary>
        private async void DeleteDeviceCEMCommandAction()
        {
            if (SelectedCEMDevice != null)
            {
                //Remove precedent attached document (Ugly code design)
                DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");
                FileInfo[] oldAttachDocumentList = destDir.GetFiles("CEM" + SelectedCEMDevice.SerialNumber + ".*");
                if (oldAttachDocumentList.Length != 0)
                {
                    foreach (FileInfo oldAttachDoc in oldAttachDocumentList)
                    {
                        oldAttachDoc.Delete();
                    }
                }
                CEMDevicesList.Remove(SelectedCEMDevice);
                SelectedCEMDevice = null;
                OnPropertyChanged("SelectedCEMDevice");
                ClearFieldsCEM();
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Selezionare prima lo strumento che si vuole eliminare!");
            }
        }

        private bool CanImport()
        {
            return true;
        }

        /// <summary>
        /// Replaces only the ROA list with the one found in a chosen DocDevice XML file, ignoring
        /// any CEM list in the file. The change lives in memory until SaveAndExit writes dev.xml.
        /// The attachment scan runs again so the imported devices get their attachment flags.
        /// </summary>
        private async void ImportCommandAction()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Devices files (*.xml) | *.xml"
            };
            // Same cancel handling as export: an empty FileName skips the import.
            openFileDialog.ShowDialog();
            string formPath = openFileDialog.FileName;

            if (formPath != "")
            {
                // The file is opened read-only. The using blocks release it even when the catch
                // returns early.
                using (Stream fileStream = new FileStream(formPath, FileMode.Open, FileAccess.Read))
                using (var reader = new XmlTextReader(fileStream))
                {
                    // With DTDs prohibited, a file that contains a document type declaration makes
                    // the reader throw. The catch below reports that as a corrupt or unsupported
                    // file.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(DocDevice));
                        // CanDeserialize checks whether the reader's root element is one the
                        // DocDevice serializer accepts. An XML file with another root gets the
                        // error dialog without an exception.
                        if (serializer.CanDeserialize(reader))
                        {
                            DocDevice docDevice = serializer.Deserialize(reader) as DocDevice;
                            // The collection is replaced through the property setter, so the list
                            // view switches to the imported collection.
                            ROADevicesList = docDevice.ROADevicesList;

                            await _dialCoord.ShowMessageAsync(this, "Complimenti",
                                "Lista strumenti ROA importata con successo!\nPer rendere definitive le modifiche è necessario salvare la lista aggiornata.");

                            CheckIfDeviceHasLoadedAttachDevicesCalibration();
                        }
                        else
                        {
                            await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        }
                    }

                    catch (Exception)
                    {
                        // Errors while reading or deserializing leave the current ROA list as it
                        // was, because the assignment comes after deserialization.
                        await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        reader.Close();
                        fileStream.Close();
                        return;
                    }

                    reader.Close();
                    fileStream.Close();
                }
            }
        }

        private bool CanImportCEM()
        {
            return true;
        }

        /// <summary>
        /// CEM version of ImportCommandAction. It takes only the CEM list from the file and leaves
        /// the ROA list as it is.
        /// </summary>
        private async void ImportCEMCommandAction()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = "Devices files (*.xml) | *.xml"
            };
            openFileDialog.ShowDialog();
            string formPath = openFileDialog.FileName;

            if (formPath != "")
            {
                using (Stream fileStream = new FileStream(formPath, FileMode.Open, FileAccess.Read))
                using (var reader = new XmlTextReader(fileStream))
                {
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    try
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(DocDevice));
                        if (serializer.CanDeserialize(reader))
                        {
                            DocDevice docDevice = serializer.Deserialize(reader) as DocDevice;
                            CEMDevicesList = docDevice.CEMDevicesList;

                            await _dialCoord.ShowMessageAsync(this, "Complimenti",
                                "Lista strumenti CEM importata con successo!\nPer rendere definitive le modifiche è necessario salvare la lista aggiornata.");

                            CheckIfDeviceHasLoadedAttachDevicesCalibration();
                        }
                        else
                        {
                            await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        }
                    }

                    catch (Exception)
                    {
                        await _dialCoord.ShowMessageAsync(this, "Errore", "File corrotto o formato non supportato.");
                        reader.Close();
                        fileStream.Close();
                        return;
                    }

                    reader.Close();
                    fileStream.Close();
                }
            }
        }

        private bool CanSaveAndExit()
        {
            return true;
        }
        /// <summary>
        /// Persists both lists to dev.xml in the Dev folder, replacing its content. It then sends a
        /// NotificationMessage with the text CloseDeviceWindow through the MVVM Light default
        /// Messenger, and whichever recipient is registered for that message acts on it. List
        /// edits, imports and deletions reach disk only here, while attachment files are written or
        /// deleted immediately by their own commands.
        /// </summary>
        private void SaveAndExitCommandAction()
        {
            //Save in Devices XML file
            using (StreamWriter wr = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\dev.xml"))
            {
                XmlSerializer s = new XmlSerializer(typeof(DocDevice));
                DocDevice d = new DocDevice
                {
                    ROADevicesList = ROADevicesList,
                    CEMDevicesList = CEMDevicesList
                };
                s.Serialize(wr, d);
                wr.Close();
            }
            // The message is sent after the using block has disposed the writer, so dev.xml is
            // fully written before any recipient runs.
            NotificationMessage m = new NotificationMessage(this, "CloseDeviceWindow");
            Messenger.Default.Send(m);
        }

        #endregion
        //===============
        //Utility method — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - — - 
        //===============

        private void ClearFields()
        {
            // Resets the ROA edit fields to empty strings and both dates to DateTime.MinValue,
            // which the add and update checks treat as not entered. The calibration-date setter
            // skips its two-year derivation for MinValue, and the next date is then set to
            // MinValue explicitly. The notifications at the end are needed for the string
            // auto-properties; the date properties also notify from their own setters.
            ROADevDescription = "";
            ROADevManufacturer = "";
            ROADevModel = "";
            ROADevSerialNumber = "";
            ROADevCalibrationDate = DateTime.MinValue;
            ROADevNextCalibrationDate = DateTime.MinValue;

            ROADevRange1 = "";
            ROADevRange2 = "";
            ROADevTolerance1 = "";
            ROADevTolerance2 = "";
            OnPropertyChanged("ROADevDescription");
            OnPropertyChanged("ROADevManufacturer");
            OnPropertyChanged("ROADevModel");
            OnPropertyChanged("ROADevSerialNumber");
            OnPropertyChanged("ROADevCalibrationDate");
            OnPropertyChanged("ROADevNextCalibrationDate");
            OnPropertyChanged("ROADevRange1");
            OnPropertyChanged("ROADevRange2");
            OnPropertyChanged("ROADevTolerance1");
            OnPropertyChanged("ROADevTolerance2");
        }

        private void ClearFieldsCEM()
        {
            // Same reset as ClearFields, applied to the CEM edit fields, including the third and
            // fourth tolerances.
            CEMDevDescription = "";
            CEMDevManufacturer = "";
            CEMDevModel = "";
            CEMDevSerialNumber = "";
            CEMDevCalibrationDate = DateTime.MinValue;
            CEMDevNextCalibrationDate = DateTime.MinValue;

            CEMDevRange1 = "";
            CEMDevRange2 = "";
            CEMDevTolerance1 = "";
            CEMDevTolerance2 = "";
            CEMDevTolerance3 = "";
            CEMDevTolerance4 = "";

            OnPropertyChanged("CEMDevDescription");
            OnPropertyChanged("CEMDevManufacturer");
            OnPropertyChanged("CEMDevModel");
            OnPropertyChanged("CEMDevSerialNumber");
            OnPropertyChanged("CEMDevCalibrationDate");
            OnPropertyChanged("CEMDevNextCalibrationDate");
            OnPropertyChanged("CEMDevRange1");
            OnPropertyChanged("CEMDevRange2");
            OnPropertyChanged("CEMDevTolerance1");
            OnPropertyChanged("CEMDevTolerance2");
            OnPropertyChanged("CEMDevTolerance3");
            OnPropertyChanged("CEMDevTolerance4");
        }
        /// <summary>
        /// Loads both lists from dev.xml, creating the Dev folder and the file when needed. A
        /// missing file is created as an empty DocDevice document with empty ROA and CEM list
        /// elements, and the lists stay as the empty collections the constructor made. A file that
        /// fails to deserialize is overwritten with the same empty document, so its previous
        /// content is lost and the window opens with empty lists.
        /// </summary>
        private void OpenDev()
        {
            //Check if Dev dir is available
            if (!Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"ALRARO\Dev")))
            {
                new CommonApplicationData("ALRARO", "Dev", true);
            }

            // SaveAndExitCommandAction writes to this same fixed path, so whatever is saved there
            // is what the next instance loads.
            string filePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                          @"\ALRARO\Dev\dev.xml";
            FileStream fs = null;
            if (!File.Exists(filePath))
            {
                // FileMode.Create makes the file. The StreamWriter wraps fs and closes it when
                // disposed.
                fs = new FileStream(filePath, FileMode.Create);
                using (StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.Default))
                {
                    // The DocDevice root element and the two empty list elements give the next
                    // load a document with the root the serializer expects.
                    writer.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                                 "<DocDevice xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
                                 "<ROADevicesList />\n" +
                                 "<CEMDevicesList />\n" +
                                 "</DocDevice>");
                    writer.Close();
                }
            }
            else
            {
                // Opened with read-write access although it is only read here. It is closed at the
                // end, or in the catch before the file is recreated.
                fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite);
                XmlTextReader xmlReader = new XmlTextReader(fs);
                try
                {
                    XmlSerializer sr = new XmlSerializer(typeof(DocDevice));
                    // Both lists are assigned through their setters, so bindings see the loaded
                    // collections.
                    DocDevice docDevice = sr.Deserialize(xmlReader) as DocDevice;

                    ROADevicesList = docDevice.ROADevicesList;
                    CEMDevicesList = docDevice.CEMDevicesList;
                }
                catch (Exception)
                {
                    //If file is corrupted create new file
                    xmlReader.Close();
                    // The reader and the stream are closed before the file is reopened with
                    // FileMode.Create, which truncates it. The still-open handle only shares read
                    // access and would block that second open.
                    fs.Close();
                    fs = new FileStream(filePath, FileMode.Create);
                    using (StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        writer.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
                                     "<DocDevice xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\n" +
                                     "<ROADevicesList />\n" +
                                     "<CEMDevicesList />\n" +
                                     "</DocDevice>");
                        writer.Close();
                    }
                    // Returning here skips the closing calls below, which the catch has already
                    // made.
                    return;
                }
                xmlReader.Close();
                fs.Close();
            }
        }
        /// <summary>
        /// Sets each device's Expiring flag and collects the expiring devices in
        /// _outOfDateDeviceList. It returns true when at least one device in either list is
        /// expiring. A device counts as expiring when its next calibration date minus the 60-day
        /// threshold is on or before today.
        /// </summary>
        private bool CheckDevicesCalibration()
        {
            //Show date red text color to user
            foreach (Device roadev in ROADevicesList)
            {
                // A next calibration 45 days from today gives a date 15 days before today, so the
                // device is flagged; 90 days from today gives a date 30 days ahead, so it is not.
                // An already overdue device is flagged as well. A next date of DateTime.MinValue
                // would make AddDays throw, since the result would fall below the minimum.
                if (roadev.DateOfNextCalibration.AddDays(-_calibrationDevicesAlarmTresholdDays) <= DateTime.Today)
                {
                    // Items are only appended. This method runs from the constructors, each of
                    // which has just created a fresh list.
                    _outOfDateDeviceList.Add(roadev);
                    roadev.Expiring = true;
                }
                else
                {
                    roadev.Expiring = false;
                }
            }

            foreach (Device cemdev in CEMDevicesList)
            {
                if (cemdev.DateOfNextCalibration.AddDays(-_calibrationDevicesAlarmTresholdDays) <= DateTime.Today)
                {
                    _outOfDateDeviceList.Add(cemdev);
                    cemdev.Expiring = true;
                }
                else
                {
                    cemdev.Expiring = false;
                }
            }

            // Any count above zero raises the alarm; the list itself has no accessor outside this
            // class.
            if(_outOfDateDeviceList.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refreshes each device's attachment state from the files present in the Dev folder. For
        /// every device it looks for files named with the list prefix, the serial and any
        /// extension. A match sets IsPossibleToAttach and stores a path to the first file found; no
        /// match clears IsPossibleToAttach and ToAttach and empties the path. The constructors and
        /// the add, attach, detach and import commands call it after changing files or lists.
        /// </summary>
        private void CheckIfDeviceHasLoadedAttachDevicesCalibration()
        {
            //If exists display a link for the calibration file
            DirectoryInfo destDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ALRARO\Dev\");

            //Iterate all devices
            foreach (Device roadev in ROADevicesList)
            {

                // GetFiles throws when the Dev folder does not exist. On the constructor path,
                // OpenDev has already created it.
                FileInfo[] attachDocumentList = destDir.GetFiles("ROA" + roadev.SerialNumber + ".*");
                if (attachDocumentList.Length != 0)
                {
                    roadev.IsPossibleToAttach = true;
                    // The path joins the directory's string form, which ends with a backslash as
                    // destDir was built, with the first match's string form. When several files
                    // share the serial with different extensions, the one used depends on the
                    // order GetFiles returns.
                    roadev.DocumentAttachedPath = destDir + attachDocumentList.First().ToString();
                }
                else
                {
                    roadev.IsPossibleToAttach = false;
                    // ToAttach is reset only in this branch; when a file is found, its value is
                    // left as it was.
                    roadev.ToAttach = false;
                    roadev.DocumentAttachedPath = "";
                }
            }

            foreach (Device cemdev in CEMDevicesList)
            {
                // Same lookup for CEM devices with the CEM prefix, so a ROA device and a CEM
                // device with the same serial each see only their own file.
                FileInfo[] attachDocumentList = destDir.GetFiles("CEM" + cemdev.SerialNumber + ".*");
                if (attachDocumentList.Length != 0)
                {
                    cemdev.IsPossibleToAttach = true;
                    cemdev.DocumentAttachedPath = destDir + attachDocumentList.First().ToString();
                }
                else
                {
                    cemdev.IsPossibleToAttach = false;
                    cemdev.ToAttach = false;
                    cemdev.DocumentAttachedPath = "";
                }
            }
        }
    }
}
