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
    public class MeasureDescriptor : ModelBase
    {
        #region Attributi

        private string _description;
        private double _distance;
        private UnitDistanceEnum _unitDistance;
        private ObservableCollection<Measure> _list;       //Lista di misure in un punto
        private ObservableCollection<Graph> _graphsList;    //Lista di grafici
        private ObservableCollection<Photo> _photosList;    //Lista di foto

        #endregion Attributi

        #region Costruttore

        /// <summary>
        /// A new point starts with empty collections and Distance -1, so graph keys use Description
        /// alone until a distance is set.
        /// </summary>
        public MeasureDescriptor()
        {
            _list = new ObservableCollection<Measure>();
            _graphsList = new ObservableCollection<Graph>();
            _photosList = new ObservableCollection<Photo>();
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
            set
            {
                // Unlike the other setters, this raises the change notification even when the
                // value is unchanged. Changing Distance or UnitDistance also changes the graph
                // key, so graphs added earlier no longer match in either update method.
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
        //Lista di misure acquisite nel punto eseguite su diverse limitazioni di legge
        public ObservableCollection<Measure> List
        {
            get
            {
                return _list;
            }
            set
            {
                _list = value;
                OnPropertyChanged("List");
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
            // The list must already be sorted by the same comparer, and T's default ordering is
            // used when none is given. The linear scan inserts before the first element that is
            // not less than item, so an equal item goes ahead of existing equal ones. Each insert
            // costs O(n).
            if (comparer == null)
                comparer = Comparer<T>.Default;

            int i = 0;
            while (i < list.Count && comparer.Compare(list[i], item) < 0)
                i++;

            list.Insert(i, item);
        }

        //Il metodo aggiorna la lista dei grafici in base ai cambiamenti all'interno del parser sulle misure inserite, in questo caso dopo
        //aver eseguito un inserimento.
        public void UpdateGraphsAfterAdding()
        {
            // This is set if any measure has CountsValue. It is checked once after the loop, so at
            // most one counts graph is added per call.
            bool foundCounts = false; //Variabile utile a rilevare la presenza di misurazione con conteggi

            foreach (Measure measure in List)
            {
                //Se viene trovata almeno una misurazione con valore conteggi non nullo, quindi prendere in considerazione perchè rientra nella
                //creazione del grafico dei conteggi
                if (measure.CountsValue)
                {
                    foundCounts = true;
                }
                // Limits a and b require an irradiance graph, which is a main graph.
                if (measure.LawLimit == LawLimitEnum.a || measure.LawLimit == LawLimitEnum.b)
                {
                    //Se non ci sono grafici di Irraggiamento, con il nome del Punto presente nel Parent, allora viene aggiunto un grafico di tipo
                    //Irraggiamento con il valore di Distanza
                    if (!GraphsList.Any(p => p.GraphType == "Irradianza" && p.Parent == Description)
                        || Distance >= 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent con l'inserimento del valore di distanza presente
                    {
                        if (!GraphsList.Any(p => p.GraphType == "Irradianza" && p.Parent == Description + " - " + Distance + " " + UnitDistance)
                            || Distance < 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent senza l'inserimento del valore di distanza
                        {
                            Graph graph = new Graph();
                            if (Distance >= 0)
                            {
                                graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                            }
                            else
                            {
                                graph.Parent = Description;
                            }
                            graph.GraphType = "Irradianza";
                            graph.IsMain = true;
                            GraphsList.Add(graph);
                        }
                    }
                }
                // Limits c, d, j and g require a radiance graph, also a main graph, and they
                // follow the same key rule.
                if (measure.LawLimit == LawLimitEnum.c || measure.LawLimit == LawLimitEnum.d || measure.LawLimit == LawLimitEnum.j || measure.LawLimit == LawLimitEnum.g)
                {
                    //Se non ci sono grafici di Radianza, con il nome del Punto presente nel Parent, allora viene aggiunto un grafico di tipo
                    //Radianza con il valore di Distanza
                    if (!GraphsList.Any(p => p.GraphType == "Radianza" && p.Parent == Description)
                        || Distance >= 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent con l'inserimento del valore di distanza presente
                    {
                        if (!GraphsList.Any(p => p.GraphType == "Radianza" && p.Parent == Description + " - " + Distance + " " + UnitDistance)
                            || Distance < 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent senza l'inserimento del valore di distanza
                        {
                            Graph graph = new Graph();
                            if (Distance >= 0)
                            {
                                graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                            }
                            else
                            {
                                graph.Parent = Description;
                            }
                            graph.GraphType = "Radianza";
                            graph.IsMain = true;
                            GraphsList.Add(graph);
                        }
                    }
                    
                }

                //Se non ci sono grafici di Spettro pesato, con il nome del Punto presente nel Parent, allora viene aggiunto un grafico di tipo
                //Spettro pesato con il valore di Distanza
                if (measure.LawLimit == LawLimitEnum.a)
                {
                    if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Sλ" && p.Parent == Description)
                        || Distance >= 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent con l'inserimento del valore di distanza presente
                    {
                        if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Sλ" && p.Parent == Description + " - " + Distance + " " + UnitDistance)
                            || Distance < 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent senza l'inserimento del valore di distanza
                        {
                            Graph graph = new Graph();
                            if (Distance >= 0)
                            {
                                graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                            }
                            else
                            {
                                graph.Parent = Description;
                            }
                            graph.GraphType = "Spettro Pesato - Sλ";
                            graph.IsMain = false;
                            GraphsList.Add(graph);
                            // This skips the rest of the loop body for this measure, but only when
                            // a graph was just added. Any check placed below would then be
                            // bypassed for that measure.
                            continue;
                        }
                    }
                }
                if (measure.LawLimit == LawLimitEnum.c || measure.LawLimit == LawLimitEnum.d)
                {
                    if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Bλ" && p.Parent == Description)
                        || Distance >= 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent con l'inserimento del valore di distanza presente
                    {
                        if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Bλ" && p.Parent == Description + " - " + Distance + " " + UnitDistance)
                            || Distance < 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent senza l'inserimento del valore di distanza
                        {
                            Graph graph = new Graph();
                            if (Distance >= 0)
                            {
                                graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                            }
                            else
                            {
                                graph.Parent = Description;
                            }
                            graph.GraphType = "Spettro Pesato - Bλ";
                            graph.IsMain = false;
                            GraphsList.Add(graph);
                            continue;
                        }
                    }
                }
                if (measure.LawLimit == LawLimitEnum.g)
                {
                    if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Rλ 'g'" && p.Parent == Description)
                        || Distance >= 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent con l'inserimento del valore di distanza presente
                    {
                        if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Rλ 'g'" && p.Parent == Description + " - " + Distance + " " + UnitDistance)
                            || Distance < 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent senza l'inserimento del valore di distanza
                        {
                            Graph graph = new Graph();
                            if (Distance >= 0)
                            {
                                graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                            }
                            else
                            {
                                graph.Parent = Description;
                            }
                            graph.GraphType = "Spettro Pesato - Rλ 'g'";
                            graph.IsMain = false;
                            GraphsList.Add(graph);
                            continue;
                        }
                    }
                }
                if (measure.LawLimit == LawLimitEnum.j)
                {
                    if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Rλ 'j'" && p.Parent == Description)
                        || Distance >= 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent con l'inserimento del valore di distanza presente
                    {
                        if (!GraphsList.Any(p => p.GraphType == "Spettro Pesato - Rλ 'j'" && p.Parent == Description + " - " + Distance + " " + UnitDistance)
                            || Distance < 0) //L'ultima riga dell'if serve a verificare che il comparatore trovi il parent senza l'inserimento del valore di distanza
                        {
                            Graph graph = new Graph();
                            if (Distance >= 0)
                            {
                                graph.Parent = Description + " - " + Distance + " " + UnitDistance;
                            }
                            else
                            {
                                graph.Parent = Description;
                            }
                            graph.GraphType = "Spettro Pesato - Rλ 'j'";
                            graph.IsMain = false;
                            GraphsList.Add(graph);
                        }
                    }
                }
            }
            //Se la lista di misure contiene almeno una misurazione con valore conteggi non nullo, allora controlla che ci sia il grafico
            //adeguato, altrimenti aggiunge una nuova misurazione ai grafici con valori di default
            if (foundCounts)
            {
                // An existing counts graph under either key counts as present. A new one is always
                // keyed by Description alone, even when a distance is set.
                if (!GraphsList.Where(g => g.GraphType == "Conteggi" && (g.Parent == Description || g.Parent == Description + " - " + Distance + " " + UnitDistance)).Any())
                {
                    GraphsList.Add(new Graph() { GraphType = "Conteggi", Parent = Description, IsMain = false });
                }
            }
        }
        //Il metodo aggiorna la lista di grafici in base alle misurazioni eliminate
        public void UpdateGraphsAfterDeleting()
        {
            // Removals are collected and applied after the loop so the index-based walk over
            // GraphsList is not shifted while it runs.
            List<Graph> graphsToRemove = new List<Graph>();
            for (int i = 0; i < GraphsList.Count(); i++)
            {
                // A graph is matched under either key for this point. Graphs of other points, or
                // graphs keyed by an older Description or distance, are left alone.
                if ((GraphsList[i].GraphType == "Irradianza" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Irradianza" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance)) //Se trova irradianza con questo punto
                {
                    // A graph is removed only when no remaining measure has a limit that requires
                    // its type. The limit groups here must stay in step with those in
                    // UpdateGraphsAfterAdding.
                    if (!List.Any(p => p.LawLimit == LawLimitEnum.a || p.LawLimit == LawLimitEnum.b)) //Se non trova nessuna misurazione con ILBT o ICNIRP, cioè non serve che ci sia il grafico di irradianza, allora viene eliminato
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
                if ((GraphsList[i].GraphType == "Radianza" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Radianza" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance))
                {
                    if (!List.Any(p => p.LawLimit == LawLimitEnum.c || p.LawLimit == LawLimitEnum.d || p.LawLimit == LawLimitEnum.j || p.LawLimit == LawLimitEnum.g))
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
                // The counts graph goes once no remaining measure has CountsValue set.
                if ((GraphsList[i].GraphType == "Conteggi" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Conteggi" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance))
                {
                    if (!List.Any(p => p.CountsValue))
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
                if ((GraphsList[i].GraphType == "Spettro Pesato - Sλ" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Spettro Pesato - Sλ" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance))
                {
                    if (!List.Any(p => p.LawLimit == LawLimitEnum.a))
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
                if ((GraphsList[i].GraphType == "Spettro Pesato - Bλ" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Spettro Pesato - Bλ" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance))
                {
                    if (!List.Any(p => p.LawLimit == LawLimitEnum.c || p.LawLimit == LawLimitEnum.d))
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
                if ((GraphsList[i].GraphType == "Spettro Pesato - Rλ 'g'" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Spettro Pesato - Rλ 'g'" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance))
                {
                    if (!List.Any(p => p.LawLimit == LawLimitEnum.g))
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
                if ((GraphsList[i].GraphType == "Spettro Pesato - Rλ 'j'" && GraphsList[i].Parent == Description)
                    || (GraphsList[i].GraphType == "Spettro Pesato - Rλ 'j'" && GraphsList[i].Parent == Description + " - " + Distance + " " + UnitDistance))
                {
                    if (!List.Any(p => p.LawLimit == LawLimitEnum.j))
                    {
                        graphsToRemove.Add(GraphsList[i]);
                        continue;
                    }
                }
            }
            graphsToRemove.ForEach(x => GraphsList.Remove(x));
        }

        #endregion Metodi Grafici 
        #endregion Metodi
    }
}
