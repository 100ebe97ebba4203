/*
 * Bindable data for a notification window: a title, a message, and an optional link given as text
 * plus a Uri. Each setter raises PropertyChanged under the property's own name only when the value
 * differs, so reassigning the same value produces no notification. The constructor fills in a
 * placeholder title and message, a null Url and an empty LinkText.
 */
using System;
using System.Windows;
using Zenvovan.Toolkit.MVC;


namespace Zenvovan.RadikoButton.ViewModels
{
    public class NotificationWindowViewModel : ViewModelBase
    {
        /// <summary>
        ///     メッセージタイトル
        /// </summary>
        private string _title;
        /// <summary>
        ///     メッセージタイトル
        /// </summary>
        public string Title
        {
            get { return this._title; }
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.SendPropertyChanged("Title");
                }
            }
        }


        /// <summary>
        ///     メッセージ
        /// </summary>
        private string _message;
        /// <summary>
        ///     メッセージ
        /// </summary>
        public string Message
        {
            get { return this._message; }
            set
            {
                if (this._message != value)
                {
                    this._message = value;
                    this.SendPropertyChanged("Message");
                }
            }
        }


        /// <summary>
        ///     リンクテキスト
        /// </summary>
        private string _linkText;
        /// <summary>
        ///     リンクテキスト
        /// </summary>
        public string LinkText
        {
            get { return this._linkText; }
            set
            {
                if (this._linkText != value)
                {
                    this._linkText = value;
                    this.SendPropertyChanged("LinkText");
                }
            }
        }


        /// <summary>
        ///     リンク
        /// </summary>
        private Uri _url;
        /// <summary>
        ///     リンク
        /// </summary>
        public Uri Url
        {
            get { return this._url; }
            set
            {
                // Uri overloads the equality operator, so assigning an equal Uri built separately
                // does not notify.
                if (this._url != value)
                {
                    this._url = value;
                    this.SendPropertyChanged("Url");
                }
            }
        }

        public NotificationWindowViewModel() 
        {
            Title = "RadikoButton2";
            Message = "This is sample message";

            // _url is already null, so this raises nothing. LinkText changes from null to empty
            // and does notify, but no handler can be attached yet inside the constructor.
            Url = null;
            LinkText = string.Empty;
        }    
    }
}
