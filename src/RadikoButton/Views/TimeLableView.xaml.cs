/*
 * Hour label shown in the timetable's first column; TimeTableView creates one per
 * TimeLabelViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zenvovan.RadikoButton.Views
{
    public partial class TimeLableView : UserControl
    {
        public TimeLableView()
        {
            InitializeComponent();
        }
    }
}
