/*
 * Builds one CEM measurement method from a fixed table of law limits per method name, with a
 * magnetic and an electric MeasureCEM for each limit. It then places the point in a zone using
 * those measures. The zone step reads each measure's parallel lists of sub-limits, values and
 * units, converts the measured value to each sub-limit's unit, and tracks for the population,
 * lower and upper action values whether any was exceeded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static PelnoDor.Shared.Enums;

namespace PelnoDor.Models
{
    /*
     * Classe inerente ad un metodo di misura, con una misura per ogni limite di legge e tipo di campo
     */
    public class MethodCEM
    {
        private static readonly Dictionary<string, string[]> _limits = new Dictionary<string, string[]>
        {
            { "Picco ponderato", new[] { "2013/35 LOW", "2013/35 HIGH", "2013/35 LIMBS", "GENERAL PUBLIC '98" } },
            { "Analisi in frequenza o Wideband", new[] { "Lavoratori 2013/35", "2013/35 LIMBS", "Popolazione Racc. '99/519", "DPCM 08/07/03 n. 200" } },
            { "Campo statico", new[] { "2013/35 LA DMIA (0.5 mT)", "2013/35 LA AP (3 mT)", "2013/35 VLE (2 T)", "2013/35 VLE (8 T)", "Popolazione Racc. '99/519" } },
            { "Alta frequenza", new[] { "Lavoratori 2013/35", "Popolazione Racc. '99/519", "DPCM 08/07/03 n. 199", "Legge 30 Dicembre 2023 n. 214" } },
            { "24 ore", new[] { "Lavoratori 2013/35", "Popolazione Racc. '99/519", "DPCM 08/07/03 n. 199", "Legge 30 Dicembre 2023 n. 214", "DPCM 08/07/03 n. 200" } }
        };

        public MethodCEM()
        {
            MeasuresList = new ObservableCollection<MeasureCEM>();
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException from the dictionary. "Campo statico" has 5
        /// limits and so builds 10 measures, magnetic before electric for each limit.
        /// </summary>
        public MethodCEM(string name) : this()
        {
            Name = name;
            foreach (string limit in _limits[name])
            {
                // Magnetic measures are not counted for the DPCM n. 199 and the Law n. 214 limits;
                // electric measures are not counted for LIMBS or for any static field limit.
                MeasuresList.Add(new MeasureCEM { ParentMethod = name, Limit = limit, Type = "Magnetico", IsUsefull = limit != "DPCM 08/07/03 n. 199" && limit != "Legge 30 Dicembre 2023 n. 214" });
                MeasuresList.Add(new MeasureCEM { ParentMethod = name, Limit = limit, Type = "Elettrico", IsUsefull = limit != "2013/35 LIMBS" && name != "Campo statico" });
            }
        }

        public string Name { get; set; }
        public ObservableCollection<MeasureCEM> MeasuresList { get; set; }

        //Zona del punto: 0 se rispettati i limiti per la popolazione, 1a se rispettati i valori di azione inferiori, 1b se rispettati quelli superiori, 2 altrimenti.
        //Un limite è considerato superato quando la misura supera la percentuale di confidenza del suo valore.
        public Zones CalculateZonization(int confidenceLevel)
        {
            // null means no limit of that group was evaluated, false means all were met, true
            // means at least one was exceeded.
            bool? population = null, low = null, high = null;
            foreach (MeasureCEM m in MeasuresList.Where(m => m.IsUsed && m.IsUsefull && m.Limit != "2013/35 LIMBS"))
            {
                for (int i = 0; i < m.LawLimits.Count; i++)
                {
                    // For example, with confidence 80 and a limit of 100, a value of 85 gives 8500
                    // > 8000, so it counts as exceeded.
                    bool exceeded = CalculatorCEM.ConvertUMValue(m.Value, m.UnitValue, m.LawLimitsUM[i]) * 100 > m.LawLimitsValues[i] * confidenceLevel;
                    if (m.Limit == "2013/35 LOW" || m.LawLimits[i] == "LOW")
                        low = (low ?? false) || exceeded;
                    else if (m.Limit == "2013/35 HIGH" || m.LawLimits[i] == "HIGH")
                        high = (high ?? false) || exceeded;
                    else if (m.Limit == "Lavoratori 2013/35")
                    {
                        low = (low ?? false) || exceeded;
                        high = (high ?? false) || exceeded;
                    }
                    else if (i == 0)
                        population = (population ?? false) || exceeded;
                }
            }
            // Zone order below: no data, then inconsistent results, then the highest group
            // exceeded.
            if (population == null && low == null && high == null)
                return Zones.NoZone;
            if ((high == true && low == false) || (low == true && population == false))
                return Zones.Conflicted;
            if (high == true)
                return Zones.Zone2;
            if (low == true)
                return Zones.Zone1b;
            // Zone1a is also returned when population was never evaluated but low and high were
            // met, for example population null with low and high false.
            if (population != false)
                return Zones.Zone1a;
            return Zones.Zone0;
        }
    }
}
