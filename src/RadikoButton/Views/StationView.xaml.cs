/*
 * Station tile whose IsSelected dependency property drives animation. Setting it to true plays
 * flipStoryboard, and setting it to false plays backStoryboard; both storyboards are defined in
 * the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zenvovan.RadikoButton.Views
{
    public partial class StationView : UserControl
    {
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(StationView),
            new PropertyMetadata(false, OnIsSelectedChanged));

        /// <summary>
        /// Runs only when the value actually changes, and the default is false, so an initial false
        /// plays no storyboard; the cast guards against the property being set on another type.
        /// </summary>
        static void OnIsSelectedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            StationView userView = obj as StationView;
            if (userView != null)
            {
                if ((bool)args.NewValue)
                {
                    userView.flipStoryboard.Begin();
                }
                else 
                {
                    userView.backStoryboard.Begin();
                }
            }
        }


        public StationView()
        {
            InitializeComponent();
        }
    }
}
