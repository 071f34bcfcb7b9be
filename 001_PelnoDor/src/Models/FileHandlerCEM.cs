using System;
using System.IO;

namespace PelnoDor.Models
{
    /// <summary>
    /// Matches a parsed measurement file to the MeasureCEM it was built with, copies the parsed
    /// values onto that measure and passes it on to CalculatorCEM.
    /// </summary>
    public class FileHandlerCEM
    {
        /// <summary>
        /// The measure being filled in. It is set only by the one-argument constructor. Calculate
        /// reads and writes it throughout, and may replace it in the weighted-peak-from-spectrum
        /// case.
        /// </summary>
        private MeasureCEM _measure;
        /// <summary>
        /// Starts as an empty string and changes only when a parser reports a non-empty
        /// OutputMessage, so callers can test it against "".
        /// </summary>
        private string _outputMessageFromParser = "";

        /// <summary>
        /// Leaves _measure unset and runs no parsing.
        /// </summary>
        public FileHandlerCEM()
        { }

        /// <summary>
        /// All the work happens during construction. When this returns, the measure has been
        /// populated and passed to CalculatorCEM, or an exception has propagated to the caller.
        /// </summary>
        public FileHandlerCEM(MeasureCEM measure)
        {
            _measure = measure;

            // Must run after _measure is assigned, because every branch reads _measure.FileLoc,
            // ParentMethod and Type.
            Calculate();
        }

        public string OutputMessageFromParser
        {
            get
            {
                return _outputMessageFromParser;
            }
            set
            {
                _outputMessageFromParser = value;
            }
        }

