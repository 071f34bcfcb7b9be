/*
 * Holds one measuring instrument's identity, calibration dates, measure ranges and tolerances as
 * bindable properties. Every setter compares the new value with its backing field. Only when they
 * differ does it store the value and call OnPropertyChanged with the property's own name, so
 * assigning an equal value does nothing. ToUse and ToAttach are the only properties that write
 * each other: turning ToAttach on forces ToUse on, and turning ToUse off forces ToAttach off. As a
 * result, ToAttach is never true while ToUse is false.
 */
using System;
using System.Windows;

namespace PelnoDor.Models
{
    /// <summary>
    /// Inherits OnPropertyChanged from ModelBase, and every property below sends its change
    /// notification through that method.
    /// </summary>
    public class Device : ModelBase
    {
        private string _description;
        private string _manufacturer;
        private string _model;
        private string _serialNumber;
        /// <summary>
        /// DateTime fields hold DateTime.MinValue until assigned, and the setters' != check
        /// compares ticks only, so a value that differs just in DateTimeKind counts as unchanged.
        /// </summary>
        private DateTime _dateOfCalibration;
        private DateTime _dateOfNextCalibration;
        /// <summary>
        /// Ranges and tolerances are kept as free text that nothing in this class parses or
        /// validates, and null is accepted and compares equal to an unset field.
        /// </summary>
        private string _measureRangeFirst;
        private string _measureRangeSecond;
        private string _toleranceFirst;
        private string _toleranceSecond;
        private string _toleranceThird;
        private string _toleranceFourth;


        /// <summary>
        /// Starts false, the same as ToAttach, so the rule that ToAttach implies ToUse already
        /// holds after construction.
        /// </summary>
        private bool _toUse = false;


        private bool _isPossibleToAttach;

        private bool _toAttach = false;

        /// <summary>
        /// Expiring is only stored here, and nothing in this class derives it from
        /// DateOfNextCalibration.
        /// </summary>
        private bool _expiring;

        private string _documentAttachedPath;

        #region Properties

        /// <summary>
        /// This setter pattern repeats for every property. The inequality guard skips redundant
        /// notifications, and for ToUse and ToAttach it also stops their mutual calls after one
        /// round.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                if (_manufacturer != value)
                {
                    _manufacturer = value;
                    OnPropertyChanged("Manufacturer");
                }
            }
        }

        public string Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    OnPropertyChanged("Model");
                }
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (_serialNumber != value)
                {
                    _serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }

        public DateTime DateOfCalibration
        {
            get { return _dateOfCalibration; }
            set
            {
                if (_dateOfCalibration != value)
                {
                    _dateOfCalibration = value;
                    OnPropertyChanged("DateOfCalibration");
                }
            }
        }

        public DateTime DateOfNextCalibration
        {
            get { return _dateOfNextCalibration; }
            set
            {
                if (_dateOfNextCalibration != value)
                {
                    _dateOfNextCalibration = value;
                    OnPropertyChanged("DateOfNextCalibration");
                }
            }
        }

        public string MeasureRangeFirst
        {
            get
            {

                return _measureRangeFirst;
            }
            set
            {
                if (_measureRangeFirst != value)
                {
                    _measureRangeFirst = value;
                    OnPropertyChanged("MeasureRangeFirst");
                }
            }
        }

        public string MeasureRangeSecond
        {
            get
            {

                return _measureRangeSecond;
            }
            set
            {
                if (_measureRangeSecond != value)
                {
                    _measureRangeSecond = value;
                    OnPropertyChanged("MeasureRangeSecond");
                }
            }
        }

        public string ToleranceFirst
        {
            get {
                
                return _toleranceFirst; }
            set
            {
                if (_toleranceFirst != value)
                {
                    _toleranceFirst = value;
                    OnPropertyChanged("ToleranceFirst");
                }
            }
        }

        public string ToleranceSecond 
        {
            get { return _toleranceSecond; }
            set
            {
                if (_toleranceSecond != value)
                {
                    _toleranceSecond = value;
                    OnPropertyChanged("ToleranceSecond");
                }
            }
        }

        public string ToleranceThird
        {
            get
            {
                return _toleranceThird;
            }
            set
            {
                if (_toleranceThird != value)
                {
                    _toleranceThird = value;
                    OnPropertyChanged("ToleranceThird");
                }
            }
        }

        public string ToleranceFourth
        {
            get
            {
                return _toleranceFourth;
            }
            set
            {
                if (_toleranceFourth != value)
                {
                    _toleranceFourth = value;
                    OnPropertyChanged("ToleranceFourth");
                }
            }
        }

        public bool ToUse
        {
            get { return _toUse; }
            set
            {
                if (_toUse != value)
                {
                    _toUse = value;
                    // Turning use off clears ToAttach first, so listeners get the ToAttach
                    // notification before the ToUse one. Example: with ToUse and ToAttach both
                    // true, setting ToUse to false stores false and calls the ToAttach setter.
                    // That setter stores false, skips its own if and notifies ToAttach, and then
                    // ToUse is notified here.
                    if (!_toUse)
                    {
                        ToAttach = false;
                    }
                    OnPropertyChanged("ToUse");
                }
            }
        }

        public bool IsPossibleToAttach
        {
            get { return _isPossibleToAttach; }
            set
            {
                if (_isPossibleToAttach != value)
                {
                    _isPossibleToAttach = value;
                    OnPropertyChanged("IsPossibleToAttach");
                }
            }
        }

        public bool ToAttach
        {
            get { return _toAttach; }
            set
            {
                if (_toAttach != value)
                {
                    _toAttach = value;
                    // Attaching requires use. Example: with both false, setting ToAttach to true
                    // stores true and calls the ToUse setter. That setter's guard passes, it
                    // stores true, skips its reset because the value is true and notifies ToUse.
                    // Control then returns here and ToAttach is notified, with no further
                    // recursion.
                    if (_toAttach)
                    {
                        ToUse = true;
                    }
                    OnPropertyChanged("ToAttach");
                }
            }
        }

        public bool Expiring
        {
            get
            {
                return _expiring;
            }
            set
            {
                if (_expiring != value)
                {
                    _expiring = value;
                    OnPropertyChanged("Expiring");
                }
            }
        }

        /// <summary>
        /// The path is stored as given, with no check that it exists or that ToAttach is set.
        /// </summary>
        public string DocumentAttachedPath
        {
            get { return _documentAttachedPath; }
            set
            {
                if (_documentAttachedPath != value)
                {
                    _documentAttachedPath = value;
                    OnPropertyChanged("DocumentAttachedPath");
                }
            }
        }
        #endregion

    }
}
