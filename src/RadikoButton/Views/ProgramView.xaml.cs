/*
 * Visual for one programme block; TimeTableView creates one per programme, with the RadioProgram
 * as DataContext, and hooks its MouseEnter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zenvovan.RadikoButton.Models;

namespace Zenvovan.RadikoButton.Views
{
    public partial class ProgramView : UserControl
    {
        public ProgramView()
        {
            InitializeComponent();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }
    }
}
