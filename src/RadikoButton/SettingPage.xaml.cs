/*
 * Code-behind for the settings page. When running out of browser, it sizes the main window to the
 * page, shows a close button and lets a left click drag the window. Only the first area selection
 * scrolls the list to the selected item; later selections leave the scroll position alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zenvovan.RadikoButton.Resources;


namespace Zenvovan.RadikoButton
{
    public partial class SettingPage : UserControl
    {
        /// <summary>
        ///    始めに表示するインデックスを表示した時のみ自動スクロールできるように利用
        /// </summary>
        bool _isFirstTime = true;

        public SettingPage()
        {
            try
            {
                // A failure in InitializeComponent is shown through App.ShowExceptionMessage
                // instead of being thrown, so construction still completes.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                ((App)Application.Current).ShowExceptionMessage(ex);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Application.Current.IsRunningOutOfBrowser)
            {
                // Inside the browser, neither the window size nor the close button's visibility is
                // changed.
                Application.Current.MainWindow.Width = this.Width;
                Application.Current.MainWindow.Height = this.Height;

                this.btnClose.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        ///     ページロード時、選択中のエリアまでスクロールさせます。
        /// </summary>
        /// <param name="sender">ListBox</param>
        /// <param name="e">sender event</param>
        private void AreaSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if ( _isFirstTime )
            {
                var listBox = sender as ListBox;

                if ( listBox != null && e.AddedItems.Count > 0 )
                {
                    listBox.ScrollIntoView( e.AddedItems[ 0 ] );
                }

                // The flag is cleared even when no item was added, so only the very first
                // SelectionChanged event can scroll.
                _isFirstTime = false;
            }
        }
        
        private void CloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any exception from DragMove is swallowed, so a click that cannot start a drag simply
            // does nothing.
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
    }
}
