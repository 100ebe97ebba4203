/*
 * Player view code-behind that reacts to its PlayerViewModel. It subscribes on Loaded and
 * unsubscribes on Unloaded, so DataContext must already be a PlayerViewModel when the view loads.
 * Selecting a station whose player URI differs from the model's URL starts or stops the media
 * player and writes that URI back. A change in station count resizes the view to fit rows of nine
 * buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenvovan.RadikoButton.ViewModels;
using Zenvovan.RadikoButton.Models;
using System.ComponentModel;


namespace Zenvovan.RadikoButton.Views
{
	public partial class PlayerView : UserControl
	{
        public PlayerView()
		{
			this.InitializeComponent();

            this.Loaded += new System.Windows.RoutedEventHandler(this.PlayerView_Loaded);
            this.Unloaded += new System.Windows.RoutedEventHandler(this.PlayerView_Unloaded);

		}

        private PlayerViewModel PlayerVm
        {
            get { return this.DataContext as PlayerViewModel; }
        }

        void PlayerView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.PlayerVm != null)
            {
                this.PlayerVm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);                
            }
        }

        void PlayerView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.PlayerVm != null)
            {
                // A new delegate for the same method still removes the earlier one, because
                // delegates compare by target and method.
                this.PlayerVm.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
            }
        }

        void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "SelectedStation":
                    // No button selected leaves the player as it is.
                    if (this.PlayerVm.SelectedStation == null)
                    {
                        break;
                    }
                    var s = this.PlayerVm.SelectedStation.Station;

                    // Comparing with the model's URL skips a reselection of the station already
                    // shown, so playback is not restarted.
                    if (s.PlayerUri.ToString() != PlayerVm.NavigateUrl)
                    {
                        // Playing through the media element needs both an ASX URL and the
                        // UseMediaElement setting. A station without an ASX URL stops the player
                        // and clears its source.
                        if (!string.IsNullOrEmpty(s.AsxUrl))
                        {
                            if (((App)App.Current).Settings.UseMediaElement == true)
                            {
                                this.mediaPlayer.Source = new Uri(s.AsxUrl);
                                this.mediaPlayer.Play();
                            }
                        }
                        else 
                        {
                            this.mediaPlayer.Stop();
                            this.mediaPlayer.Source = null;
                        }

                        // The URI is written back in both branches. This raises the model's
                        // change, which the main page copies while the player view is shown.
                        this.PlayerVm.NavigateUrl = s.PlayerUri.ToString();
                    }
                    break;

                case "StationCount":
                    this.Height = CalculatHeight(this.PlayerVm.StationCount);
                    break;
                default:
                    break;
            }
        }

        private double CalculatHeight(int count)
        {
            // Rows round up. For example, 10 stations give (10 + 8) / 9 = 2 rows and a height of
            // 36 + 64 × 2 = 164, while 0 stations give a height of 36.
            var row = (count + 9 - 1) / 9;
            return 36d + (64d * row);
        }


        private void CloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.MainWindow.Close();
        }

        private void MinimizeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;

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
	}
}
