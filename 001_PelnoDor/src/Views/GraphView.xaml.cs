/*
 * Code-behind for the graph window; it only loads the XAML layout.
 */
using System.Windows;

namespace PelnoDor.Views
{
    public partial class GraphView : Window
    {
        public GraphView()
        {
            InitializeComponent();
        }
    }
}
