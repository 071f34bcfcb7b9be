/*
 * Loads the image file at a graph's Location into a frozen WPF bitmap and exposes the graph and
 * the bitmap for binding. GraphImage stays null until BuildImagePanel runs.
 */
using System;
using System.Windows.Media.Imaging;
using PelnoDor.Models;

namespace PelnoDor.ViewModels
{
    public class GraphViewModel : ViewModelBase
    {
        private Graph _graph;

        private BitmapImage _graphImage;

        public GraphViewModel(Graph g)
        {
            _graph = g;
        }

        public void BuildImagePanel()
        {
            try
            {
                _graphImage = new BitmapImage();

                using (var stream = new System.IO.FileStream(_graph.Location, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    _graphImage.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the bitmap stays usable
                    // after the using block closes the file.
                    _graphImage.CacheOption = BitmapCacheOption.OnLoad;
                    _graphImage.StreamSource = stream;
                    _graphImage.EndInit();
                }

                _graphImage.Freeze();   //this makes image thread aware and important to complete before loading image in UI
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public Graph Graph { get => _graph; set { _graph = value; OnPropertyChanged("Graph"); } }
        /// <summary>
        /// Unlike Graph, setting GraphImage raises no change notification.
        /// </summary>
        public BitmapImage GraphImage { get => _graphImage; set => _graphImage = value; }
    }
}
