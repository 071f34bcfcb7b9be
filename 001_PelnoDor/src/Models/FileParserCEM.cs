/*
 * Classifies one electromagnetic-field measurement file (TXT or R53) and extracts its main
 * reading, units and optional plot series. The constructor runs an ordered chain of tests on the
 * file extension, on marker substrings in the file text and on the measure's ParentMethod. The
 * first branch that matches sets one kind flag, the field type, the units and the value, then
 * returns. The private parsers cut the text after a label, split it on whitespace and read tokens
 * by position, appending to the shared X/Y lists. Callers read everything through the properties
 * once construction ends.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PelnoDor.Models
{
    public class FileParserCEM
    {
        /// <summary>
        /// Set from measure.FileLoc. The extension is compared only against ".txt", ".TXT", ".r53"
        /// and ".R53", so a mixed-case extension such as ".Txt" matches no branch and the
        /// constructor finishes with every kind flag false.
        /// </summary>
        private string _filePath;
        private string _format;

        /// <summary>
        /// Chooses between branches when the file content alone matches more than one. "Picco
        /// ponderato" turns TXT frequency files into graph-only results. "Alta frequenza" and "24
        /// ore" gate the R53 high-frequency and 24-hour branches.
        /// </summary>
        private string _parentMethod = "";
        /// <summary>
        /// Each constructor branch sets at most one of these five flags before it finishes. All
        /// stay false when no branch matches, and no exception signals that case.
        /// </summary>
        private bool _isWeightedPeak;
        private bool _isFreqAnalysis;
        private bool _isStaticField;
        private bool _isHighFreq;
        private bool _is24Hours;
        /// <summary>
        /// Only ParentMethod and FileLoc are read from it, and only in the constructor.
        /// </summary>
        private MeasureCEM _measure;
        /*
        - type : Magnetico/Elettrico
        - limit : tipo di limite riportato nel file TXT (es. 2013/35 LOW, GENERAL PUBLIC 98')
        - unitFreq : Hz/kHz/...
        - unitValue : microT/A/m/kV/m/V/m/...
        - value : valore misura in microT/A/m/kV/m/V/m/... 
        */
        private string _type;
        /// <summary>
        /// Filled only on the weighted peak path through GetLimitFromFile. On every other path it
        /// keeps the string default, null.
        /// </summary>
        private string _limit;
        private UnitFreqEnumCEM _unitFreq;
        /// <summary>
        /// 50 on the R53 frequency paths. On the non-weighted TXT frequency paths it is the
        /// "Highest Peak" frequency after SmoothHz. Elsewhere it stays 0.
        /// </summary>
        private double _hz;
        private UnitValueEnumCEM _unitValue;
        /// <summary>
        /// Main reading returned by each branch's parser. It stays 0 on the "Picco ponderato" TXT
        /// paths, which produce only graph series.
        /// </summary>
        private double _value;
        /// <summary>
        /// Written only by GetValue24HoursFromNewFile, together with the "Mediana W" label in
        /// _typeSecondValue.
        /// </summary>
        private double _secondValue;

        /// <summary>
        /// Set to true by the parsers that fill the graph lists. GetValue24HoursFromNewFile sets it
        /// back to false when timestamps are out of order.
        /// </summary>
        private bool _isPossibleGraph;

        //TYPE VARIABLE RMS,AVERAGE,MEDIAN 
        private string _typeValue = "";
        private string _typeSecondValue = "";
        /// <summary>
        /// Defaults to true so that paths which never inspect timestamps do not produce the
        /// unordered-time message. Only the two 24-hour median parsers overwrite it, through
        /// CheckIfTimeIsOrdered.
        /// </summary>
        private bool _isTimeOrdered = true;
        //GRAFICI
        private List<double> _xsForGraph = new List<double>();
        private List<double> _ysForGraph = new List<double>();
        private List<double> _secondYsForGraph= new List<double>();

        //MESSAGE OUTPUT
        //`- OutputMessage = per errori ed aggiunte informazioni
        private string _outputMessage = "";

        /// <summary>
        /// Calling this constructor does all the parsing work. Every test opens and reads the whole
        /// file again, and a format error, a missing label or an overrange marker surfaces as an
        /// exception from this constructor.
        /// </summary>
        public FileParserCEM(MeasureCEM measure) 
        {
            _measure = measure;
            _parentMethod = measure.ParentMethod;
            //PRENDO E ANALIZZO IL PATH
            _filePath = measure.FileLoc;
            // Path.GetExtension keeps the leading dot, which is why the tests below compare
            // against ".txt" and ".r53".
            _format = Path.GetExtension(_filePath);

            //WEIGHTED PEAK M
            if (_format == ".TXT" || _format == ".txt")
            {
                // The weighted peak tests run first. Any TXT containing "Weighted peak (Magnetic"
                // or "Weighted peak (Electric" is handled here, even if it also contains markers
                // such as "Highest Peak" or "EHP50".
                if (IsStringInFile("Weighted peak (Magnetic", _filePath))
                {
                    _isWeightedPeak = true;
                    _type = "Magnetico";
                    _unitValue = UnitValueEnumCEM.Percentage;
                    // The value is the maximum percentage in the file's time series.
                    // GetValueWeightedPeak also fills the graph and _limit.
                    _value = GetValueWeightedPeak(_filePath);
                    return;
                }
            }

            //WEIGHTED PEAK E
            if (_format == ".TXT" || _format == ".txt")
            {
                if (IsStringInFile("Weighted peak (Electric", _filePath))
                {
                    _isWeightedPeak = true;
                    _type = "Elettrico";
                    _unitValue = UnitValueEnumCEM.Percentage;
                    _value = GetValueWeightedPeak(_filePath);
                    return;
                }
            }


            //FREQ ANALYSIS STRUMENTO CAMPO MAGNETICO = R53
            if (_format == ".r53" || _format == ".R53")
            {
                // Matches when the text contains "EHP", or else contains "HP" but none of "HP 01",
                // "HP 102" and "HP 032". "HP 102" and "HP 032" files therefore fall through to the
                // high-frequency branch further down.
                if ((IsStringInFile("EHP", _filePath))||(!IsStringInFile("EHP",_filePath)&&IsStringInFile("HP", _filePath) && (!IsStringInFile("HP 01",_filePath)) && (!IsStringInFile("HP 102", _filePath)) && (!IsStringInFile("HP 032", _filePath))))
                {
                    // A file without "V/m" is treated as magnetic. The electric variant below
                    // accepts files that contain "V/m".
                    if (!IsStringInFile("V/m", _filePath))
                    {
                        _isFreqAnalysis = true;
                        _type = "Magnetico";
                        _unitFreq = UnitFreqEnumCEM.Hz;
                        _hz = 50;
                        // "µT" is tested before "mT", so a file mentioning both is read as
                        // microtesla. With neither string present, the unit falls back to tesla.
                        if (IsStringInFile("µT", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.MicroTesla;
                        }
                        else if (IsStringInFile("mT", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.MilliTesla;
                        }
                        else
                            _unitValue = UnitValueEnumCEM.Tesla;
                        // The frequency is fixed at 50 Hz instead of being read, and OutputMessage
                        // tells the user so.
                        _value = GetValueFreqAnalysisFromR53(_filePath);
                        _outputMessage = "Frequenza impostata automaticamente a 50 Hz per comparazione della misura con limite normativo. Qualora si desiderasse un confronto con limiti a frequenza diversa, servirsi dell'inserimento manuale della misura modificando il valore di frequenza!";
                        return;
                    }
                }

            }

            //FREQ ANALYSIS STRUMENTO CAMPO ELETTRICO = R53
            if (_format == ".r53" || _format == ".R53")
            {
                // This test does not exclude "HP 032". An R53 that holds "HP 032" and "V/m" can
                // therefore be taken as an electric frequency analysis before the high-frequency
                // branch is reached.
                if ((IsStringInFile("EHP",_filePath))||(!IsStringInFile("EHP",_filePath)&&IsStringInFile("HP", _filePath) && (!IsStringInFile("HP 01",_filePath)) && (!IsStringInFile("HP 102", _filePath))))
                {    
                    if (IsStringInFile("V/m", _filePath))
                    {
                        _isFreqAnalysis = true;
                        _type = "Elettrico";
                        _unitFreq = UnitFreqEnumCEM.Hz;
                        _hz = 50;
                        // "kV/m" has to be checked first because "V/m" is a substring of it and
                        // would match any kV/m file.
                        if (IsStringInFile("kV/m", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                        }
                        else
                            _unitValue = UnitValueEnumCEM.VoltPerMeter;
                        _value = GetValueFreqAnalysisFromR53(_filePath);
                        _outputMessage = "Frequenza impostata automaticamente a 50 Hz per comparazione della misura con limite normativo. Qualora si desiderasse un confronto con limiti a frequenza diversa, servirsi dell'inserimento manuale della misura modificando il valore di frequenza!";
                        return;
                    }
                }  
            }

            //FREQ ANALYSIS STRUMENTO CAMPO MAGNETICO = TXT
            if (_format == ".TXT" || _format == ".txt")
            {
                // Any TXT with "Highest Peak" reaches this block or the electric one below it. The
                // static field and 24-hour TXT tests after them never see such files.
                if (IsStringInFile("Highest Peak", _filePath) && !IsStringInFile("V/m", _filePath))
                {
                    // On this path Value and Hz stay 0. Only the units and the frequency spectrum
                    // in the graph lists are produced, and OutputMessage records the result as an
                    // automatic weighted peak.
                    if(_parentMethod == "Picco ponderato")
                    {
                        _isFreqAnalysis = true;
                        _type = "Magnetico";
                        // "GHz" is searched first, then "MHz", then "kHz", and the first one found
                        // wins, defaulting to Hz. The search covers the whole file, so one mention
                        // anywhere, for example in a header, decides the unit.
                        if (IsStringInFile("GHz", _filePath))
                        {
                            _unitFreq = UnitFreqEnumCEM.GHz;
                        }
                        else if (IsStringInFile("MHz", _filePath))
                        {
                            _unitFreq = UnitFreqEnumCEM.MHz;
                        }
                        else if (IsStringInFile("kHz", _filePath))
                        {
                            _unitFreq = UnitFreqEnumCEM.kHz;
                        }
                        else
                            _unitFreq = UnitFreqEnumCEM.Hz;
                        // "A/m" is checked before the tesla units, so a file that states both is
                        // read in ampere per metre.
                        if (IsStringInFile("A/m", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.AmperePerMeter;
                        }
                        else if (IsStringInFile("µT", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.MicroTesla;
                        }
                        else if (IsStringInFile("mT", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.MilliTesla;
                        }
                        else
                            _unitValue = UnitValueEnumCEM.Tesla;
                        PrepareGraphForFreqAnalysisFromTxt(_filePath);
                        _outputMessage = "Picco ponderato calcolato in automatico da misura in frequenza.";
                        return;
                    } 
                    _isFreqAnalysis = true;
                    _type = "Magnetico";
                    if (IsStringInFile("GHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.GHz;
                    }
                    else if (IsStringInFile("MHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.MHz;
                    }
                    else if (IsStringInFile("kHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.kHz;
                    }
                    else
                        _unitFreq = UnitFreqEnumCEM.Hz;
                    // Reads the fourth token after the "Highest Peak" label and snaps it to a
                    // multiple of 50 Hz when it is within 5 Hz of one. For example, 49.8 becomes
                    // 50.
                    _hz = GetHzFreqAnalysisFromTxt(_filePath);
                    if (IsStringInFile("A/m", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.AmperePerMeter;
                    }
                    else if (IsStringInFile("µT", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.MicroTesla;
                    }
                    else if (IsStringInFile("mT", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.MilliTesla;
                    }
                    else
                        _unitValue = UnitValueEnumCEM.Tesla;
                    // The value is the first token after "Highest Peak". The graph is then built
                    // separately from the table that starts at the last "Freq".
                    _value = GetValueFreqAnalysisFromTxt(_filePath);
                    PrepareGraphForFreqAnalysisFromTxt(_filePath);
                    return;
                }
                    
            }

            //FREQ ANALYSIS STRUMENTO CAMPO ELETTRICO = TXT
            if (_format == ".TXT" || _format == ".txt")
            {
                if (IsStringInFile("Highest Peak", _filePath) && IsStringInFile("V/m", _filePath))
                {
                    if (_parentMethod == "Picco ponderato")
                    {
                        _isFreqAnalysis = true;
                        _type = "Elettrico";
                        if (IsStringInFile("GHz", _filePath))
                        {
                            _unitFreq = UnitFreqEnumCEM.GHz;
                        }
                        else if (IsStringInFile("MHz", _filePath))
                        {
                            _unitFreq = UnitFreqEnumCEM.MHz;
                        }
                        else if (IsStringInFile("kHz", _filePath))
                        {
                            _unitFreq = UnitFreqEnumCEM.kHz;
                        }
                        else
                            _unitFreq = UnitFreqEnumCEM.Hz;
                        // "kV/m" is tested before the bare V/m default for the same substring
                        // reason as in the R53 electric branch.
                        if (IsStringInFile("kV/m", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                        }
                        else
                            _unitValue = UnitValueEnumCEM.VoltPerMeter;
                        PrepareGraphForFreqAnalysisFromTxt(_filePath);
                        _outputMessage = "Picco ponderato calcolato in automatico da misura in frequenza.";
                        return;
                    }
                    _isFreqAnalysis = true;
                    _type = "Elettrico";
                    if (IsStringInFile("GHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.GHz;
                    }
                    else if (IsStringInFile("MHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.MHz;
                    }
                    else if (IsStringInFile("kHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.kHz;
                    }
                    else
                        _unitFreq = UnitFreqEnumCEM.Hz;
                    // Same fourth-token extraction and snapping as the magnetic TXT branch. A
                    // value such as 151.0 is snapped to 150.
                    _hz = GetHzFreqAnalysisFromTxt(_filePath);
                    if (IsStringInFile("kV/m", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                    }
                    else
                        _unitValue = UnitValueEnumCEM.VoltPerMeter;
                    _value = GetValueFreqAnalysisFromTxt(_filePath);
                    PrepareGraphForFreqAnalysisFromTxt(_filePath);
                    return;
                }
            }

            //STATIC FIELD
            if (_format == ".TXT" || _format == ".txt")
            {
                // "HP-01" here, with a hyphen, is a different marker from the "HP 01" excluded in
                // the R53 tests. The branch applies only to TXT files.
                if (IsStringInFile("HP-01", _filePath))//no R53 per ora
                {
                    _isStaticField = true;
                    _type = "Magnetico";
                    if (IsStringInFile("GHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.GHz;
                    }
                    else if (IsStringInFile("MHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.MHz;
                    }
                    else if (IsStringInFile("kHz", _filePath))
                    {
                        _unitFreq = UnitFreqEnumCEM.kHz;
                    }
                    else
                        _unitFreq = UnitFreqEnumCEM.Hz;

                    if (IsStringInFile("µT", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.MicroTesla;
                    }
                    else if (IsStringInFile("mT", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.MilliTesla;
                    }
                    else
                        _unitValue = UnitValueEnumCEM.Tesla;
                    // GetValueStaticField looks for a number followed by the unit string chosen
                    // just above. The unit chosen here therefore decides which number is picked.
                    _value = GetValueStaticField(_filePath);

                    return;
                }
            }

            //HIGH FREQUENCY M
            if (_format == ".r53" || _format == ".R53")
            {
                // R53 files marked "HP 102" or "HP 032" land here because the frequency tests
                // excluded them. Without ParentMethod "Alta frequenza" they fall through and may
                // match no branch at all.
                if (IsStringInFile("HP 102", _filePath) || IsStringInFile("HP 032", _filePath))
                {
                    if (_parentMethod == "Alta frequenza")
                    {
                        _isHighFreq = true;
                        _type = "Magnetico";
                        // When the file holds neither "A/m" nor "µT", _unitValue keeps the enum's
                        // default value 0.
                        if (IsStringInFile("A/m", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.AmperePerMeter;
                        }
                        else if (IsStringInFile("µT", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.MicroTesla;
                        }
                        // Reads the number after "RMS:" or "Average:". It returns 0 when the file
                        // has neither label.
                        _value = GetValueHighFreq(_filePath);
                        return;
                    }
                }
            }

            //HIGH FREQUENCY E
            if (_format == ".r53" || _format == ".R53")
            {
                // "EP" does not occur inside "EHP", and R53 files containing "EHP" were already
                // consumed by the frequency branches.
                if (IsStringInFile("EP", _filePath) && IsStringInFile("V/m", _filePath))
                {
                    if(_parentMethod == "Alta frequenza")
                    {
                        _isHighFreq = true;
                        _type = "Elettrico";
                        if (IsStringInFile("kV/m", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                        }
                        else
                            _unitValue = UnitValueEnumCEM.VoltPerMeter;
                        _value = GetValueHighFreq(_filePath);
                        return;
                    }
                }
            }

            //24 HOURS M
            if (_format == ".r53" || _format == ".R53")
            {
                if (IsStringInFile("EP", _filePath) && !IsStringInFile("V/m", _filePath))
                {
                    // The same "EP" R53 file is classed as high-frequency or 24-hour purely by
                    // ParentMethod.
                    if (_parentMethod == "24 ore")
                    {
                        _is24Hours = true;
                        _type = "Magnetico";
                        
                        // Only "µT" is recognised here. Otherwise _unitValue keeps the enum
                        // default.
                        if (IsStringInFile("µT", _filePath))
                        {
                            _unitValue = UnitValueEnumCEM.MicroTesla;
                        }
                        _value = GetValue24Hours(_filePath);
                        return;
                    }
                }
            }


            //24 HOURS E
            if (_format == ".r53" || _format == ".R53")
            {
                if (IsStringInFile("EP", _filePath) && IsStringInFile("V/m", _filePath))
                {
                    if (_parentMethod == "24 ore")
                    {
                        _is24Hours = true;
                        _type = "Elettrico";
                        if (IsStringInFile("V/m", _filePath))
                        {
                            // The outer test already required "V/m", so this picks kV/m or V/m
                            // from whether "kV/m" is present.
                            _unitValue = IsStringInFile("kV/m", _filePath) ? UnitValueEnumCEM.KiloVoltPerMeter : UnitValueEnumCEM.VoltPerMeter;
                        }
                        _value = GetValue24Hours(_filePath);
                        return;
                    }
                }
            }


            //24 hours in TXT format M
            if (_format == ".TXT" || _format == ".txt")
            {
                // Unlike the R53 24-hour branches, this one applies whatever ParentMethod is set.
                if (IsStringInFile("EHP50", _filePath) && !IsStringInFile("V/m",_filePath))
                {
                    _is24Hours = true;
                    _type = "Magnetico";

                    if (IsStringInFile("µT", _filePath))
                    {
                        _unitValue = UnitValueEnumCEM.MicroTesla;
                    }
                    // Files containing "RMS WX" use the layout with two median columns, read by
                    // GetValue24HoursFromNewFile. All others use the single-median parser.
                    if (IsStringInFile("RMS WX", _filePath))
                    {
                        _value = GetValue24HoursFromNewFile(_filePath);
                    }
                    else
                        _value = GetValue24Hours(_filePath);
                    // Unordered timestamps only suppress the graph. The median value is still
                    // returned and kept.
                    if (!_isTimeOrdered)
                    {
                        _outputMessage = "Dal file inserito non è stato possibile generare alcun grafico in quanto i valori non sono ordinati cronologicamente!";
                    }
                    return;
                }
            }

            //24 hours in TXT format E
            if (_format == ".TXT" || _format == ".txt")
            {
                if (IsStringInFile("EHP50", _filePath) && IsStringInFile("V/m", _filePath))
                {
                    _is24Hours = true;
                    _type = "Elettrico";
                    if (IsStringInFile("V/m", _filePath))
                    {
                        _unitValue = IsStringInFile("kV/m", _filePath) ? UnitValueEnumCEM.KiloVoltPerMeter : UnitValueEnumCEM.VoltPerMeter;
                    }
                    if (IsStringInFile("RMS WX", _filePath))
                    {
                        _value = GetValue24HoursFromNewFile(_filePath);
                    }
                    else
                        _value = GetValue24Hours(_filePath);
                    // This final branch has no return because nothing follows it.
                    if (!_isTimeOrdered)
                    {
                        _outputMessage = "Dal file inserito non è stato possibile generare alcun grafico in quanto i valori non sono ordinati cronologicamente!";
                    }
                }
            }
        }

        //CONTROL IF STRING IS IN THE FILE FOR UNSIGNED FILES --> NO UTF-8

        private bool IsStringInFile(string input, string filepath)
        {
            // Each call reads the whole file as ISO-8859-1 and does an ordinal substring test, so
            // matching is case-sensitive. "µ" must appear as the single Latin-1 byte for the "µT"
            // tests to succeed.
            var content = File.ReadAllText(filepath, Encoding.GetEncoding("iso-8859-1"));
            if (content.Contains(input))
            {
                return true;
            }
            return false;
        }

        //GET VALUE (EFFETTIVO) WEIGHTED PEAK E/M TXT

        private double GetValueWeightedPeak(string filepath)
        {
            // IsPossibleGraph is set before any parsing, so it is already true if the parse below
            // throws.
            IsPossibleGraph = true;
            string content = File.ReadAllText(filepath);
            // GetLimitFromFile is applied to the text decoded by File.ReadAllText, not to the
            // Latin-1 text used by IsStringInFile.
            _limit = GetLimitFromFile(content);
            // Keeps only the text after the last '%'. If there is no '%', LastIndexOf gives -1, so
            // the whole content is kept.
            string tail = content.Substring(content.LastIndexOf('%') + 1);
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            var delimiters = new string[0];
            // An empty separator array makes Split break on whitespace, so newlines and tabs also
            // act as separators. The same split is used in every parser below.
            List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            //OVERRANGE HANDLING
            if (lines.Contains("*"))
            {
                // A lone "*" token marks an overrange reading. It aborts construction with this
                // exception.
                throw new System.Exception("Misura overrange");
            }
            CultureInfo c = CultureInfo.InvariantCulture;

            //GRAPH CALCULATION AND PRE REMOVAL OF TIMESTAMPS
            double first = CalculateMillisTotal(lines[0]);
            for (int i = 0; i < lines.Count; i++)
            {
                if (i % 2 == 0)
                {
                    // X is in seconds since the first sample. Timestamps "10:00:00.000" and
                    // "10:00:01.500" give X values 0 and 1.5.
                    XsForGraph.Add((CalculateMillisTotal(lines[i]) - first) / 1000.0);
                }
                else
                {
                    YsForGraph.Add(double.Parse(lines[i], c));
                }

            }
            //REMOVE X AXIS VALUES

            for (int i = lines.Count - 1; i >= 0; i--)
            {
                if (i == 0 || i % 2 == 0)
                {
                    lines.RemoveAt(i);
                }
            }

            //RETURN MAX VALUE FOR THE VALUES IN LINES
            return lines.Select(x => { return double.Parse(x, c); }).ToList().Max();
        }

        //GET VALUE STATIC FIELD TXT: il primo numero scritto con l'unità rilevata (es. "12.3 mT")

        private double GetValueStaticField(string filepath)
        {
            // The unit string mirrors the unit the constructor just detected, with "T" for the
            // tesla fallback.
            string unit = _unitValue == UnitValueEnumCEM.MicroTesla ? "µT" : _unitValue == UnitValueEnumCEM.MilliTesla ? "mT" : "T";
            // Takes the first number in the file followed by that unit, allowing either '.' or ','
            // as the decimal mark. For example, "12,3 mT" captures "12,3".
            Match match = Regex.Match(File.ReadAllText(filepath), @"(\d+(?:[.,]\d+)?)\s*" + unit + @"\b");
            // The comma is turned into a dot before invariant parsing, so "12,3" yields 12.3. If
            // nothing matched, the captured group is empty and double.Parse throws
            // FormatException.
            return double.Parse(match.Groups[1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        //GET VALUE FREQ ANALYSIS FROM R53

        private double GetValueFreqAnalysisFromR53(string filepath)
        {
            IsPossibleGraph = true;
            // "none" marks a frequency-analysis R53 result that has no RMS or average label.
            _typeValue = "none";
            string content = File.ReadAllText(filepath);
            // Keeps the text after the last "RMS:", which is 4 characters long. If "RMS:" is
            // absent, LastIndexOf gives -1 and the +4 drops the first three characters of the
            // file.
            string tail = content.Substring(content.LastIndexOf("RMS:") + 4);
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            var delimiters = new string[0];
            List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            CultureInfo c = CultureInfo.InvariantCulture;

            // Starting at 1 skips the first token after the label. The value returned comes from
            // the Y series instead.
            for (int i = 1; i < lines.Count; i++)
            {
                // A "+" token without a comma is a whole time offset. It is kept only when the
                // next token contains "s" and is parsed as an integer.
                if (lines[i].Contains("+") && !lines[i].Contains(","))
                {
                    // The code expects every "+" token to be followed by a unit token, so a "+"
                    // token in last position would index past the list.
                    if (lines[i + 1].Contains("s"))
                    {
                        XsForGraph.Add(int.Parse(lines[i], c));
                    }
                }
                else if (lines[i].Contains("+") && lines[i].Contains(","))
                {
                    if (lines[i + 1].Contains("m"))
                    {
                        double add = double.Parse(lines[i], c);
                        // InvariantCulture reads the comma as a group separator, so "+1,5" parses
                        // as 15. Multiplying by 6 gives 90, the seconds in 1.5 minutes. For hours
                        // the factor is 360, so "+1,5" followed by "h" gives 5400.
                        add = add * 6;
                        XsForGraph.Add((int)add);
                    }
                    else if (lines[i + 1].Contains("h"))
                    {
                        double add = double.Parse(lines[i], c);
                        add = add * 360;
                        XsForGraph.Add((int)add);
                    }
                }
                // Any token containing "." is taken as a field reading. The result is the largest
                // of these readings.
                if (lines[i].Contains("."))
                {
                    YsForGraph.Add(double.Parse(lines[i], c));
                }
            }

            // Enumerable.Max throws InvalidOperationException when no token contained "."
            return YsForGraph.Max();
        }

        //GET HZ (EFFETTIVO) ANALYSIS E/M TXT

        private double GetHzFreqAnalysisFromTxt(string filepath)
        {
            string content = File.ReadAllText(filepath);
            string tail = string.Empty;
            // The colon form is preferred. The added length, 13 or 12, moves the cut past the
            // label.
            if (content.Contains("Highest Peak:"))
            {
                tail = content.Substring(content.LastIndexOf("Highest Peak:") + 13 /*13 = lunghezza stringa "Highest Peak:"*/);
            }
            else
            {
                tail = content.Substring(content.LastIndexOf("Highest Peak") + 12 /*12 = lunghezza stringa "Highest Peak"*/);
            }
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            var delimiters = new string[0];
            List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            CultureInfo c = CultureInfo.InvariantCulture;
            // The frequency is the fourth whitespace token after the label.
            double retvalue = double.Parse(lines[3], c);
            retvalue = SmoothHz(retvalue);
            return retvalue;
        }

        //GET ACTUAL VALUE (EFFETTIVO) ANALYSIS E/M TXT

        private double GetValueFreqAnalysisFromTxt(string filepath)
        {
            string content = File.ReadAllText(filepath);
            string tail = string.Empty;
            if (content.Contains("Highest Peak:"))
            {
                tail = content.Substring(content.LastIndexOf("Highest Peak:") + 13 /*13 = lunghezza stringa "Highest Peak:"*/);
            }
            else
            {
                tail = content.Substring(content.LastIndexOf("Highest Peak") + 12 /*12 = lunghezza stringa "Highest Peak"*/);
            }
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            var delimiters = new string[0];
            List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            CultureInfo c = CultureInfo.InvariantCulture;
            // The value is the first token after the label, in invariant format.
            return double.Parse(lines[0], c);
        }

        //GET GRAPH FOR FREQ ANALYSIS E/M TXT

        private void PrepareGraphForFreqAnalysisFromTxt(string filepath)
        {
            IsPossibleGraph = true;
            string content = File.ReadAllText(filepath);
            // The cut starts at the last "Freq" and keeps the header words. Without "Freq",
            // LastIndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
            string tail = content.Substring(content.LastIndexOf("Freq"));
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            var delimiters = new string[0];
            List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));

            //OVERRANGE HANDLING
            if (lines.Contains("*"))
            {
                throw new System.Exception("Misura overrange");
            }
            CultureInfo c = CultureInfo.InvariantCulture;
            //CASE FILE 1
            if (!lines.Contains("X") && !lines.Contains("Y") && !lines.Contains("Z") && lines.Contains("Limit"))
            {
                // Three columns with six header tokens: indices 6, 9, 12… are frequencies, indices
                // 7, 10, 13… are readings, and the third column is ignored.
                for (int i = 6; i < lines.Count; i++)
                {
                    if (i % 3 == 0)
                    {
                        XsForGraph.Add(double.Parse(lines[i],c));
                    }
                    if (i % 3 == 1)
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            else if (lines.Contains("X") && lines.Contains("Y") && lines.Contains("Z") && !lines.Contains("Limit"))
            {
                // Five columns with ten header tokens: indices 10, 15… go to X and 11, 16… go to
                // Y. The three axis columns are skipped.
                for (int i = 10; i < lines.Count; i++)
                {
                    if (i % 5 == 0)
                    {
                        XsForGraph.Add(double.Parse(lines[i], c));
                    }
                    if (i % 5 == 1)
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            else if (lines.Contains("X") && lines.Contains("Y") && lines.Contains("Z") && lines.Contains("Limit"))
            {
                // Six columns with twelve header tokens: indices 12, 18… go to X and 13, 19… go to
                // Y.
                for (int i = 12; i < lines.Count; i++)
                {
                    if (i % 6 == 0)
                    {
                        XsForGraph.Add(double.Parse(lines[i], c));
                    }
                    if (i % 6 == 1)
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            else
            {
                // Fallback of two columns after four header tokens, alternating frequency and
                // reading.
                for (int i = 4; i < lines.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        XsForGraph.Add(double.Parse(lines[i],c));
                    }
                    else
                        YsForGraph.Add(double.Parse(lines[i],c));
                }
            }        
        }

        //GET VALUE HIGHFREQ FROM R53

        private double GetValueHighFreq(string filepath)
        {
            IsPossibleGraph = true;
            // Stays 0 when the file has neither "RMS:" nor "Average:". In that case
            // IsPossibleGraph is still true while the graph lists stay empty.
            double retVal = 0;
            if (IsStringInFile("RMS:", filepath))
            {
                _typeValue = "RMS";
                string content = File.ReadAllText(filepath);
                string tail = content.Substring(content.LastIndexOf("RMS:") + 4);
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                var delimiters = new string[0];
                List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                CultureInfo c = CultureInfo.InvariantCulture;
                // Unlike the frequency-analysis parser, the first token after the label is the
                // returned value. The graph is then built from the following tokens with the same
                // offset rules.
                retVal = double.Parse(lines[0], c);
                for (int i = 1; i < lines.Count; i++)
                {
                    if (lines[i].Contains("+") && !lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("s"))
                        {
                            XsForGraph.Add(int.Parse(lines[i], c));
                        }
                    }
                    else if (lines[i].Contains("+") && lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("m"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 6;
                            XsForGraph.Add((int)add);
                        }
                        else if (lines[i + 1].Contains("h"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 360;
                            XsForGraph.Add((int)add);
                        }
                    }
                    if (lines[i].Contains("."))
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            else if (IsStringInFile("Average:", filepath))
            {
                _typeValue = "Average";
                string content = File.ReadAllText(filepath);
                // "Average:" is 8 characters long. The rest mirrors the RMS block token for token.
                string tail = content.Substring(content.LastIndexOf("Average:") + 8);
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                var delimiters = new string[0];
                List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                CultureInfo c = CultureInfo.InvariantCulture;
                retVal = double.Parse(lines[0], c);
                for (int i = 1; i < lines.Count; i++)
                {
                    if (lines[i].Contains("+") && !lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("s"))
                        {
                            XsForGraph.Add(int.Parse(lines[i], c));
                        }
                    }
                    else if (lines[i].Contains("+") && lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("m"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 6;
                            XsForGraph.Add((int)add);
                        }
                        else if (lines[i + 1].Contains("h"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 360;
                            XsForGraph.Add((int)add);
                        }
                    }
                    if (lines[i].Contains("."))
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            return retVal;
        }

        //GET VALUE 24 HOURS

        private double GetValue24Hours(string filepath)
        {
            double retVal = 0;
            // "Median" takes precedence over "RMS:" and "Average:". Only this branch checks
            // timestamp order before plotting.
            if (IsStringInFile("Median", filepath))
            {
                _typeValue = "Mediana";
                string content = File.ReadAllText(filepath);
                // Normalising the label lets the "Rate:" lookup below work whether the file says
                // "Velocità:" or "Rate:".
                content = content.Replace("Velocità", "Rate");
                //TIME CONTROL, NO TIMESTAMP DIAGRAM IF NOT ORDERED
                string tail = content.Substring(content.LastIndexOf("Time") + 4);
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                var delimiters = new string[0];
                List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                List<DateTime> time = new List<DateTime>();
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i].Contains(":"))
                    {
                        // Every token containing ':' after the last "Time" is parsed with the
                        // current culture's DateTime rules, and an unparsable one throws.
                        time.Add(DateTime.Parse(lines[i]));
                    }
                }
                _isTimeOrdered = CheckIfTimeIsOrdered(time);
                //RETRIEVING MEDIAN VALUE OF H
                tail = content.Substring(content.LastIndexOf("Median") + 6);
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                CultureInfo c = CultureInfo.InvariantCulture;
                Regex rx = new Regex("[^\\d,.]+");
                // Everything except digits, ',' and '.' is stripped, then the comma becomes a dot.
                // For example, "0,123µT" becomes "0.123" and the method returns 0.123.
                lines[0] = rx.Replace(lines[0], "");
                lines[0] = lines[0].Replace(",", ".");
                retVal = double.Parse(lines[0], c);

                if (_isTimeOrdered)
                {
                    IsPossibleGraph = true;
                    //RETRIEVING GRAPH
                    tail = content.Substring(content.LastIndexOf("Rate:") + 5);
                    tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                    lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                    int rate = int.Parse(CleanStringOfNonDigits(lines[0]));
                    int step = 1;
                    // Starting at 3 skips the rate token and the two tokens that follow it.
                    for (int i = 3; i < lines.Count; i++)
                    {
                        if (lines[i].Contains(":") && !lines[i].Contains(","))
                        {
                            // X values are multiples of the rate rather than the actual
                            // timestamps. With a rate of 10 the points sit at 10, 20, 30 and so
                            // on.
                            XsForGraph.Add(step++ * rate);
                        }
                        else if (lines[i].Contains("."))
                        {
                            YsForGraph.Add(double.Parse(lines[i], c));
                        }
                        else if (lines[i].Contains(","))
                        {
                            lines[i] = lines[i].Replace(",", ".");
                            YsForGraph.Add(double.Parse(lines[i], c));
                        }
                    }
                }
            }
            else if (IsStringInFile("RMS:", filepath))
            {
                // The RMS and Average branches plot without checking timestamp order, using the
                // same offset rules as GetValueHighFreq.
                IsPossibleGraph = true;
                _typeValue = "RMS";
                string content = File.ReadAllText(filepath);
                string tail = content.Substring(content.LastIndexOf("RMS:") + 4);
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                var delimiters = new string[0];
                List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                CultureInfo c = CultureInfo.InvariantCulture;
                retVal = double.Parse(lines[0], c);
                for (int i = 1; i < lines.Count; i++)
                {
                    if (lines[i].Contains("+") && !lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("s"))
                        {
                            XsForGraph.Add(int.Parse(lines[i], c));
                        }
                    }
                    else if (lines[i].Contains("+") && lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("m"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 6;
                            XsForGraph.Add((int)add);
                        }
                        else if (lines[i + 1].Contains("h"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 360;
                            XsForGraph.Add((int)add);
                        }
                    }
                    if (lines[i].Contains("."))
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            else if (IsStringInFile("Average:", filepath))
            {
                IsPossibleGraph = true;
                _typeValue = "Average";
                string content = File.ReadAllText(filepath);
                string tail = content.Substring(content.LastIndexOf("Average:") + 8);
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                var delimiters = new string[0];
                List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                CultureInfo c = CultureInfo.InvariantCulture;
                retVal = double.Parse(lines[0], c);
                for (int i = 1; i < lines.Count; i++)
                {
                    if (lines[i].Contains("+") && !lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("s"))
                        {
                            XsForGraph.Add(int.Parse(lines[i], c));
                        }
                    }
                    else if (lines[i].Contains("+") && lines[i].Contains(","))
                    {
                        if (lines[i + 1].Contains("m"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 6;
                            XsForGraph.Add((int)add);
                        }
                        else if (lines[i + 1].Contains("h"))
                        {
                            double add = double.Parse(lines[i], c);
                            add = add * 360;
                            XsForGraph.Add((int)add);
                        }
                    }
                    if (lines[i].Contains("."))
                    {
                        YsForGraph.Add(double.Parse(lines[i], c));
                    }
                }
            }
            return retVal;
        }

        //GET VALUE NEW FORMAT 24 HOURS

        private double GetValue24HoursFromNewFile(string filepath)
        {
            // Files with the "RMS WX" layout use the same "Velocità" to "Rate" normalisation and
            // the same time-order check as the median parser.
            string content = File.ReadAllText(filepath).Replace("Velocità", "Rate");
            string tail = content.Substring(content.LastIndexOf("Time") + 4);
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            var delimiters = new string[0];
            List<string> lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            List<DateTime> time = new List<DateTime>();
            for (int i = 0; i < lines.Count; i++)
            {
                if (lines[i].Contains(":"))
                {
                    time.Add(DateTime.Parse(lines[i]));
                }
            }
            _isTimeOrdered = CheckIfTimeIsOrdered(time);
            //RETRIEVING MEDIAN VALUE OF H
            tail = content.Substring(content.LastIndexOf("Median W") + 8);
            tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
            lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
            CultureInfo c = CultureInfo.InvariantCulture;
            Regex rx = new Regex("[^\\d,.]+");
            // Each token has its unit characters stripped and its comma turned into a dot before
            // parsing.
            lines[0] = rx.Replace(lines[0], "").Replace(",", ".");
            lines[3] = rx.Replace(lines[3], "").Replace(",", ".");
            double firstMedian = double.Parse(lines[0], c);
            double secondMedian = double.Parse(lines[3], c);
            // Value, the return value, holds the token-3 median under the label "Mediana H".
            // SecondValue holds the token-0 median under the label "Mediana W".
            _typeValue = "Mediana H";
            _secondValue = firstMedian;
            _typeSecondValue = "Mediana W";
            if (_isTimeOrdered)
            {
                IsPossibleGraph = true;
                //RETRIEVING GRAPH
                tail = content.Substring(content.LastIndexOf("Rate:"));
                tail.Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\t", string.Empty);
                lines = new List<string>(tail.Split(delimiters, StringSplitOptions.RemoveEmptyEntries));
                int rate = int.Parse(CleanStringOfNonDigits(lines[1]));
                //SOLO IN CASO MISURA DI FREQ ED ERRATA DESCRIZIONE NEL FILE
                int divideFreqH, divideFreqW;
                // The two offsets give the index of the first reading and the row width. If token
                // 2 is "Id", readings sit at 39, 50, 61…. Otherwise they sit at 37, 47, 57….
                if(lines[2] == "Id")
                {
                    divideFreqH = 39;
                    divideFreqW = 11;
                }
                else
                {
                    divideFreqH = 37;
                    divideFreqW = 10;
                }                
                //==========================
                int step = 1;
                for (int i = 2; i < lines.Count; i++)
                {
                    // Timestamp tokens are recognised by ':' before the column rule is applied, so
                    // they never count as readings.
                    if (lines[i].Contains(":"))
                    {
                        XsForGraph.Add(step++ * rate);
                    }
                    else if ((i-divideFreqH)>=0 && (i - divideFreqH) % divideFreqW == 0)
                    {
                        lines[i] = lines[i].Replace(",", ".");
                        double temp;
                        // TryParse uses the current culture while the Add uses invariant parsing.
                        // A token that fails TryParse drops the X just added, which keeps X and Y
                        // paired.
                        if (double.TryParse(lines[i],out temp))
                        {
                            YsForGraph.Add(double.Parse(lines[i], c));
                        }
                        else
                            XsForGraph.RemoveAt(XsForGraph.IndexOf(XsForGraph.Last()));
                    }
                }
            }
            else
                IsPossibleGraph = false;
            return secondMedian;
        }


        //UTILITIES GENERALI

        private double CalculateMillisTotal(string input)//residual input is after the first TimeOfDay of an analysis
        {
            // Only the time of day counts. For "10:02:03.250" the result is 36,000,000 + 120,000 +
            // 3,000 + 250 = 36,123,250 ms.
            DateTime date = DateTime.Parse(input);
            double result = 0;
            result += date.Hour * 3600000;
            result += date.Minute * 60000;
            result += date.Second * 1000;
            result += date.Millisecond;
            return result;
        }
        //CONTROLLO SE CONTINUO E' ORDINATO
        private bool CheckIfTimeIsOrdered(List<DateTime> time)
        {
            // Counts adjacent pairs whose time of day goes backwards. Up to three such drops are
            // tolerated, so one midnight rollover still counts as ordered. Four drops return
            // false, and lists of zero or one entry return true.
            int outOfOrder = 0;
            int tolerance = 3;
            for (int i = 0; i < time.Count; i++)
            {
                if (i != time.Count - 1)
                {
                    if (time[i].TimeOfDay > time[i + 1].TimeOfDay)
                    {
                        outOfOrder++;
                    }
                }
            }
            if (outOfOrder>tolerance)
            {
                return false; //time of day is not ordered, no time sorted graph
            }
            return true; //time of day is okay, plotting with time sorted graph
        }

        //SMOOTH FUNCTION
        private double SmoothHz(double input)
        {
            // Each multiple of 50 up to 2000 is compared against the input. A value strictly
            // within 5 of one snaps to it: 49.8 gives 50, 2003 gives 2000, while 157 and 2010 stay
            // unchanged. The windows never overlap, so at most one multiple can match.
            double retVal = input;
            if (input > 45 || input < 2005)
            {
                for (int i = 1; i <= 40; i++)
                {
                    if ((input - (i * 50)) > -5 && (input - (i * 50)) < 5)
                    {
                        retVal = i * 50;
                    }
                }
            }
            return retVal;
        }

        //FETCH LIMIT FROM FILE
        private string GetLimitFromFile(string content)
        {
            // The first match in this order wins, so a file naming both a 2013/35 limit and an
            // ICNIRP limit gets the 2013/35 label. An empty string means no known limit was found.
            if (content.Contains("2013/35/EU Low"))
            {
                return "2013/35 LOW";
            }
            else if (content.Contains("2013/35/EU Limbs"))
            {
                return "2013/35 LIMBS";
            }
            else if (content.Contains("2013/35/EU High"))
            {
                return "2013/35 HIGH";
            }
            else if (content.Contains("ICNIRP 2010 General Public") || content.Contains("ICNIRP_General_public_2010"))
            {
                return "GENERAL PUBLIC '10";
            }
            else if (content.Contains("ICNIRP 2010 Occupational") || content.Contains("ICNIRP_Occupational_2010"))
            {
                return "OCCUPATIONAL '10";
            }
            else if (content.Contains("ICNIRP 1998 General Public") || content.Contains("ICNIRP_General_public_1998"))
            {
                return "GENERAL PUBLIC '98";
            }
            else if (content.Contains("ICNIRP 1998 Occupational") || content.Contains("ICNIRP_Occupational_1998"))
            {
                return "OCCUPATIONAL '98";
            }
            return "";
        }

        //Removes Non-Digit chars

        readonly static Regex rxNonDigits = new Regex(@"[^\d,]+");

        /// <summary>
        /// Keeps only digits and commas, so "10s" becomes "10". Null or empty input is returned
        /// unchanged.
        /// </summary>
        private string CleanStringOfNonDigits(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            else
                return rxNonDigits.Replace(s, "");
        }

        //PROPERTIES

        //PROPERTY FORMAT

        public string Format
        {
            get { return _format; }
        }

        public bool IsWeightedPeak
        {
            get { return _isWeightedPeak; }
        }

        public bool IsFreqAnalysis
        {
            get { return _isFreqAnalysis; }
        }

        public bool IsStaticField
        {
            get { return _isStaticField; }
        }

        public bool IsHighFreq
        {
            get { return _isHighFreq; }
        }

        public bool Is24Hours
        {
            get { return _is24Hours; }
        }

        public string Type
        {
            get { return _type; }
        }

        public string Limit
        {
            get { return _limit; }
        }

        public UnitFreqEnumCEM UnitFreq
        {
            // Meaningful only after a TXT frequency or static field branch. Elsewhere it is 50
            // Hz's unit or the enum default.
            get { return _unitFreq; }
        }

        public double Hz
        {
            get { return _hz; }
        }

        public UnitValueEnumCEM UnitValue
        {
            get { return _unitValue; }
        }

        public double Value
        {
            // Check the kind flags before using this value, because graph-only and unmatched files
            // leave it at 0.
            get { return _value; }   
        }

        public double SecondValue
        {
            get { return _secondValue; }
        }

        public bool IsPossibleGraph
        {
            get { return _isPossibleGraph; }
            // Settable so that callers can disable plotting after construction.
            set { _isPossibleGraph = value; }
        }

        // PROPERTIES GRAFICO

        public List<double> XsForGraph
        {
            // Returns the live list rather than a copy, so changes made by a caller are visible
            // through this property and through the parser's own state.
            get { return _xsForGraph; }
        }

        public List<double> YsForGraph
        {
            get { return _ysForGraph; }
        }

        public List<double> SecondYsForGraph
        {
            get { return _secondYsForGraph; }
        }

        // PROPERTY MESSAGE
        public string OutputMessage
        {
            get { return _outputMessage; }
            // Holds the last notice set by a branch, or an empty string. Callers may overwrite it.
            set { _outputMessage = value; }
        }
        // PROPERTY TYPEVALUE

        public string TypeValue
        {
            get{ return _typeValue; }
            // Holds "none", "RMS", "Average", "Mediana" or "Mediana H" depending on the path, and
            // stays empty for the weighted peak and TXT frequency paths.
            set { _typeValue = value; }
        }

        public string TypeSecondValue
        {
            get { return _typeSecondValue; }
            set { _typeSecondValue = value; }
        }
    }
}
