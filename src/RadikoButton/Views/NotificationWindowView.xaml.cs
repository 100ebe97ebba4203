/*
 * Code-behind for the notification view; its constructor only loads the XAML.
 */
using System.Windows.Controls;
using Zenvovan.RadikoButton.ViewModels;
using System.Windows;


namespace Zenvovan.RadikoButton.Views
{
    public partial class NotificationWindowView : UserControl
    {
        public NotificationWindowView()
        {
            InitializeComponent();
        }
    }
}
