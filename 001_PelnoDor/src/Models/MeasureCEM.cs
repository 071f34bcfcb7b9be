/*
 * One CEM measure, meaning one law limit for one field type inside a method. It stores the
 * measured value and frequency with their units, the chart data and Graph, and the parallel lists
 * of sub-limits read by MethodCEM. Setting Hz or Value rebuilds its display text from the unit set
 * at that moment, and the text and flag properties raise PropertyChanged for bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelnoDor.Models
{
    /*
     * Classe inerente alla singola misura (un limite di legge per un tipo di campo) all'interno di un metodo
     */
    public class MeasureCEM : ModelBase
    {
        private bool _isUsed;
        private double _hz;
        /// <summary>
        /// Shown until Hz is first set.
        /// </summary>
        private string _hzStr = "---";
        private double _value;
        private string _valueStr = "---";
        private UnitValueEnumCEM _unitValue;
        private UnitFreqEnumCEM _unitFreq;
        /// <summary>
        /// Defaults to a pass until a result is written.
        /// </summary>
        private bool _outCome = true;
        private string _averageMeasuresSummary;

        public MeasureCEM()
        {
            // Every list is created here, so they are never null after construction; the graph
            // coordinate lists are not created and stay null until assigned.
            Graph = new Graph();
            LawLimits = new List<string>();
            LawLimitsValues = new List<double>();
            LawLimitsUM = new List<UnitValueEnumCEM>();
            OutComes = new List<bool>();
            AverageMeasures = new ObservableCollection<MeasureCEM>();
        }

        public string ParentMethod { get; set; }
        public string Type { get; set; }
        public string Limit { get; set; }
        public string FileLoc { get; set; }
        public string FileName { get; set; }
        public bool IsMeasureFound { get; set; }
        public bool IsUsefull { get; set; }
        public bool IsPossibleGraph { get; set; }
        public bool IsWantedAutoGraph { get; set; }
        public bool IsResultOfRMSThreeHighgCalculation { get; set; }
        public bool IsResultOfAverageMeasure { get; set; }
        public bool IsAverageMeasure { get; set; }
        public string TypeValue { get; set; }
        public double SecondValue { get; set; }
        public string TypeSecondValue { get; set; }
        public List<double> XsForGraph { get; set; }
        public List<double> YsForGraph { get; set; }
        public List<double> SecondXsForGraph { get; set; }
        public List<double> SecondYsForGraph { get; set; }
        public Graph Graph { get; set; }
        /// <summary>
        /// LawLimits, LawLimitsValues, LawLimitsUM and OutComes are read by the same index, so they
        /// must stay the same length and order.
        /// </summary>
        public List<string> LawLimits { get; set; }
        public List<double> LawLimitsValues { get; set; }
        public List<UnitValueEnumCEM> LawLimitsUM { get; set; }
        public List<bool> OutComes { get; set; }
        public ObservableCollection<MeasureCEM> AverageMeasures { get; set; }
        public double DistanceForAverageMeasure { get; set; }
        public UnitDistanceEnum UnitDistanceForAverageMeasure { get; set; }

        public bool IsUsed
        {
            get { return _isUsed; }
            set
            {
                _isUsed = value;
                OnPropertyChanged("IsUsed");
            }
        }

        public UnitValueEnumCEM UnitValue
        {
            get { return _unitValue; }
            set
            {
                _unitValue = value;
                OnPropertyChanged("UnitValue");
            }
        }

        public UnitFreqEnumCEM UnitFreq
        {
            get { return _unitFreq; }
            set
            {
                _unitFreq = value;
                OnPropertyChanged("UnitFreq");
            }
        }

        //Il valore di frequenza aggiorna il testo mostrato
        public double Hz
        {
            get { return _hz; }
            set
            {
                _hz = value;
                // The text uses the UnitFreq current at this moment, so UnitFreq must be set
                // before Hz; changing UnitFreq later leaves HzStr unchanged. No change is raised
                // for Hz itself, only for HzStr.
                HzStr = value + " " + GetEnumDescription(UnitFreq);
            }
        }

        public string HzStr
        {
            get { return _hzStr; }
            set
            {
                _hzStr = value;
                OnPropertyChanged("HzStr");
            }
        }

        //Il valore misurato aggiorna il testo mostrato
        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // As with Hz: UnitValue must be set first, and only ValueStr announces the change.
                // The text is the number, a space, then the unit's description.
                ValueStr = value + " " + GetEnumDescription(UnitValue);
            }
        }

        public string ValueStr
        {
            get { return _valueStr; }
            set
            {
                _valueStr = value;
                OnPropertyChanged("ValueStr");
            }
        }

        public bool OutCome
        {
            get { return _outCome; }
            set
            {
                _outCome = value;
                OnPropertyChanged("OutCome");
            }
        }

        public string AverageMeasuresSummary
        {
            get { return _averageMeasuresSummary; }
            set
            {
                _averageMeasuresSummary = value;
                OnPropertyChanged("AverageMeasuresSummary");
            }
        }

        public static string GetEnumDescription(Enum value)
        {
            return value.EnumDescription();
        }
    }
}
