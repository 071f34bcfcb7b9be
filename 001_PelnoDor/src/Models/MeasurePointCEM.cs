/*
 * Holds one CEM-kind measure point as bindable properties built on MeasurePointBase: a list of
 * MeasureDescriptorCEM entries, a keyed map of JobDescription values, a virtual flag with its
 * reason and suggested actions, and string fields about the device and where it sits. Each setter
 * stores the value, then calls OnPropertyChanged with the property name written as a literal. Two
 * helper methods turn the job map into and out of an object-valued dictionary. Neither helper
 * reads or writes the instance's fields, so a caller must assign the converted map to
 * SelectedJobDescription itself.
 */
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelnoDor.Models
{
    public class MeasurePointCEM : MeasurePointBase
    {
        /// <summary>
        /// Runs the base constructor first, then creates an empty descriptor list so DescList is
        /// not null on a fresh instance. SelectedJobDescription is not created here and stays null
        /// until something is assigned to it.
        /// </summary>
        public MeasurePointCEM() : base()
        {
            _descList = new ObservableCollection<MeasureDescriptorCEM>();

        }

        private ObservableCollection<MeasureDescriptorCEM> _descList;
        /// <summary>
        /// Notifies on every assignment, even when the same collection is assigned again. Adding or
        /// removing items goes through the collection itself and never reaches this setter; only
        /// replacing the whole collection does.
        /// </summary>
        public ObservableCollection<MeasureDescriptorCEM> DescList
        {
            get { return _descList; }
            set
            {
                _descList = value;
                OnPropertyChanged("DescList");
            }
        }

        private SerializableDictionary<string, JobDescription> _selectedJobDescription;
        /// <summary>
        /// May be null on a new instance, so code that enumerates it must check first. Like
        /// DescList, the setter notifies without comparing the old and new values.
        /// </summary>
        public SerializableDictionary<string, JobDescription> SelectedJobDescription
        {
            get { return _selectedJobDescription; }
            set
            {
                _selectedJobDescription = value;
                OnPropertyChanged("SelectedJobDescription");
            }
        }

        private bool _virtual;
        /// <summary>
        /// Notifies only on a real change, so assigning false to a new instance, where the field
        /// already defaults to false, raises nothing.
        /// </summary>
        public bool IsVirtual
        {
            get { return _virtual; }
            set { if (_virtual != value)
                {
                    _virtual = value;
                    OnPropertyChanged("IsVirtual");
                } }
        }

        private string _place;
        /// <summary>
        /// The string properties from here down all follow one pattern: compare with !=, which
        /// compares string content, then store and notify with the literal name. All of them start
        /// as null. If a property is renamed but its literal is not, the notification carries a
        /// name no property has.
        /// </summary>
        public string Place
        {
            get { return _place; }
            set
            {
                if (_place != value)
                {
                    _place = value;
                    OnPropertyChanged("Place");
                }
            }
        }

        private string _type;
        public string Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }


        private string _role;
        public string Role
        {
            get { return _role; }
            set
            {
                if (_role != value)
                {
                    _role = value;
                    OnPropertyChanged("Role");
                }
            }
        }

        private string _brandModel;
        public string BrandModel
        {
            get { return _brandModel; }
            set
            {
                if (_brandModel != value)
                {
                    _brandModel = value;
                    OnPropertyChanged("BrandModel");
                }
            }
        }

        private string _sn;
        public string Sn
        {
            get { return _sn; }
            set
            {
                if (_sn != value)
                {
                    _sn = value;
                    OnPropertyChanged("Sn");
                }
            }
        }

        private string _matricola;
        public string Matricola
        {
            get { return _matricola; }
            set
            {
                if (_matricola != value)
                {
                    _matricola = value;
                    OnPropertyChanged("Matricola");
                }
            }
        }

        private string _workingFrequence;
        public string WorkingFrequence
        {
            get { return _workingFrequence; }
            set
            {
                if (_workingFrequence != value)
                {
                    _workingFrequence = value;
                    OnPropertyChanged("WorkingFrequence");
                }
            }
        }

        private string _powerMaxMean;
        public string PowerMaxMean
        {
            get { return _powerMaxMean; }
            set
            {
                if (_powerMaxMean != value)
                {
                    _powerMaxMean = value;
                    OnPropertyChanged("PowerMaxMean");
                }
            }
        }

        private string _currentMax;
        public string CurrentMax
        {
            get { return _currentMax; }
            set
            {
                if (_currentMax != value)
                {
                    _currentMax = value;
                    OnPropertyChanged("CurrentMax");
                }
            }
        }

        private string _year;
        public string Year
        {
            get { return _year; }
            set
            {
                if (_year != value)
                {
                    _year = value;
                    OnPropertyChanged("Year");
                }
            }
        }

        private string _tension;
        public string Tension
        {
            get { return _tension; }
            set
            {
                if (_tension != value)
                {
                    _tension = value;
                    OnPropertyChanged("Tension");
                }
            }
        }

        private string _high;
        public string High
        {
            get { return _high; }
            set
            {
                if (_high != value)
                {
                    _high = value;
                    OnPropertyChanged("High");
                }
            }
        }

        private string _distance;
        public string Distance
        {
            get { return _distance; }
            set
            {
                if (_distance != value)
                {
                    _distance = value;
                    OnPropertyChanged("Distance");
                }
            }
        }

        private string _note;
        public string Note
        {
            get { return _note; }
            set
            {
                if (_note != value)
                {
                    _note = value;
                    OnPropertyChanged("Note");
                }
            }
        }

        private string _virtualReason;
        /// <summary>
        /// Nothing in this class ties VirtualReason or VirtualSuggestedActions to IsVirtual. Both
        /// keep their text when IsVirtual returns to false.
        /// </summary>
        public string VirtualReason
        {
            get { return _virtualReason; }
            set
            {
                if (_virtualReason != value)
                {
                    _virtualReason = value;
                    OnPropertyChanged("VirtualReason");
                }
            }
        }

        private string _virtualSuggestedActions;
        public string VirtualSuggestedActions
        {
            get { return _virtualSuggestedActions; }
            set
            {
                if (_virtualSuggestedActions != value)
                {
                    _virtualSuggestedActions = value;
                    OnPropertyChanged("VirtualSuggestedActions");
                }
            }
        }

        /// <summary>
        /// Copies each pair into a new typed map, casting each value to JobDescription. A null
        /// argument gives an empty map, not null. A value of another type throws
        /// InvalidCastException partway through, and the partly filled result is lost. Example:
        /// {"A": jobA, "B": jobB} becomes a two-entry map with the same keys. The keys come from a
        /// Dictionary and are distinct, so Add meets no duplicates.
        /// </summary>
        public SerializableDictionary<string, JobDescription> DictionaryConvert(Dictionary<string, object> dict)
        {
            SerializableDictionary<string, JobDescription> ser = new SerializableDictionary<string, JobDescription>();
            if (dict != null)
                foreach (KeyValuePair<string, object> kvp in dict)
                {
                    ser.Add(kvp.Key, (JobDescription)kvp.Value);
                }
            return ser;
        }

        /// <summary>
        /// Works in the opposite direction to DictionaryConvert: each JobDescription is stored as
        /// object under its key, so no cast can fail here. Null input again yields an empty map.
        /// </summary>
        public SerializableDictionary<string, object> DictionaryConvertBack(SerializableDictionary<string, JobDescription> dict)
        {
            SerializableDictionary<string, object> ser = new SerializableDictionary<string, object>();
            if (dict != null)
                foreach (KeyValuePair<string, JobDescription> kvp in dict)
                {
                    ser.Add(kvp.Key, kvp.Value);
                }
            return ser;
        }

    }
}
