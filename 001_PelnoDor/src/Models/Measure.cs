using System;

namespace PelnoDor.Models
{
    /*
     * Classe inerente alla singola misura eseguita rispetto ad un limite di legge (D.Lgs 81/08 All. XXXVII Tab. 1.1)
     */
    public class Measure : ModelBase, IComparable<Measure>
    {
        public LawLimitEnum LawLimit { get; set; }
        public UnitTimeEnum UnitTime { get; set; }
        public int Time { get; set; }
        public double Value { get; set; }
        public bool CountsValue { get; set; }
        public double FinalValue { get; set; }
        public string FinalValueString { get; set; }
        public double LimitValue { get; set; }
        public bool Outcome { get; set; }
        public string TimeLimit { get; set; }
        public string WaveLenght { get; set; }

        //Le misure sono ordinate secondo il limite di legge
        public int CompareTo(Measure other)
        {
            return LawLimit.CompareTo(other.LawLimit);
        }
    }
}
