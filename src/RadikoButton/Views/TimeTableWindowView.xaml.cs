/*
 * Content of the separate timetable window held by App.TimeTableWindow. Close collapses that
 * window, a left-button drag moves it, and three resize thumbs change this control's width, height
 * or both. Each resize then copies the new size onto the window, so the control and the window
 * stay the same size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zenvovan.RadikoButton.Models;
using Zenvovan.RadikoButton.ViewModels;

namespace Zenvovan.RadikoButton.Views
{
    public partial class TimeTableWindowView : UserControl
    {
        const double _widthTimeLabel = 50;
        const double _widthProgram = 130;

        public TimeTableWindowView()
        {
            InitializeComponent();
            this.Loaded += this.TimeTableWindowView_Loaded;
        }

        /// <summary>
        /// TimeTableWindowView_Loadedイベント ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeTableWindowView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        TimeTableWindowViewModel TimetableVm
        {
            get
            {
                return this.DataContext as TimeTableWindowViewModel;
            }
        }


        Window ParentWindow
        {
            get
            {
                App app = App.Current as App;
                return app.TimeTableWindow;
            }
        }

        //----------------------------------------
        #region Event handlers
        //----------------------------------------

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // Collapsing only hides the window; the same instance stays in App and can be shown
            // again.
            this.ParentWindow.Visibility = Visibility.Collapsed;
        }

        private void UserControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mouse-down anywhere on the control starts a window drag.
            this.ParentWindow.DragMove();
        }

        #endregion
        #region サイズ調整処理（リサイズハンドラ）

        /// <summary>
        /// A size that reaches or passes MinWidth or MaxWidth is refused, not clamped: width 400,
        /// change +20 and MaxWidth 410 give 420, so 400 is kept.
        /// </summary>
        private double GetNewWidth(double change)
        {
            double new_width = base.Width + change;
            if ((new_width <= base.MinWidth) || (new_width >= base.MaxWidth))
            {
                return base.Width;
            }
            return new_width;
        }

        private double GetNewHeight(double change)
        {
            double new_height = base.Height + change;
            if ((new_height <= base.MinHeight) || (new_height >= base.MaxHeight))
            {
                return base.Height;
            }
            return new_height;
        }

        private void ResizeThumbBottomRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.Width = GetNewWidth(e.HorizontalChange);
            this.Height = GetNewHeight(e.VerticalChange);
            // Copying the clamped size onto the window keeps both sizes equal.
            this.ParentWindow.Width = this.Width;
            this.ParentWindow.Height = this.Height;
        }

        private void ResizeThumbBottom_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.Height = GetNewHeight(e.VerticalChange);
            this.ParentWindow.Height = this.Height;
        }

        private void ResizeThumbRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            this.Width = GetNewWidth(e.HorizontalChange);
            this.ParentWindow.Width = this.Width;
        }

        #endregion
    }
}
