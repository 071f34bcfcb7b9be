/*
 * Tests of the CEM measurements, run under the Italian culture. Each test builds a measuring
 * position with Descriptor, picks one slot by method, limit and field type, and then drives the
 * model in one of three ways: importing an instrument file through FileHandlerCEM, entering values
 * through a view-model's commands, or calling CalculatorCEM directly. It then checks the stored
 * value, unit and outcome. The graph tests draw PNG files in the temporary folder and delete them
 * at the end.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PelnoDor.Models;
using PelnoDor.ViewModels;
using Xunit;
using static PelnoDor.Shared.Enums;

namespace PelnoDor.Tests
{
    // CEM: instrument files, limits and outcomes, manual entry, RMS, averages, weighted peak, zonization, graphs.
    public class CemTests
    {
        /// <summary>
        /// Slot finds a method by exact name equality, so every method named in a test row must be
        /// one of these strings.
        /// </summary>
        private static readonly string[] Methods = { "Picco ponderato", "Analisi in frequenza o Wideband", "Campo statico", "Alta frequenza", "24 ore" };

        /// <summary>
        /// xUnit makes a new instance for each test, so the culture is set before every one. The
        /// manual-entry rows rely on it: "85,5" is expected to give 85.5.
        /// </summary>
        public CemTests()
        {
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
        }

        /// <summary>
        /// The path is taken from the base directory, so the Data folder has to be copied next to
        /// the test assembly.
        /// </summary>
        private static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        // A measuring position as the point editor makes it: the five methods with their slots.
        private static MeasureDescriptorCEM Descriptor()
        {
            MeasureDescriptorCEM md = new MeasureDescriptorCEM { Description = "Saldatrice" };
            foreach (string name in Methods)
                md.MethodsList.Add(new MethodCEM(name));
            return md;
        }

        /// <summary>
        /// Single throws unless exactly one measure matches, so a row naming an unknown combination
        /// fails here, before any assertion.
        /// </summary>
        private static MeasureCEM Slot(MeasureDescriptorCEM md, string method, string limit, string type)
        {
            return md.MethodsList.Single(x => x.Name == method).MeasuresList.Single(m => m.Limit == limit && m.Type == type);
        }

        /// <summary>
        /// Each row gives the expected value (compared to 6 decimals), the name of the
        /// UnitValueEnumCEM member and the outcome. For example, cem_wp.txt in the weighted-peak
        /// "2013/35 LOW" slot gives 15.2 Percentage and a passing outcome.
        /// </summary>
        [Theory]
        [InlineData("cem_wp.txt", "Picco ponderato", "2013/35 LOW", "Magnetico", 15.2, "Percentage", true)]
        [InlineData("cem_wp.xlsx", "Picco ponderato", "2013/35 LOW", "Magnetico", 23.4, "Percentage", true)]
        [InlineData("cem_spectrum.txt", "Analisi in frequenza o Wideband", "Lavoratori 2013/35", "Magnetico", 12.5, "MicroTesla", true)]
        [InlineData("cem_freq.r53", "Analisi in frequenza o Wideband", "DPCM 08/07/03 n. 200", "Magnetico", 0.125, "MicroTesla", true)]
        [InlineData("cem_static.txt", "Campo statico", "2013/35 LA DMIA (0.5 mT)", "Magnetico", 12.3, "MilliTesla", false)]
        [InlineData("cem_hf.r53", "Alta frequenza", "DPCM 08/07/03 n. 199", "Elettrico", 7.5, "VoltPerMeter", false)]
        [InlineData("cem_24h.txt", "24 ore", "DPCM 08/07/03 n. 200", "Magnetico", 0.045, "MicroTesla", true)]
        [InlineData("cem_24h_new.txt", "24 ore", "DPCM 08/07/03 n. 200", "Magnetico", 0.034, "MicroTesla", true)]
        [InlineData("cem_24h_kvm.txt", "24 ore", "DPCM 08/07/03 n. 200", "Elettrico", 6.2, "KiloVoltPerMeter", false)]
        public void FileImportReadsTheValueAndJudgesIt(string file, string method, string limit, string type, double value, string unit, bool outcome)
        {
            MeasureCEM m = Slot(Descriptor(), method, limit, type);
            m.FileLoc = Data(file);

            new FileHandlerCEM(m);

            Assert.True(m.IsUsed);
            Assert.Equal(value, m.Value, 6);
            Assert.Equal(unit, m.UnitValue.ToString());
            Assert.Equal(outcome, m.OutCome);
        }

        [Theory]
        [InlineData("cem_wp.txt", "Analisi in frequenza o Wideband", "Lavoratori 2013/35")]
        [InlineData("cem_wp.txt", "Picco ponderato", "2013/35 HIGH")]
        [InlineData("cem_spectrum.txt", "Picco ponderato", "2013/35 LIMBS")]
        public void FileImportRejectsAFileThatDoesNotFitTheSlot(string file, string method, string limit)
        {
            MeasureCEM m = Slot(Descriptor(), method, limit, "Magnetico");
            m.FileLoc = Data(file);

            // Assert.Throws needs the exact type Exception; a subclass would fail the test.
            Exception e = Assert.Throws<Exception>(() => new FileHandlerCEM(m));

            Assert.Equal("Il file selezionato non è valido!", e.Message);
            // A rejected file must leave the slot unused.
            Assert.False(m.IsUsed);
        }

        /// <summary>
        /// The same spectrum file gives a different percentage for each limit, compared to 2
        /// decimals. For example, 1.71 for "2013/35 LOW" and 25.1 for "GENERAL PUBLIC '98", and
        /// each one passes.
        /// </summary>
        [Theory]
        [InlineData("2013/35 LOW", 1.71)]
        [InlineData("2013/35 HIGH", 0.42)]
        [InlineData("GENERAL PUBLIC '98", 25.1)]
        public void WeightedPeakFromASpectrumSumsEachLineOverItsLimit(string limit, double index)
        {
            MeasureCEM m = Slot(Descriptor(), "Picco ponderato", limit, "Magnetico");
            m.FileLoc = Data("cem_spectrum.txt");

            new FileHandlerCEM(m);

            Assert.Equal(index, m.Value, 2);
            Assert.Equal(UnitValueEnumCEM.Percentage, m.UnitValue);
            Assert.True(m.OutCome);
        }

        /// <summary>
        /// The strings go through the view-model's parsing. "0,7" mT against the 0.5 mT limit gives
        /// 0.7 and fails, while "5E-2" gives 0.05 and passes. The frequency string is left empty in
        /// the Percentage and "Alta frequenza" rows.
        /// </summary>
        [Theory]
        [InlineData("Picco ponderato", "2013/35 LOW", "Magnetico", "85,5", "", "Percentage", 85.5, true)]
        [InlineData("Analisi in frequenza o Wideband", "Lavoratori 2013/35", "Magnetico", "1200", "50", "MicroTesla", 1200, false)]
        [InlineData("Campo statico", "2013/35 LA DMIA (0.5 mT)", "Magnetico", "0,7", "0", "MilliTesla", 0.7, false)]
        [InlineData("Campo statico", "2013/35 LA DMIA (0.5 mT)", "Magnetico", "5E-2", "0", "MilliTesla", 0.05, true)]
        [InlineData("Alta frequenza", "Lavoratori 2013/35", "Elettrico", "70", "", "VoltPerMeter", 70, false)]
        [InlineData("24 ore", "DPCM 08/07/03 n. 200", "Magnetico", "12", "50", "MicroTesla", 12, false)]
        public void ManualEntryStoresTheValueAndJudgesIt(string method, string limit, string type, string valueStr, string hzStr, string unit, double value, bool outcome)
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM m = Slot(md, method, limit, type);

            // The initializer sets every field before Confirm runs, and Enum.Parse turns the unit
            // name of the row into the enum value.
            new MeasureCEMViewModel(m, md, true) { ValueStr = valueStr, HzStr = hzStr, UnitValueSelected = (UnitValueEnumCEM)Enum.Parse(typeof(UnitValueEnumCEM), unit) }.Confirm.Execute();

            Assert.True(m.IsUsed);
            Assert.Equal(value, m.Value, 6);
            Assert.Equal(outcome, m.OutCome);
        }

        [Fact]
        public void ManualEntryExtendsAnHighFrequencyElectricValueToTheOtherLimitsJudgedAtTheNewFrequency()
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM m = Slot(md, "Alta frequenza", "Lavoratori 2013/35", "Elettrico");
            MeasureCEM sibling = Slot(md, "Alta frequenza", "Popolazione Racc. '99/519", "Elettrico");

            // The first entry has no frequency and the second has 2 MHz. The assertions check the
            // sibling after the second entry, so its single limit of 61.518 comes from 2 MHz.
            new MeasureCEMViewModel(m, md, true) { ValueStr = "30", HzStr = "" }.Confirm.Execute();
            new MeasureCEMViewModel(m, md, true) { ValueStr = "30", HzStr = "2", UnitFreqSelected = UnitFreqEnumCEM.MHz }.Confirm.Execute();

            Assert.Equal(30, sibling.Value);
            Assert.Single(sibling.LawLimitsValues);
            Assert.Equal(61.518, sibling.LawLimitsValues[0], 3);
            Assert.True(sibling.OutCome);
        }

        /// <summary>
        /// The expected limits, in µT at value 200, are 18000 at 50 Hz, 900 at 1000 Hz and 300 at
        /// 10000 Hz. Since 200 is at most each of them, every row expects a pass.
        /// </summary>
        [Theory]
        [InlineData(50, 18000)]
        [InlineData(1000, 900)]
        [InlineData(10000, 300)]
        public void LimbsLimitFollowsTheDirectiveBands(double hz, double limit)
        {
            MeasureCEM m = new MeasureCEM { ParentMethod = "Analisi in frequenza o Wideband", Limit = "2013/35 LIMBS", Type = "Magnetico", UnitValue = UnitValueEnumCEM.MicroTesla, Hz = hz, Value = 200 };

            // CalculatorCEM fills LawLimitsValues and OutCome on the measure it is given; nothing
            // is returned.
            new CalculatorCEM(m);

            Assert.Equal(limit, m.LawLimitsValues.Single(), 6);
            Assert.Equal(200 <= limit, m.OutCome);
        }

        // The notice that the value was extended to the other limits needs a view: without one its exception is dropped here.
        private sealed class NoViewContext : SynchronizationContext
        {
            /// <summary>
            /// Posted callbacks are dropped: they are neither run nor queued.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }

        /// <summary>
        /// Worked example: 1.2 kV/m, 1500 V/m and 900 V/m, all in V/m, give squares summing to
        /// 4,500,000. That sum divided by 3 is 1,500,000, whose root is 1224.74 V/m. This is above
        /// 1000, so it is stored as 1.225 kV/m, which the exact assertion below checks.
        /// </summary>
        [Fact]
        public void RmsOfThreeHeightsIsStoredInKilovoltPerMetreAboveOneThousand()
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM m = Slot(md, "Alta frequenza", "Lavoratori 2013/35", "Elettrico");
            RMSThreeHighsCalculationViewModel vm = new RMSThreeHighsCalculationViewModel(m, md);
            SynchronizationContext old = SynchronizationContext.Current;
            // The context is swapped only around the commands, and the previous one comes back in
            // finally, so later code on this thread keeps its own context.
            SynchronizationContext.SetSynchronizationContext(new NoViewContext());
            try
            {
                // The unit is chosen before each value, so the first height is read in kV/m and
                // the next two in V/m.
                vm.UnitValueSelected = UnitValueEnumCEM.KiloVoltPerMeter;
                vm.ValueStr = "1,2";
                vm.AddValues.Execute();
                vm.UnitValueSelected = UnitValueEnumCEM.VoltPerMeter;
                vm.ValueStr = "1500";
                vm.AddValues.Execute();
                vm.ValueStr = "900";
                vm.AddValues.Execute();
                vm.CalculateAndConfirm.Execute();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(old);
            }

            Assert.Equal(1.225, m.Value);
            Assert.Equal(UnitValueEnumCEM.KiloVoltPerMeter, m.UnitValue);
            Assert.True(m.IsResultOfRMSThreeHighgCalculation);
            Assert.False(m.OutCome);
            // The result also reaches the "DPCM 08/07/03 n. 199" electric slot of the same method.
            Assert.Equal(1.225, Slot(md, "Alta frequenza", "DPCM 08/07/03 n. 199", "Elettrico").Value);
        }

        [Fact]
        public void HeightValueWithNegativeExponentKeepsItsExponent()
        {
            MeasureDescriptorCEM md = Descriptor();
            RMSThreeHighsCalculationViewModel vm = new RMSThreeHighsCalculationViewModel(Slot(md, "Alta frequenza", "Lavoratori 2013/35", "Elettrico"), md);
            vm.UnitValueSelected = UnitValueEnumCEM.VoltPerMeter;
            vm.ValueStr = "2E-1";
            vm.AddValues.Execute();

            // "2E-1" must give 0.2 in the list, not 2 or 20.
            Assert.Equal(0.2, vm.Values.Single());
        }

        [Fact]
        public void AverageOfSeveralWeightedPeakFilesIsTheMeanOfTheirValues()
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM m = Slot(md, "Picco ponderato", "2013/35 LOW", "Magnetico");
            foreach (string file in new[] { "cem_wp.txt", "cem_wp2.txt" })
            {
                // Each file is parsed on its own into a detached measure flagged as part of the
                // average, and its value and unit are copied by hand.
                MeasureCEM x = new MeasureCEM { FileLoc = Data(file), ParentMethod = m.ParentMethod, Type = m.Type, Limit = m.Limit, IsUsefull = true, IsAverageMeasure = true };
                FileParserCEM fp = new FileParserCEM(x);
                x.Value = fp.Value;
                x.UnitValue = fp.UnitValue;
                m.AverageMeasures.Add(x);
            }
            m.IsUsed = true;

            new MeasureCEMAverageViewModel(m, md).Confirm.Execute();

            // cem_wp.txt gives 15.2 (see the import test), so a mean of 18.6 expects cem_wp2.txt
            // to give 22.0, since (15.2 + 22.0) / 2 = 18.6.
            Assert.Equal(18.6, m.Value, 6);
            Assert.True(m.IsResultOfAverageMeasure);
            Assert.True(m.OutCome);
            // Confirm gives the two measures the distances 10 and 30, in list order.
            Assert.Equal(new double[] { 10, 30 }, m.AverageMeasures.Select(x => x.DistanceForAverageMeasure));
        }

        /// <summary>
        /// Each row gives the percentages for three limits, and -1 leaves that slot unused. Compare
        /// the first two rows: 60 fails to reach Zone0 at confidence 50, but 40 reaches it at 100.
        /// When no slot is used, the result is NoZone.
        /// </summary>
        [Theory]
        [InlineData(40, 20, -1, 100, Zones.Zone0)]
        [InlineData(120, 50, -1, 100, Zones.Zone1a)]
        [InlineData(60, 20, -1, 50, Zones.Zone1a)]
        [InlineData(-1, 150, 50, 100, Zones.Zone1b)]
        [InlineData(-1, 200, 130, 100, Zones.Zone2)]
        [InlineData(50, 150, -1, 100, Zones.Conflicted)]
        [InlineData(-1, -1, -1, 100, Zones.NoZone)]
        public void ZonizationComparesTheMeasuresWithTheConfidenceShareOfEachLimit(double population, double low, double high, int confidence, Zones zone)
        {
            MethodCEM method = new MethodCEM("Picco ponderato");
            foreach (Tuple<string, double> t in new[] { Tuple.Create("GENERAL PUBLIC '98", population), Tuple.Create("2013/35 LOW", low), Tuple.Create("2013/35 HIGH", high) })
            {
                if (t.Item2 < 0)
                    continue;
                MeasureCEM m = method.MeasuresList.Single(x => x.Limit == t.Item1 && x.Type == "Magnetico");
                m.UnitValue = UnitValueEnumCEM.Percentage;
                m.Value = t.Item2;
                m.IsUsed = true;
                // The outcome has to be computed for each slot before zonization reads it.
                new CalculatorCEM(m);
            }

            Assert.Equal(zone, method.CalculateZonization(confidence));
        }

        // Imports the file into the slot with the automatic graph wanted, drawn to a new temporary PNG.
        private static string ImportWithAutomaticGraph(MeasureCEM m, string file)
        {
            // A GUID name keeps the files of different tests apart. The path is returned so that
            // the caller deletes the file.
            string png = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            m.FileLoc = Data(file);
            new FileHandlerCEM(m);
            m.IsWantedAutoGraph = true;
            m.Graph.Location = png;
            return png;
        }

        [Fact]
        public void ImportedFileWithAutomaticGraphIsDrawnAsPng()
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM m = Slot(md, "Picco ponderato", "2013/35 LOW", "Magnetico");
            string png = ImportWithAutomaticGraph(m, "cem_wp.txt");

            // After this call, the imported measure's graph must be the only entry in the list,
            // marked done, and its file must start with the PNG signature.
            md.UpdateGraphsAfterAdding();

            Assert.Same(m.Graph, md.GraphsList.Single());
            Assert.True(m.Graph.Status);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, File.ReadAllBytes(png).Take(4));
            File.Delete(png);
        }

        [Fact]
        public void ListedGraphOfAThreeHeightsResultIsDroppedAndTheNextMeasureGetsItsGraph()
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM rms = Slot(md, "Alta frequenza", "Lavoratori 2013/35", "Elettrico");
            // A measure that results from the three-height calculation, with a graph already
            // listed under its type, must lose that listed graph.
            rms.IsUsed = rms.IsResultOfRMSThreeHighgCalculation = true;
            md.GraphsList.Add(new Graph { GraphType = "Alta frequenza - Elettrico" });
            MeasureCEM m = Slot(md, "24 ore", "DPCM 08/07/03 n. 200", "Magnetico");
            string png = ImportWithAutomaticGraph(m, "cem_24h.txt");

            md.UpdateGraphsAfterAdding();

            Assert.Same(m.Graph, md.GraphsList.Single());
            File.Delete(png);
        }

        [Fact]
        public void AverageGraphIsDrawnOnTheListedGraphOfAReopenedDocument()
        {
            MeasureDescriptorCEM md = Descriptor();
            MeasureCEM m = Slot(md, "Picco ponderato", "2013/35 LOW", "Magnetico");
            // A listed graph with the measure's type stands for a graph saved with a reopened
            // document. The drawing must go to that entry and its Location, not only to m.Graph.
            Graph listed = new Graph { GraphType = "Picco ponderato - 2013/35 LOW - Magnetico" };
            md.GraphsList.Add(listed);
            m.IsUsed = m.IsPossibleGraph = m.IsWantedAutoGraph = m.IsResultOfAverageMeasure = true;
            // Both series share the same two points, enough for the average graph with two
            // measures at distances 10 and 30.
            m.XsForGraph = m.SecondXsForGraph = new System.Collections.Generic.List<double> { 0, 1 };
            m.YsForGraph = m.SecondYsForGraph = new System.Collections.Generic.List<double> { 20, 30 };
            m.AverageMeasures.Add(new MeasureCEM { DistanceForAverageMeasure = 10 });
            m.AverageMeasures.Add(new MeasureCEM { DistanceForAverageMeasure = 30 });
            m.Graph.Location = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

            md.UpdateGraphsAfterAdding();

            Assert.True(listed.Status);
            Assert.True(File.Exists(listed.Location));
            File.Delete(listed.Location);
        }
    }
}
