/*
 * Shows the measures that make up an averaged CEM measure, each with a distance and distance unit
 * the user fills in. On confirmation their average is passed to a MeasureCEMViewModel as if the
 * user had typed it. The constructor wraps each entry of MeasureCEM.AverageMeasures in an
 * AverageMeasure and presets the first two distances. The confirm step checks the distances,
 * copies them onto the underlying measures, runs the inner view model's Confirm, then writes back
 * graph and usage fields saved beforehand.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PelnoDor.ViewModels
{
    public class MeasureCEMAverageViewModel : ViewModelBase
    {
        private MeasureCEM _measureCEM;
        private MeasureDescriptorCEM _measureDescriptorCEM;
        private DialogCoordinator _dialCoord;

        private ObservableCollection<AverageMeasure> _averageMeasures;

        private string _title;

        /// <summary>
        /// Only the first entry (distance 10) and the second (distance 30) get a starting distance;
        /// any later entry starts at 0 and blocks Confirm until it is set.
        /// </summary>
        public MeasureCEMAverageViewModel(MeasureCEM m, MeasureDescriptorCEM md)
        {
            MeasureCEM = m;
            MeasureDescriptorCEM = md;
            AverageMeasures = new ObservableCollection<AverageMeasure>();

            foreach(MeasureCEM avM in MeasureCEM.AverageMeasures)
            {
                AverageMeasure am = new AverageMeasure
                {
                    Measure = avM
                };

                if(MeasureCEM.AverageMeasures.IndexOf(avM) == 0)
                    am.Distance = 10;

                if (MeasureCEM.AverageMeasures.IndexOf(avM) == 1)
                    am.Distance = 30;

                AverageMeasures.Add(am);
            }

            _title = _measureCEM.ParentMethod + " - " + _measureCEM.Limit + " - " + _measureCEM.Type + " - Inserimento media di più misure";

            _dialCoord = new DialogCoordinator();

            Confirm = new DelegateCommand(ConfirmCommandAction, CanConfirm);
        }

        #region PUBLIC FIELDS

        public string Title { get { return _title; } }

        public MeasureCEM MeasureCEM
        {
            get { return _measureCEM; }
            set
            {
                _measureCEM = value;
                OnPropertyChanged("MeasureCEM");
            }
        }

        public ObservableCollection<AverageMeasure> AverageMeasures
        {
            get { return _averageMeasures; }
            set
            {
                _averageMeasures = value;
                OnPropertyChanged("AverageMeasures");
            }
        }

        /// <summary>
        /// Row wrapper pairing one measure with the distance and unit chosen for it. DistanceHelper
        /// holds the values offered in the distance picker.
        /// </summary>
        public class AverageMeasure : ModelBase
        {
            private MeasureCEM _measure;

            private ObservableCollection<double> _distanceHelper = new ObservableCollection<double>() { 10, 15, 30, 50 };
            private double _distance;

            private UnitDistanceEnum _unitDistance;

            public MeasureCEM Measure
            {
                get { return _measure; }
                set
                {
                    _measure = value;
                    OnPropertyChanged("Measure");
                }
            }

            public ObservableCollection<double> DistanceHelper
            {
                get { return _distanceHelper; }
                set
                {
                    _distanceHelper = value;
                    OnPropertyChanged("DistanceHelper");
                }
            }

            /// <summary>
            /// Receives a distance typed by the user. A non-zero value not already offered is added
            /// to the choices and selected. Zero, or a value already in the list, is ignored and
            /// does not change Distance.
            /// </summary>
            public double NewDistanceHelper
            {
                get { return Distance; }
                set
                {
                    if (value != 0 && !DistanceHelper.Contains(value))
                    {
                        DistanceHelper.Add(value);
                        Distance = value;
                    }
                }
            }

            public double Distance
            {
                get { return _distance; }
                set
                {
                    _distance = value;
                    OnPropertyChanged("Distance");
                }
            }

            /// <summary>
            /// Raises a change only when the unit actually changes.
            /// </summary>
            public UnitDistanceEnum UnitDistance
            {
                get { return _unitDistance; }
                set
                {
                    if (_unitDistance != value)
                    {
                        _unitDistance = value;
                        OnPropertyChanged("UnitDistance");
                    }
                }
            }
        }

        /// <summary>
        /// Lists every UnitDistanceEnum value, in declaration order, for the unit picker.
        /// </summary>
        public IEnumerable<UnitDistanceEnum> UnitDistances
        {
            get
            {
                return Enum.GetValues(typeof(UnitDistanceEnum)).Cast<UnitDistanceEnum>();
            }
        }

        public DelegateCommand Confirm { get; set; }

        public MeasureDescriptorCEM MeasureDescriptorCEM
        {
            get { return _measureDescriptorCEM; }
            set { _measureDescriptorCEM = value; }
        }

        #endregion

        #region COMMANDS

        private bool CanConfirm()
        {
            return true;
        }

        /// <summary>
        /// These seven fields are saved before running the inner Confirm and written back after it,
        /// so whatever that call does to them is undone.
        /// </summary>
        private async void ConfirmCommandAction()
        {
            bool isUsed = MeasureCEM.IsUsed;
            bool isPossibleGraph = MeasureCEM.IsPossibleGraph;
            List<double> xs = MeasureCEM.XsForGraph;
            List<double> ys = MeasureCEM.YsForGraph;
            List<double> secondYs = MeasureCEM.SecondYsForGraph;
            string fileLoc = MeasureCEM.FileLoc;
            Graph graph = MeasureCEM.Graph;

            // A distance of 0 means the user has not set it, so it is rejected.
            if (AverageMeasures.Any(m => m.Distance == 0))
                await _dialCoord.ShowMessageAsync(this, "Errore", "Valori di distanza non validi o incompleti!", MessageDialogStyle.Affirmative, null);
            else
            {
                // Two rows with the same distance and unit fall into one group and are rejected.
                // For example, "10 <unit>" twice gives a group of count 2, while 10 in two
                // different units passes.
                if (AverageMeasures.GroupBy(m => string.Format("{0} {1}", m.Distance.ToString(), m.UnitDistance.ToString()))
                                   .Where(m => m.Count() > 1)
                                   .Any())
                    await _dialCoord.ShowMessageAsync(this, "Errore", "Valori di distanza non validi o incompleti!", MessageDialogStyle.Affirmative, null);
                else
                {
                    foreach (AverageMeasure avM in AverageMeasures)
                    {
                        avM.Measure.DistanceForAverageMeasure = avM.Distance;
                        avM.Measure.UnitDistanceForAverageMeasure = avM.UnitDistance;
                    }

                    MeasureCEMViewModel measureCEMViewModel = new MeasureCEMViewModel(MeasureCEM, MeasureDescriptorCEM, true)
                    {
                        ValueStr = Math.Round(MeasureCEM.AverageMeasures.Sum(x => x.Value) / MeasureCEM.AverageMeasures.Count(), 3).ToString(),
                        UnitValueSelected = UnitValueEnumCEM.Percentage
                    };

                    await measureCEMViewModel.Confirm.Execute();

                    // The measure is marked as averaged after the inner confirm has run.
                    MeasureCEM.IsResultOfAverageMeasure = true;

                    MeasureCEM.IsUsed = isUsed;
                    MeasureCEM.IsPossibleGraph = isPossibleGraph;
                    MeasureCEM.XsForGraph = xs;
                    MeasureCEM.YsForGraph = ys;
                    MeasureCEM.SecondYsForGraph = secondYs;
                    MeasureCEM.FileLoc = fileLoc;
                    MeasureCEM.Graph = graph;
                }
            }
        }

        #endregion
    }
}
