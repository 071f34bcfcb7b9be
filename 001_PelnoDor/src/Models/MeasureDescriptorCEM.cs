/*
 * Holds one measurement point of the CEM kind: a description, an optional distance with its unit,
 * the methods with their measures, and the graphs and photos attached to the point, with setters
 * that raise change notifications through OnPropertyChanged. UpdateGraphsAfterAdding walks every
 * method's measures and, for each measure that is both IsUsefull and IsUsed, either adds the
 * measure's Graph to GraphsList (naming it, and sometimes rendering and exporting it as PNG) or
 * refreshes an already listed graph with the same type name. UpdateGraphsAfterDeleting drops
 * graphs of this point that no used measure names any more, and UpdateMeasuresAfterClearingGraph
 * scans graphs left without an image. Graphs are tied to the point only through a Parent string
 * built from Description, Distance and UnitDistance, so those values must match between adding and
 * deleting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PelnoDor.Models
{
    /*
     * Classe inerente alla misurazione totale eseguita in un punto
     */
    public class MeasureDescriptorCEM : ModelBase
    {
        #region Attributi

        private string _description;
        private double _distance;
        private UnitDistanceEnum _unitDistance;
        /// <summary>
        /// Each MethodCEM carries a MeasuresList of MeasureCEM items; these measures are what the
        /// graph methods below read to decide which graphs exist.
        /// </summary>
        private ObservableCollection<MethodCEM> _methodsList;       //Lista di metodi
        /// <summary>
        /// Entries added by UpdateGraphsAfterAdding are the Graph values taken from the measures'
        /// Graph property, named with this point's Parent string.
        /// </summary>
        private ObservableCollection<Graph> _graphsList;    //Lista di grafici
        private ObservableCollection<Photo> _photosList;    //Lista di foto

        #endregion Attributi

        #region Costruttore

        public MeasureDescriptorCEM()
        {
            _methodsList = new ObservableCollection<MethodCEM>();
            _graphsList = new ObservableCollection<Graph>();
            _photosList = new ObservableCollection<Photo>();
            // The sentinel -1 means no distance; any value >= 0 makes new graphs use the longer
            // Parent form that includes distance and unit.
            Distance = -1; //-1 = distanza non presente, >= 0 = distanza presente con valore superiore a zero
        }

        #endregion Costruttore

        #region Proprietà

        //La descrizione inserita dall'utente relativa alla misurazione
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        //Distanza impostata dall'utente relativa alla misurazione
        public double Distance
        {
            get
            {
                return _distance;
            }
            // Unlike Description and UnitDistance, this setter raises the notification on every
            // assignment, even when the value is unchanged.
            set
            {
                _distance = value;
                OnPropertyChanged("Distance");
            }
        }
        //Unità di misura impostata dall'utente relativa alla distanza
        public UnitDistanceEnum UnitDistance
        {
            get
            {
                return _unitDistance;
            }
            set
            {
                if (_unitDistance != value)
                {
                    _unitDistance = value;
                    OnPropertyChanged("UnitDistance");
                }
            }
        }
        //Lista di metodi acquisiti nel punto eseguite con diversi metodi (campo statico, elettrico a banda larga, campo magnetico a banda larga,
        //24 ore, picco a bassa frequenza, alta frequenza
        public ObservableCollection<MethodCEM> MethodsList
        {
            get
            {
                return _methodsList;
            }
            // Replacing the collection raises a notification, and the graph methods always read
            // whichever collection is current at the time of the call.
            set
            {
                _methodsList = value;
                OnPropertyChanged("MethodsList");
            }
        }
        
        //Lista di grafici realizzati
        public ObservableCollection<Graph> GraphsList
        {
            get
            {
                return _graphsList;
            }
            set
            {
                _graphsList = value;
                OnPropertyChanged("GraphsList");
            }
        }

        //Lista di foto caricate
        public ObservableCollection<Photo> PhotosList
        {
            get
            {
                return _photosList;
            }
            set
            {
                _photosList = value;
                OnPropertyChanged("PhotosList");
            }
        }

        #endregion Proprietà

        #region Metodi

        #region Metodi Grafici

        //Comparatore
        public void AddSorted<T>(ObservableCollection<T> list, T item, IComparer<T> comparer = null)
        {
            // The null comparer falls back to Comparer<T>.Default, which throws on comparison when
            // T implements neither IComparable<T> nor IComparable.
            if (comparer == null)
                comparer = Comparer<T>.Default;

            // Linear scan for the first element not smaller than item. Example: list [1, 3, 5]
            // with item 3 stops at index 1, because 3 is not less than 3, giving [1, 3, 3, 5] with
            // the new 3 placed before the old one.
            int i = 0;
            while (i < list.Count && comparer.Compare(list[i], item) < 0)
                i++;

            list.Insert(i, item);
        }

        //Il metodo aggiorna la lista dei grafici in base ai cambiamenti all'interno del parser sulle misure inserite, in questo caso dopo
        //aver eseguito un inserimento.
        public void UpdateGraphsAfterAdding()
        {
            //Operazioni su Grafici Critici
            foreach (MethodCEM met in MethodsList)
            {
                // Only MethodsList is enumerated here, so adding to GraphsList inside these loops
                // does not disturb the iteration.
                foreach (MeasureCEM mea in met.MeasuresList)
                {
                    // This braceless if governs the whole if/else below, so measures that are not
                    // both IsUsefull and IsUsed are neither added nor refreshed. The existence
                    // test compares only GraphType, in either its short form or its form with
                    // Limit, and does not look at Parent.
                    if (mea.IsUsefull && mea.IsUsed)
                        //Se non ci sono grafici di Irraggiamento, con il nome del Punto presente nel Parent, allora viene aggiunto un grafico di tipo
                        //Irraggiamento con il valore di Distanza
                        if (!GraphsList.Any(g => g.GraphType == mea.ParentMethod + " - " + mea.Type
                                || g.GraphType == mea.ParentMethod + " - " + mea.Limit + " - " + mea.Type))
                        {
                            // Measures that can be plotted and want an automatic plot: with a
                            // Location they are rendered immediately, otherwise they are listed
                            // with Status false.
                            if (mea.IsPossibleGraph && mea.IsWantedAutoGraph)
                            {
                                // A non-empty Location is the path the plot is exported to as PNG.
                                if (mea.Graph.Location != "")
                                {
                                    // With Description "P1" and Distance 2.5, Parent becomes "P1 -
                                    // 2.5 " followed by the UnitDistance enum name; the double is
                                    // formatted with the current culture, so it reads "2,5" under
                                    // an Italian culture. With Distance -1 it is just "P1".
                                    if (Distance >= 0)
                                    {
                                        mea.Graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                                    }
                                    else
                                    {
                                        mea.Graph.Parent = Description;
                                    }
                                    // The type name omits Limit for "Alta frequenza" with Type
                                    // "Elettrico", for "Campo statico" and for "24 ore". Every
                                    // other case uses "ParentMethod - Limit - Type". These two
                                    // forms are the same strings that the existence checks and
                                    // UpdateGraphsAfterDeleting look for.
                                    if (mea.ParentMethod == "Alta frequenza" && mea.Type == "Elettrico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "Campo statico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "24 ore")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Limit + " - " + mea.Type;
                                    }
                                    mea.Graph.IsMain = true;
                                    // The x axis shows time unless the measure has a frequency (Hz
                                    // not 0) and a TypeValue other than "none", in which case the
                                    // frequency unit's text is used.
                                    string xAxisTitle = "Tempo [s]";
                                    if (mea.Hz != 0 && mea.TypeValue != "none")
                                    {
                                        xAxisTitle = mea.UnitFreq.ToString();
                                    }
                                    // "Alta frequenza" and "24 ore" plot a second series along
                                    // with the main and second values; average results plot two
                                    // curves; everything else plots a single series.
                                    if(mea.ParentMethod == "Alta frequenza" || mea.ParentMethod == "24 ore")
                                    {
                                        mea.Graph.GenerateGraph(mea.XsForGraph, mea.YsForGraph, mea.SecondYsForGraph, xAxisTitle, MeasureCEM.GetEnumDescription(mea.UnitValue), mea.Value, mea.TypeValue, mea.SecondValue, mea.TypeSecondValue);
                                    }
                                    else if (mea.IsResultOfAverageMeasure)
                                    {
                                        // The two curve labels read AverageMeasures[0] and
                                        // AverageMeasures[1], so an average result needs at least
                                        // two entries there.
                                        mea.Graph.GenerateAverageGraph(mea.XsForGraph, mea.YsForGraph, mea.SecondXsForGraph, mea.SecondYsForGraph, xAxisTitle, MeasureCEM.GetEnumDescription(mea.UnitValue), mea.Value, 
                                            $"{mea.AverageMeasures[0].DistanceForAverageMeasure} {mea.AverageMeasures[0].UnitDistanceForAverageMeasure}",
                                            $"{mea.AverageMeasures[1].DistanceForAverageMeasure} {mea.AverageMeasures[1].UnitDistanceForAverageMeasure}");
                                    }
                                    else
                                    {
                                        // Single series: no second Y values, the values are 0 and
                                        // the value type is "none".
                                        mea.Graph.GenerateGraph(mea.XsForGraph, mea.YsForGraph, null, xAxisTitle, MeasureCEM.GetEnumDescription(mea.UnitValue), 0, "none", 0,"");
                                    }
                                    // Status is set to true only after the PNG has been written to
                                    // Location, so true marks a graph whose image exists.
                                    mea.Graph.ExportPlotToPng(mea.Graph.Location);
                                    mea.Graph.Status = true;
                                    GraphsList.Add(mea.Graph);
                                }
                                else
                                {
                                    // With no Location yet, the graph is listed with Status false,
                                    // so the refresh branch can render it once the measure gets a
                                    // Location.
                                    if (Distance >= 0)
                                    {
                                        mea.Graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                                    }
                                    else
                                    {
                                        mea.Graph.Parent = Description;
                                    }
                                    if (mea.ParentMethod == "Alta frequenza" && mea.Type == "Elettrico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "Campo statico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "24 ore")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Limit + " - " + mea.Type;
                                    }
                                    mea.Graph.IsMain = true;
                                    mea.Graph.Status = false;
                                    GraphsList.Add(mea.Graph);
                                }
                            }
                            //Se non è una misurazione utile per fare grafici e se non è risultato finale di misurazione composta dalle tre misurazioni Ex(z(t)), Ex(z(t)), Ez(z(t))
                            else if (!mea.IsResultOfRMSThreeHighgCalculation)
                            {
                                // Graphs in this branch are never rendered here; a measure that
                                // already has a Location is listed with Status true, and otherwise
                                // with Status false.
                                if (!string.IsNullOrEmpty(mea.Graph.Location))
                                {
                                    if (Distance >= 0)
                                    {
                                        mea.Graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                                    }
                                    else
                                    {
                                        mea.Graph.Parent = Description;
                                    }
                                    if (mea.ParentMethod == "Alta frequenza" && mea.Type == "Elettrico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "Campo statico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "24 ore")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Limit + " - " + mea.Type;
                                    }
                                    mea.Graph.IsMain = true;
                                    mea.Graph.Status = true;
                                    GraphsList.Add(mea.Graph);
                                }
                                else
                                {
                                    if (Distance >= 0)
                                    {
                                        mea.Graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                                    }
                                    else
                                    {
                                        mea.Graph.Parent = Description;
                                    }
                                    if (mea.ParentMethod == "Alta frequenza" && mea.Type == "Elettrico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "Campo statico")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else if (mea.ParentMethod == "24 ore")
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Type;
                                    }
                                    else
                                    {
                                        mea.Graph.GraphType = mea.ParentMethod + " - " + mea.Limit + " - " + mea.Type;
                                    }
                                    mea.Graph.IsMain = true;
                                    mea.Graph.Status = false;
                                    GraphsList.Add(mea.Graph);
                                }
                            }
                        }
                        //Altrimenti se il grafico esiste già, allora viene aggiornato
                        else
                        {
                            // The refresh branch handles every listed graph whose GraphType
                            // matches this measure's name in either form, whatever its Parent.
                            foreach (Graph graph in GraphsList)
                            {
                                if(graph.GraphType == mea.ParentMethod + " - " + mea.Type
                || graph.GraphType == mea.ParentMethod + " - " + mea.Limit + " - " + mea.Type)
                                {
                                    // The loop stops right after Remove, because changing the
                                    // ObservableCollection would make the foreach enumerator throw
                                    // on its next step. As a result, only the first matching graph
                                    // is removed.
                                    if (mea.IsResultOfRMSThreeHighgCalculation)
                                    {
                                        GraphsList.Remove(graph);
                                        break;
                                    }

                                    // Only graphs still marked Status false are redrawn, and only
                                    // when the measure now has a Location. Graphs already at true
                                    // keep their old image even if the measure's data changed.
                                    if(mea.IsPossibleGraph && mea.IsWantedAutoGraph && graph.Status == false && mea.Graph.Location != "")
                                    {
                                        // The path is copied from the measure's Graph onto the
                                        // listed graph, which is the one that gets rendered and
                                        // exported below.
                                        graph.Location = mea.Graph.Location;
                                        string xAxisTitle = "Tempo [s]";
                                        if (mea.Hz != 0 && mea.TypeValue != "none")
                                        {
                                            xAxisTitle = mea.UnitFreq.ToString();
                                        }
                                        if (mea.ParentMethod == "Alta frequenza" || mea.ParentMethod == "24 ore")
                                        {
                                            graph.GenerateGraph(mea.XsForGraph, mea.YsForGraph, mea.SecondYsForGraph, xAxisTitle, MeasureCEM.GetEnumDescription(mea.UnitValue), mea.Value, mea.TypeValue, mea.SecondValue, mea.TypeSecondValue);
                                        }
                                        else if(mea.IsResultOfAverageMeasure)
                                        {
                                            graph.GenerateAverageGraph(mea.XsForGraph, mea.YsForGraph, mea.SecondXsForGraph, mea.SecondYsForGraph, xAxisTitle, MeasureCEM.GetEnumDescription(mea.UnitValue), mea.Value,
                                                $"{mea.AverageMeasures[0].DistanceForAverageMeasure} {mea.AverageMeasures[0].UnitDistanceForAverageMeasure}",
                                                $"{mea.AverageMeasures[1].DistanceForAverageMeasure} {mea.AverageMeasures[1].UnitDistanceForAverageMeasure}");
                                        }
                                        else
                                        {
                                            graph.GenerateGraph(mea.XsForGraph, mea.YsForGraph, null, xAxisTitle, MeasureCEM.GetEnumDescription(mea.UnitValue), 0, "none", 0,"");                                           
                                        }
                                        graph.ExportPlotToPng(graph.Location);
                                        // Marks the listed graph as rendered, so later calls skip
                                        // redrawing it.
                                        graph.Status = true;
                                    } 
                                }
                            }
                        }
                }
            }
        }
        //Il metodo aggiorna la lista di grafici in base alle misurazioni eliminate
        public void UpdateGraphsAfterDeleting()
        {
            // After RemoveAt the index is stepped back so that the element shifted into slot i is
            // checked next. Example: with [A, B], removing A at i = 0 sets i to -1, and the loop
            // increment brings it back to 0, which now holds B.
            for (int i = 0; i < GraphsList.Count(); i++)
            {
                // Only graphs whose Parent matches the current Description, Distance and
                // UnitDistance are examined; graphs named with other values stay in the list.
                if ((GraphsList[i].Parent == Description
                    || GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance)) //Se trova grafico con questo punto
                {
                    // Graphs of type "Spettro Magnetico" and "Spettro Elettrico" are always kept.
                    // Any other graph survives only if some measure with IsUsed, in any method,
                    // yields its GraphType in either naming form. IsUsefull is not checked here,
                    // unlike when adding.
                    if (GraphsList[i].GraphType != "Spettro Magnetico" && GraphsList[i].GraphType != "Spettro Elettrico"
                        && !MethodsList.Any(p => p.MeasuresList.Any(m => (GraphsList[i].GraphType == m.ParentMethod + " - " + m.Limit + " - " + m.Type && m.IsUsed)
            || (GraphsList[i].GraphType == m.ParentMethod + " - " + m.Type && m.IsUsed) || (GraphsList[i].GraphType == m.ParentMethod + " - " + m.Type && m.IsUsed && m.ParentMethod == "Campo statico")
            || (GraphsList[i].GraphType == m.ParentMethod + " - " + m.Type && m.IsUsed && m.ParentMethod == "24 ore") )))
                    {
                        GraphsList.RemoveAt(i);
                        i = i - 1;
                    }
                }
            }
        }

        public void UpdateMeasuresAfterClearingGraph()
        {
            // Only graphs with Status false and a Location equal to the empty string are examined;
            // a null Location does not match.
            for (int i = 0; i < GraphsList.Count(); i++)
            {
                if (GraphsList[i].Status == false && GraphsList[i].Location == "")
                {
                    foreach (MethodCEM met in MethodsList)
                    {
                        foreach (MeasureCEM mea in met.MeasuresList)
                        {
                            // Every useful measure of every method is visited, and it is matched
                            // to the graph only by comparing the graph's Parent with the Parent of
                            // the measure's Graph.
                            if (mea.IsUsefull)
                            {
                                if (GraphsList[i].Parent == mea.Graph.Parent)
                                {
                                    GraphsList[i].Location = "";
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Metodi Grafici 
        #endregion Metodi
    }
}
