/*
 * Child dialog for options. OK sets DialogResult to true and Cancel sets it to false; setting
 * DialogResult on a ChildWindow closes it with that result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zenvovan.RadikoButton.Views
{
    public partial class SettingOptionDialog : ChildWindow
    {
        public SettingOptionDialog()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
