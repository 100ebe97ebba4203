/*
 * Holds a single bindable option, whether to use the media element, and raises a change
 * notification only when the value actually changes.
 */
using Zenvovan.Toolkit.MVC;


namespace Zenvovan.RadikoButton.ViewModels
{
    public class SettingOptionViewModel : NotifyPropertyBase
    {
        /// <summary>
        ///     faster接続設定退避領域
        /// </summary>
        private bool _useMediaElement;
        /// <summary>
        ///     faster接続設定
        /// </summary>
        public bool UseMediaElemet
        {
            get
            {
                return this._useMediaElement;
            }
            set
            {
                if ( this._useMediaElement != value )
                {
                    this._useMediaElement = value;
                    // The notification name matches the property's own spelling, UseMediaElemet,
                    // and bindings must use that spelling too.
                    this.SendPropertyChanged( "UseMediaElemet" );
                }
            }
        }
    }
}
