/*
 * Backs the dialog where one measure is entered or overwritten by hand: a value in units such as
 * V/m, µT or a percentage, plus a frequency. The constructor builds a title and presets the value
 * unit from the measure's ParentMethod and Type, and the unit lists offered to the view are
 * narrowed by the same strings. The Confirm command runs ConfirmCommandAction. That method first
 * clears a measure that already holds data and strips a leading minus from the raw text. It then
 * branches on ParentMethod to parse the text with invariant culture, store it on the MeasureCEM,
 * run CalculatorCEM and have the MeasureDescriptorCEM rebuild its graphs. Results go out as
 * MvvmLight messages, "ConfirmAndClose" on success and "RefreshList" after a reset, and setting
 * forceActions skips every dialog so that non-UI code can drive the same path.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

namespace PelnoDor.ViewModels
{
	/// <summary>
	/// Keeps the typed text and the chosen units apart from the MeasureCEM being edited; nothing is
	/// written to the measure until Confirm executes ConfirmCommandAction.
	/// </summary>
	public class MeasureCEMViewModel : ViewModelBase
	{
		/// <summary>
		/// The measure edited in place through its reference; it can also sit in a MeasuresList of
		/// the descriptor, which is why the copy loops skip it with ReferenceEquals.
		/// </summary>
		private MeasureCEM _measureCEM;

        /// <summary>
        /// Gives access to MethodsList for the copy loops and rebuilds graphs through
        /// UpdateGraphsAfterAdding and UpdateGraphsAfterDeleting.
        /// </summary>
        private MeasureDescriptorCEM _measureDescriptorCEM;

        /// <summary>
        /// Shows MahApps message dialogs with this view model as context; every use of it is
        /// guarded by a check that _forceActions is false.
        /// </summary>
        private DialogCoordinator _dialCoord;

        /// <summary>
        /// Built once in the constructor; it is not recomputed when MeasureCEM is replaced, and
        /// Title raises no change notification.
        /// </summary>
        private String _title;

        /// <summary>
        /// Never assigned by the constructor, so it holds the enum's zero value until the view
        /// binds a choice.
        /// </summary>
        private UnitFreqEnumCEM _unitFreqSelected;

        /// <summary>
        /// Preset by the constructor from ParentMethod and Type; for a Type other than "Magnetico"
        /// or "Elettrico" outside "Picco ponderato" it keeps the enum's zero value.
        /// </summary>
        private UnitValueEnumCEM _unitValueSelected;

        /// <summary>
        /// Raw frequency text. ConfirmCommandAction rewrites it through the property before parsing
        /// (minus stripped, spaces removed, commas turned to dots, blank turned into "0" or "50"),
        /// so the view sees each rewrite.
        /// </summary>
        private String _hzStr;

        /// <summary>
        /// Raw value text, normalised the same way as the frequency before it is parsed into
        /// MeasureCEM.Value.
        /// </summary>
        private String _valueStr;

        /// <summary>
        /// Set only by the constructor. When true, every dialog is skipped, including the prompt
        /// before overwriting a used measure, which is then cleared without asking.
        /// </summary>
        private Boolean _forceActions;

        /// <summary>
        /// Starts true and is cleared only for "Picco ponderato", whose branch never stores a
        /// frequency into Hz.
        /// </summary>
        private Boolean _isFreqUsefull = true;

        /// <summary>
        /// forceActions defaults to false, so UI callers get dialogs unless they pass true. The
        /// measure must already carry ParentMethod and Type, because the title and the unit presets
        /// are read from it here.
        /// </summary>
        public MeasureCEMViewModel(MeasureCEM m, MeasureDescriptorCEM md, Boolean forceActions = false)
        {
            // Goes through the property, so PropertyChanged is raised and the field is set before
            // the lines below read it.
            this.MeasureCEM = m;

            this.MeasureDescriptorCEM = md;

            _forceActions = forceActions;

            // Joins ParentMethod, Limit and Type with " - " between them, read once at
            // construction.
            _title = this._measureCEM.ParentMethod + " - " + _measureCEM.Limit + " - " + _measureCEM.Type;

            if (this._measureCEM.ParentMethod == "Picco ponderato")
            {

                _isFreqUsefull = false;

            }

            // The preset is chosen so that it is one of the units UnitsValue offers. "Picco
            // ponderato" is tested first and wins over Type, giving Percentage. Otherwise
            // "Magnetico" gives µT and "Elettrico" gives V/m.
            if (this._measureCEM.ParentMethod == "Picco ponderato")
            {

                this.UnitValueSelected = UnitValueEnumCEM.Percentage;

            }
            else if (this._measureCEM.Type == "Magnetico")
            {

                this.UnitValueSelected = UnitValueEnumCEM.MicroTesla;

            }
            else if (this._measureCEM.Type == "Elettrico")
            {

                this.UnitValueSelected = UnitValueEnumCEM.VoltPerMeter;

            }

            _dialCoord = new DialogCoordinator();

            // CanConfirm always returns true, so the command is always enabled and every input
            // check happens inside ConfirmCommandAction.
            Confirm = new DelegateCommand(ConfirmCommandAction, CanConfirm);

        }

        /// <summary>
        /// Replacing the measure raises PropertyChanged but does not recompute Title, IsFreqUsefull
        /// or the unit presets, which the constructor derived from the first measure.
        /// </summary>
        public MeasureCEM MeasureCEM
        {

            get
            {

                return this._measureCEM;

            }
            set
            {

                this._measureCEM = value;
                OnPropertyChanged("MeasureCEM");

            }
        }

        public String Title
        {
            get
            {

                return _title;

            }

        }

        /// <summary>
        /// Frequency units for the view: only Hz under "Campo statico", and every enum member
        /// otherwise. Enum.GetValues returns them sorted by underlying value. The sequence is
        /// rebuilt on each read and raises no notification.
        /// </summary>
        public IEnumerable<UnitFreqEnumCEM> UnitsFreq
        {

            get
            {

                // Offering only Hz here matches the "Campo statico" branch, which stores the typed
                // number into Hz without conversion after checking it lies between 0 and 1 Hz.
                if (this._measureCEM.ParentMethod == "Campo statico")
                {

                    return Enum.GetValues(typeof(UnitFreqEnumCEM))
                                         .Cast<UnitFreqEnumCEM>()
                                         .Where(x => x == UnitFreqEnumCEM.Hz);

                }
                else
                {

                    return Enum.GetValues(typeof(UnitFreqEnumCEM)).Cast<UnitFreqEnumCEM>();

                }

            }
        }

        public UnitFreqEnumCEM UnitFreqSelected
        {

            get
            {

                return _unitFreqSelected;

            }

            set
            {

                _unitFreqSelected = value;
                OnPropertyChanged("UnitFreqSelected");

            }
        }

        /// <summary>
        /// Value units for the view, filtered by Type and ParentMethod. Example: "Magnetico" under
        /// "Campo statico" gives µT, mT and T, and under any other method except "Picco ponderato"
        /// A/m is added. "Elettrico" gives V/m and kV/m.
        /// </summary>
        public IEnumerable<UnitValueEnumCEM> UnitsValue
        {

            get
            {

                if (this._measureCEM.Type == "Magnetico" && this._measureCEM.ParentMethod != "Picco ponderato")
                {

                    if (this._measureCEM.ParentMethod == "Campo statico")
                    {

                        return Enum.GetValues(typeof(UnitValueEnumCEM))
                                             .Cast<UnitValueEnumCEM>()
                                             .Where(x => x == UnitValueEnumCEM.MicroTesla ||
                                             x == UnitValueEnumCEM.MilliTesla || x == UnitValueEnumCEM.Tesla);

                    }
                    else
                    {

                        return Enum.GetValues(typeof(UnitValueEnumCEM))
                                             .Cast<UnitValueEnumCEM>()
                                             .Where(x => x == UnitValueEnumCEM.AmperePerMeter ||
                                             x == UnitValueEnumCEM.MicroTesla || x == UnitValueEnumCEM.MilliTesla || x == UnitValueEnumCEM.Tesla);

                    }

                }
                else if (this._measureCEM.Type == "Elettrico" && this._measureCEM.ParentMethod != "Picco ponderato")
                {

                    return Enum.GetValues(typeof(UnitValueEnumCEM))
                                         .Cast<UnitValueEnumCEM>()
                                         .Where(x => x == UnitValueEnumCEM.VoltPerMeter ||
                                         x == UnitValueEnumCEM.KiloVoltPerMeter);

                }
                else
                {

                    // Reached for "Picco ponderato" whatever the Type, and for any Type other than
                    // "Magnetico" or "Elettrico"; only Percentage is offered.
                    return Enum.GetValues(typeof(UnitValueEnumCEM))
                                           .Cast<UnitValueEnumCEM>()
                                           .Where(x => x == UnitValueEnumCEM.Percentage);

                }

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

        /// <summary>
        /// Bound by the view to decide whether the frequency input matters; no code in this class
        /// changes it after the constructor.
        /// </summary>
        public Boolean IsFreqUsefull
        {

            get
            {

                return _isFreqUsefull;

            }

            set
            {

                _isFreqUsefull = value;
                OnPropertyChanged("IsFreqUsefull");

            }
        }

        public String HzStr
        {

            get
            {

                return _hzStr;

            }

            set
            {

                _hzStr = value;
                OnPropertyChanged("HzStr");

            }
        }

        public String ValueStr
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

        /// <summary>
        /// The setter is public, but here only the constructor assigns it.
        /// </summary>
        public DelegateCommand Confirm
        {
            get;
            set;
        }

        /// <summary>
        /// Unlike MeasureCEM, this setter raises no PropertyChanged.
        /// </summary>
        public MeasureDescriptorCEM MeasureDescriptorCEM
        {

            get
            {

                return _measureDescriptorCEM;

            }

            set
            {

                this._measureDescriptorCEM = value;

            }

        }

        /// <summary>
        /// Validation is left to ConfirmCommandAction, so bad input produces an error dialog, or a
        /// silent return when forced, rather than a disabled button.
        /// </summary>
        private Boolean CanConfirm()
        {
            return true;
        }

        /// <summary>
        /// Works in stages. It clears an already used measure, strips leading minus signs and
        /// rejects a non-positive value. It then parses and stores the input according to
        /// ParentMethod, and finally rebuilds graphs and sends "ConfirmAndClose". Being async void,
        /// it cannot be awaited by the command. Every await sits inside a check that _forceActions
        /// is false, so a forced call runs to the end synchronously before Execute returns, and the
        /// caller can read the updated measure right away.
        /// </summary>
        private async void ConfirmCommandAction()
        {

            /**
             * 
             * There are cases where forceActions means that the source is not the UI, so there's no point in showing the dialogs.
             * Instead the message dialogs are for showing the error when the user wants to upate manually measures.
             * 
             */

            // Manually update, act accordingly
            if (this.MeasureCEM.IsUsed)
            {

                // Buttons for the overwrite prompt; OK gets the initial focus.
                MetroDialogSettings mds = new MetroDialogSettings()
                {

                    AffirmativeButtonText = "OK",
                    NegativeButtonText = "Annulla",
                    DefaultButtonFocus = MessageDialogResult.Affirmative,

                };

                // Only UI due to hints
                if (_forceActions == false)
                {

                    // Requiring confirm
                    if (await _dialCoord.ShowMessageAsync(
                        this,
                        "Avviso",
                        "Per consentire la modifica manuale, ogni dato di questa misura salvato in precedenza sarà cancellato. Si desidera procedere con la modifica manuale?",
                        MessageDialogStyle.AffirmativeAndNegative,
                        mds) == MessageDialogResult.Affirmative)
                    {

                        // Clearing returns the measure to its empty state: "---" in both display
                        // strings, no file or graph data, empty limit and outcome lists, and
                        // OutCome back to true. The same block is repeated in the catch handlers
                        // below, so a change to what an empty measure looks like has to be made in
                        // each copy.
                        this.MeasureCEM.FileLoc = "";
                        this.MeasureCEM.IsMeasureFound = false;
                        this.MeasureCEM.IsUsed = false;
                        this.MeasureCEM.Hz = 0.0;
                        this.MeasureCEM.Value = 0.0;
                        this.MeasureCEM.HzStr = "---";
                        this.MeasureCEM.ValueStr = "---";
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.IsResultOfRMSThreeHighgCalculation = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;
                        this.MeasureCEM.LawLimits.Clear();
                        this.MeasureCEM.LawLimitsValues.Clear();
                        this.MeasureCEM.LawLimitsUM.Clear();
                        this.MeasureCEM.OutComes.Clear();
                        this.MeasureCEM.OutCome = true;

                        // Runs before RefreshList is sent, so the descriptor's graphs already
                        // reflect the cleared measure when listeners react.
                        this.MeasureDescriptorCEM.UpdateGraphsAfterDeleting();

                        // The descriptor travels as the message sender. The clearing stays in
                        // place even if a later check returns early, so a rejected entry can leave
                        // the measure empty.
                        NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                        Messenger.Default.Send(msgUpdateListSelection);

                    }

                    else
                    {

                        // Declining the prompt leaves both the measure and the typed text
                        // untouched and ends the command.
                        return;

                    }

                }
                else
                {

                    // The forced clearing matches the UI branch, except that Graph.Location is not
                    // cleared and UpdateGraphsAfterDeleting is not called.
                    this.MeasureCEM.FileLoc = "";
                    this.MeasureCEM.IsMeasureFound = false;
                    this.MeasureCEM.IsUsed = false;
                    this.MeasureCEM.Hz = 0.0;
                    this.MeasureCEM.Value = 0.0;
                    this.MeasureCEM.HzStr = "---";
                    this.MeasureCEM.ValueStr = "---";
                    this.MeasureCEM.IsPossibleGraph = false;
                    this.MeasureCEM.IsWantedAutoGraph = false;
                    this.MeasureCEM.IsResultOfRMSThreeHighgCalculation = false;
                    this.MeasureCEM.XsForGraph = null;
                    this.MeasureCEM.YsForGraph = null;
                    this.MeasureCEM.LawLimits.Clear();
                    this.MeasureCEM.LawLimitsValues.Clear();
                    this.MeasureCEM.LawLimitsUM.Clear();
                    this.MeasureCEM.OutComes.Clear();
                    this.MeasureCEM.OutCome = true;

                    NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                    Messenger.Default.Send(msgUpdateListSelection);

                }

            }

            // Sanitize raw manual inputs
            if (!String.IsNullOrWhiteSpace(ValueStr))
            {

                // Negative values - correct for all methods
                if (ValueStr.TrimStart().StartsWith("-"))
                {

                    // Sanitize value
                    this.ValueStr = ValueStr.TrimStart().Substring(1);

                    // Mesage dialog
                    // Check forceActions due to these being forced actions.
                    // This popup is unwanted in case of forceActions
                    if (!_forceActions)
                    {

                        // The minus is already gone when this notice appears. Only the first minus
                        // is dropped, so "--5" becomes "-5", which the check below then rejects as
                        // not positive.
                        await _dialCoord.ShowMessageAsync(this, "Attenzione", "Non sono accettati valori negativi; il valore è stato automaticamente reso positivo.");

                    }

                }

                // This parse uses the current culture, unlike the invariant parses in the
                // branches. Text that fails here is let through, so the branch's own parse throws
                // on it and the catch resets the fields.
                double parsedValue;

                if (double.TryParse(ValueStr, out parsedValue))
                {

                    // Example: "0" or "-0" (which became "0") parses to 0 and ends the command
                    // with a warning before anything is stored.
                    if (parsedValue <= 0)
                    {

                        // Warning UI
                        if (!_forceActions)
                        {

                            await _dialCoord.ShowMessageAsync(this, "Attenzione", "Non sono accettati valori nulli per la misura.");

                        }

                        // Returning here skips the frequency handling. If the measure was used, it
                        // has already been cleared above.
                        return;

                    }

                }

            }

            // The frequency only gets the minus strip here; blank and zero frequencies are handled
            // differently in each branch below.
            if (!String.IsNullOrWhiteSpace(HzStr))
            {

                // Negative values - correct for all methods
                if (HzStr.TrimStart().StartsWith("-"))
                {

                    // Sanitize value
                    this.HzStr = HzStr.TrimStart().Substring(1);

                    // Mesage dialog
                    // Check forceActions due to these being forced actions.
                    // This popup is unwanted in case of forceActions
                    if (!_forceActions)
                    {


                        await _dialCoord.ShowMessageAsync(this, "Attenzione", "Non sono accettati valori negativi; il valore è stato automaticamente reso positivo.");

                    }

                }

            }

            // Acts accordingly for each method
            if (this.MeasureCEM.ParentMethod == "Picco ponderato")
            {

                // Measure insert
                if (!String.IsNullOrWhiteSpace(ValueStr))
                {

                    // For "Picco ponderato" only the value is read; HzStr and UnitFreqSelected are
                    // ignored and Hz keeps whatever it held.
                    try
                    {

                        this.MeasureCEM.UnitValue = this.UnitValueSelected;

                        // Spaces and commas are rewritten before parsing with invariant culture,
                        // which expects a dot. Example: "1 234,5" becomes "1234.5" and parses to
                        // 1234.5, and exponents such as "2e-3" also parse. Text with both marks,
                        // such as "1.234,5", becomes "1.234.5", and the parse throws into the
                        // catch.
                        if (this.ValueStr.Contains(" "))
                        {

                            this.ValueStr = this.ValueStr.Replace(" ", "");

                        }

                        if (this.ValueStr.Contains(","))
                        {

                            this.ValueStr = this.ValueStr.Replace(",", ".");

                        }

                        // Invariant parsing throws on unreadable text; the catch shows the
                        // exception message and resets the fields.
                        this.MeasureCEM.Value = double.Parse(ValueStr, NumberFormatInfo.InvariantInfo);

                        this.MeasureCEM.IsMeasureFound = true;
                        this.MeasureCEM.IsUsed = true;
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;

                        // Only this branch keeps Graph.Location on a forced call; the other
                        // branches clear it unconditionally.
                        if (!_forceActions)
                        {

                            this.MeasureCEM.Graph.Location = "";

                        }

                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;

                        // The instance is not kept, so any effect comes from its constructor,
                        // which receives the measure after Value and the flags are set.
                        new CalculatorCEM(this.MeasureCEM);

                        // Graphs are rebuilt from the recalculated measure, and then
                        // ConfirmAndClose is sent without a sender.
                        this.MeasureDescriptorCEM.UpdateGraphsAfterAdding();

                        NotificationMessage msgViewModelConfirmed = new NotificationMessage("ConfirmAndClose");
                        Messenger.Default.Send(msgViewModelConfirmed);

                    }
                    catch (Exception ex)
                    {
                        // Avoid UnobservedTaskException + forceActions check
                        if (!_forceActions)
                        {

                            // The text shown is the exception's message, for example a format
                            // error from double.Parse. The typed text and the measure are then
                            // both reset, whatever point the try had reached.
                            await _dialCoord.ShowMessageAsync(this, "Errore", ex.Message);

                        }

                        // Reset fields
                        this.HzStr = "";
                        this.ValueStr = "";
                        this.MeasureCEM.FileLoc = "";
                        this.MeasureCEM.IsMeasureFound = false;
                        this.MeasureCEM.IsUsed = false;
                        this.MeasureCEM.Hz = 0.0;
                        this.MeasureCEM.Value = 0.0;
                        this.MeasureCEM.HzStr = "---";
                        this.MeasureCEM.ValueStr = "---";
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;
                        this.MeasureCEM.LawLimits.Clear();
                        this.MeasureCEM.LawLimitsValues.Clear();
                        this.MeasureCEM.LawLimitsUM.Clear();
                        this.MeasureCEM.OutComes.Clear();
                        this.MeasureCEM.OutCome = true;

                        this.MeasureDescriptorCEM.UpdateGraphsAfterDeleting();

                        NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                        Messenger.Default.Send(msgUpdateListSelection);

                    }

                }
                else
                {

                    // An empty value changes nothing and sends no ConfirmAndClose; a forced call
                    // ends silently.
                    if (!_forceActions)
                    {

                        await _dialCoord.ShowMessageAsync(this, "Errore", "Campo incompleto!");

                    }

                }

            }
            else if (this.MeasureCEM.ParentMethod == "Analisi in frequenza o Wideband")
            {

                // Measure insert
                if (!String.IsNullOrWhiteSpace(ValueStr))
                {

                    // Negative and not null HzStr under this regime

                    double testHz;
                    // TryParse leaves 0 when it fails, so a blank, zero or unreadable frequency
                    // all take the branch below.
                    double.TryParse(HzStr, out testHz);

                    // Sanity check
                    if (String.IsNullOrWhiteSpace(HzStr) || testHz == 0.0)
                    {

                        // UI
                        if (!_forceActions)
                        {

                            await _dialCoord.ShowMessageAsync(this, "Attenzione", "Non è possibile inserire un valore nullo per la frequenza. Il valore viene automaticamente corretto a 50 Hz. Riconfermare per procedere.");

                        }

                        // Show default
                        this.HzStr = "50";

                        // HzStr now shows "50" and the measure is untouched, so the user sees the
                        // corrected text and has to confirm again; a forced call also ends here
                        // with "50" in HzStr.
                        return;

                    }

                    // Correct units and sci notation
                    if (this.HzStr.Contains(" "))
                    {

                        this.HzStr = this.HzStr.Replace(" ", "");

                    }

                    if (this.HzStr.Contains(","))
                    {

                        this.HzStr = this.HzStr.Replace(",", ".");

                    }

                    try
                    {

                        // Units are written before any parse. The catch below does not restore
                        // them, so they stay set even when parsing fails.
                        this.MeasureCEM.UnitFreq = this.UnitFreqSelected;

                        this.MeasureCEM.UnitValue = this.UnitValueSelected;

                        // Parsed again with invariant culture after the rewrite. Hz is written
                        // only when the result is not zero, and the check above normally
                        // guarantees that.
                        double parsedFreq = double.Parse(HzStr, NumberFormatInfo.InvariantInfo);

                        if (parsedFreq != 0.0)
                        {

                            this.MeasureCEM.Hz = parsedFreq;

                        }

                        if (ValueStr.Contains(" "))
                        {

                            ValueStr = ValueStr.Replace(" ", "");

                        }

                        if (ValueStr.Contains(","))
                        {

                            ValueStr = ValueStr.Replace(",", ".");

                        }

                        // Example: "0,8" has become "0.8" and is stored as 0.8.
                        this.MeasureCEM.Value = double.Parse(ValueStr, NumberFormatInfo.InvariantInfo);

                        this.MeasureCEM.IsMeasureFound = true;
                        this.MeasureCEM.IsUsed = true;
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;

                        // The calculator runs once the value, units and flags are all in place.
                        new CalculatorCEM(this.MeasureCEM);

                        this.MeasureDescriptorCEM.UpdateGraphsAfterAdding();

                        NotificationMessage msgViewModelConfirmed = new NotificationMessage("ConfirmAndClose");
                        Messenger.Default.Send(msgViewModelConfirmed);

                    }
                    catch (Exception ex)
                    {


                        // Avoid UnobservedTaskException
                        if (!_forceActions)
                        {

                            // This reset also runs when the calculator or the graph update throws,
                            // and it clears the stored value along with the text.
                            await _dialCoord.ShowMessageAsync(this, "Errore", ex.Message);

                        }

                        // Reset fields
                        this.HzStr = "";
                        this.ValueStr = "";
                        this.MeasureCEM.FileLoc = "";
                        this.MeasureCEM.IsMeasureFound = false;
                        this.MeasureCEM.IsUsed = false;
                        this.MeasureCEM.Hz = 0.0;
                        this.MeasureCEM.Value = 0.0;
                        this.MeasureCEM.HzStr = "---";
                        this.MeasureCEM.ValueStr = "---";
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;
                        this.MeasureCEM.LawLimits.Clear();
                        this.MeasureCEM.LawLimitsValues.Clear();
                        this.MeasureCEM.LawLimitsUM.Clear();
                        this.MeasureCEM.OutComes.Clear();
                        this.MeasureCEM.OutCome = true;

                        this.MeasureDescriptorCEM.UpdateGraphsAfterDeleting();

                        NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                        Messenger.Default.Send(msgUpdateListSelection);

                    }

                }
                else
                {

                    if (!_forceActions)
                    {

                        await _dialCoord.ShowMessageAsync(this, "Errore", "Campo incompleto!");

                    }

                }

            }
            else if (this.MeasureCEM.ParentMethod == "Alta frequenza")
            {

                // May be left as "" -> becomes 0
                // Sanitize value

                if (!String.IsNullOrWhiteSpace(ValueStr))
                {

                    // A blank frequency becomes "0". That parses to 0 and leaves Hz unchanged
                    // because of the non-zero guard below; it is 0.0 only if the measure was
                    // cleared above.
                    if (String.IsNullOrWhiteSpace(HzStr))
                    {

                        this.HzStr = "0";

                    }

                    // Correct units and sci notation
                    if (this.HzStr.Contains(" "))
                    {

                        this.HzStr = this.HzStr.Replace(" ", "");

                    }

                    if (this.HzStr.Contains(","))
                    {

                        this.HzStr = this.HzStr.Replace(",", ".");

                    }

                    // Freq can remain null and thus 0 for any value
                    try
                    {

                        this.MeasureCEM.UnitFreq = this.UnitFreqSelected;

                        this.MeasureCEM.UnitValue = this.UnitValueSelected;

                        // Example: "1,5e6" becomes "1.5e6" and parses to 1500000 in whatever unit
                        // UnitFreqSelected names.
                        double parsedFreq = double.Parse(HzStr, NumberFormatInfo.InvariantInfo);

                        if (parsedFreq != 0.0)
                        {

                            this.MeasureCEM.Hz = parsedFreq;

                        }

                        if (ValueStr.Contains(" "))
                        {

                            ValueStr = ValueStr.Replace(" ", "");

                        }

                        if (ValueStr.Contains(","))
                        {

                            ValueStr = ValueStr.Replace(",", ".");

                        }

                        this.MeasureCEM.Value = double.Parse(ValueStr, NumberFormatInfo.InvariantInfo);

                        this.MeasureCEM.IsMeasureFound = true;
                        this.MeasureCEM.IsUsed = true;
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;

                        new CalculatorCEM(this.MeasureCEM);

                        // Freq clone method

                        if (this.MeasureCEM.Type == "Elettrico")
                        {

                            // The entry is copied onto every other measure with IsUsefull true and
                            // Type "Elettrico" in all methods named "Alta frequenza", and
                            // CalculatorCEM runs on each copy. Graph data, IsPossibleGraph and the
                            // limit lists are not copied, and the targets are not cleared first.
                            foreach (MethodCEM m in this.MeasureDescriptorCEM.MethodsList.Where(m => m.Name == "Alta frequenza"))
                            {

                                foreach (MeasureCEM measure in m.MeasuresList)
                                {

                                    // ReferenceEquals skips the measure being edited, which may be
                                    // in this same list and has already been calculated.
                                    if (measure.IsUsefull && !ReferenceEquals(measure, this.MeasureCEM) && measure.Type == "Elettrico")
                                    {

                                        measure.UnitFreq = this.MeasureCEM.UnitFreq;

                                        measure.UnitValue = this.MeasureCEM.UnitValue;

                                        measure.Hz = this.MeasureCEM.Hz;

                                        measure.Value = this.MeasureCEM.Value;

                                        measure.IsMeasureFound = this.MeasureCEM.IsMeasureFound;

                                        measure.IsUsed = this.MeasureCEM.IsUsed;

                                        // Graph.Location was just set to "" on the source, so
                                        // every copy loses its graph location; FileLoc is copied
                                        // as it currently stands.
                                        measure.Graph.Location = this.MeasureCEM.Graph.Location;

                                        measure.FileLoc = this.MeasureCEM.FileLoc;

                                        measure.HzStr = this.MeasureCEM.HzStr;

                                        measure.ValueStr = this.MeasureCEM.ValueStr;

                                        measure.IsResultOfRMSThreeHighgCalculation = this.MeasureCEM.IsResultOfRMSThreeHighgCalculation;

                                        new CalculatorCEM(measure);

                                    }

                                }

                            }

                            // Avoid UnobservedTaskException + forceActions check
                            if (!_forceActions)
                            {

                                // The notice is awaited before UpdateGraphsAfterAdding and
                                // ConfirmAndClose, so both wait until the user dismisses it.
                                await _dialCoord.ShowMessageAsync(this, "Avviso", "Il valore è stato esteso a tutti i limiti di legge per il campo elettrico. Rimane possibile eliminarli singolarmente.");

                            }

                        }

                        this.MeasureDescriptorCEM.UpdateGraphsAfterAdding();

                        NotificationMessage msgViewModelConfirmed = new NotificationMessage("ConfirmAndClose");
                        Messenger.Default.Send(msgViewModelConfirmed);

                    }
                    catch (Exception ex)
                    {


                        // Avoid UnobservedTaskException + forceActions check
                        if (!_forceActions)
                        {

                            // A failure inside the copy loop also lands here. The reset then
                            // covers only the edited measure, while copies already updated keep
                            // the new value.
                            await _dialCoord.ShowMessageAsync(this, "Errore", ex.Message);

                        }

                        // Reset fields
                        this.HzStr = "";
                        this.ValueStr = "";
                        this.MeasureCEM.FileLoc = "";
                        this.MeasureCEM.IsMeasureFound = false;
                        this.MeasureCEM.IsUsed = false;
                        this.MeasureCEM.Hz = 0.0;
                        this.MeasureCEM.Value = 0.0;
                        this.MeasureCEM.HzStr = "---";
                        this.MeasureCEM.ValueStr = "---";
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;
                        this.MeasureCEM.LawLimits.Clear();
                        this.MeasureCEM.LawLimitsValues.Clear();
                        this.MeasureCEM.LawLimitsUM.Clear();
                        this.MeasureCEM.OutComes.Clear();
                        this.MeasureCEM.OutCome = true;

                        this.MeasureDescriptorCEM.UpdateGraphsAfterDeleting();

                        NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                        Messenger.Default.Send(msgUpdateListSelection);

                    }

                }
                else
                {

                    if (!_forceActions)
                    {

                        await _dialCoord.ShowMessageAsync(this, "Errore", "Campo incompleto!");

                    }
                }

            }
            else if (this.MeasureCEM.ParentMethod == "Campo statico")
            {

                if (!String.IsNullOrWhiteSpace(ValueStr))
                {

                    // A blank frequency becomes "0", which is inside the accepted range and is
                    // stored as 0.
                    if (String.IsNullOrWhiteSpace(HzStr))
                    {

                        this.HzStr = "0";

                    }

                    // Correct units and sci notation
                    if (this.HzStr.Contains(" "))
                    {

                        this.HzStr = this.HzStr.Replace(" ", "");

                    }

                    if (this.HzStr.Contains(","))
                    {

                        this.HzStr = this.HzStr.Replace(",", ".");

                    }

                    try
                    {

                        this.MeasureCEM.UnitFreq = this.UnitFreqSelected;

                        this.MeasureCEM.UnitValue = this.UnitValueSelected;

                        double parsedFreq = double.Parse(HzStr, NumberFormatInfo.InvariantInfo);

                        // The range check uses the value converted to Hz, but Hz stores the number
                        // as typed in the selected unit. Example: "0,5" becomes "0.5" and passes,
                        // while "2" throws and reaches the catch. With kHz, "0.001" converts to 1
                        // and passes.
                        double freqValue = ConvertUMFreq(parsedFreq, this.UnitFreqSelected);

                        // Both ends are inclusive, so 0 and 1 pass. A negative number arrives only
                        // from a double minus: "--0.5" becomes "-0.5" and is rejected.
                        if (freqValue > 1 || freqValue < 0)
                        {

                            throw new Exception("Puoi inserire frequenze comprese fra 0 Hz e 1 Hz.");

                        }

                        this.MeasureCEM.Hz = parsedFreq;

                        if (ValueStr.Contains(" "))
                        {

                            ValueStr = ValueStr.Replace(" ", "");

                        }

                        if (ValueStr.Contains(","))
                        {

                            ValueStr = ValueStr.Replace(",", ".");

                        }

                        this.MeasureCEM.Value = double.Parse(ValueStr, NumberFormatInfo.InvariantInfo);

                        this.MeasureCEM.IsMeasureFound = true;
                        this.MeasureCEM.IsUsed = true;
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;

                        new CalculatorCEM(this.MeasureCEM);

                        // Unlike the "Alta frequenza" copy, this one is not limited by Type and
                        // leaves IsResultOfRMSThreeHighgCalculation alone. It covers every useful
                        // measure in all methods named "Campo statico" except the one being
                        // edited.
                        foreach (MethodCEM m in this.MeasureDescriptorCEM.MethodsList.Where(m => m.Name == "Campo statico"))
                        {

                            foreach (MeasureCEM measure in m.MeasuresList)
                            {

                                if (measure.IsUsefull && !ReferenceEquals(measure, this.MeasureCEM))
                                {

                                    measure.UnitFreq = this.MeasureCEM.UnitFreq;

                                    measure.UnitValue = this.MeasureCEM.UnitValue;

                                    measure.Hz = this.MeasureCEM.Hz;

                                    measure.Value = this.MeasureCEM.Value;

                                    measure.IsMeasureFound = this.MeasureCEM.IsMeasureFound;

                                    measure.IsUsed = this.MeasureCEM.IsUsed;

                                    measure.Graph.Location = this.MeasureCEM.Graph.Location;

                                    measure.FileLoc = this.MeasureCEM.FileLoc;

                                    measure.HzStr = this.MeasureCEM.HzStr;

                                    measure.ValueStr = this.MeasureCEM.ValueStr;

                                    new CalculatorCEM(measure);

                                }

                            }

                        }

                        // Here graphs are rebuilt before the notice dialog, the reverse of the
                        // "Alta frequenza" order; ConfirmAndClose still waits for the dialog.
                        this.MeasureDescriptorCEM.UpdateGraphsAfterAdding();

                        // Avoid UnobservedTaskException + forceActions check
                        if (!_forceActions)
                        {

                            await _dialCoord.ShowMessageAsync(this, "Avviso", "Il valore è stato esteso a tutti i limiti di legge per il campo statico. Rimane possibile eliminarli singolarmente.");

                        }

                        NotificationMessage msgViewModelConfirmed = new NotificationMessage("ConfirmAndClose");
                        Messenger.Default.Send(msgViewModelConfirmed);

                    }
                    catch (Exception ex)
                    {

                        // Avoid UnobservedTaskException + forceActions check
                        if (!_forceActions)
                        {

                            // This catch resets only the two text fields. The measure keeps any
                            // units, Hz or copies written before the failure, and no graph update
                            // or RefreshList follows. Example: a failed range check leaves
                            // UnitFreq and UnitValue assigned but Hz and Value as they were.
                            await _dialCoord.ShowMessageAsync(this, "Errore", ex.Message);

                        }

                        // Reset fields
                        this.HzStr = "";
                        this.ValueStr = "";

                    }

                }
                else
                {

                    if (!_forceActions)
                    {

                        await _dialCoord.ShowMessageAsync(this, "Errore", "Campo incompleto!");

                    }
                }

            }
            else if (this.MeasureCEM.ParentMethod == "24 ore")
            {

                // May be left as "" -> becomes 0
                // Sanitize

                if (!String.IsNullOrWhiteSpace(ValueStr))
                {

                    // This branch matches "Alta frequenza" without the copy step: a blank
                    // frequency becomes "0", and Hz then keeps its previous value.
                    if (String.IsNullOrWhiteSpace(HzStr))
                    {

                        this.HzStr = "0";

                    }

                    // Correct units and sci notation
                    if (this.HzStr.Contains(" "))
                    {

                        this.HzStr = this.HzStr.Replace(" ", "");

                    }

                    if (this.HzStr.Contains(","))
                    {

                        this.HzStr = this.HzStr.Replace(",", ".");

                    }

                    // Freq can remain null and thus 0 for any value
                    try
                    {

                        this.MeasureCEM.UnitFreq = this.UnitFreqSelected;

                        this.MeasureCEM.UnitValue = this.UnitValueSelected;

                        // Same invariant parse as the other branches; unreadable text throws into
                        // the catch, which clears the measure.
                        double parsedFreq = double.Parse(HzStr, NumberFormatInfo.InvariantInfo);

                        if (parsedFreq != 0.0)
                        {

                            this.MeasureCEM.Hz = parsedFreq;

                        }

                        if (ValueStr.Contains(" "))
                        {

                            ValueStr = ValueStr.Replace(" ", "");

                        }

                        if (ValueStr.Contains(","))
                        {

                            ValueStr = ValueStr.Replace(",", ".");

                        }

                        this.MeasureCEM.Value = double.Parse(ValueStr, NumberFormatInfo.InvariantInfo);

                        this.MeasureCEM.IsMeasureFound = true;
                        this.MeasureCEM.IsUsed = true;
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;

                        // The calculator runs on the single edited measure; no sibling measures
                        // are touched in this branch.
                        new CalculatorCEM(this.MeasureCEM);

                        this.MeasureDescriptorCEM.UpdateGraphsAfterAdding();

                        NotificationMessage msgViewModelConfirmed = new NotificationMessage("ConfirmAndClose");
                        Messenger.Default.Send(msgViewModelConfirmed);

                    }
                    catch (Exception ex)
                    {


                        // Avoid UnobservedTaskException + forceActions check
                        if (!_forceActions)
                        {

                            await _dialCoord.ShowMessageAsync(this, "Errore", ex.Message);

                        }

                        // Reset fields
                        this.HzStr = "";
                        this.ValueStr = "";
                        this.MeasureCEM.FileLoc = "";
                        this.MeasureCEM.IsMeasureFound = false;
                        this.MeasureCEM.IsUsed = false;
                        this.MeasureCEM.Hz = 0.0;
                        this.MeasureCEM.Value = 0.0;
                        this.MeasureCEM.HzStr = "---";
                        this.MeasureCEM.ValueStr = "---";
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;
                        this.MeasureCEM.LawLimits.Clear();
                        this.MeasureCEM.LawLimitsValues.Clear();
                        this.MeasureCEM.LawLimitsUM.Clear();
                        this.MeasureCEM.OutComes.Clear();
                        this.MeasureCEM.OutCome = true;

                        this.MeasureDescriptorCEM.UpdateGraphsAfterDeleting();

                        NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                        Messenger.Default.Send(msgUpdateListSelection);

                    }

                }
                else
                {

                    if (!_forceActions)
                    {

                        await _dialCoord.ShowMessageAsync(this, "Errore", "Campo incompleto!");

                    }
                }

            }
            else
            {

                // Everything inserted
                if (!String.IsNullOrWhiteSpace(HzStr) && !String.IsNullOrWhiteSpace(ValueStr))
                {

                    // Correct units and sci notation
                    if (this.HzStr.Contains(" "))
                    {

                        this.HzStr = this.HzStr.Replace(" ", "");

                    }

                    if (this.HzStr.Contains(","))
                    {

                        this.HzStr = this.HzStr.Replace(",", ".");

                    }

                    try
                    {

                        // The fallback for any other ParentMethod needs both fields. The frequency
                        // is parsed with invariant culture and rejected when it is 0, and units
                        // are assigned only after that check, so a zero frequency leaves the
                        // measure as it was apart from any clearing above.
                        double testHz = double.Parse(HzStr, NumberFormatInfo.InvariantInfo);

                        if (testHz == 0.0)
                        {

                            if (!_forceActions)
                            {

                                await _dialCoord.ShowMessageAsync(this, "Errore", "Frequenza inserita pari a 0!");

                            }

                            // This return sits inside the try and ends the command without going
                            // through the catch.
                            return;

                        }

                        this.MeasureCEM.UnitFreq = this.UnitFreqSelected;

                        this.MeasureCEM.UnitValue = this.UnitValueSelected;

                        // HzStr is parsed a second time with the same text, so the value matches
                        // the one just checked.
                        this.MeasureCEM.Hz = double.Parse(HzStr, NumberFormatInfo.InvariantInfo);

                        if (ValueStr.Contains(" "))
                        {

                            ValueStr = ValueStr.Replace(" ", "");

                        }

                        if (ValueStr.Contains(","))
                        {

                            ValueStr = ValueStr.Replace(",", ".");

                        }

                        this.MeasureCEM.Value = double.Parse(ValueStr, NumberFormatInfo.InvariantInfo);

                        this.MeasureCEM.IsMeasureFound = true;
                        this.MeasureCEM.IsUsed = true;
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;

                        // In this branch graphs are rebuilt before CalculatorCEM runs, the reverse
                        // of the other branches.
                        this.MeasureDescriptorCEM.UpdateGraphsAfterAdding();

                        new CalculatorCEM(this.MeasureCEM);

                        NotificationMessage msgViewModelConfirmed = new NotificationMessage("ConfirmAndClose");
                        Messenger.Default.Send(msgViewModelConfirmed);

                    }
                    catch (Exception ex)
                    {


                        // Avoid UnobservedTaskException + forceActions check
                        if (!_forceActions)
                        {

                            // A format error from either parse, or a failure in the graph update
                            // or calculator, ends up here and clears the measure.
                            await _dialCoord.ShowMessageAsync(this, "Errore", ex.Message);

                        }

                        // Reset fields
                        this.HzStr = "";
                        this.ValueStr = "";
                        this.MeasureCEM.FileLoc = "";
                        this.MeasureCEM.IsMeasureFound = false;
                        this.MeasureCEM.IsUsed = false;
                        this.MeasureCEM.Hz = 0.0;
                        this.MeasureCEM.Value = 0.0;
                        this.MeasureCEM.HzStr = "---";
                        this.MeasureCEM.ValueStr = "---";
                        this.MeasureCEM.IsPossibleGraph = false;
                        this.MeasureCEM.IsWantedAutoGraph = false;
                        this.MeasureCEM.Graph.Location = "";
                        this.MeasureCEM.XsForGraph = null;
                        this.MeasureCEM.YsForGraph = null;
                        this.MeasureCEM.LawLimits.Clear();
                        this.MeasureCEM.LawLimitsValues.Clear();
                        this.MeasureCEM.LawLimitsUM.Clear();
                        this.MeasureCEM.OutComes.Clear();
                        this.MeasureCEM.OutCome = true;

                        this.MeasureDescriptorCEM.UpdateGraphsAfterDeleting();

                        NotificationMessage msgUpdateListSelection = new NotificationMessage(this.MeasureDescriptorCEM, "RefreshList");
                        Messenger.Default.Send(msgUpdateListSelection);
                    }

                }
                else
                {

                    // Either field blank: the plural error message is shown and nothing is stored.
                    if (!_forceActions)
                    {

                        await _dialCoord.ShowMessageAsync(this, "Errore", "Campi incompleti!");

                    }
                }

            }

        }

        /// <summary>
        /// Scales a frequency to Hz: kHz by 1000, MHz by 1,000,000 and GHz by 1,000,000,000; Hz and
        /// any other member pass through unchanged. Example: 0.0005 MHz gives 500. Only the "Campo
        /// statico" range check calls it.
        /// </summary>
        private Double ConvertUMFreq(double valueFreq, UnitFreqEnumCEM unitFreq)
        {

            double tempValue = valueFreq;

            if (unitFreq == UnitFreqEnumCEM.kHz)
            {

                tempValue *= 1000;

            }

            if (unitFreq == UnitFreqEnumCEM.MHz)
            {

                tempValue *= 1000000;

            }

            if (unitFreq == UnitFreqEnumCEM.GHz)
            {

                // The literal is an int, but the compound assignment multiplies in double, so no
                // integer overflow can occur.
                tempValue *= 1000000000;

            }

            return tempValue;

        }


    }

}
