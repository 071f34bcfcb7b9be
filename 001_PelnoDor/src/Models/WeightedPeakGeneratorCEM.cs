using System;

namespace PelnoDor.Models
{
    /*
     * Calcola l'indice di picco ponderato (%) dallo spettro in frequenza della misura: somma dei rapporti tra l'ampiezza di ogni riga
     * e il limite alla sua frequenza (valori di azione 2013/35 inferiori o superiori, livelli di riferimento per la popolazione '99/519)
     */
    public class WeightedPeakGeneratorCEM
    {
        /// <summary>
        /// Changes m in place: Value becomes the weighted index in percent and UnitValue becomes
        /// Percentage. Lines with Hz &lt;= 0 are skipped. Example: two lines at 0.5 and 0.3 of
        /// their limits give Value 80.
        /// </summary>
        public WeightedPeakGeneratorCEM(MeasureCEM m)
        {
            double index = 0;
            for (int i = 0; i < m.XsForGraph.Count; i++)
            {
                if (m.XsForGraph[i] <= 0)
                    continue;
                MeasureCEM line = new MeasureCEM
                {
                    ParentMethod = "Analisi in frequenza o Wideband",
                    Limit = m.Limit == "GENERAL PUBLIC '98" ? "Popolazione Racc. '99/519" : "Lavoratori 2013/35",
                    Type = m.Type,
                    UnitFreq = m.UnitFreq,
                    UnitValue = m.UnitValue,
                    Hz = m.XsForGraph[i]
                };
                // Only the effect on line matters; its LawLimitsUM and LawLimitsValues are read
                // just below.
                new CalculatorCEM(line);
                // "2013/35 HIGH" selects the second limit slot; every other Limit uses the first.
                int limitIndex = m.Limit == "2013/35 HIGH" ? 1 : 0;
                // The amplitude is converted into the limit's unit before dividing, so each ratio
                // has no unit.
                index += CalculatorCEM.ConvertUMValue(m.YsForGraph[i], m.UnitValue, line.LawLimitsUM[limitIndex]) / line.LawLimitsValues[limitIndex];
            }
            m.UnitValue = UnitValueEnumCEM.Percentage;
            m.Value = Math.Round(index * 100, 2);
            MeasureAnalyzed = m;
        }

        public MeasureCEM MeasureAnalyzed { get; private set; }
    }
}
