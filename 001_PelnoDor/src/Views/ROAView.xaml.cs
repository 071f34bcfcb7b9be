using System.Windows.Controls;
using PelnoDor.Models;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    public partial class ROAView : UserControl
    {
        // Il Messenger trattiene i destinatari in modo debole: la pagina resta viva finché vive la vista.
        private readonly DocumentPage<ROAViewModel, MeasurePointROA> _page;

        public ROAView()
        {
            InitializeComponent();
            _page = new DocumentPage<ROAViewModel, MeasurePointROA>(this, "SetupCalendarROA", DatesCalendar, JobList, PointsGrid, VirtualPointsGrid);
        }
    }
}
