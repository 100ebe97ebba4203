/*
 * Code-behind for the home view. Out of browser, a left click drags the main window, with any
 * exception from DragMove swallowed. The close button closes the main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zenvovan.RadikoButton.Views
{
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Application.Current.IsRunningOutOfBrowser)
                {
                    Application.Current.MainWindow.DragMove();
                }
            }
            catch
            {
            }
        }
        private void CloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }
    }
}
