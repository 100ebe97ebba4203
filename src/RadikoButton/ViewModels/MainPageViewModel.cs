/*
 * Main page view model that owns the home, player and timetable child view models, each created on
 * first access, and keeps one NavigateUrl for the page. While IsPlayerView is false, NavigateUrl
 * follows the home model. Once the home model's IsClosed turns true, IsPlayerView turns true and
 * player property changes copy the player's URL instead. When the app reports that programs have
 * finished loading, the timetable model is refreshed.
 */
using Zenvovan.Toolkit.MVC;


namespace Zenvovan.RadikoButton.ViewModels
{
    /// <summary>
    ///     メインページViewModel
    /// </summary>
    public class MainPageViewModel : ViewModelBase
    {
        /// <summary>
        ///     NavigateUrl プロパティ名
        /// </summary>
        public const string PropNameNavigateUrl = "NavigateUrl";

        /// <summary>
        ///     IsPlayerView プロパティ名
        /// </summary>
        public const string PropNameIsPlayerView = "IsPlayerView";

        /// <summary>
        /// 遷移用変数
        /// </summary>
        private string _navigateUrl;

        /// <summary>
        ///  WebBrowserに遷移するときに利用するプロパティ
        /// </summary>
        public string NavigateUrl 
        {
            get { return _navigateUrl; }
            set
            {
                if (_navigateUrl != value )
                {
                    _navigateUrl = value;
                    SendPropertyChanged(PropNameNavigateUrl);

                        // 自動clickでLinkが変更する問題への暫定対応
                        if (!HomeVm.IsClosed)
                        {
                             HomeVm.NavigateUrl = _navigateUrl;
                        }
                }
            }
        }

        /// <summary>
        ///     Player画面
        /// </summary>
        private PlayerViewModel _playerVm;
        /// <summary>
        ///     Player画面
        /// </summary>
        public PlayerViewModel PlayerVm
        {
            get
            {
                if ( _playerVm == null )
                {
                    _playerVm = new PlayerViewModel();
                    // The handler runs for any player property, not only NavigateUrl, and copies
                    // the URL only while the player view is shown.
                    _playerVm.PropertyChanged += ( s, e ) =>
                    {
                        if ( this.IsPlayerView )
                        {
                            this.NavigateUrl = _playerVm.NavigateUrl;
                        }
                    };
                }
                return _playerVm;
            }
        }

        /// <summary>
        ///     Timetable ViewModel
        /// </summary>
        private TimeTableWindowViewModel _timeTableWindowVm;
        /// <summary>
        ///     Timetable ViewModel
        /// </summary>
        public TimeTableWindowViewModel TimeTableWindowVm
        {
            get
            {
                if ( _timeTableWindowVm == null )
                {
                    _timeTableWindowVm = new TimeTableWindowViewModel();
                }
                return _timeTableWindowVm;
            }
        }



        /// <summary>
        ///     HomeViewModel プロパティ
        /// </summary>
        private HomeViewModel _homeVm;
        /// <summary>
        ///     Home ViewModel プロパティ
        /// </summary>
        public HomeViewModel HomeVm
        {
            get
            {
                if (_homeVm == null)
                {
                    _homeVm = new HomeViewModel();
                    _homeVm.PropertyChanged += (s, e) =>
                    {
                        // This class's constant matches the "NavigateUrl" name that HomeViewModel
                        // raises.
                        if (e.PropertyName == PropNameNavigateUrl)
                        {
                            if (this.IsPlayerView == false)
                            {
                                // Main window の NavigatorUrlを遷移
                                this.NavigateUrl = _homeVm.NavigateUrl;
                            }
                        }
                        else if (e.PropertyName == HomeViewModel.PropNameIsClosed)
                        {
                            // Closing home switches this model to the player view; IsClosed going
                            // back to false would switch it back.
                            this.IsPlayerView = _homeVm.IsClosed;
                        }
                    };
                }

                return _homeVm;
            }

        }

        /// <summary>
        ///     画面表示用変数変数
        /// </summary>
        private bool _isPlayerView;

        /// <summary>
        ///     Player 画面表示中かどうか
        /// </summary>
        public bool IsPlayerView
        {
            get { return this._isPlayerView; }
            set
            {
                if (this._isPlayerView != value)
                {
                    this._isPlayerView = value;
                    SendPropertyChanged(PropNameIsPlayerView);
                }
            }
        }

        /// <summary>メインページViewModel コンストラクタ</summary>
        public MainPageViewModel()
        {
            IsPlayerView = false;

            // Reading HomeVm creates the home model, whose constructor has already set the portal
            // URL, so the page starts on that URL.
            NavigateUrl = HomeVm.NavigateUrl;

            // 番組表受信完了
            ((App)App.Current).RadioProgramLoadCompleted += (sender, e) =>
            {
                TimeTableWindowVm.Update();
            };
        }
    }
}
