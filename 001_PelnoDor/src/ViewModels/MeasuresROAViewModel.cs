/*
 * Turns one descriptor's raw readings and an angle into stored measures. The degree, milliradian
 * and solid-angle text properties each parse their input and recompute the other two with the
 * conversion helpers, so the three stay consistent with the last accepted entry. Calculate divides
 * the Cd, Ghi and Jkl readings by the solid angle and stores the results in the calculated
 * properties. Insert then takes those stored results, along with AValue, BValue, MnoValue, Time
 * and UnitTimeSelected, runs each new measure through Calculator and adds it sorted to the
 * descriptor's List. It then broadcasts "RefreshList" and updates the descriptor's graphs.
 */
using GalaSoft.MvvmLight.Messaging;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PelnoDor.ViewModels
{
    /// <summary>
    /// Works on the single MeasureDescriptor given to its constructor: Title is read from it, and
    /// Insert adds measures to its List.
    /// </summary>
    class MeasuresROAViewModel : ViewModelBase
    {
        /// <summary>
        /// Used for every error and notice dialog, each shown with this view model as its context.
        /// </summary>
        private DialogCoordinator _dialCoord;
        private MeasureDescriptor _mDSelected;
        private string _title;

        public MeasuresROAViewModel(MeasureDescriptor md)
        {
            _mDSelected = md;
            // Read once, so later changes to the descriptor's Description do not reach Title,
            // which raises no change notification.
            _title = _mDSelected.Description;
            // The AngleRadStr setter on the next line overwrites this by parsing the formatted
            // text back.
            _angleRad = 100d;
            // Going through the setter derives the other angles: "100" gives about 5.729578
            // degrees and 2π(1 − cos 0.05) ≈ 0.0078524 sr, so Calculate has a non-zero divisor
            // before any angle is typed.
            AngleRadStr = _angleRad.ToString("0.######");
            Calculate = new DelegateCommand(CalculateCommandAction, CanCalculate);
            Insert = new DelegateCommand(InsertCommandAction, CanInsert);
            _dialCoord = new DialogCoordinator();
        }

        #region Properties

        public string Title 
        { 
            get 
            { 
                return _title; 
            } 
        }
        /// <summary>
        /// Every UnitTimeEnum value, offered for UnitTimeSelected; a new sequence is built on each
        /// read.
        /// </summary>
        public IEnumerable<UnitTimeEnum> UnitTimes
        {
            get
            {
                return Enum.GetValues(typeof(UnitTimeEnum)).Cast<UnitTimeEnum>();
            }
        }

        private UnitTimeEnum _unitTimeSelected;

        public UnitTimeEnum UnitTimeSelected
        {
            get
            {
                return _unitTimeSelected;
            }

            set
            {
                _unitTimeSelected = value;
                OnPropertyChanged("UnitTimeSelected");
            }
        }

        /// <summary>
        /// Preset exposure times kept as text; NewTimeHelper can append more at run time.
        /// </summary>
        private ObservableCollection<string> _timeHelper =
            new ObservableCollection<string>() { "8", "30", "90", "1", "2" };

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
        /// Lets a typed time join the presets: a blank or already listed string is ignored and
        /// leaves Time unchanged, otherwise it is appended and becomes Time. For example "8" does
        /// nothing, while "45" is added and selected. Matching is by exact string, so "08" counts
        /// as new.
        /// </summary>
        public string NewTimeHelper
        {
            get { return Time; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                    if (!TimeHelper.Contains(value))
                    {
                        TimeHelper.Add(value);
                        Time = value;
                    }
            }
        }

        /// <summary>
        /// Text that Insert requires to parse as an int; it sets the time of every measure that
        /// uses UnitTimeSelected.
        /// </summary>
        private string _time;

        public string Time
        {
            get
            {
                return _time;
            }

            set
            {
                _time = value;
                OnPropertyChanged("Time");
            }
        }

        /// <summary>
        /// AValue and BValue feed the a and b measures as they are, never divided by the solid
        /// angle.
        /// </summary>
        private double _aValue;

        public double AValue
        {
            get
            {
                return _aValue;
            }

            set
            {
                _aValue = value;
                OnPropertyChanged("AValue");
            }
        }

        private double _bValue;

        public double BValue
        {
            get
            {
                return _bValue;
            }

            set
            {
                _bValue = value;
                OnPropertyChanged("BValue");
            }
        }

        /// <summary>
        /// CdValue, GhiValue and JklValue only reach the measures after Calculate divides them by
        /// the solid angle.
        /// </summary>
        private double _cdValue;

        public double CdValue
        {
            get
            {
                return _cdValue;
            }

            set
            {
                _cdValue = value;
                OnPropertyChanged("CdValue");
            }
        }

        private double _ghiValue;

        public double GhiValue
        {
            get
            {
                return _ghiValue;
            }

            set
            {
                _ghiValue = value;
                OnPropertyChanged("GhiValue");
            }
        }

        private double _jklValue;

        public double JklValue
        {
            get
            {
                return _jklValue;
            }

            set
            {
                _jklValue = value;
                OnPropertyChanged("JklValue");
            }
        }

        /// <summary>
        /// Used unchanged by the m or n measure and by the o measure.
        /// </summary>
        private double _mnoValue;

        public double MnoValue
        {
            get
            {
                return _mnoValue;
            }

            set
            {
                _mnoValue = value;
                OnPropertyChanged("MnoValue");
            }
        }

        /// <summary>
        /// Results of the last Calculate run. Insert reads them as they stand, so they are 0 until
        /// Calculate or ExternalCalculate has run, and they keep older results if the readings or
        /// angle changed since.
        /// </summary>
        private double _cdCalculatedValue;

        public double CdCalculatedValue
        {
            get
            {
                return _cdCalculatedValue;
            }

            set
            {
                _cdCalculatedValue = value;
                OnPropertyChanged("CdCalculatedValue");
            }
        }

        private double _ghiCalculatedValue;

        public double GhiCalculatedValue
        {
            get
            {
                return _ghiCalculatedValue;
            }

            set
            {
                _ghiCalculatedValue = value;
                OnPropertyChanged("GhiCalculatedValue");
            }
        }

        private double _jklCalculatedValue;

        public double JklCalculatedValue
        {
            get
            {
                return _jklCalculatedValue;
            }

            set
            {
                _jklCalculatedValue = value;
                OnPropertyChanged("JklCalculatedValue");
            }
        }

        /// <summary>
        /// Angle in degrees. All three angle setters share one pattern and write the other two
        /// values straight to their fields, because assigning through the other setters would call
        /// back into this one without end.
        /// </summary>
        private string _angleStr;

        public string AngleStr
        {
            get
            {
                return _angleStr;
            }

            set
            {

                // A dot is turned into a comma before parsing with the current culture, so "5.5"
                // is parsed as "5,5".
                if (value.Contains('.'))
                    value = value.Replace('.', ',');

                // An emptied box counts as 0, which makes the solid angle 0; Calculate then
                // divides by zero and yields infinity or NaN rather than throwing.
                if (string.IsNullOrEmpty(value))
                    value = "0";

                // If parsing fails, nothing is stored and only an error dialog is shown.
                if (double.TryParse(value, out double parsed))
                {
                    _angle = parsed;
                    _angleStr = value;
                    OnPropertyChanged("AngleStr");
                    // Example: 90 degrees gives 2π·90/360·1000 ≈ 1570.796327 mrad and 2π(1 − cos
                    // 45°) ≈ 1.840302 sr.
                    _angleRad = GetAngleRadFromAngle(double.Parse(value));
                    _angleRadStr = _angleRad.ToString("0.######");
                    OnPropertyChanged("AngleRadStr");
                    _solidAngle = GetSolidAngleFromAngle(double.Parse(value));
                    _solidAngleStr = _solidAngle.ToString("0.######");
                    OnPropertyChanged("SolidAngleStr");
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "Si sta tentando di inserire valori non ammessi.", MessageDialogStyle.Affirmative);
            }
        }
        /// <summary>
        /// Angle in milliradians; the conversions divide it by 1000 to get radians.
        /// </summary>
        private string _angleRadStr;

        public string AngleRadStr
        {
            get
            {
                return _angleRadStr;
            }

            set
            {

                if (value.Contains('.'))
                    value = value.Replace('.', ',');

                if (string.IsNullOrEmpty(value))
                    value = "0";

                if (double.TryParse(value, out double parsed))
                {
                    _angleRad = parsed;
                    _angleRadStr = value;
                    OnPropertyChanged("AngleRadStr");
                    // Example: 1000 mrad is 1 rad, about 57.29578 degrees, and 2π(1 − cos 0.5) ≈
                    // 0.7692 sr.
                    _angle = GetAngleFromAngleRad(double.Parse(value));
                    _angleStr = _angle.ToString("0.######");
                    OnPropertyChanged("AngleStr");
                    _solidAngle = GetSolidAngleFromAngleRad(double.Parse(value));
                    _solidAngleStr = _solidAngle.ToString("0.######");
                    OnPropertyChanged("SolidAngleStr");
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "Si sta tentando di inserire valori non ammessi.", MessageDialogStyle.Affirmative);
            }
        }
        /// <summary>
        /// Solid angle in steradians, the divisor used by Calculate.
        /// </summary>
        private string _solidAngleStr;

        public string SolidAngleStr
        {
            get
            {
                return _solidAngleStr;
            }

            set
            {

                if (value.Contains('.'))
                    value = value.Replace('.', ',');

                if (string.IsNullOrEmpty(value))
                    value = "0";

                if (double.TryParse(value, out double parsed))
                {
                    _solidAngle = parsed;
                    _solidAngleStr = value;
                    OnPropertyChanged("SolidAngleStr");
                    // Example: Ω = 2π gives acos(0) = π/2, so θ = π, which is 180 degrees and ≈
                    // 3141.592654 mrad.
                    _angle = GetAngleFromSolidAngle(double.Parse(value));
                    _angleStr = _angle.ToString("0.######");
                    OnPropertyChanged("AngleStr");
                    _angleRad = GetAngleRadFromSolidAngle(double.Parse(value));
                    _angleRadStr = _angleRad.ToString("0.######");
                    OnPropertyChanged("AngleRadStr");
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "Si sta tentando di inserire valori non ammessi.", MessageDialogStyle.Affirmative);
            }
        }

        /// <summary>
        /// Numeric degrees, milliradians and steradians behind the three texts; besides the
        /// constructor's seed, only the string setters write them.
        /// </summary>
        double _angle;

        double _angleRad;

        double _solidAngle;

        #endregion

        #region Commands

        public DelegateCommand Calculate { get; set; }
        public DelegateCommand Insert { get; set; }

        #endregion

        #region Methods

        private bool CanCalculate()
        {
            return true;
        }
        /// <summary>
        /// Normalises each reading by the solid angle; with the startup value of ≈ 0.0078524 sr, a
        /// CdValue of 1 gives ≈ 127.35. Going through the properties raises their change
        /// notifications.
        /// </summary>
        private void CalculateCommandAction()
        {
            CdCalculatedValue = CdValue / _solidAngle;
            GhiCalculatedValue = GhiValue / _solidAngle;
            JklCalculatedValue = JklValue / _solidAngle;
        }

        /// <summary>
        /// Lets code outside the command run the same calculation behind the same CanCalculate
        /// check.
        /// </summary>
        public void ExternalCalculate()
        {
            if (CanCalculate())
                CalculateCommandAction();
        }

        private bool CanInsert()
        {
            return true;
        }
        /// <summary>
        /// Fills only a descriptor whose List is empty. A non-empty List, a blank Time or a Time
        /// that int.TryParse rejects each ends with a dialog before any measure is added. Every
        /// measure passes through Calculator, and its MeasureAnalyzed result is inserted with
        /// AddSorted.
        /// </summary>
        private void InsertCommandAction()
        {
            if (!_mDSelected.List.Any())
            {
                if (!string.IsNullOrWhiteSpace(Time))
                {
                    if (!int.TryParse(Time, out _))
                    {
                        _dialCoord.ShowMessageAsync(this, "Errore", "Si sta tentando di inserire valori non ammessi.", MessageDialogStyle.Affirmative);
                        return;
                    }

                    // The a and b measures are fixed at 8 ore, whatever time and unit were chosen.
                    Measure measureA = new Measure()
                    {
                        LawLimit = LawLimitEnum.a,
                        UnitTime = UnitTimeEnum.ore,
                        Time = 8,
                        Value = AValue,
                    };
                    measureA = new Calculator(measureA).MeasureAnalyzed;
                    _mDSelected.AddSorted(_mDSelected.List, measureA);

                    Measure measureB = new Measure()
                    {
                        LawLimit = LawLimitEnum.b,
                        UnitTime = UnitTimeEnum.ore,
                        Time = 8,
                        Value = BValue,
                    };
                    measureB = new Calculator(measureB).MeasureAnalyzed;
                    _mDSelected.AddSorted(_mDSelected.List, measureB);

                    // int.Parse cannot fail here, since Time passed int.TryParse above. If
                    // building, analysing or adding the c measure throws, a d measure with the
                    // same unit, time and value is added instead; the m and n pair below follows
                    // the same rule.
                    try
                    {
                        Measure measureC = new Measure()
                        {
                            LawLimit = LawLimitEnum.c,
                            UnitTime = UnitTimeSelected,
                            Time = int.Parse(Time),
                            Value = CdCalculatedValue,
                        };
                        measureC = new Calculator(measureC).MeasureAnalyzed;
                        _mDSelected.AddSorted(_mDSelected.List, measureC);
                    }
                    catch (Exception)
                    {
                        Measure measureD = new Measure()
                        {
                            LawLimit = LawLimitEnum.d,
                            UnitTime = UnitTimeSelected,
                            Time = int.Parse(Time),
                            Value = CdCalculatedValue,
                        };
                        measureD = new Calculator(measureD).MeasureAnalyzed;
                        _mDSelected.AddSorted(_mDSelected.List, measureD);
                    }

                    Measure measureG = new Measure()
                    {
                        LawLimit = LawLimitEnum.g,
                        UnitTime = UnitTimeSelected,
                        Time = int.Parse(Time),
                        Value = GhiCalculatedValue,
                    };
                    measureG = new Calculator(measureG).MeasureAnalyzed;
                    _mDSelected.AddSorted(_mDSelected.List, measureG);

                    Measure measureJ = new Measure()
                    {
                        LawLimit = LawLimitEnum.j,
                        UnitTime = UnitTimeSelected,
                        Time = int.Parse(Time),
                        Value = JklCalculatedValue,
                    };
                    measureJ = new Calculator(measureJ).MeasureAnalyzed;
                    _mDSelected.AddSorted(_mDSelected.List, measureJ);

                    try
                    {
                        Measure measureM = new Measure()
                        {
                            LawLimit = LawLimitEnum.m,
                            UnitTime = UnitTimeSelected,
                            Time = int.Parse(Time),
                            Value = MnoValue,
                        };
                        measureM = new Calculator(measureM).MeasureAnalyzed;
                        _mDSelected.AddSorted(_mDSelected.List, measureM);
                    }
                    catch (Exception)
                    {
                        Measure measureN = new Measure()
                        {
                            LawLimit = LawLimitEnum.n,
                            UnitTime = UnitTimeSelected,
                            Time = int.Parse(Time),
                            Value = MnoValue,
                        };
                        measureN = new Calculator(measureN).MeasureAnalyzed;
                        _mDSelected.AddSorted(_mDSelected.List, measureN);
                    }

                    // The o measure is fixed at 10 s, whatever time and unit were chosen.
                    Measure measureO = new Measure()
                    {
                        LawLimit = LawLimitEnum.o,
                        UnitTime = UnitTimeEnum.s,
                        Time = 10,
                        Value = MnoValue,
                    };
                    measureO = new Calculator(measureO).MeasureAnalyzed;
                    _mDSelected.AddSorted(_mDSelected.List, measureO);

                    // Sent only after all measures are in, carrying the descriptor so recipients
                    // can reload its list; the graphs are updated after that.
                    NotificationMessage msg = new NotificationMessage(_mDSelected, "RefreshList");
                    Messenger.Default.Send(msg);

                    _mDSelected.UpdateGraphsAfterAdding();

                    _dialCoord.ShowMessageAsync(this, "Avviso", "I dati sono stati importati correttamente in PelnoDor!", MessageDialogStyle.Affirmative);
                }
                else
                    _dialCoord.ShowMessageAsync(this, "Errore", "E' necessario indicare il tempo di esposizione!", MessageDialogStyle.Affirmative);
            }
            else
                _dialCoord.ShowMessageAsync(this, "Errore", "Per inserire i dati è necessario non avere aggiunto misure alla descrizione selezionata!", MessageDialogStyle.Affirmative);
        }
        /// <summary>
        /// The helpers relate a full cone angle θ to the solid angle it encloses, Ω = 2π(1 −
        /// cos(θ/2)). Angles are in degrees or in milliradians, which are divided by 1000 to get
        /// radians.
        /// </summary>
        private double GetAngleFromAngleRad(double input)
        {
            return (360 * (input / 1000)) / (2 * Math.PI);
        }
        /// <summary>
        /// Solves for θ as 2·acos((2π − Ω)/(2π)); only Ω from 0 to 4π keeps the acos argument in
        /// [−1, 1], otherwise Math.Acos returns NaN.
        /// </summary>
        private double GetAngleFromSolidAngle(double input)
        {
            return (360 * (2 * Math.Acos((2 * Math.PI - input) / (2 * Math.PI)))) / (2 * Math.PI);
        }
        private double GetAngleRadFromAngle(double input)
        {
            return ((2 * Math.PI * input) / 360) * 1000;
        }
        private double GetAngleRadFromSolidAngle(double input)
        {
            return 2 * Math.Acos((2 * Math.PI - input) / (2 * Math.PI)) * 1000;
        }
        private double GetSolidAngleFromAngleRad(double input)
        {
            return 2 * Math.PI * (1 - Math.Cos(input / 1000 / 2));
        }
        private double GetSolidAngleFromAngle(double input)
        {
            return 2 * Math.PI * (1 - Math.Cos((2 * Math.PI * input) / 360 / 2));
        }
        #endregion
    }
}
