/*
 * Checks one electromagnetic-field measurement against limit values and writes the verdict back
 * onto the same MeasureCEM object. The constructor does all the work. It resets the measure's
 * result fields, then fills three parallel lists with one to three limits: a label, a numeric
 * value and a unit. The limits are chosen by measurement method, limit name, field type, unit and
 * frequency. It then records one pass/fail flag per limit it examines and folds those flags into a
 * single OutCome. Frequencies are converted to Hz before any range test, and measured values are
 * converted into each limit's unit before they are compared.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;

namespace PelnoDor.Models
{
    /// <summary>
    /// Has no state beyond the measure it was built with, so every result is read back from that
    /// measure, either directly or through MeasureAnalyzed.
    /// </summary>
    public class CalculatorCEM
    {
        /// <summary>
        /// Every step reads its inputs from this measure and writes its results to it:
        /// ParentMethod, Limit, Type, UnitValue, Hz, UnitFreq, Value, and the limit and outcome
        /// lists.
        /// </summary>
        private MeasureCEM _measureToBeAnalyzed;
        /// <summary>
        /// Runs the whole evaluation in a fixed order: reset, choose limits, compare, summarise.
        /// Any exception from limit selection escapes the constructor. By then the measure has
        /// already been reset, so it is left with OutCome false, an empty OutComes list and
        /// whatever limits were added before the throw (none, since every throw comes before any
        /// Add in its branch).
        /// </summary>
        public CalculatorCEM(MeasureCEM m)
        {
            _measureToBeAnalyzed = m;
            // Starts from a failing verdict, so the measure reads as not compliant until
            // CalculateGlobalOutcome has run to the end.
            _measureToBeAnalyzed.OutCome = false;
            // A fresh list is assigned rather than cleared, so flags from any earlier evaluation
            // of this measure cannot mix with the new ones.
            _measureToBeAnalyzed.OutComes = new List<bool>();
            // The three limit lists are parallel and indexed together; all of them must be
            // emptied, or stale entries would shift the indexes CalculateOutcome pairs up. These
            // lists must already exist, because Clear is called on them directly.
            _measureToBeAnalyzed.LawLimits.Clear();
            _measureToBeAnalyzed.LawLimitsValues.Clear();
            _measureToBeAnalyzed.LawLimitsUM.Clear();
            // Must come first: CalculateOutcome reads LawLimits.Count, LawLimitsUM and
            // LawLimitsValues, which only this call fills.
            SetAndEvaluateLimits();
            // Starts at index 0 because the lists are ordered and the first entry is the one every
            // evaluation path checks first. With empty lists the call returns immediately and adds
            // no flags.
            CalculateOutcome(0);
            // Must come after CalculateOutcome, because it only summarises the flags already in
            // OutComes.
            CalculateGlobalOutcome();
            
        }

        /// <summary>
        /// Exposes the measure so callers can read the limits and outcomes written during
        /// construction.
        /// </summary>
        public MeasureCEM MeasureAnalyzed
        {
            get
            {
                return _measureToBeAnalyzed;
            }
            set
            {
                // Only stores a different reference. Assigning a new measure here does not rerun
                // the evaluation, so its limit and outcome fields stay as they were until a new
                // CalculatorCEM is built for it.
                if(_measureToBeAnalyzed != value)
                {
                    _measureToBeAnalyzed = value;
                }
            }
        }

        /// <summary>
        /// Picks the limits for the measure through nested exact string matches: method first, then
        /// limit name, then field type, then unit, then a frequency range. Each matching case
        /// appends one entry to each of the three parallel lists and usually returns at once.
        /// Unsupported units or out-of-range frequencies throw an Exception whose message says why.
        /// If no method, limit name or type matches, nothing is added and no exception is thrown.
        /// The lists then stay empty, and the measure ends up with no flags and an OutCome of true.
        /// </summary>
        private void SetAndEvaluateLimits()
        {

            // Read once and compared with ==, which is an exact, case-sensitive string comparison,
            // so any difference in spelling, accents or spacing drops through every branch.
            string parentMethod = _measureToBeAnalyzed.ParentMethod;
            // Does not depend on limit name, type or frequency: one 100 limit in Percentage.
            // ConvertUMValue only converts Percentage to Percentage, so any other measured unit
            // yields -1 for the comparison.
            if (parentMethod == "Picco ponderato")
            {
                _measureToBeAnalyzed.LawLimits.Add("Single");
                _measureToBeAnalyzed.LawLimitsValues.Add(100);
                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.Percentage);
                return;
            }
            else if (parentMethod == "Analisi in frequenza o Wideband")
            {

                // Frequency-dependent pair of limits: each range adds "LOW" first and "HIGH"
                // second. CalculateOutcome relies on that order, checking HIGH only when LOW has
                // been exceeded.
                if (_measureToBeAnalyzed.Limit == "Lavoratori 2013/35")
                {
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        // Only magnetic flux density units are accepted for this limit; a reading
                        // in A/m is rejected before any frequency is examined.
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            throw new Exception("Non è previsto un limite di intensità di campo magnetico da questa normativa!");
                        }
                        // Frequency is converted to Hz first, so every range bound below is in Hz
                        // whatever unit the user entered.
                        double frequency = ConvertUMFreq();
                        // Example: at 4 Hz, LOW is 200000/16 = 12500 µT and HIGH is 300000/4 =
                        // 75000 µT. At the 8 Hz boundary, LOW from this formula would be 3125, the
                        // same as the next range's 25000/8.
                        if (frequency >= 1 && frequency < 8)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(200000 / (Math.Pow(frequency, 2)));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(300000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 8 && frequency < 25)
                        {
                            // Example: at 20 Hz, LOW is 25000/20 = 1250 µT and HIGH is 15000 µT.
                            // At 25 Hz, LOW reaches 1000, which the next range keeps constant.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(25000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(300000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 25 && frequency < 300)
                        {
                            // LOW is fixed at 1000 µT here, while HIGH keeps falling. Example: at
                            // 50 Hz, HIGH is 300000/50 = 6000 µT.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(1000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(300000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 300 && frequency < 3000)
                        {
                            // Both entries use the same formula, so LOW equals HIGH. Example: at
                            // 600 Hz both are 500 µT, and a value above LOW also fails HIGH.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(300000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(300000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 3000 && frequency <= 1e7)
                        {
                            // From 3 kHz up to and including 10 MHz, both limits are a constant
                            // 100 µT, which is the value 300000/f reaches at 3000 Hz.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(100);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(100);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            // Reached for frequencies below 1 Hz, including zero and negative
                            // values, and above 10 MHz.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }

                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // Same LOW/HIGH pairing as the magnetic case, with limits in V/m. No unit
                        // check is made here, so the measured unit is only tested later, during
                        // conversion.
                        double frequency = ConvertUMFreq();
                        if (frequency >= 1 && frequency < 25)
                        {
                            // Below 25 Hz the two limits coincide at 20000 V/m.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 25 && frequency < 50)
                        {
                            // Example: at 40 Hz, LOW is 500000/40 = 12500 V/m and HIGH stays at
                            // 20000. At 25 Hz, LOW starts at 20000, matching the range below.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add((500000) / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 50 && frequency < 1640)
                        {
                            // Example: at 100 Hz, LOW is 5000 V/m and HIGH is 1000000/100 = 10000
                            // V/m. At 50 Hz, HIGH equals 20000, continuing the range below.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add((500000) / frequency);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add((1000000) / frequency);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 1640 && frequency < 3000)
                        {
                            // HIGH stops falling and is fixed at 610 V/m; 1000000/1640 is about
                            // 610. Example: at 2000 Hz, LOW is 250 V/m.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add((500000) / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(610);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 3000 && frequency <= 1e7)
                        {
                            // Both limits become constants from 3 kHz up to and including 10 MHz:
                            // LOW 170 V/m and HIGH 610 V/m.
                            _measureToBeAnalyzed.LawLimits.Add("LOW");
                            _measureToBeAnalyzed.LawLimitsValues.Add(170);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            _measureToBeAnalyzed.LawLimits.Add("HIGH");
                            _measureToBeAnalyzed.LawLimitsValues.Add(610);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            // Covers frequencies under 1 Hz and above 10 MHz for the electric
                            // field.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "2013/35 LIMBS")
                {
                    // Gives one "Single" limit per range, and only for magnetic measurements. An
                    // electric measurement under this limit name matches no branch and ends with
                    // empty lists.
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            throw new Exception("Non è previsto un limite di intensità di campo magnetico da questa normativa!");
                        }
                        double frequency = ConvertUMFreq();
                        if (frequency >= 1 && frequency < 8)
                        {
                            // The same 900000/f formula is used from 1 Hz up to 3 kHz, across four
                            // separate ranges. Example: at 50 Hz the limit is 18000 µT, and at 1
                            // Hz it is 900000 µT.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(900000 / frequency);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);                           
                            return;
                        }
                        else if (frequency >= 8 && frequency < 25)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(900000 / frequency);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 25 && frequency < 300)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(900000 / frequency);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 300 && frequency < 3000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(900000 / frequency);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 3000 && frequency <= 1e7)
                        {
                            // Constant 300 µT from 3 kHz to 10 MHz inclusive, the value 900000/f
                            // reaches at 3000 Hz.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(300);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            // Frequencies below 1 Hz or above 10 MHz have no limit under this
                            // name.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }

                }
                else if (_measureToBeAnalyzed.Limit == "Popolazione Racc. '99/519")
                {
                    // Accepts both A/m and flux-density readings. Each has its own table with one
                    // "Single" limit, and the ranges reach up to 300 GHz.
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            // This table is used only for readings in A/m. Every case returns or
                            // throws, so the µT table below is never reached from here.
                            double frequency = ConvertUMFreq();
                            if (frequency > 0 && frequency < 1)
                            {
                                // Frequencies above 0 and below 1 Hz get a fixed 32000 A/m; zero
                                // and negative frequencies fall to the final exception.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(32000);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 1 && frequency < 8)
                            {
                                // Example: at 2 Hz the limit is 32000/4 = 8000 A/m. At 1 Hz it is
                                // 32000, continuing the range below.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(32000 / (Math.Pow(frequency, 2)));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 8 && frequency < 25)
                            {
                                // Example: at 10 Hz the limit is 4000/10 = 400 A/m. At 8 Hz both
                                // this formula and the previous one give 500.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(4000 / (frequency));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 25 && frequency < 800)
                            {
                                // Written as 4 divided by the frequency in kHz, which equals
                                // 4000/f in Hz. Example: at 50 Hz the limit is 4/0.05 = 80 A/m,
                                // and at 800 Hz it is 5.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(4 / ((frequency) / 1000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 800 && frequency < 3000)
                            {
                                // The limit is a constant 5 A/m from 800 Hz to just under 150 kHz,
                                // split across this range and the next.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(5);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 3000 && frequency < 150000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(5);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 150000 && frequency < 1000000)
                            {
                                // Frequency is scaled to MHz before dividing. Example: at 500 kHz
                                // the limit is 0.73/0.5 = 1.46 A/m.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.73 / (frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 1000000 && frequency < 1e7)
                            {
                                // Same formula as the range below. Example: at 2 MHz the limit is
                                // 0.365 A/m, and it reaches 0.073 at 10 MHz.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.73 / (frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 1e7 && frequency < 400000000)
                            {
                                // Constant 0.073 A/m from 10 MHz up to 400 MHz.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.073);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 400000000 && frequency < 2e9)
                            {
                                // Rises with the square root of the frequency in MHz. Example: at
                                // 900 MHz the limit is 0.0037 × 30 = 0.111 A/m.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.0037 * Math.Sqrt(frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 2e9 && frequency <= 3e11)
                            {
                                // Constant 0.16 A/m from 2 GHz up to and including 300 GHz;
                                // anything above that throws.
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.16);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else
                            {
                                throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                            }
                        }

                        // Reached for every magnetic unit other than A/m, including µT, mT and T.
                        // The limits are expressed in µT, and ConvertUMValue rescales the reading
                        // later.
                        double frequencyForMicroTesla = ConvertUMFreq();
                        if (frequencyForMicroTesla > 0 && frequencyForMicroTesla < 1)
                        {
                            // Frequencies above 0 and below 1 Hz get a fixed 40000 µT. Zero or
                            // negative frequencies throw.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(40000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 1 && frequencyForMicroTesla < 8)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 2 Hz the limit is 40000/4 = 10000 µT. The formula
                            // follows the same shape as the A/m table with larger constants.
                            _measureToBeAnalyzed.LawLimitsValues.Add(40000 / (Math.Pow(frequencyForMicroTesla, 2)));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 8 && frequencyForMicroTesla < 25)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 10 Hz the limit is 5000/10 = 500 µT; at 8 Hz it is 625,
                            // which equals 40000/64 from the range below.
                            _measureToBeAnalyzed.LawLimitsValues.Add((5000) / (frequencyForMicroTesla));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 25 && frequencyForMicroTesla < 800)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Written as 5 divided by the frequency in kHz. Example: at 50 Hz the
                            // limit is 5/0.05 = 100 µT, and at 800 Hz it is 6.25.
                            _measureToBeAnalyzed.LawLimitsValues.Add(5 / ((frequencyForMicroTesla) / 1000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 800 && frequencyForMicroTesla < 3000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 6.25 µT from 800 Hz to just under 150 kHz, split over this
                            // range and the next.
                            _measureToBeAnalyzed.LawLimitsValues.Add(6.25);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 3000 && frequencyForMicroTesla < 150000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(6.25);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 150000 && frequencyForMicroTesla < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Frequency in MHz in the denominator. Example: at 500 kHz the limit
                            // is 0.92/0.5 = 1.84 µT.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.92 / ((frequencyForMicroTesla) / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 1000000 && frequencyForMicroTesla < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Same formula carried up to 10 MHz, where it gives 0.092 µT, the
                            // constant used in the next range.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.92 / ((frequencyForMicroTesla) / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 1e7 && frequencyForMicroTesla < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.092);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 400000000 && frequencyForMicroTesla < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 900 MHz the limit is 0.0046 × sqrt(900) = 0.138 µT.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.0046 * Math.Sqrt(frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 2e9 && frequencyForMicroTesla <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 0.2 µT from 2 GHz to 300 GHz inclusive.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            // Frequencies at or below zero, or above 300 GHz, have no flux-density
                            // limit here.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }

                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {

                        // One "Single" limit in V/m per range, up to 300 GHz. As in the other
                        // electric branches, the measured unit is only checked during conversion.
                        double frequency = ConvertUMFreq();
                        if (frequency > 0 && frequency < 1)
                        {
                            // The range above 0 and below 1 Hz is listed only so it can be
                            // rejected; zero and negative frequencies reach the final exception
                            // instead.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                        else if (frequency >= 1 && frequency < 8)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 10000 V/m from 1 Hz to just under 25 Hz, split across two
                            // ranges.
                            _measureToBeAnalyzed.LawLimitsValues.Add(10000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 8 && frequency < 25)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(10000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 25 && frequency < 800)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Written as 250 divided by the frequency in kHz, which equals
                            // 250000/f in Hz. Example: at 50 Hz the limit is 5000 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(250 / ((frequency) / 1000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 800 && frequency < 3000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Same formula as the range below. Example: at 2000 Hz the limit is
                            // 250/2 = 125 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(250 / ((frequency) / 1000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 3000 && frequency < 150000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 87 V/m from 3 kHz to just under 1 MHz, split across this
                            // range and the next.
                            _measureToBeAnalyzed.LawLimitsValues.Add(87);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 150000 && frequency < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(87);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Falls with the square root of the frequency in MHz. Example: at 4
                            // MHz the limit is 87/2 = 43.5 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(87 / Math.Sqrt(frequency / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 28 V/m from 10 MHz to 400 MHz.
                            _measureToBeAnalyzed.LawLimitsValues.Add(28);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 900 MHz the limit is 1.375 × 30 = 41.25 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(1.375 * Math.Sqrt(frequency / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 2e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 61 V/m from 2 GHz to 300 GHz inclusive.
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            // Covers zero, negative and above-300 GHz frequencies for the electric
                            // field.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }

                    }

                }
                else if (_measureToBeAnalyzed.Limit == "DPCM 08/07/03 n. 200")
                {

                    // Defines limits only at exactly 50 Hz: one "Single" value for each field
                    // type.
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        // Flux-density units are required; a reading in A/m is rejected.
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            throw new Exception("Non è previsto un limite di intensità di campo magnetico da questa normativa!");
                        }
                        // An exact double equality after unit conversion, so only an entry that
                        // converts to exactly 50 Hz gets the 100 µT limit. Any other value, even
                        // one near 50, throws.
                        if (ConvertUMFreq() == 50)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(100);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            throw new Exception("Non sono previsti limiti per frequenze diverse da 50 Hz da questa normativa!");
                        }
                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // Electric field at exactly 50 Hz gets 5000 V/m; no unit check is made
                        // before conversion.
                        if (ConvertUMFreq() == 50)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(5000);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Non sono previsti limiti per frequenze diverse da 50 Hz da questa normativa!");
                        }
                    }
                }


            }
            else if (parentMethod == "Campo statico")
            {

                // Static-field limits use no frequency at all. Each limit name maps to one fixed
                // "Single" value, in mT or T, and a measured Type is not consulted.
                if (_measureToBeAnalyzed.Limit == "2013/35 LA DMIA (0.5 mT)")
                {
                    // Example: a reading of 400 µT is converted to 0.4 mT and passes this 0.5 mT
                    // limit.
                    _measureToBeAnalyzed.LawLimits.Add("Single");
                    _measureToBeAnalyzed.LawLimitsValues.Add(0.5);
                    _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MilliTesla);
                    return;
                }
                else if (_measureToBeAnalyzed.Limit == "2013/35 LA AP (3 mT)")
                {
                    _measureToBeAnalyzed.LawLimits.Add("Single");
                    _measureToBeAnalyzed.LawLimitsValues.Add(3);
                    _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MilliTesla);
                    return;
                }
                else if (_measureToBeAnalyzed.Limit == "2013/35 VLE (2 T)")
                {
                    // Example: a reading of 1500 mT is converted to 1.5 T and passes this 2 T
                    // limit.
                    _measureToBeAnalyzed.LawLimits.Add("Single");
                    _measureToBeAnalyzed.LawLimitsValues.Add(2);
                    _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.Tesla);
                    return;
                }
                else if (_measureToBeAnalyzed.Limit == "2013/35 VLE (8 T)")
                {
                    _measureToBeAnalyzed.LawLimits.Add("Single");
                    // The same shape as the 2 T case, with 8 T as the threshold.
                    _measureToBeAnalyzed.LawLimitsValues.Add(8);
                    _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.Tesla);
                    return;
                }
                else if (_measureToBeAnalyzed.Limit == "Popolazione Racc. '99/519")
                {
                    // Static-field entry for the population limit name: a fixed 40 mT.
                    _measureToBeAnalyzed.LawLimits.Add("Single");
                    _measureToBeAnalyzed.LawLimitsValues.Add(40);
                    _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MilliTesla);
                    return;
                }


            }
            else if (parentMethod == "Alta frequenza")
            {

                // High-frequency worker limits use one "Single" entry per range. A frequency of
                // exactly 0 gets its own fixed value. Anything between 0 and 100 kHz matches no
                // range and throws.
                if (_measureToBeAnalyzed.Limit == "Lavoratori 2013/35")
                {
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            // The magnetic field must be given as flux density; A/m is rejected.
                            throw new Exception("Non è previsto un limite di intensità di campo magnetico da questa normativa!");
                        }
                        double frequency = ConvertUMFreq();
                        // Exact zero is treated as its own case and gets 0.2 µT, the same value as
                        // the 10–400 MHz range.
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 100000 && frequency < 1000000)
                        {
                            // Example: at 500 kHz the limit is 2000000/500000 = 4 µT.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(2000000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            // Same formula as the range below. Example: at 2 MHz the limit is 1
                            // µT, and it falls to 0.2 at 10 MHz.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(2000000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            // Constant 0.2 µT from 10 MHz to 400 MHz.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            // Takes the square root of the frequency in Hz, not MHz. Example: at
                            // 900 MHz, sqrt(9e8) = 30000, so the limit is 0.3 µT; at 400 MHz it is
                            // 0.2.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.00001 * Math.Sqrt(frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 2e9 && frequency <= 6e9)
                        {
                            // Both this range and the next include 6 GHz and give 0.45 µT. The
                            // earlier test matches first, which has no effect on the value.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.45);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 6e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.45);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            // Covers negative frequencies, any frequency above 0 but below 100
                            // kHz, and anything above 300 GHz.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // Electric counterpart of the table above, in V/m, with the same zero case
                        // and the same ranges.
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Exact zero gets 61 V/m, the same constant as the 10–400 MHz range.
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 100000 && frequency < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 610 V/m from 100 kHz to just under 1 MHz.
                            _measureToBeAnalyzed.LawLimitsValues.Add(610);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 5 MHz the limit is 610000000/5000000 = 122 V/m. The
                            // formula gives 610 at 1 MHz and 61 at 10 MHz, so it joins the ranges
                            // on either side.
                            _measureToBeAnalyzed.LawLimitsValues.Add(610000000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 61 V/m from 10 MHz to 400 MHz.
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Square root of the frequency in Hz. Example: at 900 MHz the limit is
                            // 0.003 × 30000 = 90 V/m; at 400 MHz it is 60.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.003 * Math.Sqrt(frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 2e9 && frequency <= 6e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 140 V/m from 2 GHz to 6 GHz; 6 GHz itself is caught here
                            // and not in the next range.
                            _measureToBeAnalyzed.LawLimitsValues.Add(140);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 6e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(140);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            // Frequencies between 0 and 100 kHz, negative ones and those above 300
                            // GHz throw.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "Popolazione Racc. '99/519")
                {
                    // High-frequency population limits accept A/m or flux density for magnetic
                    // readings. Exact zero has a fixed value, and the other ranges start at 100
                    // kHz.
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            // Used only for A/m readings; every case returns or throws, so the µT
                            // table is not reached from here.
                            double frequency = ConvertUMFreq();
                            if (frequency == 0)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                // Exact zero gets 0.073 A/m, the same value as the 10–400 MHz
                                // range.
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.073);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 100000 && frequency < 150000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                // From 100 kHz to just under 150 kHz the limit is a constant 5
                                // A/m.
                                _measureToBeAnalyzed.LawLimitsValues.Add(5);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 150000 && frequency < 1000000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                // Frequency in MHz in the denominator. Example: at 200 kHz the
                                // limit is 0.73/0.2 = 3.65 A/m.
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.73 / (frequency/1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 1000000 && frequency < 1e7)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.73 / (frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 1e7 && frequency < 400000000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.073);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 400000000 && frequency < 2e9)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                // Example: at 1.6 GHz the limit is 0.0037 × sqrt(1600) = 0.148
                                // A/m.
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.0037 * Math.Sqrt(frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 2e9 && frequency <= 3e11)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.16);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else
                            {
                                throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                            }
                        }

                        // Reached for every magnetic unit other than A/m; the limits are given in
                        // µT.
                        double frequencyForMicroTesla = ConvertUMFreq();
                        if (frequencyForMicroTesla == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Exact zero gets 0.092 µT, the same as the 10–400 MHz range.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.092);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 100000 && frequencyForMicroTesla < 150000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(6.25);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 150000 && frequencyForMicroTesla < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 200 kHz the limit is 0.92/0.2 = 4.6 µT.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.92 / (frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 1000000 && frequencyForMicroTesla < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.92 / (frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 1e7 && frequencyForMicroTesla < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.092);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 400000000 && frequencyForMicroTesla < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 1.6 GHz the limit is 0.0046 × 40 = 0.184 µT.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.0046 * Math.Sqrt(frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 2e9 && frequencyForMicroTesla <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            // Frequencies between 0 and 100 kHz, negative ones and those above 300
                            // GHz throw.
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }

                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // Electric population limits for high frequency, in V/m, with a fixed
                        // value at exact zero.
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Exact zero gets 28 V/m, the same as the 10–400 MHz range.
                            _measureToBeAnalyzed.LawLimitsValues.Add(28);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 100000 && frequency < 150000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Constant 87 V/m from 100 kHz to just under 1 MHz, split across this
                            // range and the next.
                            _measureToBeAnalyzed.LawLimitsValues.Add(87);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 150000 && frequency < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(87);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 9 MHz the limit is 87/3 = 29 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(87 / Math.Sqrt(frequency / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(28);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 1.6 GHz the limit is 1.375 × 40 = 55 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(1.375 * Math.Sqrt(frequency / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 2e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "DPCM 08/07/03 n. 199")
                {
                    // Only electric readings are handled under this limit name; a magnetic reading
                    // matches nothing and leaves the lists empty. The lower bounds here are
                    // exclusive.
                    if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            // Exact zero gets 6 V/m.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(6);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 100000 && frequency <= 3000000)
                        {
                            // The lower bound is strict, so exactly 100 kHz matches no case and
                            // throws, while exactly 3 MHz still gets 60 V/m.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(60);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3000000 && frequency <= 3e9)
                        {
                            // From just above 3 MHz up to and including 3 GHz, the limit is 20
                            // V/m.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3e9 && frequency <= 3e11)
                        {
                            // From just above 3 GHz up to and including 300 GHz, the limit is 40
                            // V/m.
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(40);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "Legge 30 Dicembre 2023 n. 214")
                {
                    // Uses the same ranges and values as the "DPCM 08/07/03 n. 199" branch, except
                    // at exact zero, and likewise handles electric readings only.
                    if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Exact zero gets 15 V/m here, against 6 V/m in the "DPCM 08/07/03 n.
                            // 199" branch.
                            _measureToBeAnalyzed.LawLimitsValues.Add(15);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 100000 && frequency <= 3000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Same strict lower bound: exactly 100 kHz throws, and up to 3 MHz
                            // inclusive gives 60 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(60);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3000000 && frequency <= 3e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(40);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }


            }
            else if (parentMethod == "24 ore")
            {

                // The 24-hour method repeats the high-frequency worker tables value for value,
                // including the exact-zero case and the 0–100 kHz gap.
                if (_measureToBeAnalyzed.Limit == "Lavoratori 2013/35")
                {
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            throw new Exception("Non è previsto un limite di intensità di campo magnetico da questa normativa!");
                        }
                        // Converted to Hz before the range tests. Example: 500 kHz becomes 500000
                        // and gives 2000000/500000 = 4 µT.
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 100000 && frequency < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(2000000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(2000000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Square root of the frequency in Hz, as in the high-frequency branch.
                            // Example: at 1.6 GHz, sqrt(1.6e9) = 40000, giving 0.4 µT.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.00001 * Math.Sqrt(frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequency >= 2e9 && frequency <= 6e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.45);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequency >= 6e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.45);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // Electric table for the 24-hour method, identical to the high-frequency
                        // worker electric table.
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 100000 && frequency < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(610);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 2 MHz the limit is 610000000/2000000 = 305 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(610000000 / (frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 1.6 GHz the limit is 0.003 × 40000 = 120 V/m.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.003 * Math.Sqrt(frequency));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 2e9 && frequency <= 6e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(140);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 6e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(140);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "Popolazione Racc. '99/519")
                {
                    // Population limits for the 24-hour method, identical to the high-frequency
                    // population tables for both A/m and flux density.
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            // For A/m readings only; this table returns or throws in every case.
                            double frequency = ConvertUMFreq();
                            if (frequency == 0)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.073);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else if (frequency >= 100000 && frequency < 150000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(5);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 150000 && frequency < 1000000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                // Example: at 250 kHz the limit is 0.73/0.25 = 2.92 A/m.
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.73 / (frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 1000000 && frequency < 1e7)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.73 / (frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 1e7 && frequency < 400000000)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.073);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 400000000 && frequency < 2e9)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.0037 * Math.Sqrt(frequency / 1000000));
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;

                            }
                            else if (frequency >= 2e9 && frequency <= 3e11)
                            {
                                _measureToBeAnalyzed.LawLimits.Add("Single");
                                _measureToBeAnalyzed.LawLimitsValues.Add(0.16);
                                _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.AmperePerMeter);
                                return;
                            }
                            else
                            {
                                throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                            }
                        }

                        // For every magnetic unit other than A/m; the limits are in µT.
                        double frequencyForMicroTesla = ConvertUMFreq();
                        if (frequencyForMicroTesla == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.092);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else if (frequencyForMicroTesla >= 100000 && frequencyForMicroTesla < 150000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(6.25);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 150000 && frequencyForMicroTesla < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 250 kHz the limit is 0.92/0.25 = 3.68 µT.
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.92 / (frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 1000000 && frequencyForMicroTesla < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.92 / (frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 1e7 && frequencyForMicroTesla < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.092);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 400000000 && frequencyForMicroTesla < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.0046 * Math.Sqrt(frequencyForMicroTesla / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;

                        }
                        else if (frequencyForMicroTesla >= 2e9 && frequencyForMicroTesla <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(0.2);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }

                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // Electric population table for the 24-hour method, in V/m.
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(28);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 100000 && frequency < 150000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(87);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 150000 && frequency < 1000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(87);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1000000 && frequency < 1e7)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            // Example: at 1 MHz, sqrt(1) = 1, so the limit is 87 V/m, matching the
                            // constant used just below 1 MHz.
                            _measureToBeAnalyzed.LawLimitsValues.Add(87 / Math.Sqrt(frequency / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;

                        }
                        else if (frequency >= 1e7 && frequency < 400000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(28);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 400000000 && frequency < 2e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(1.375 * Math.Sqrt(frequency / 1000000));
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency >= 2e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(61);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "DPCM 08/07/03 n. 199")
                {
                    // Same electric-only table as the high-frequency "DPCM 08/07/03 n. 199"
                    // branch, with exclusive lower bounds and 6 V/m at exact zero.
                    if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(6);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 100000 && frequency <= 3000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(60);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3000000 && frequency <= 3e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(40);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "Legge 30 Dicembre 2023 n. 214")
                {
                    // Same electric-only table as the high-frequency "Legge 30 Dicembre 2023 n.
                    // 214" branch, with 15 V/m at exact zero.
                    if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        double frequency = ConvertUMFreq();
                        if (frequency == 0)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(15);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 100000 && frequency <= 3000000)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(60);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3000000 && frequency <= 3e9)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(20);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else if (frequency > 3e9 && frequency <= 3e11)
                        {
                            _measureToBeAnalyzed.LawLimits.Add("Single");
                            _measureToBeAnalyzed.LawLimitsValues.Add(40);
                            _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                            return;
                        }
                        else
                        {
                            throw new Exception("Frequenza inserita non conforme ai limiti previsti dalla normativa!");
                        }
                    }
                }
                else if (_measureToBeAnalyzed.Limit == "DPCM 08/07/03 n. 200")
                {

                    // Unlike the other branches, no frequency is read here. Magnetic readings get
                    // three limits, and CalculateOutcome evaluates all of them for this method,
                    // limit name and type.
                    if (_measureToBeAnalyzed.Type == "Magnetico")
                    {
                        // Flux density is required; A/m is rejected before any limit is added.
                        if (_measureToBeAnalyzed.UnitValue == UnitValueEnumCEM.AmperePerMeter)
                        {
                            throw new Exception("Non è previsto un limite di intensità di campo magnetico da questa normativa!");
                        }
                        // Order matters: the limits are added from the highest value to the lowest
                        // (100, 10, 3 µT). Each OutComes flag lines up with the label at the same
                        // index.
                        _measureToBeAnalyzed.LawLimits.Add("Limite Normativo");
                        _measureToBeAnalyzed.LawLimitsValues.Add(100);
                        _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);

                        _measureToBeAnalyzed.LawLimits.Add("Valore di attenzione");
                        _measureToBeAnalyzed.LawLimitsValues.Add(10);
                        _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);

                        _measureToBeAnalyzed.LawLimits.Add("Obiettivo di qualità");
                        _measureToBeAnalyzed.LawLimitsValues.Add(3); //Valore di 3uT in corrispondenza degli obiettivi di qualità
                        _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.MicroTesla);


                    }
                    else if (_measureToBeAnalyzed.Type == "Elettrico")
                    {
                        // The electric field gets a single 5000 V/m limit without any frequency
                        // check. The method then ends by reaching its closing brace instead of
                        // returning early.
                        _measureToBeAnalyzed.LawLimits.Add("Single");
                        _measureToBeAnalyzed.LawLimitsValues.Add(5000);
                        _measureToBeAnalyzed.LawLimitsUM.Add(UnitValueEnumCEM.VoltPerMeter);
                    }
                }


            }

        }

        /// <summary>
        /// Compares the measured value with the limit at limitIndex and appends one flag to
        /// OutComes (true when the converted value is not above the limit), then may recurse to the
        /// next index. Recursion stops once the index passes the end of the lists, so depth is at
        /// most the number of limits, here no more than three.
        /// </summary>
        private void CalculateOutcome(int limitIndex)
        {

            // Evaluates every limit, whatever the earlier flags were, only for this exact
            // combination of method, limit name and type. Example: 5 µT against 100, 10 and 3
            // gives [true, true, false], and the overall outcome is false.
            if (_measureToBeAnalyzed.ParentMethod == "24 ore" &&
                _measureToBeAnalyzed.Limit == "DPCM 08/07/03 n. 200" &&
                _measureToBeAnalyzed.Type == "Magnetico"
                )
            {
                
                // Ends recursion when limitIndex is past the last entry. It also covers empty
                // lists at index 0, which leave OutComes empty.
                if (_measureToBeAnalyzed.LawLimits.Count - 1 < limitIndex)
                {
                    return;
                }
                // The reading is converted into the unit stored for this limit before comparison.
                // A value exactly equal to the limit counts as a pass, since only a strictly
                // greater value fails.
                if (ConvertUMValue(_measureToBeAnalyzed.Value, _measureToBeAnalyzed.UnitValue, _measureToBeAnalyzed.LawLimitsUM[limitIndex])
                    > _measureToBeAnalyzed.LawLimitsValues[limitIndex])
                {
                    _measureToBeAnalyzed.OutComes.Add(false);
                }
                else
                {
                    _measureToBeAnalyzed.OutComes.Add(true);
                }
                // Continues to the next limit after either outcome, so OutComes ends with exactly
                // one flag per limit.
                CalculateOutcome(limitIndex + 1);
                return;
            }
            else
            {
                // Same bound check for every other combination, so an empty limit list produces no
                // flags.
                if (_measureToBeAnalyzed.LawLimits.Count - 1 < limitIndex)
                {
                    return;
                }
                // Uses the same conversion and strict greater-than comparison as the branch above.
                if (ConvertUMValue(_measureToBeAnalyzed.Value, _measureToBeAnalyzed.UnitValue, _measureToBeAnalyzed.LawLimitsUM[limitIndex])
                    > _measureToBeAnalyzed.LawLimitsValues[limitIndex])
                {
                    _measureToBeAnalyzed.OutComes.Add(false);
                    // Moves on only after a failure. A failed LOW leads to checking HIGH, so
                    // OutComes becomes a run of false flags, ending with one true if any later
                    // limit passes. Example at 50 Hz: 3000 µT against LOW 1000 and HIGH 6000 gives
                    // [false, true].
                    CalculateOutcome(limitIndex + 1);
                }
                else
                {
                    // A pass stops the evaluation. A value below LOW records only [true], and HIGH
                    // is never compared.
                    _measureToBeAnalyzed.OutComes.Add(true);
                }


            }



        }

        /// <summary>
        /// Returns the measure's frequency in Hz by scaling the entered number by its unit. Every
        /// range test in SetAndEvaluateLimits reads this value.
        /// </summary>
        private double ConvertUMFreq()
        {
            // Starts from the number as entered. When the unit is none of kHz, MHz or GHz, it is
            // returned unchanged and treated as Hz.
            double val = _measureToBeAnalyzed.Hz;
            // At most one of these three tests can match, since UnitFreq holds a single value.
            // Example: 2.4 with GHz becomes 2.4e9 Hz, and 150 with kHz becomes 150000 Hz.
            if (_measureToBeAnalyzed.UnitFreq == UnitFreqEnumCEM.kHz)
            {
                val *= 1000;
            }
            if (_measureToBeAnalyzed.UnitFreq == UnitFreqEnumCEM.MHz)
            {
                val *= 1000000;
            }
            if (_measureToBeAnalyzed.UnitFreq == UnitFreqEnumCEM.GHz)
            {
                val *= 1000000000;
            }
            return val;

        }

        /// <summary>
        /// Rescales a value from the input unit to the output unit, within the tesla family (µT,
        /// mT, T), the electric-field family (V/m, kV/m), or the identity cases for Percentage and
        /// A/m. It reads no instance state. Any pair not listed, including pairs across families,
        /// returns -1.
        /// </summary>
        internal static double ConvertUMValue(double value, UnitValueEnumCEM input, UnitValueEnumCEM output)
        {
            double val = value;
            // Percentage converts only to itself; any other input unit falls through to the -1
            // result.
            if (output == UnitValueEnumCEM.Percentage)
            {
                if (input == UnitValueEnumCEM.Percentage)
                {
                    return val;
                }
            }
            else if (output == UnitValueEnumCEM.MicroTesla)
            {
                // Converting to µT multiplies: 0.5 mT becomes 500 µT, and 2 T becomes 2000000 µT.
                if (input == UnitValueEnumCEM.MicroTesla)
                {
                    return val;
                }
                else if (input == UnitValueEnumCEM.MilliTesla)
                {
                    return val * 1000;
                }
                else if (input == UnitValueEnumCEM.Tesla)
                {
                    return val * 1000000;
                }
            }
            else if (output == UnitValueEnumCEM.MilliTesla)
            {
                // Converting to mT: 250 µT becomes 0.25 mT, and 1.2 T becomes 1200 mT.
                if (input == UnitValueEnumCEM.MicroTesla)
                {
                    return val / 1000;
                }
                else if (input == UnitValueEnumCEM.MilliTesla)
                {
                    return val;
                }
                else if (input == UnitValueEnumCEM.Tesla)
                {
                    return val * 1000;
                }
            }
            else if (output == UnitValueEnumCEM.Tesla)
            {
                // Converting to T divides: 1500 mT becomes 1.5 T, and 300000 µT becomes 0.3 T.
                if (input == UnitValueEnumCEM.MicroTesla)
                {
                    return val / 1000000;
                }
                else if (input == UnitValueEnumCEM.MilliTesla)
                {
                    return val / 1000;
                }
                else if (input == UnitValueEnumCEM.Tesla)
                {
                    return val;
                }
            }
            else if (output == UnitValueEnumCEM.VoltPerMeter)
            {
                // Converting to V/m: 2 kV/m becomes 2000 V/m. A tesla or A/m input is not handled
                // and falls through to -1.
                if (input == UnitValueEnumCEM.VoltPerMeter)
                {
                    return val;
                }
                else if (input == UnitValueEnumCEM.KiloVoltPerMeter)
                {
                    return val *1000;
                }
            }
            else if (output == UnitValueEnumCEM.KiloVoltPerMeter)
            {
                // Converting to kV/m: 5000 V/m becomes 5 kV/m.
                if (input == UnitValueEnumCEM.VoltPerMeter)
                {
                    return val / 1000;
                }
                else if (input == UnitValueEnumCEM.KiloVoltPerMeter)
                {
                    return val;
                }
            }
            else if (output == UnitValueEnumCEM.AmperePerMeter)
            {
                // A/m converts only from A/m; flux-density units are not turned into A/m here.
                if (input == UnitValueEnumCEM.AmperePerMeter)
                {
                    return val;
                }
            }
            // Shared result for every unsupported input/output pair. CalculateOutcome compares it
            // with the limit like any other number.
            val = -1;
            return val;
        }

        /// <summary>
        /// Folds the per-limit flags into OutCome: false if any flag is false, otherwise true. An
        /// empty OutComes list gives true.
        /// </summary>
        private void CalculateGlobalOutcome()
        {
            
            // Scans in insertion order and stops at the first failing flag. Example: [false, true]
            // sets OutCome to false as soon as the first element is read.
            foreach (bool outcome in _measureToBeAnalyzed.OutComes)
            {
                if(!outcome)
                {
                    _measureToBeAnalyzed.OutCome = false;
                    return;
                }
            }
            // Reached only when no flag was false, which includes the case where no limit was
            // added at all.
            _measureToBeAnalyzed.OutCome = true;
            return;
           
        }
    }
}
