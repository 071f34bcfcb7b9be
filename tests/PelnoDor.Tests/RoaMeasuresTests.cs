/*
 * Exercises the two ways measures reach a MeasureDescriptor. One is importing the six quantities
 * through MeasuresROAViewModel, which is expected to produce seven law-limit measures chosen by
 * the exposure time. The other is entering single measures through MeasurePointViewModel. Each
 * test builds a descriptor, runs the view model's commands through Execute, and checks the measure
 * list, the limits, outcomes and time limits computed for it, and its graphs. Several tests check
 * that bad input leaves the measure list empty.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Practices.Prism.Commands;
using PelnoDor.Models;
using PelnoDor.ViewModels;
using Xunit;

namespace PelnoDor.Tests
{
    public class RoaMeasuresTests
    {
        public RoaMeasuresTests()
        {
            // Under it-IT, "1,2" and "1,5" below are decimals and expected strings such as
            // "5,00E+03" use a comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
            Database.Create();
        }

        // The program's notices go through DialogCoordinator, which throws here since no view is registered.
        private static void Execute(DelegateCommand command)
        {
            // Only the notice failure is swallowed, and any other exception fails the test. A
            // command that raises a notice stops there, so the assertions see what it had done up
            // to that point.
            try
            {
                command.Execute();
            }
            catch (InvalidOperationException e) when (e.Message.StartsWith("Context is not registered"))
            {
            }
        }

        /// <summary>
        /// B is fixed at 0.1, and Ghi and Jkl at 10. The calculated values are computed from the
        /// six quantities first, then the exposure time and unit that Insert uses are set.
        /// </summary>
        private static MeasureDescriptor Import(string time, UnitTimeEnum unit, double a, double cd, double mno)
        {
            var md = new MeasureDescriptor { Description = "Saldatrice" };
            var vm = new MeasuresROAViewModel(md) { AValue = a, BValue = 0.1, CdValue = cd, GhiValue = 10, JklValue = 10, MnoValue = mno };
            vm.ExternalCalculate();
            vm.Time = time;
            vm.UnitTimeSelected = unit;
            Execute(vm.Insert);
            return md;
        }

        [Fact]
        public void ImportOfShortExposureUsesLimitsCAndMAndTimesWhatIsOver()
        {
            // With ten minutes of exposure, the list is expected to hold c and m rather than d and
            // n.
            MeasureDescriptor md = Import("10", UnitTimeEnum.min, 0.002, 0.0785, 500);

            Assert.Equal(new[] { LawLimitEnum.a, LawLimitEnum.b, LawLimitEnum.c, LawLimitEnum.g, LawLimitEnum.j, LawLimitEnum.m, LawLimitEnum.o }, md.List.Select(m => m.LawLimit).ToArray());
            Measure a = md.List[0];
            // FinalValue is compared to six decimals. Here a false Outcome comes with a TimeLimit
            // string, while a true one, as for c, comes with null.
            Assert.Equal(57.6, a.FinalValue, 6);
            Assert.Equal(30, a.LimitValue);
            Assert.False(a.Outcome);
            Assert.Equal("4 ore", a.TimeLimit);
            Measure c = md.List[2];
            Assert.Equal(1666.67, c.LimitValue);
            Assert.True(c.Outcome);
            Assert.Null(c.TimeLimit);
            Measure m = md.List[5];
            Assert.Equal(148.48, m.LimitValue);
            Assert.False(m.Outcome);
            Assert.Equal("1 min", m.TimeLimit);
            Measure o = md.List[6];
            // The formatted value is in scientific notation with two decimals and the culture's
            // comma.
            Assert.Equal(5000, o.FinalValue);
            Assert.Equal("5,00E+03", o.FinalValueString);
            Assert.True(o.Outcome);
            Assert.Contains(md.GraphsList, g => g.GraphType == "Spettro Pesato - Sλ");
        }

        [Fact]
        public void ImportOfLongExposureFallsBackToLimitsDAndN()
        {
            // With four hours of exposure, d and n are expected where the ten-minute case had c
            // and m.
            MeasureDescriptor md = Import("4", UnitTimeEnum.ore, 0.0001, 1.0, 50);

            Assert.Equal(new[] { LawLimitEnum.a, LawLimitEnum.b, LawLimitEnum.d, LawLimitEnum.g, LawLimitEnum.j, LawLimitEnum.n, LawLimitEnum.o }, md.List.Select(m => m.LawLimit).ToArray());
            Measure d = md.List[2];
            Assert.Equal(100, d.LimitValue);
            Assert.False(d.Outcome);
            Assert.Equal("2 ore", d.TimeLimit);
            Measure n = md.List[5];
            Assert.Equal(100, n.LimitValue);
            Assert.True(n.Outcome);
        }

        [Fact]
        public void ImportOfExposureOfSecondsComputesLimitsGAndJ()
        {
            // At five seconds the chosen limits are expected to match the ten-minute case.
            MeasureDescriptor md = Import("5", UnitTimeEnum.s, 0.002, 1.0, 50);

            Assert.Equal(new[] { LawLimitEnum.a, LawLimitEnum.b, LawLimitEnum.c, LawLimitEnum.g, LawLimitEnum.j, LawLimitEnum.m, LawLimitEnum.o }, md.List.Select(m => m.LawLimit).ToArray());
        }

        [Fact]
        public void SolidAngleThatIsNotANumberKeepsTheLastAngleForTheRadiances()
        {
            var vm = new MeasuresROAViewModel(new MeasureDescriptor { Description = "Saldatrice" }) { CdValue = 2 };
            vm.ExternalCalculate();
            // The radiance from a valid solid angle is kept for comparison.
            double radiance = vm.CdCalculatedValue;
            try
            {
                // A non-numeric angle is expected to raise a notice, which throws here and is
                // caught, and to leave the previous angle in use.
                vm.SolidAngleStr = "x";
            }
            catch (InvalidOperationException e) when (e.Message.StartsWith("Context is not registered"))
            {
            }
            // Recalculating with that previous angle must give the same radiance.
            vm.ExternalCalculate();

            Assert.Equal(radiance, vm.CdCalculatedValue);
        }

        [Fact]
        public void ImportWithExposureTimeNotAWholeNumberAddsNoMeasure()
        {
            // Under it-IT "1,5" is one and a half minutes, which is not a whole number, so Insert
            // is expected to add nothing.
            MeasureDescriptor md = Import("1,5", UnitTimeEnum.min, 0.002, 1.0, 50);

            Assert.Empty(md.List);
        }

        [Fact]
        public void CountsGraphIsOneForDescriptorWithDistanceAndGoesWithItsMeasures()
        {
            var point = new MeasurePointROA();
            var vm = new MeasurePointViewModel(point, 1) { MeasureDescription = "Banco saldatura", Distance = "1,2", UnitDistanceSelected = UnitDistanceEnum.m };
            Execute(vm.AddMeasureDescriptor);
            vm.LawLimitSelected = LawLimitEnum.n;
            vm.UnitTimeSelected = UnitTimeEnum.ore;
            vm.Time = "2";
            vm.Value = "50";
            // Adding an n measure is expected to add an o measure after it, as the editor test
            // below also checks, so List[0] and List[1] are n and o.
            Execute(vm.AddMeasure);
            MeasureDescriptor md = point.DescList[0];

            vm.MSelected = md.List[0];
            // SetNoise is run on the first measure and again on the second after the distance
            // changes, and exactly one counts graph must still result.
            Execute(vm.SetNoise);
            vm.Distance = "1,5";
            Execute(vm.UpdateDistance);
            vm.MDSelected = md;
            vm.MSelected = md.List[1];
            Execute(vm.SetNoise);
            Assert.Single(md.GraphsList, g => g.GraphType == "Conteggi");

            // The second measure is deleted and then the first; once no measure is left, the
            // counts graph is expected to be gone too.
            vm.MSelected = md.List[1];
            Execute(vm.DeleteSelectedMeasure);
            vm.MSelected = md.List[0];
            Execute(vm.DeleteSelectedMeasure);
            Assert.DoesNotContain(md.GraphsList, g => g.GraphType == "Conteggi");
        }

        [Fact]
        public void ImportIsRefusedWithoutTimeOrOnDescriptorWithMeasures()
        {
            // An empty exposure time is refused.
            Assert.Empty(Import("", UnitTimeEnum.ore, 0.002, 1.0, 50).List);

            MeasureDescriptor md = Import("1", UnitTimeEnum.ore, 0.002, 1.0, 50);
            // A second import onto a descriptor that already holds seven measures must leave the
            // count at seven.
            var again = new MeasuresROAViewModel(md) { Time = "1" };
            Execute(again.Insert);
            Assert.Equal(7, md.List.Count);
        }

        [Fact]
        public void MeasurePointEditorAddsDescriptorAndMeasure()
        {
            var point = new MeasurePointROA { Place = "Reparto saldatura", Type = "Saldatrice", BrandModel = "TIG 200" };
            // The distance is typed as "0.5" with a dot and is still expected to read as 0.5 under
            // it-IT.
            var vm = new MeasurePointViewModel(point, 1) { MeasureDescription = "Banco 1", Distance = "0.5", UnitDistanceSelected = UnitDistanceEnum.m };
            Execute(vm.AddMeasureDescriptor);

            MeasureDescriptor md = Assert.Single(point.DescList);
            Assert.Equal(0.5, md.Distance);
            // The new descriptor becomes the selection, which is where AddMeasure below adds.
            Assert.Same(md, vm.MDSelected);

            vm.LawLimitSelected = LawLimitEnum.n;
            vm.UnitTimeSelected = UnitTimeEnum.ore;
            vm.Time = "2";
            // Exponent notation with the comma: 1,5e2 is 150.
            vm.Value = "1,5e2";
            Execute(vm.AddMeasure);

            Assert.Equal(new[] { LawLimitEnum.n, LawLimitEnum.o }, md.List.Select(m => m.LawLimit).ToArray());
            Assert.Equal(150, md.List[0].Value);
            Assert.False(md.List[0].Outcome);
            // The n measure is expected to come out false with a nine-minute time limit, and the o
            // measure added with it to come out true.
            Assert.Equal("9 min", md.List[0].TimeLimit);
            Assert.True(md.List[1].Outcome);
        }

        [Fact]
        public void MeasurePointEditorRefusesTimeOutsideTheLimitRange()
        {
            var point = new MeasurePointROA();
            var vm = new MeasurePointViewModel(point, 1) { MeasureDescription = "Banco 2" };
            Execute(vm.AddMeasureDescriptor);

            vm.LawLimitSelected = LawLimitEnum.m;
            vm.UnitTimeSelected = UnitTimeEnum.s;
            // 1001 seconds is expected to fall outside the range accepted for the m limit, so
            // nothing is added.
            vm.Time = "1001";
            vm.Value = "10";
            Execute(vm.AddMeasure);

            Assert.Empty(point.DescList[0].List);
        }

        [Fact]
        public void MeasurePointEditorWithNoDescriptorSelectedAddsNothing()
        {
            var point = new MeasurePointROA();
            var vm = new MeasurePointViewModel(point, 1) { MeasureDescription = "Banco 3" };
            Execute(vm.AddMeasureDescriptor);
            // Clearing the selection leaves AddMeasure no descriptor to add to, even though the
            // point holds one.
            vm.MDSelected = null;
            vm.Time = "8";
            vm.Value = "1";

            Execute(vm.AddMeasure);

            Assert.Empty(point.DescList[0].List);
        }
    }
}
