using System.Windows.Controls;
using PelnoDor.Models;
using PelnoDor.ViewModels;

namespace PelnoDor.Views
{
    public partial class CEMView : UserControl
    {
        // Il Messenger trattiene i destinatari in modo debole: la pagina resta viva finché vive la vista.
        private readonly DocumentPage<CEMViewModel, MeasurePointCEM> _page;

        public CEMView()
        {
            InitializeComponent();
            _page = new DocumentPage<CEMViewModel, MeasurePointCEM>(this, "SetupCalendarCEM", DatesCalendar, JobList, PointsGrid, VirtualPointsGrid);
        }
    }
}
