/*
 * Keeps a web browser control, a home view and a player view in step with MainPageViewModel, and
 * sizes the application window to whichever view is shown. The browser's LoadCompleted writes the
 * loaded address back into NavigateUrl, and a NavigateUrl change raised by the view model
 * navigates the browser to it. An IsPlayerView change, the page's Loaded event and a player view
 * resize all go through AdjustAppWindowSize. DataContext must already hold the view model when
 * Loaded fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Zenvovan.RadikoButton.ViewModels;
using System.ComponentModel;

namespace Zenvovan.RadikoButton
{
	public partial class MainPage : UserControl
	{
		public MainPage()
		{
			InitializeComponent();

			this.Loaded += new RoutedEventHandler(MainPage_Loaded);
			this.WebBrowserControl.LoadCompleted += (sender, e) =>
				{
					var vm = DataContext as MainPageViewModel;
					vm.NavigateUrl = e.Uri.ToString();
				};
		}

		private void MainPage_Loaded(object sender, RoutedEventArgs e)
		{
			var vm = DataContext as MainPageViewModel;
			vm.PropertyChanged += MainVmPropertyChanged;
			WebBrowserControl.Navigate(new Uri(vm.NavigateUrl));
			AdjustAppWindowSize();
		}

		private void MainVmPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "NavigateUrl":
					var vm = DataContext as MainPageViewModel;
					// A null or empty URL is skipped, because new Uri throws on it.
					if (!String.IsNullOrEmpty(vm.NavigateUrl))
						WebBrowserControl.Navigate(new Uri(vm.NavigateUrl));
					break;
				case "IsPlayerView":
					AdjustAppWindowSize();
					break;
			}
		}

		private void AdjustAppWindowSize()
		{
			var vMargin = this.Container.Margin.Top + this.Container.Margin.Bottom;
			var hMargin = this.Container.Margin.Right + this.Container.Margin.Left;

			// Width always follows the player view; for example, a 300 wide player with left and
			// right margins of 10 gives a 320 wide window.
			Application.Current.MainWindow.Width = PlayerVw.Width + hMargin;

			var vm = DataContext as MainPageViewModel;
			if (vm.IsPlayerView)
			{
				// In player mode the height is the player plus the vertical margins, and only the
				// player view stays visible.
				Application.Current.MainWindow.Height = PlayerVw.Height + vMargin;

				PlayerVw.Visibility = Visibility.Visible;
				HomeVw.Visibility = Visibility.Collapsed;
				WebBrowserControl.Visibility = Visibility.Collapsed;
			}
			else
			{
				// URL読み込み完了時はPlayerViewの座標が取れないので、
				// HomeViewとWebBrowserControlから高さを決定します
				Application.Current.MainWindow.Height = HomeVw.Height + vMargin
					+ WebBrowserControl.Height + WebBrowserControl.Margin.Bottom;

				PlayerVw.Visibility = Visibility.Collapsed;
				HomeVw.Visibility = Visibility.Visible;
				WebBrowserControl.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Re-runs the sizing whenever the player view changes size, so the window tracks the
		/// player's current dimensions.
		/// </summary>
		private void PlayerVw_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			AdjustAppWindowSize();
		}
	}
}
