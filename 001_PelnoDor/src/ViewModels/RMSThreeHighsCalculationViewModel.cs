/*
 * Computes the root mean square of a list of field readings for one measure and writes the result
 * into that measure. Readings arrive either typed one at a time through AddValues or read from
 * selected data files through ParseFromFiles, and both paths store them in Values in volts per
 * metre. CalculateAndConfirm then squares, averages and roots them, and picks V/m or kV/m for the
 * stored value. For an electric measure it also copies the result to the other usable electric
 * measures of the "Alta frequenza" methods. Outcomes are reported through dialogs and through
 * notification messages on the default Messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// Takes the measure being edited and its descriptor. All three commands are always enabled, so
    /// every check happens inside the command actions.
    /// </summary>
    public class RMSThreeHighsCalculationViewModel:ViewModelBase
    {
        #region Fields
        private MeasureCEM _measureCEM;
        private MeasureDescriptorCEM _measureDescriptorCEM;
        private DialogCoordinator _dialCoord;
        private UnitValueEnumCEM _unitValueSelected;
        private string _valueStr;
        /// <summary>
        /// Readings collected so far, always held in V/m: kV/m entries are multiplied by 1000
        /// before being added, so readings typed in different units can be averaged together.
        /// </summary>
        private ObservableCollection<double> _values;
        #endregion

        #region Ctor
        public RMSThreeHighsCalculationViewModel(MeasureCEM m, MeasureDescriptorCEM md)
        {
            _values = new ObservableCollection<double>();
            MeasureCEM = m;
            MeasureDescriptorCEM = md;
            // Default unit for manual entries. It only controls how AddValues scales typed text,
            // not the stored readings or the unit of the result.
            UnitValueSelected = UnitValueEnumCEM.VoltPerMeter;
            _dialCoord = new DialogCoordinator();
            CalculateAndConfirm = new DelegateCommand(CalculateAndConfirmCommandAction, CanCalculateAndConfirm);
            AddValues = new DelegateCommand(AddValuesCommandAction, CanAddValues);
            ParseFromFiles = new DelegateCommand(ParseFromFilesCommandAction, CanParseFromFiles);
        }
        #endregion

        #region General properties
        public MeasureCEM MeasureCEM
        {
            get
            {
                return _measureCEM;
            }

            set
            {
                _measureCEM = value;
                OnPropertyChanged("MeasureCEM");
            }
        }

        public IEnumerable<UnitValueEnumCEM> UnitsValue
        {
            get
            {
                // Limits the choice to the two units the calculation handles; AddValues scales
                // only kV/m and takes everything else as V/m.
                return Enum.GetValues(typeof(UnitValueEnumCEM))
                .Cast<UnitValueEnumCEM>().Where(x => x == UnitValueEnumCEM.VoltPerMeter || x == UnitValueEnumCEM.KiloVoltPerMeter);
            }
        }
        public UnitValueEnumCEM UnitValueSelected
        {
            get
            {
                return _unitValueSelected;
            }

            set
            {
                _unitValueSelected = value;
                OnPropertyChanged("UnitValueSelected");
            }
        }

        public string ValueStr
        {
            get
            {
                return _valueStr;
            }

            set
            {
                _valueStr = value;
                OnPropertyChanged("ValueStr");
            }
        }

        public MeasureDescriptorCEM MeasureDescriptorCEM
        {
            get
            {
                return _measureDescriptorCEM;
            }

            // Unlike the other properties, setting this raises no change notification.
            set
            {
                _measureDescriptorCEM = value;
            }
        }

        public ObservableCollection<double> Values
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
                OnPropertyChanged("Values");
            }
        }

        #endregion

        #region ICommand Handling
        public DelegateCommand CalculateAndConfirm
        {
            get;
            set;
        }

        public DelegateCommand AddValues
        {
            get;
            set;
        }

        public DelegateCommand ParseFromFiles
        {
            get;
            set;
        }
        #endregion

        #region ICommand Methods 
        private bool CanCalculateAndConfirm()
        {
            return true;
        }

        /// <summary>
        /// Requires at least one reading. If the measure already holds a saved result, the user
        /// must agree to wipe it first, otherwise nothing changes. The result is sqrt(sum of
        /// squares / count): readings 3 and 4 V/m give sqrt((9+16)/2) = 3.536 V/m. Any exception
        /// after the prompt leaves the measure fully reset.
        /// </summary>
        private async void CalculateAndConfirmCommandAction()
        {
            Double somme;
            if(Values.Count==0)
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Si prega di inserire almeno un valore prima di richiedere il calcolo.");
                return;
            }
            // A measure already marked as used is wiped on confirmation, with the same reset as
            // the error path plus a RefreshList notification carrying the descriptor. Choosing the
            // negative button leaves everything as it was and skips the calculation.
            if (MeasureCEM.IsUsed)
            {
                var settings = new MetroDialogSettings
                {
                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                    DefaultButtonFocus = MessageDialogResult.Affirmative,
                };
                var result = await _dialCoord.ShowMessageAsync(this, "Avviso", "Per consentire la modifica manuale, ogni dato di questa misura " +
                    "salvato in precedenza sarà cancellato. Si desidera procedere con la modifica manuale?", MessageDialogStyle.AffirmativeAndNegative, settings);
                if (result == MessageDialogResult.Affirmative)
                {
                    MeasureCEM.FileLoc = "";
                    MeasureCEM.IsMeasureFound = false;
                    MeasureCEM.IsUsed = false;
                    MeasureCEM.Hz = 0;
                    MeasureCEM.Value = 0;
                    MeasureCEM.HzStr = "---";
                    MeasureCEM.ValueStr = "---";
                    MeasureCEM.IsPossibleGraph = false;
                    MeasureCEM.IsWantedAutoGraph = false;
                    MeasureCEM.Graph.Location = "";
                    MeasureCEM.XsForGraph = null;
                    MeasureCEM.YsForGraph = null;
                    MeasureCEM.LawLimits.Clear();
                    MeasureCEM.LawLimitsValues.Clear();
                    MeasureCEM.LawLimitsUM.Clear();
                    MeasureCEM.OutComes.Clear();
                    MeasureDescriptorCEM.UpdateGraphsAfterDeleting();
                    NotificationMessage nm = new NotificationMessage(MeasureDescriptorCEM, "RefreshList");
                    Messenger.Default.Send<NotificationMessage>(nm);
                }
                else return;
            }
            // Sum of squares, then mean, then square root. The empty list was rejected above, so
            // the division never uses a zero count.
            somme = 0.0;
            try
            {
                foreach (double value in Values)
                {
                    somme = value * value + somme;
                }

                somme = somme / Values.Count;
                somme = Math.Sqrt(somme);
                // Above 1000 V/m the result is stored in kV/m: readings 1000 and 2000 give
                // sqrt((1e6+4e6)/2) = 1581.14 V/m, stored as 1.581 kV/m after rounding.
                if (somme > 1000)
                {
                    MeasureCEM.Value = somme / 1000;
                    MeasureCEM.UnitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                }
                else
                {
                    MeasureCEM.Value = somme;
                    MeasureCEM.UnitValue = UnitValueEnumCEM.VoltPerMeter;
                }
                // Rounding happens after the unit change, so the three decimals apply to the
                // stored unit.
                MeasureCEM.Value = Math.Round(MeasureCEM.Value, 3);
                // Marks the measure as holding a result and clears graph data, since a computed
                // value has no curve to plot.
                MeasureCEM.IsMeasureFound = true;
                MeasureCEM.IsUsed = true;
                MeasureCEM.IsPossibleGraph = false;
                MeasureCEM.IsWantedAutoGraph = false;
                MeasureCEM.Graph.Location = "";
                MeasureCEM.XsForGraph = null;
                MeasureCEM.YsForGraph = null;
                // The CalculatorCEM instance is discarded and is built only for its effect on the
                // measure, so it has to run after Value and UnitValue are final.
                new CalculatorCEM(MeasureCEM);
                MeasureCEM.IsResultOfRMSThreeHighgCalculation = true;
                // For an electric measure, the result is copied to every other measure marked
                // IsUsefull and typed Elettrico in each method named "Alta frequenza", and
                // CalculatorCEM is run again on each copy. The reference check keeps the current
                // measure out of the loop.
                if (MeasureCEM.Type == "Elettrico")
                {
                    foreach (MethodCEM m in MeasureDescriptorCEM.MethodsList.Where(m => m.Name == "Alta frequenza"))
                    {
                        foreach (MeasureCEM ms in m.MeasuresList)
                        {
                            if (ms.IsUsefull && ms != MeasureCEM && ms.Type == "Elettrico")
                            {
                                ms.UnitFreq = MeasureCEM.UnitFreq;
                                ms.UnitValue = MeasureCEM.UnitValue;
                                ms.Hz = MeasureCEM.Hz;
                                ms.Value = MeasureCEM.Value;
                                ms.IsMeasureFound = MeasureCEM.IsMeasureFound;
                                ms.IsUsed = MeasureCEM.IsUsed;
                                ms.Graph.Location = MeasureCEM.Graph.Location;
                                ms.FileLoc = MeasureCEM.FileLoc;
                                ms.HzStr = MeasureCEM.HzStr;
                                ms.ValueStr = MeasureCEM.ValueStr;
                                ms.IsResultOfRMSThreeHighgCalculation = MeasureCEM.IsResultOfRMSThreeHighgCalculation;
                                new CalculatorCEM(ms);
                            }
                        }
                    }
                    await _dialCoord.ShowMessageAsync(this, "Avviso", "Il valore è stato esteso a tutti i limiti di legge per il campo elettrico." +
                        " Rimane possibile eliminarli singolarmente.");
                }
                // Refreshes the descriptor's graphs, then broadcasts ConfirmAndClose on the
                // default Messenger.
                MeasureDescriptorCEM.UpdateGraphsAfterAdding();
                NotificationMessage nm = new NotificationMessage("ConfirmAndClose");
                Messenger.Default.Send<NotificationMessage>(nm);
            }
            catch (Exception e)
            {
                // Any failure shows the exception text and returns the measure to its empty state:
                // "---" placeholders, zero frequency and value, no graph data, and cleared law
                // limits and outcomes.
                await _dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                MeasureCEM.FileLoc = "";
                MeasureCEM.IsMeasureFound = false;
                MeasureCEM.IsUsed = false;
                MeasureCEM.Hz = 0;
                MeasureCEM.Value = 0;
                MeasureCEM.HzStr = "---";
                MeasureCEM.ValueStr = "---";
                MeasureCEM.IsPossibleGraph = false;
                MeasureCEM.IsWantedAutoGraph = false;
                MeasureCEM.Graph.Location = "";
                MeasureCEM.XsForGraph = null;
                MeasureCEM.YsForGraph = null;
                MeasureCEM.LawLimits.Clear();
                MeasureCEM.LawLimitsValues.Clear();
                MeasureCEM.LawLimitsUM.Clear();
                MeasureCEM.OutComes.Clear();
                MeasureDescriptorCEM.UpdateGraphsAfterDeleting();
                NotificationMessage nm = new NotificationMessage(MeasureDescriptorCEM, "RefreshList");
                Messenger.Default.Send<NotificationMessage>(nm);
            }
        }
        private bool CanAddValues()
        {
            return true;
        }
        /// <summary>
        /// Normalises the typed text before parsing. Spaces are removed, a comma becomes a decimal
        /// point, and a leading minus is stripped with a warning. For example " -1,5 " with kV/m
        /// selected becomes "1.5", and 1500 is added to Values. The field is cleared after a
        /// reading is added or after a parse failure, but kept when the value is rejected as zero.
        /// </summary>
        private async void AddValuesCommandAction()
        {
            
            if (!string.IsNullOrWhiteSpace(ValueStr))
            {
                try
                {
                    if (ValueStr.Contains(" "))
                    {
                        ValueStr = ValueStr.Replace(" ", "");
                    }
                    if (ValueStr.Contains(","))
                    {
                        ValueStr = ValueStr.Replace(",", ".");
                    }
                    if (ValueStr.StartsWith("-"))
                    {
                        ValueStr = ValueStr.Substring(1);
                        await _dialCoord.ShowMessageAsync(this, "Attenzione", "Non sono accettati valori negativi; il valore è stato automaticamente reso positivo.");
                    }
                    double d;
                    // Rejects zero, since negative signs are already gone here. If TryParse fails
                    // with the current culture, this check is skipped and the invariant Parse
                    // below decides, throwing into the catch on bad text.
                    if (double.TryParse(ValueStr, out d) && d <= 0)
                    {
                        await _dialCoord.ShowMessageAsync(this, "Attenzione", "Non sono accettati valori nulli per la misura.");
                        return;
                    }
                    // Invariant culture matches the comma-to-dot rewrite above, so "2,5" parses as
                    // 2.5 whatever the system settings.
                    d = double.Parse(ValueStr, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    if (UnitValueSelected == UnitValueEnumCEM.KiloVoltPerMeter)
                    {
                        d = d * 1000;
                    }
                    Values.Add(d);
                    ValueStr = "";
                }
                catch(Exception e)
                {
                    await _dialCoord.ShowMessageAsync(this, "Errore", e.Message);
                    ValueStr = "";
                }
            }
            else
            {
                await _dialCoord.ShowMessageAsync(this, "Errore", "Campo incompleto!");
            }
        }
        private bool CanParseFromFiles()
        {
            return true;
        }
        /// <summary>
        /// Reads each selected file into a throwaway electric "Alta frequenza" measure and appends
        /// its value in V/m. When the dialog is cancelled, FileNames is empty and the loop adds
        /// nothing.
        /// </summary>
        private async void ParseFromFilesCommandAction()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "Data files (*.txt, *.r53) | *.txt; *.r53";
            dlg.Multiselect = true;
            dlg.ShowDialog();
            try
            {
                foreach (string f in dlg.FileNames)
                {
                    if (f != "")
                    {
                        MeasureCEM cem = new MeasureCEM();
                        cem.ParentMethod = "Alta frequenza";
                        cem.Type = "Elettrico";
                        cem.FileLoc = f;
                        // FileHandlerCEM is constructed only for its effect. Afterwards cem.Value
                        // and cem.UnitValue are read as the file's reading.
                        new FileHandlerCEM(cem);
                        // Converted to V/m to match manually entered readings.
                        if(cem.UnitValue==UnitValueEnumCEM.KiloVoltPerMeter)
                        {
                            cem.Value = cem.Value * 1000;
                        }
                        Values.Add(cem.Value);
                    }
                }
            }
            catch(Exception)
            {
                // A single bad file discards every reading, including earlier manual ones and
                // files already read in this pass, and then ConfirmAndClose is sent.
                Values.Clear();
                await _dialCoord.ShowMessageAsync(this, "Attenzione", "Uno o più file selezionati non sono validi.");
                NotificationMessage nm = new NotificationMessage("ConfirmAndClose");
                Messenger.Default.Send<NotificationMessage>(nm);
            }
        }
        #endregion
    }
}
