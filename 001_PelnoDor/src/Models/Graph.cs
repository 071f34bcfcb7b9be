/*
 * Holds one chart of a measurement: the image path and status, shown through property-change
 * notifications, plus an OxyPlot model built from data. Both GenerateGraph and
 * GenerateAverageGraph replace PlotModel with a fresh white model with two dotted linear axes,
 * then add line series and horizontal reference lines. ExportPlotToPng writes the current
 * PlotModel to a file, so a generate call must come first.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace PelnoDor.Models
{
    /*
     * Classe inerente ad un grafico della misurazione (immagine caricata o generata dai dati dello strumento)
     */
    public class Graph : ModelBase
    {
        private string _location = "";
        private bool _status;

        public string GraphType { get; set; }
        public bool IsMain { get; set; }
        public string Parent { get; set; }
        public string LocationShort { get; set; }

        /// <summary>
        /// Left out of XML serialization, so after deserialization it stays null until a Generate
        /// method runs again.
        /// </summary>
        [XmlIgnore]
        public PlotModel PlotModel { get; set; }

        //Percorso dell'immagine del grafico
        public string Location
        {
            get { return _location; }
            set
            {
                _location = value;
                // LocationShort follows Location as the bare file name, and both changes are
                // announced.
                LocationShort = Path.GetFileName(value);
                OnPropertyChanged("Location");
                OnPropertyChanged("LocationShort");
            }
        }

        //Vero se l'immagine del grafico esiste o è stata generata
        public bool Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        //Crea il grafico della misura con l'eventuale seconda serie e le linee dei valori di riferimento
        public void GenerateGraph(List<double> xs, List<double> ys, List<double> secondYs, string xAxisTitle, string yAxisTitle, double value, string typeValue, double secondValue, string typeSecondValue)
        {
            PlotModel = NewPlotModel(xAxisTitle, yAxisTitle);
            // "none" means no reference value: the series has no title and the red line below is
            // skipped.
            PlotModel.Series.Add(NewSeries(xs, ys, typeValue == "none" ? null : typeValue));
            // A second series is drawn whenever secondYs is non-null, even if typeSecondValue is
            // empty.
            if (secondYs != null)
            {
                PlotModel.Series.Add(NewSeries(xs, secondYs, typeSecondValue));
            }
            if (typeValue != "none")
            {
                PlotModel.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Horizontal, Y = value, Text = typeValue + ": " + value, Color = OxyColors.Red });
            }
            // The green reference line depends only on typeSecondValue, not on whether a second
            // series exists.
            if (!string.IsNullOrEmpty(typeSecondValue))
            {
                PlotModel.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Horizontal, Y = secondValue, Text = typeSecondValue + ": " + secondValue, Color = OxyColors.Green });
            }
        }

        //Crea il grafico di due misure eseguite a distanze diverse con la linea del valore medio
        public void GenerateAverageGraph(List<double> xs, List<double> ys, List<double> secondXs, List<double> secondYs, string xAxisTitle, string yAxisTitle, double value, string firstTitle, string secondTitle)
        {
            PlotModel = NewPlotModel(xAxisTitle, yAxisTitle);
            PlotModel.Series.Add(NewSeries(xs, ys, firstTitle));
            PlotModel.Series.Add(NewSeries(secondXs, secondYs, secondTitle));
            // The mean line is always added here, labelled "Media: " followed by the value.
            PlotModel.Annotations.Add(new LineAnnotation { Type = LineAnnotationType.Horizontal, Y = value, Text = "Media: " + value, Color = OxyColors.Red });
        }

        public void ExportPlotToPng(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                // File.Create overwrites an existing file, and the image is always 1200 × 450
                // pixels.
                new OxyPlot.SkiaSharp.PngExporter { Width = 1200, Height = 450, UseTextShaping = false }.Export(PlotModel, stream);
            }
        }

        private static PlotModel NewPlotModel(string xAxisTitle, string yAxisTitle)
        {
            PlotModel model = new PlotModel { Background = OxyColors.White };
            model.Legends.Add(new OxyPlot.Legends.Legend { LegendPosition = OxyPlot.Legends.LegendPosition.TopRight });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Bottom, Title = xAxisTitle, MajorGridlineStyle = LineStyle.Dot });
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Left, Title = yAxisTitle, MajorGridlineStyle = LineStyle.Dot });
            return model;
        }

        private static LineSeries NewSeries(List<double> xs, List<double> ys, string title)
        {
            LineSeries series = new LineSeries { Title = title };
            // Points are paired up to the shorter list: 5 x values and 3 y values give 3 points.
            for (int i = 0; i < xs.Count && i < ys.Count; i++)
            {
                series.Points.Add(new DataPoint(xs[i], ys[i]));
            }
            return series;
        }
    }
}