        /// <summary>
        /// The file extension picks the parser. Each branch then tries its checks in order and
        /// stops at the first that matches. Every check needs the parser's flag for that kind of
        /// measurement, an exact match between ParentMethod and a fixed label, and results.Type
        /// equal to _measure.Type. If no check matches, an exception is thrown.
        /// </summary>
        private void Calculate()
        {
            // The extension is upper-cased before the comparison, so "data.xlsx" and "DATA.XLSX"
            // both take this branch and every other extension goes to FileParserCEM.
            if (Path.GetExtension(_measure.FileLoc).ToUpper() == ".XLSX")
            {
                // The spreadsheet parser supports only weighted peak, frequency analysis and high
                // frequency. The 24-hour and static-field checks exist only in the other branch.
                var results = new FileParserCEMWC(_measure);

                // A parser message is kept even if a later check fails and the method throws.
                if (results.OutputMessage != "")
                {
                    OutputMessageFromParser = results.OutputMessage;
                }

                if (results.IsWeightedPeak && _measure.ParentMethod == "Picco ponderato" && results.Type == _measure.Type)
                {
                    // An empty parsed limit counts as a match for any configured limit. If neither
                    // condition holds, control falls through to the later checks instead of
                    // returning.
                    if (results.Limit == "" || results.Limit == _measure.Limit)
                    {
                        _measure.IsMeasureFound = true;
                        _measure.IsUsed = true;
                        _measure.UnitValue = results.UnitValue;
                        _measure.Value = results.Value;
                        // The X and Y series are copied only when the parser reports that a graph
                        // is possible. Otherwise the measure keeps whatever series it already had.
                        _measure.IsPossibleGraph = results.IsPossibleGraph;
                        if (_measure.IsPossibleGraph)
                        {
                            _measure.XsForGraph = results.XsForGraph;
                            _measure.YsForGraph = results.YsForGraph;
                        }
                        CalculatorCEM calculator = new CalculatorCEM(_measure);
                        return;
                    }
                }

                // Unlike the weighted-peak path, this path also copies the frequency unit, Hz and
                // TypeValue.
                if (results.IsFreqAnalysis && _measure.ParentMethod == "Analisi in frequenza o Wideband" && results.Type == _measure.Type)
                {
                    _measure.IsMeasureFound = true;
                    _measure.IsUsed = true;
                    _measure.UnitFreq = results.UnitFreq;
                    _measure.Hz = results.Hz;
                    _measure.UnitValue = results.UnitValue;
                    _measure.Value = results.Value;
                    _measure.TypeValue = results.TypeValue;
                    _measure.IsPossibleGraph = results.IsPossibleGraph;
                    if (_measure.IsPossibleGraph)
                    {
                        _measure.XsForGraph = results.XsForGraph;
                        _measure.YsForGraph = results.YsForGraph;
                    }
                    CalculatorCEM calculator = new CalculatorCEM(_measure);
                    return;
                }

                if (results.IsHighFreq && _measure.ParentMethod == "Alta frequenza" && results.Type == _measure.Type)
                {
                    _measure.IsMeasureFound = true;
                    _measure.IsUsed = true;
                    _measure.UnitValue = results.UnitValue;
                    _measure.Value = results.Value;
                    _measure.TypeValue = results.TypeValue;
                    _measure.IsPossibleGraph = results.IsPossibleGraph;
                    if (_measure.IsPossibleGraph)
                    {
                        _measure.XsForGraph = results.XsForGraph;
                        _measure.YsForGraph = results.YsForGraph;
                    }
                    CalculatorCEM calculator = new CalculatorCEM(_measure);
                    return;
                }

                // Reached only when no check above returned, for example when the parser's Type
                // differs from _measure.Type.
                throw new Exception("Il file selezionato non è valido!");

            }
            else
            {
                // Every extension other than .XLSX, including an empty one, is parsed here.
                var results = new FileParserCEM(_measure);


                if (results.OutputMessage != "")
                {
                    OutputMessageFromParser = results.OutputMessage;
                }

                if (results.IsWeightedPeak && _measure.ParentMethod == "Picco ponderato" && results.Type == _measure.Type)
                {
                    if (results.Limit == "" || results.Limit == _measure.Limit)
                    {
                        _measure.IsMeasureFound = true;
                        _measure.IsUsed = true;
                        _measure.UnitValue = results.UnitValue;
                        _measure.Value = results.Value;
                        _measure.IsPossibleGraph = results.IsPossibleGraph;
                        if (_measure.IsPossibleGraph)
                        {
                            _measure.XsForGraph = results.XsForGraph;
                            _measure.YsForGraph = results.YsForGraph;
                        }
                        CalculatorCEM calculator = new CalculatorCEM(_measure);
                        return;
                    }
                }


                // Runs only when the direct weighted-peak check above did not return. A
                // frequency-analysis file is then accepted for a "Picco ponderato" measure only
                // when the limit is one of the three listed strings. Any other limit falls
                // through, and because ParentMethod is not "Analisi in frequenza o Wideband", the
                // next check does not match either.
                if (results.IsFreqAnalysis && _measure.ParentMethod == "Picco ponderato" && results.Type == _measure.Type)
                {
                    if (_measure.Limit == "2013/35 LOW" || _measure.Limit == "2013/35 HIGH" || _measure.Limit == "GENERAL PUBLIC '98")
                    {
                        
                        _measure.IsMeasureFound = true;
                        _measure.IsUsed = true;
                        _measure.UnitFreq = results.UnitFreq;
                        _measure.Hz = results.Hz;
                        _measure.UnitValue = results.UnitValue;
                        _measure.Value = results.Value;

                        // The graph flag is forced to false whatever the parser reported. The
                        // frequency series are still copied unconditionally, so
                        // WeightedPeakGeneratorCEM receives them on the measure.
                        _measure.IsPossibleGraph = false; 
                        _measure.XsForGraph = results.XsForGraph; 
                        _measure.YsForGraph = results.YsForGraph;

                        var ponderated = new WeightedPeakGeneratorCEM(_measure);

                        // _measure is replaced with the generator's result. If MeasureAnalyzed is
                        // a different object, the caller's original MeasureCEM holds only the
                        // fields assigned before this line, and CalculatorCEM receives the new
                        // object.
                        _measure = ponderated.MeasureAnalyzed;

                        CalculatorCEM calculator = new CalculatorCEM(_measure);
                        return;
                    }
                }


                if (results.IsFreqAnalysis && _measure.ParentMethod == "Analisi in frequenza o Wideband" && results.Type == _measure.Type)
                {
                    _measure.IsMeasureFound = true;
                    _measure.IsUsed = true;
                    _measure.UnitFreq = results.UnitFreq;
                    _measure.Hz = results.Hz;
                    _measure.UnitValue = results.UnitValue;
                    _measure.Value = results.Value;
                    _measure.TypeValue = results.TypeValue;
                    _measure.IsPossibleGraph = results.IsPossibleGraph;
                    if (_measure.IsPossibleGraph)
                    {
                        _measure.XsForGraph = results.XsForGraph;
                        _measure.YsForGraph = results.YsForGraph;
                    }
                    CalculatorCEM calculator = new CalculatorCEM(_measure);
                    return;
                }

                // The static-field path copies the frequency unit and Hz but not TypeValue.
                if (results.IsStaticField && _measure.ParentMethod == "Campo statico" && results.Type == _measure.Type)
                {
                    _measure.IsMeasureFound = true;
                    _measure.IsUsed = true;
                    _measure.UnitFreq = results.UnitFreq;
                    _measure.Hz = results.Hz;
                    _measure.UnitValue = results.UnitValue;
                    _measure.Value = results.Value;
                    _measure.IsPossibleGraph = results.IsPossibleGraph;
                    if (_measure.IsPossibleGraph)
                    {
                        _measure.XsForGraph = results.XsForGraph;
                        _measure.YsForGraph = results.YsForGraph;
                    }
                    CalculatorCEM calculator = new CalculatorCEM(_measure);
                    return;
                }

                if (results.IsHighFreq && _measure.ParentMethod == "Alta frequenza" && results.Type == _measure.Type)
                {
                    _measure.IsMeasureFound = true;
                    _measure.IsUsed = true;
                    _measure.UnitValue = results.UnitValue;
                    _measure.Value = results.Value;
                    _measure.TypeValue = results.TypeValue;
                    _measure.IsPossibleGraph = results.IsPossibleGraph;
                    if (_measure.IsPossibleGraph)
                    {
                        _measure.XsForGraph = results.XsForGraph;
                        _measure.YsForGraph = results.YsForGraph;
                    }
                    CalculatorCEM calculator = new CalculatorCEM(_measure);
                    return;
                }

                // The 24-hour path carries a second value and its type in addition to the first.
                if (results.Is24Hours && _measure.ParentMethod == "24 ore" && results.Type == _measure.Type)
                {
                    _measure.IsMeasureFound = true;
                    _measure.IsUsed = true;
                    _measure.UnitValue = results.UnitValue;
                    _measure.Value = results.Value;
                    _measure.SecondValue = results.SecondValue;
                    _measure.TypeValue = results.TypeValue;
                    _measure.TypeSecondValue = results.TypeSecondValue;
                    _measure.IsPossibleGraph = results.IsPossibleGraph;
                    if (_measure.IsPossibleGraph)
                    {
                        _measure.XsForGraph = results.XsForGraph;
                        _measure.YsForGraph = results.YsForGraph;
                        // The second Y series is copied only when TypeSecondValue is non-null and
                        // non-empty. Otherwise SecondYsForGraph keeps its previous value even
                        // though the first series were replaced.
                        if (!string.IsNullOrEmpty(_measure.TypeSecondValue))
                        {
                            _measure.SecondYsForGraph = results.SecondYsForGraph;
                        }
                    }
                    CalculatorCEM calculator = new CalculatorCEM(_measure);
                    return;
                }

                // The same exception as the spreadsheet branch, thrown when no check matched.
                throw new Exception("Il file selezionato non è valido!");
            }
        }



    }
}
