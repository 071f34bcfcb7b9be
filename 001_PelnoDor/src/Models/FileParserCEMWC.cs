/*
 * Reads one electromagnetic-field measurement from a single-worksheet Excel export and turns it
 * into a classified reading with a value, units and optional graph series. The constructor
 * collects a few labelled cells, picks one of several measurement kinds by checking those labels
 * and units in a fixed order, and then pulls the numeric data rows into
 * `_xsForGraph`/`_ysForGraph`. `SetupDataForGraph` then rebases time-domain x values to seconds.
 * The remaining private helpers parse plain-text exports. Each one finds the last occurrence of a
 * marker, splits the text after it on whitespace and appends to the same shared lists, setting
 * `_typeValue` as it goes. Results are exposed through the properties at the end.
 */
using FastExcel;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PelnoDor.Models {
    public class FileParserCEMWC {
        /// <summary>
        /// Matches runs of anything other than digits and commas, so `CleanStringOfNonDigits` turns
        /// a token such as "5s" into "5".
        /// </summary>
        private static readonly Regex rxNonDigits = new Regex(@"[^\d,]+");
        private string _parentMethod = "";
        /// <summary>
        /// Set by `CheckIfTimeIsOrdered` in the 24-hour readers; when false, those readers skip
        /// building graph points.
        /// </summary>
        private bool _isTimeOrdered = true;
        private string _filePath;
        private string _format;

        private bool _isWeightedPeak;
        private bool _isFreqAnalysis;
        private bool _isStaticField;
        private bool _isHighFreq;
        private bool _is24Hours;
        /// <summary>
        /// Set once a row labelled "FFT max" carries values in both the third and fifth cells. It
        /// decides which cells of the data rows become x and y, and whether `SetupDataForGraph`
        /// converts x to seconds.
        /// </summary>
        private bool _frequencyDomain;

        private MeasureCEM _measure;

        private string _type;
        private string _limit;

        private UnitFreqEnumCEM _unitFreq;
        private double _hz;

        private UnitValueEnumCEM _unitValue;
        private double _value;

        /// <summary>
        /// Only `GetValue24HoursFromNewFile` assigns this, storing the first of the two medians it
        /// reads.
        /// </summary>
        private double _secondValue;

        /// <summary>
        /// These lists are shared by the constructor and every text reader, which append to them in
        /// place; x and y entries are expected to pair up by index.
        /// </summary>
        private List<double> _xsForGraph = new List<double>();
        private List<double> _ysForGraph = new List<double>();
        private List<double> _secondYsForGraph = new List<double>();
        private bool _isPossibleGraph;
        private string _outputMessage = "";
        private string _typeValue = "";
        private string _typeSecondValue = "";

        /// <summary>
        /// All parsing happens here; file and parse errors propagate to the caller. A workbook with
        /// more than one worksheet, or none, is rejected with an ApplicationException.
        /// </summary>
        public FileParserCEMWC(MeasureCEM measure) {
            _measure = measure;
            _parentMethod = measure.ParentMethod;
            _filePath = measure.FileLoc;
            FileInfo file = new FileInfo(_filePath);
            var vals = new Dictionary<string, string>();
            using(FastExcel.FastExcel xls = new FastExcel.FastExcel(file, true)) {
                if(xls.Worksheets.Count() != 1) throw new System.ApplicationException("Il file selezionato non è valido!");
                Worksheet worksheet = xls.Worksheets[0];
                worksheet.Read(0);
                // Materialised once because the rows are walked again by the two data-row queries
                // below.
                IEnumerable<Row> rows = worksheet.Rows.ToArray();
                int rowNumber = 0;
                foreach(var row in rows) {
                    string cellVal = string.Empty;
                    string key = string.Empty;
                    string cellVal2 = string.Empty;

                    if(row.Cells == null) continue;
                    var cells = row.Cells.ToArray();
                    // The label comes from the second cell, the value from the third and the peak
                    // frequency from the fifth; shorter rows leave the missing parts empty and are
                    // ignored below.
                    if(cells.Count() > 1) key = cells[1].Value.ToString();
                    if(cells.Count() > 2) {
                        cellVal = cells[2].Value.ToString();
                        if(cells.Count() > 4) cellVal2 = cells[4].Value.ToString();
                    }

                    // Only these five labels are kept, and only when both label and value are
                    // non-empty. `Dictionary.Add` throws if the same label appears twice.
                    if(!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(cellVal))
                        if(key == "Probe frequencies" || key == "Limit" || key == "Units" || key == "Maximum" || key == "Last average")
                            vals.Add(key, cellVal);

                    // "FFT max" needs the fifth cell too. It holds the peak frequency text, such
                    // as "150 Hz", which the frequency-analysis branches split on the space.
                    if(!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(cellVal) && !string.IsNullOrEmpty(cellVal2))
                        if(key == "FFT max") {
                            _frequencyDomain = true;
                            vals.Add(key, cellVal);
                            vals.Add("Freq peak", cellVal2);
                        }

                    rowNumber++;
                }

                // The data block is taken as every row numbered above 80 whose first cell is
                // non-empty. The query is lazy and is evaluated by each `ToList` after the loop,
                // so `_frequencyDomain` is already final.
                var dataRows = rows.Where(r => r.RowNumber > 80 && r.Cells != null && !string.IsNullOrEmpty(r.Cells.ToArray()[0].Value.ToString()) );
                // Frequency exports give frequency and value in the first two cells; time exports
                // give an OLE Automation timestamp and value in the second and third. Numbers are
                // parsed with the invariant culture, so a non-numeric cell throws FormatException.
                _xsForGraph = dataRows.Select(r => double.Parse(r.Cells.ToArray()[_frequencyDomain ? 0 : 1].Value.ToString(), CultureInfo.InvariantCulture)).ToList();
                _ysForGraph = dataRows.Select(r => double.Parse(r.Cells.ToArray()[_frequencyDomain ? 1 : 2].Value.ToString(), CultureInfo.InvariantCulture)).ToList();
            }

            // Branches are tried in order and only the first match applies. The weighted-peak
            // cases need "Limit" and "Maximum" and an exact unit of "%H" or "%E". The value is the
            // maximum as a percentage, and the limit text is shortened by `GetLimitFromFile`.
            if(vals.ContainsKey("Limit") && vals.ContainsKey("Maximum") && vals["Units"] == "%H") { //0 - WEIGHTED PEAK MAGNETIC or INTERMEDIATE QUANTITIES
                _type = "Magnetico";
                _isWeightedPeak = true;
                _unitValue = UnitValueEnumCEM.Percentage;
                _value = double.Parse(vals["Maximum"], System.Globalization.CultureInfo.InvariantCulture);
                _limit = GetLimitFromFile(vals["Limit"]);
            } else if(vals.ContainsKey("Limit") && vals.ContainsKey("Maximum") && vals["Units"] == "%E") { //0 - WEIGHTED PEAK ELECTRIC
                _type = "Elettrico";
                _isWeightedPeak = true;
                _unitValue = UnitValueEnumCEM.Percentage;
                _value = double.Parse(vals["Maximum"], System.Globalization.CultureInfo.InvariantCulture);
                _limit = GetLimitFromFile(vals["Limit"]);
            } else if(vals.ContainsKey("FFT max") && vals["Units"].Contains("T")) { //1 - FREQUENCY ANALYSIS MAGNETIC
                _type = "Magnetico";
                _isFreqAnalysis = true;
                var freqs = vals["Freq peak"].Split(' ');
                _hz = double.Parse(freqs[0], System.Globalization.CultureInfo.InvariantCulture);
                var unitHz = freqs[1];
                if(unitHz == "Hz") _unitFreq = UnitFreqEnumCEM.Hz;
                else if(unitHz == "kHz") _unitFreq = UnitFreqEnumCEM.kHz;
                else if(unitHz == "MHz") _unitFreq = UnitFreqEnumCEM.MHz;
                else if(unitHz == "GHz") _unitFreq = UnitFreqEnumCEM.GHz;
                if(vals["Units"].Contains("uT")) _unitValue = UnitValueEnumCEM.MicroTesla;
                else if(vals["Units"].Contains("mT")) _unitValue = UnitValueEnumCEM.MilliTesla;
                else _unitValue = UnitValueEnumCEM.Tesla;
                _value = double.Parse(vals["FFT max"], System.Globalization.CultureInfo.InvariantCulture);

            } else if(vals.ContainsKey("FFT max") && vals["Units"].Contains("V/m")) { //1 - FREQUENCY ANALYSIS ELECTRIC
                // "kV/m" is tested first because "V/m" is a substring of it.
                _type = "Elettrico";
                _isFreqAnalysis = true;
                var freqs = vals["Freq peak"].Split(' ');
                _hz = double.Parse(freqs[0], System.Globalization.CultureInfo.InvariantCulture);
                var unitHz = freqs[1];
                if(unitHz == "Hz") _unitFreq = UnitFreqEnumCEM.Hz;
                else if(unitHz == "kHz") _unitFreq = UnitFreqEnumCEM.kHz;
                else if(unitHz == "MHz") _unitFreq = UnitFreqEnumCEM.MHz;
                else if(unitHz == "GHz") _unitFreq = UnitFreqEnumCEM.GHz;
                if(vals["Units"].Contains("kV/m")) _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                else _unitValue = UnitValueEnumCEM.VoltPerMeter;
                _value = double.Parse(vals["FFT max"], System.Globalization.CultureInfo.InvariantCulture);

            } else if(vals.ContainsKey("Last average") && !vals["Probe frequencies"].Contains("GHz") && vals["Units"].Contains("T")) {
                //3 - MAGNETIC STATIC FIELD PROBES
                _type = "Magnetico";
                // A probe without GHz in its frequency range takes the last average and is handled
                // as frequency analysis at a fixed 50 Hz. `_typeValue` "none" marks that no
                // RMS/average kind applies, and the user message explains the 50 Hz choice.
                _isFreqAnalysis = true;
                _unitFreq = UnitFreqEnumCEM.Hz;
                _hz = 50;
                _typeValue = "none";
                if(vals["Units"].Contains("uT")) _unitValue = UnitValueEnumCEM.MicroTesla;
                else if(vals["Units"].Contains("mT")) _unitValue = UnitValueEnumCEM.MilliTesla;
                else _unitValue = UnitValueEnumCEM.Tesla;
                _value = double.Parse(vals["Last average"], System.Globalization.CultureInfo.InvariantCulture);
                _outputMessage = "Frequenza impostata automaticamente a 50 Hz per comparazione della misura con limite normativo. Qualora si desiderasse un confronto con limiti a frequenza diversa, servirsi dell'inserimento manuale della misura modificando il valore di frequenza!";

            } else if(vals.ContainsKey("Last average") && !vals["Probe frequencies"].Contains("GHz") && vals["Units"].Contains("V/m")) {
                //2 - STATIC FIELD PROBES
                _type = "Elettrico";
                _isFreqAnalysis = true;
                _unitFreq = UnitFreqEnumCEM.Hz;
                _hz = 50;
                _typeValue = "none";
                if(vals["Units"].Contains("kV/m")) _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                else _unitValue = UnitValueEnumCEM.VoltPerMeter;
                _value = double.Parse(vals["Last average"], System.Globalization.CultureInfo.InvariantCulture);
                _outputMessage = "Frequenza impostata automaticamente a 50 Hz per comparazione della misura con limite normativo. Qualora si desiderasse un confronto con limiti a frequenza diversa, servirsi dell'inserimento manuale della misura modificando il valore di frequenza!";

            } else if(vals.ContainsKey("Last average") && vals["Probe frequencies"].Contains("GHz") && vals["Units"].Contains("T")) {
                //4 - PROBE HIGH FREQ LF FILTER OFF.
                _type = "Magnetico";
                // High-frequency probes set no frequency, so `_hz` stays 0 and `_unitFreq` keeps
                // its default.
                _isHighFreq = true;
                if(vals["Units"].Contains("uT")) _unitValue = UnitValueEnumCEM.MicroTesla;
                else if(vals["Units"].Contains("mT")) _unitValue = UnitValueEnumCEM.MilliTesla;
                else _unitValue = UnitValueEnumCEM.Tesla;
                _value = double.Parse(vals["Last average"], System.Globalization.CultureInfo.InvariantCulture);

            } else if(vals.ContainsKey("Last average") && vals["Probe frequencies"].Contains("GHz") && vals["Units"].Contains("V/m")) {
                //4 - PROBE HIGH FREQ LF FILTER OFF.
                _type = "Elettrico";
                _isHighFreq = true;
                if(vals["Units"].Contains("kV/m")) _unitValue = UnitValueEnumCEM.KiloVoltPerMeter;
                else _unitValue = UnitValueEnumCEM.VoltPerMeter;
                _value = double.Parse(vals["Last average"], System.Globalization.CultureInfo.InvariantCulture);
            }

            // Runs after classification. An empty series leaves `IsPossibleGraph` false.
            SetupDataForGraph();
        }
        /// <summary>
        /// Reads the whole file as ISO-8859-1 on every call; the text readers call it once per
        /// marker they try.
        /// </summary>
        private bool IsStringInFile(string input, string filepath) {
            var readText = File.ReadAllText(filepath, System.Text.Encoding.GetEncoding("iso-8859-1"));
            if(readText.Contains(input)) return true;
            return false;
        }
        private void SetupDataForGraph() {
            if(!XsForGraph.Any() || !YsForGraph.Any()) return;
            IsPossibleGraph = true;
            //for time based graphs setup the xs first point as 0 and subsequent points in seconds.
            if(!_frequencyDomain) { //because freq domain is freq versus value
                // OLE Automation dates count days, so subtracting the first one gives elapsed
                // time. For example, 45000.5 followed by 45000.5000115741 becomes 0 and about 1
                // second.
                DateTime offsetTime = DateTime.FromOADate(XsForGraph[0]);
                for(int i = 0; i < XsForGraph.Count; i++) {
                    DateTime thisTimestamp = DateTime.FromOADate(XsForGraph[i]);
                    XsForGraph[i] = (thisTimestamp - offsetTime).TotalSeconds;
                }
            }
        }
        /// <summary>
        /// An empty separator array splits on any whitespace, and RemoveEmptyEntries drops the
        /// gaps, so "1.2  +5 s" becomes ["1.2", "+5", "s"].
        /// </summary>
        private static List<string> SplitTokens(string text) {
            return new List<string>(text.Split(new char[0], StringSplitOptions.RemoveEmptyEntries));
        }
        /// <summary>
        /// Token 0 is the summary value and is skipped. A token containing "+" is a time offset
        /// whose unit is read from the following token. Integer offsets are used as-is for "s";
        /// offsets with a comma are scaled by 6 for "m" or 360 for "h". Any token containing a dot
        /// becomes a y value.
        /// </summary>
        private void AddTimeSeries(List<string> tokens, CultureInfo culture) {
            for(int i = 1; i < tokens.Count; i++) {
                if(tokens[i].Contains("+") && !tokens[i].Contains(",")) {
                    if(tokens[i + 1].Contains("s")) _xsForGraph.Add(int.Parse(tokens[i], culture));
                } else if(tokens[i].Contains("+") && tokens[i].Contains(",")) {
                    if(tokens[i + 1].Contains("m")) _xsForGraph.Add((int)(double.Parse(tokens[i], culture) * 6));
                    else if(tokens[i + 1].Contains("h")) _xsForGraph.Add((int)(double.Parse(tokens[i], culture) * 360));
                }
                if(tokens[i].Contains(".")) _ysForGraph.Add(double.Parse(tokens[i], culture));
            }
        }
        /// <summary>
        /// Starts after the last occurrence of the marker. The first token after it is returned as
        /// the value, and the remaining tokens feed the time series.
        /// </summary>
        private double ReadValueAndTimeSeries(string filepath, string marker) {
            var content = File.ReadAllText(filepath);
            var tokens = SplitTokens(content.Substring(content.LastIndexOf(marker) + marker.Length));
            var culture = CultureInfo.InvariantCulture;
            var value = double.Parse(tokens[0], culture);
            AddTimeSeries(tokens, culture);
            return value;
        }
        /// <summary>
        /// Only tokens containing ':' are treated as times, and they are parsed with the current
        /// culture.
        /// </summary>
        private static List<DateTime> ParseTimes(List<string> tokens) {
            var times = new List<DateTime>();
            foreach(var token in tokens)
                if(token.Contains(":")) times.Add(DateTime.Parse(token));
            return times;
        }
        /// <summary>
        /// Builds the series from the text after the last "RMS:" and returns its largest y. `Max`
        /// throws InvalidOperationException when no y value was found.
        /// </summary>
        private double GetValueFreqAnalysisFromR53(string filepath) {
            IsPossibleGraph = true;
            _typeValue = "none";
            var content = File.ReadAllText(filepath);
            var tokens = SplitTokens(content.Substring(content.LastIndexOf("RMS:") + 4));
            AddTimeSeries(tokens, CultureInfo.InvariantCulture);
            return _ysForGraph.Max();
        }
        /// <summary>
        /// Prefers the marker with a colon and skips exactly its length, 13 or 12 characters,
        /// before splitting.
        /// </summary>
        private static List<string> GetHighestPeakTokens(string filepath) {
            var content = File.ReadAllText(filepath);
            string tail;
            if(content.Contains("Highest Peak:")) tail = content.Substring(content.LastIndexOf("Highest Peak:") + 13);
            else tail = content.Substring(content.LastIndexOf("Highest Peak") + 12);
            return SplitTokens(tail);
        }
        private double GetHzFreqAnalysisFromTxt(string filepath) {
            var tokens = GetHighestPeakTokens(filepath);
            // The fourth token after the marker is the peak frequency; it is snapped to a 50 Hz
            // harmonic by `SmoothHz`.
            var hz = double.Parse(tokens[3], CultureInfo.InvariantCulture);
            return SmoothHz(hz);
        }
        private double GetValueFreqAnalysisFromTxt(string filepath) {
            var tokens = GetHighestPeakTokens(filepath);
            return double.Parse(tokens[0], CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// The column is chosen from the absolute token index modulo `columns`, so `firstIndex`
        /// must be a multiple of `columns` for the frequency to land in x. With 4 and 2, tokens 4,
        /// 6, 8… become x and tokens 5, 7, 9… become y.
        /// </summary>
        private void AddColumns(List<string> tokens, int firstIndex, int columns, CultureInfo culture) {
            for(int i = firstIndex; i < tokens.Count; i++) {
                if(i % columns == 0) XsForGraph.Add(double.Parse(tokens[i], culture));
                if(i % columns == 1) YsForGraph.Add(double.Parse(tokens[i], culture));
            }
        }
        private void PrepareGraphForFreqAnalysisFromTxt(string filepath) {
            IsPossibleGraph = true;
            var content = File.ReadAllText(filepath);
            // Starts at the last "Freq" header. A "*" anywhere in the table marks an overrange
            // reading and aborts with an exception.
            var tokens = SplitTokens(content.Substring(content.LastIndexOf("Freq")));
            if(tokens.Contains("*")) throw new Exception("Misura overrange");
            var culture = CultureInfo.InvariantCulture;
            bool hasAxes = tokens.Contains("X") && tokens.Contains("Y") && tokens.Contains("Z");
            bool noAxes = !tokens.Contains("X") && !tokens.Contains("Y") && !tokens.Contains("Z");
            bool hasLimit = tokens.Contains("Limit");
            // The header layout decides how many tokens to skip and how many values each row has.
            // Without axes but with a limit, rows have 3 values; with X/Y/Z axes, 5, or 6 with a
            // limit; otherwise 2.
            if(noAxes && hasLimit) AddColumns(tokens, 6, 3, culture);
            else if(hasAxes && !hasLimit) AddColumns(tokens, 10, 5, culture);
            else if(hasAxes && hasLimit) AddColumns(tokens, 12, 6, culture);
            else AddColumns(tokens, 4, 2, culture);
        }
        /// <summary>
        /// RMS is preferred over Average. If neither marker is present the result is 0,
        /// `_typeValue` is unchanged, and `IsPossibleGraph` is still true.
        /// </summary>
        private double GetValueHighFreq(string filepath) {
            IsPossibleGraph = true;
            double value = 0;
            if(IsStringInFile("RMS:", filepath)) {
                _typeValue = "RMS";
                value = ReadValueAndTimeSeries(filepath, "RMS:");
            } else if(IsStringInFile("Average:", filepath)) {
                _typeValue = "Average";
                value = ReadValueAndTimeSeries(filepath, "Average:");
            }
            return value;
        }
        private double GetValue24Hours(string filepath) {
            double value = 0;
            if(IsStringInFile("Median", filepath)) {
                _typeValue = "Mediana";
                // The Italian rate label is rewritten so the same "Rate:" marker works for both
                // languages.
                var content = File.ReadAllText(filepath).Replace("Velocità", "Rate");
                var tokens = SplitTokens(content.Substring(content.LastIndexOf("Time") + 4));
                _isTimeOrdered = CheckIfTimeIsOrdered(ParseTimes(tokens));
                tokens = SplitTokens(content.Substring(content.LastIndexOf("Median") + 6));
                var culture = CultureInfo.InvariantCulture;
                var rxNonNumeric = new Regex(@"[^\d,.]+");
                // Strips everything but digits, commas and dots, then turns the comma into a
                // decimal point, so "12,5uT" parses as 12.5.
                tokens[0] = rxNonNumeric.Replace(tokens[0], "");
                tokens[0] = tokens[0].Replace(",", ".");
                value = double.Parse(tokens[0], culture);
                if(_isTimeOrdered) {
                    IsPossibleGraph = true;
                    tokens = SplitTokens(content.Substring(content.LastIndexOf("Rate:") + 5));
                    // Each timestamp token becomes x = step × rate, so with a rate of 5 the points
                    // fall at 5, 10, 15…. Y values take either a dot or a decimal comma.
                    int rate = int.Parse(CleanStringOfNonDigits(tokens[0]));
                    int step = 1;
                    for(int i = 3; i < tokens.Count; i++) {
                        if(tokens[i].Contains(":") && !tokens[i].Contains(",")) _xsForGraph.Add(step++ * rate);
                        else if(tokens[i].Contains(".")) _ysForGraph.Add(double.Parse(tokens[i], culture));
                        else if(tokens[i].Contains(",")) _ysForGraph.Add(double.Parse(tokens[i].Replace(",", "."), culture));
                    }
                }
            } else if(IsStringInFile("RMS:", filepath)) {
                IsPossibleGraph = true;
                _typeValue = "RMS";
                value = ReadValueAndTimeSeries(filepath, "RMS:");
            } else if(IsStringInFile("Average:", filepath)) {
                IsPossibleGraph = true;
                _typeValue = "Average";
                value = ReadValueAndTimeSeries(filepath, "Average:");
            }
            return value;
        }
        /// <summary>
        /// The two medians follow "Median W" at token positions 0 and 3. The first is stored as the
        /// second value, labelled "Mediana W"; the other is returned as the main value, labelled
        /// "Mediana H".
        /// </summary>
        private double GetValue24HoursFromNewFile(string filepath) {
            var content = File.ReadAllText(filepath).Replace("Velocità", "Rate");
            var tokens = SplitTokens(content.Substring(content.LastIndexOf("Time") + 4));
            _isTimeOrdered = CheckIfTimeIsOrdered(ParseTimes(tokens));
            tokens = SplitTokens(content.Substring(content.LastIndexOf("Median W") + 8));
            var culture = CultureInfo.InvariantCulture;
            var rxNonNumeric = new Regex(@"[^\d,.]+");
            tokens[0] = rxNonNumeric.Replace(tokens[0], "");
            tokens[3] = rxNonNumeric.Replace(tokens[3], "");
            double firstMedian = double.Parse(tokens[0], culture);
            double secondMedian = double.Parse(tokens[3], culture);
            _typeValue = "Mediana H";
            _secondValue = firstMedian;
            _typeSecondValue = "Mediana W";
            if(_isTimeOrdered) {
                IsPossibleGraph = true;
                // The substring keeps "Rate:" itself, so the rate is token 1 and token 2 shows
                // whether an "Id" column is present.
                tokens = SplitTokens(content.Substring(content.LastIndexOf("Rate:")));
                int rate = int.Parse(CleanStringOfNonDigits(tokens[1]));
                int firstValueIndex, columns;
                // With an Id column, each row spans 11 tokens and the first value sits at index
                // 39; without it, 10 and 37. With the second layout, values are read at 37, 47,
                // 57….
                if(tokens[2] == "Id") {
                    firstValueIndex = 39;
                    columns = 11;
                } else {
                    firstValueIndex = 37;
                    columns = 10;
                }
                int step = 1;
                for(int i = 2; i < tokens.Count; i++) {
                    if(tokens[i].Contains(":")) {
                        _xsForGraph.Add(step++ * rate);
                    } else if(i - firstValueIndex >= 0 && (i - firstValueIndex) % columns == 0) {
                        tokens[i] = tokens[i].Replace(",", ".");
                        // When the value cannot be parsed, the most recent x is dropped so that x
                        // and y stay paired.
                        if(double.TryParse(tokens[i], out double parsed)) _ysForGraph.Add(double.Parse(tokens[i], culture));
                        else _xsForGraph.RemoveAt(_xsForGraph.IndexOf(_xsForGraph.Last()));
                    }
                }
            } else {
                IsPossibleGraph = false;
            }
            return secondMedian;
        }
        /// <summary>
        /// Returns the time of day in milliseconds, so "01:02:03.004" gives 3600000 + 120000 + 3000
        /// + 4 = 3723004.
        /// </summary>
        private double CalculateMillisTotal(string input) {
            DateTime time = DateTime.Parse(input);
            return 0d + time.Hour * 3600000 + time.Minute * 60000 + time.Second * 1000 + time.Millisecond;
        }
        /// <summary>
        /// Counts the places where the time of day goes backwards between neighbours. Up to 3 are
        /// tolerated, so a single midnight rollover still counts as ordered, and an empty or
        /// one-item list is ordered.
        /// </summary>
        private bool CheckIfTimeIsOrdered(List<DateTime> time) {
            int outOfOrder = 0;
            int maxOutOfOrder = 3;
            for(int i = 0; i < time.Count - 1; i++)
                if(time[i].TimeOfDay > time[i + 1].TimeOfDay) outOfOrder++;
            return outOfOrder <= maxOutOfOrder;
        }
        private double SmoothHz(double input) {
            double result = input;
            if(input > 45 || input < 2005) {
                // Snaps to a multiple of 50 within ±5 for harmonics 1 to 40, so 148.7 becomes 150
                // and 127 is returned unchanged.
                for(int harmonic = 1; harmonic <= 40; harmonic++) {
                    if(input - harmonic * 50 > -5 && input - harmonic * 50 < 5) result = harmonic * 50d;
                }
            }
            return result;
        }
        /// <summary>
        /// The first matching substring wins, and text matching none of them yields an empty
        /// string.
        /// </summary>
        private string GetLimitFromFile(string content) {
            if(content.Contains("EU 2013/35/EU Low AL")) return "2013/35 LOW";
            if(content.Contains("EU 2013/35/EU Limb AL")) return "2013/35 LIMBS";
            if(content.Contains("EU 2013/35/EU High AL")) return "2013/35 HIGH";
            if(content.Contains("ICNIRP 2010 Gen. Public LF")) return "GENERAL PUBLIC '10";
            if(content.Contains("ICNIRP 2010 Occupational LF")) return "OCCUPATIONAL '10";
            if(content.Contains("ICNIRP 1998 Gen. Public LF")) return "GENERAL PUBLIC '98";
            if(content.Contains("ICNIRP 1998 Occupational LF")) return "OCCUPATIONAL '98";
            return "";
        }
        private string CleanStringOfNonDigits(string s) {
            // Null or empty input is returned unchanged.
            if(string.IsNullOrEmpty(s)) return s;
            return rxNonDigits.Replace(s, "");
        }
        public string Format => _format;
        public bool IsWeightedPeak => _isWeightedPeak;
        public bool IsFreqAnalysis => _isFreqAnalysis;
        public bool IsStaticField => _isStaticField;
        public bool IsHighFreq => _isHighFreq;
        public bool Is24Hours => _is24Hours;
        public string Type => _type;
        public string Limit => _limit;
        public UnitFreqEnumCEM UnitFreq => _unitFreq;
        public double Hz => _hz;
        public UnitValueEnumCEM UnitValue => _unitValue;
        public double Value => _value;
        public double SecondValue => _secondValue;
        /// <summary>
        /// Set internally by `SetupDataForGraph` and the text readers; callers may also change it.
        /// </summary>
        public bool IsPossibleGraph { get => _isPossibleGraph; set => _isPossibleGraph = value; }
        public List<double> XsForGraph => _xsForGraph;
        public List<double> YsForGraph => _ysForGraph;
        public List<double> SecondYsForGraph => _secondYsForGraph;
        public string OutputMessage { get => _outputMessage; set => _outputMessage = value; }
        public string TypeValue { get => _typeValue; set => _typeValue = value; }
        public string TypeSecondValue { get => _typeSecondValue; set => _typeSecondValue = value; }
    }
}
