/*
 * Builds a complete ROA document in memory and round-trips it through XmlSerializer via a string.
 * The document holds one measure point with one descriptor, two analyzed measures, graphs, a photo
 * and a job description. The checks cover plain fields, the keyed job description, the measure
 * order, the values set by Calculator, and the graph and photo lists. Each part is expected to
 * survive writing and reading.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using PelnoDor.Models;
using Xunit;

namespace PelnoDor.Tests
{
    public class RoaDocumentTests
    {
        [Fact]
        public void RoaDocumentRoundTripsThroughRsfXml()
        {
            // The it-IT culture is why the expected strings below use a comma as the decimal
            // separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("it-IT");
            var md = new MeasureDescriptor { Description = "Forno", Distance = 1.5, UnitDistance = UnitDistanceEnum.m };
            // The o measure is added before the a measure, and the order check after reading
            // expects a first, so AddSorted is expected to place them.
            md.AddSorted(md.List, new Calculator(new Measure { LawLimit = LawLimitEnum.o, UnitTime = UnitTimeEnum.s, Time = 10, Value = 4000 }).MeasureAnalyzed);
            md.AddSorted(md.List, new Calculator(new Measure { LawLimit = LawLimitEnum.a, UnitTime = UnitTimeEnum.ore, Time = 8, Value = 0.01, CountsValue = true }).MeasureAnalyzed);
            // Builds the descriptor's graphs from its measures; the graph count before serializing
            // is compared with the count after reading.
            md.UpdateGraphsAfterAdding();
            md.PhotosList.Add(new Photo { Location = "/tmp/forno.jpg" });
            var point = new MeasurePointROA { Place = "Fonderia", Type = "Forno a induzione", DescList = new ObservableCollection<MeasureDescriptor> { md } };
            // The job description is keyed by its name, and the same key is used to look it up
            // after reading.
            point.SelectedJobDescription.Add("Fonditore", new JobDescription { Name = "Fonditore", Description = "Colata" });
            var doc = new DocROA { DocumentNumber = "ROA-7", Date = "03/02/2026", DocList = new ObservableCollection<MeasurePointROA> { point },
                DocVirtualPointsList = new ObservableCollection<MeasurePointROA>(), CompanySelected = new Company { ID = 3, Name = "Fonderie Srl" } };

            var serializer = new XmlSerializer(typeof(DocROA));
            var xml = new StringWriter();
            serializer.Serialize(xml, doc);
            // Deserializing the written text gives a separate object graph, so every check below
            // reads values that went through the XML.
            var back = (DocROA)serializer.Deserialize(new StringReader(xml.ToString()));

            Assert.Equal("ROA-7", back.DocumentNumber);
            Assert.Equal(3, back.CompanySelected.ID);
            MeasurePointROA p = Assert.Single(back.DocList);
            Assert.Equal("Colata", p.SelectedJobDescription["Fonditore"].Description);
            MeasureDescriptor d = Assert.Single(p.DescList);
            Assert.Equal(1.5, d.Distance);
            Assert.Equal(new[] { LawLimitEnum.a, LawLimitEnum.o }, new[] { d.List[0].LawLimit, d.List[1].LawLimit });
            Measure a = d.List[0];
            Assert.True(a.CountsValue);
            // The outcome, time limit, formatted value, wavelength and limit value were set by
            // Calculator before writing and are expected unchanged after reading.
            Assert.False(a.Outcome);
            Assert.Equal("50 min", a.TimeLimit);
            Assert.Equal("2,88E+02", a.FinalValueString);
            Assert.Equal("180-400 nm", a.WaveLenght);
            Assert.Equal(35565.59, d.List[1].LimitValue);
            Assert.Equal(md.GraphsList.Count, d.GraphsList.Count);
            // The graph's Parent label joins the descriptor's description with its distance and
            // unit.
            Assert.Equal("Forno - 1,5 m", d.GraphsList[0].Parent);
            Assert.Equal("/tmp/forno.jpg", d.PhotosList[0].Location);
        }
    }
}
