/*
 * Checks one optical radiation Measure against the law limit in its LawLimit and writes the
 * results back into that same Measure. The constructor that takes a Measure does all the work at
 * once. It converts the exposure time to seconds and fills in the wavelength range, final value
 * and limit value for the chosen case. It then rounds the limit, formats the final value and, only
 * when the limit is exceeded, the maximum exposure time. Cases tied to an exposure-time range
 * throw when the time falls outside that range.
 */
using System;

namespace PelnoDor.Models
{
    /*
     * Calcolo dei valori limite di esposizione per le radiazioni ottiche incoerenti (D.Lgs 81/08 All. XXXVII Tab. 1.1)
     */
    public class Calculator
    {
        /// <summary>
        /// Divides the g and j limits: 28000000 / 100 = 280000 and 6000000 / 100 = 60000.
        /// </summary>
        private const double CAlpha = 100; //Cα per α = 100 mrad
        private Measure _measureToBeAnalyzed;

        public Calculator()
        {
        }

        /// <summary>
        /// The Measure is changed in place, and an exception for an out-of-range time propagates
        /// out of this constructor.
        /// </summary>
        public Calculator(Measure m)
        {
            _measureToBeAnalyzed = m;
            SetAndEvaluateLimit();
        }

        public Measure MeasureAnalyzed
        {
            get
            {
                return _measureToBeAnalyzed;
            }
        }

        /// <summary>
        /// Hours and minutes are multiplied, and any other unit is taken as seconds: 2 ore gives
        /// 7200 and 15 min gives 900.
        /// </summary>
        public int TransformTimeToSeconds(UnitTimeEnum unitTime, int time)
        {
            switch (unitTime)
            {
                case UnitTimeEnum.ore:
                    return time * 3600;
                case UnitTimeEnum.min:
                    return time * 60;
                default:
                    return time;
            }
        }

        private void SetAndEvaluateLimit()
        {
            Measure m = _measureToBeAnalyzed;
            double t = TransformTimeToSeconds(m.UnitTime, m.Time);
            double maxTime;
            switch (m.LawLimit)
            {
                // For a and b the value is multiplied by the time and compared with a fixed limit.
                // For example, Value 0.001 over 8 ore (28800 s) gives 28.8, which is within 30.
                case LawLimitEnum.a:
                    m.WaveLenght = "180-400 nm";
                    m.FinalValue = m.Value * t;
                    m.LimitValue = 30;
                    maxTime = 30 / m.Value;
                    break;
                case LawLimitEnum.b:
                    m.WaveLenght = "315-400 nm";
                    m.FinalValue = m.Value * t;
                    m.LimitValue = 10000;
                    maxTime = 10000 / m.Value;
                    break;
                case LawLimitEnum.c:
                    // c and d split at 10000 s: exactly 10000 s belongs to c, and d needs more
                    // than that.
                    if (t > 10000) throw new Exception("Il limite c si applica solo a tempi di esposizione fino a 10000 s!");
                    m.WaveLenght = "300-700 nm";
                    m.FinalValue = m.Value;
                    // The limit shrinks as the time grows: t = 100 s gives 1000000 / 100 = 10000.
                    m.LimitValue = 1000000 / t;
                    maxTime = 1000000 / m.Value;
                    break;
                case LawLimitEnum.d:
                    if (t <= 10000) throw new Exception("Il limite d si applica solo a tempi di esposizione superiori a 10000 s!");
                    m.WaveLenght = "300-700 nm";
                    m.FinalValue = m.Value;
                    m.LimitValue = 100;
                    maxTime = 1000000 / m.Value;
                    break;
                case LawLimitEnum.g:
                // g and j share one formula; only the range text and the numerator of the limit
                // differ.
                case LawLimitEnum.j:
                    m.WaveLenght = m.LawLimit == LawLimitEnum.g ? "380-1400 nm" : "780-1400 nm";
                    m.FinalValue = m.Value;
                    m.LimitValue = (m.LawLimit == LawLimitEnum.g ? 28000000 : 6000000) / CAlpha;
                    maxTime = Math.Min(10, Math.Pow(50000000 / (CAlpha * m.Value), 4));
                    break;
                case LawLimitEnum.m:
                    if (t > 1000) throw new Exception("Il limite m si applica solo a tempi di esposizione fino a 1000 s!");
                    m.WaveLenght = "780-3000 nm";
                    m.FinalValue = m.Value;
                    // For example, t = 16 s gives 18000 × 16^-0.75 = 18000 / 8 = 2250.
                    m.LimitValue = 18000 * Math.Pow(t, -0.75);
                    maxTime = Math.Pow(18000 / m.Value, 4d / 3);
                    break;
                case LawLimitEnum.n:
                    if (t <= 1000) throw new Exception("Il limite n si applica solo a tempi di esposizione superiori a 1000 s!");
                    m.WaveLenght = "780-3000 nm";
                    m.FinalValue = m.Value;
                    m.LimitValue = 100;
                    maxTime = Math.Pow(18000 / m.Value, 4d / 3);
                    break;
                // Handles o and any enum value not listed above, with its own 10 s bound.
                default:
                    if (t > 10) throw new Exception("Il limite o si applica solo a tempi di esposizione fino a 10 s!");
                    m.WaveLenght = "380-3000 nm";
                    m.FinalValue = m.Value * t;
                    // For example, t = 16 s gives a limit of 20000 × 2 = 40000, while the final
                    // value is Value × 16.
                    m.LimitValue = 20000 * Math.Pow(t, 0.25);
                    maxTime = Math.Pow(20000 / m.Value, 4d / 3);
                    break;
            }
            // The comparison below uses this rounded limit, not the raw one.
            m.LimitValue = Math.Round(m.LimitValue, 2);
            // Scientific format with two decimals, for example 28.8 becomes "2.88E+01".
            m.FinalValueString = m.FinalValue.ToString("0.00E+00");
            m.Outcome = m.FinalValue <= m.LimitValue;
            // maxTime is formatted only on failure, so TimeLimit is null for a passing measure.
            // For example, a with Value 0.002 over 28800 s gives 57.6 > 30, then maxTime = 15000
            // s, shown as "4 ore".
            m.TimeLimit = m.Outcome ? null : TimeToString(maxTime);
        }

        //Tempo massimo di esposizione senza DPI, nel formato letto da GetMinValueFromTimeStrings
        private string TimeToString(double seconds)
        {
            // Values are truncated, not rounded: 5400 s gives "1 ore", 90 s gives "1 min", 59.9 s
            // gives "59 s".
            if (seconds >= 3600)
                return Math.Floor(seconds / 3600) + " ore";
            if (seconds >= 60)
                return Math.Floor(seconds / 60) + " min";
            return Math.Floor(seconds) + " s";
        }
    }
}
