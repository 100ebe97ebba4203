/*
 * Home screen view model. It holds the URL being navigated, picks a status message from that URL,
 * and exposes a start command that sets IsClosed. Setting NavigateUrl raises its own notification
 * and then replaces MessageText, which raises another one. Owners watch NavigateUrl and IsClosed
 * through PropertyChanged. It starts at DataService.PortalUrl with IsClosed false.
 */
using System.Windows;
using System.Windows.Input;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        ///     IsClosed プロパティ名
        /// </summary>
        public const string PropNameIsClosed = "IsClosed";

        /// <summary>
        ///  遷移格納用変数
        /// </summary>
        private string _navigateUrl = null;
       /// <summary>
        ///     遷移ページプロパティ
        /// </summary>
        public string NavigateUrl
        {
            get { return _navigateUrl; }
            set
            {
                // Assigning the current URL again does nothing: no notification and no message
                // change. A null value that differs from the current URL reaches Contains and
                // throws, so callers must pass a non-null URL.
                if (_navigateUrl != value)
                {
                    _navigateUrl = value;
                    SendPropertyChanged("NavigateUrl");

                    if (_navigateUrl.Contains("https://radiko.jp/ap/member/login/login_page"))
                    {
                        MessageText = Resources.Resources.HomeViewMsgLogin;
                    }
                    else if (_navigateUrl.Contains("http://radiko.jp"))
                    {
                        MessageText = Resources.Resources.HomeViewRadiko;
                    }
                    else 
                    {
                        MessageText = Resources.Resources.HomeViewDefault;
                    }


                }
            }
        }

        /// <summary>
        ///     IsClosed プロパティ退避変数
        /// </summary>
        private bool _isClosed;
        /// <summary>
        ///     IsClosed プロパティ
        /// </summary>
        public bool IsClosed
        {
            get { return this._isClosed; }
            set
            {
                if (this._isClosed != value)
                {
                    this._isClosed = value;
                    SendPropertyChanged(PropNameIsClosed);
                }
            }
        }


        /// <summary>
        ///     HomeViewModel コンストラクタ
        /// </summary>
        public HomeViewModel()
        {
            IsClosed = false;
            // _isClosed already starts false, so the previous line raises nothing. This assignment
            // also sets the initial MessageText.
            NavigateUrl = DataService.PortalUrl;

        }


        private string _MessageText;
        public string MessageText {
            get { return _MessageText; }
            set 
            {
                    if (_MessageText != value)
                    {
                        _MessageText= value;
                        SendPropertyChanged("MessageText");
                    }
            }
        }


        /// <summary>
        ///     開始ボタン選択時Commandプロパティ
        /// </summary>
        public ICommand HomeStartCommand
        {
            get
            {
                // GetCommand caches by key, so every read returns the same DelegateCommand.
                // Executing it sets IsClosed, and MainPageViewModel turns that change into
                // IsPlayerView.
                var cmd = GetCommand( "HomeStartCommand", () => new DelegateCommand( o =>
                {
                    this.IsClosed = true;
                } ) );
                
                return cmd;
            }
        }
    }
}
