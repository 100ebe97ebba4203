/*
 * Station header shown above a timetable column; TimeTableView creates it with a Station as
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Zenvovan.RadikoButton.Views
{
    public partial class StationLogoView : UserControl
    {
        public StationLogoView()
        {
            InitializeComponent();
        }
    }
}
