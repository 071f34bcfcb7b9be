/*
 * Window for ROA measures; its code-behind only loads the XAML layout.
 */
using System.Windows;

namespace PelnoDor.Views
{
    public partial class MeasuresROAView : Window
    {
        public MeasuresROAView()
        {
            InitializeComponent();
        }
    }
}
