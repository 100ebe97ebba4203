/*
 * Holds the time of a timetable label and derives the label's colors from its hour. Background
 * picks one of twelve RGB colors, one for each two-hour band, and Foreground is gray for hours 10
 * and 11 and white otherwise. Both brushes are built anew on every read, and only DTLabel raises a
 * change notification. GetMinituesToStartTime measures the whole minutes from a given time up to
 * the label, never below zero.
 */
using System;
using System.Windows.Media;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.ViewModels
{
    public class TimeLabelViewModel : ViewModelBase
    {

        #region 公開プロパティ

        /// <summary>
        /// DTLabelプロパティを取得・設定
        /// </summary>
        public DateTime DTLabel
        {
            get { return _dtLabel; }
            set
            {
                // The equality check avoids notifying when the same instant is assigned again.
                if (_dtLabel != value)
                {
                    _dtLabel = value;
                    SendPropertyChanged("DTLabel");
                }
            }
        }

        /// <summary>
        /// Backgroundプロパティを取得
        /// </summary>
        public Brush Background
        {
            get
            {
                //時間帯毎の背景色をセットする
                var hour = DTLabel.Hour;
                byte r; byte g; byte b;
                // Hour ranges over 0 to 23, and consecutive hour pairs share a color, with default
                // covering 22 and 23. For example, 14:30 gives hour 14 and so r=245, g=119, b=0.
                switch (hour)
                {
                    case 0:
                    case 1:
                        g = 74;
                        b = 148;
                        r = 62;
                        break;
                    case 2:
                    case 3:
                        g = 92;
                        b = 162;
                        r = 93;
                        break;
                    case 4:
                    case 5:
                        g = 154;
                        b = 159;
                        r = 45;
                        break;
                    case 6:
                    case 7:
                        g = 203;
                        b = 153;
                        r = 72;
                        break;
                    case 8:
                    case 9:
                        g = 220;
                        b = 148;
                        r = 154;
                        break;
                    case 10:
                    case 11:
                        g = 240;
                        b = 39;
                        r = 255;
                        break;
                    case 12:
                    case 13:
                        g = 177;
                        b = 27;
                        r = 248;
                        break;
                    case 14:
                    case 15:
                        g = 119;
                        b = 00;
                        r = 245;
                        break;
                    case 16:
                    case 17:
                        g = 22;
                        b = 57;
                        r = 242;
                        break;
                    case 18:
                    case 19:
                        g = 32;
                        b = 110;
                        r = 179;
                        break;
                    case 20:
                    case 21:
                        g = 31;
                        b = 106;
                        r = 139;
                        break;
                    default:
                        g = 29;
                        b = 111;
                        r = 82;
                        break;
                }
                // Alpha 255 makes the color fully opaque. The cases assign g, b and r in that
                // order, but FromArgb takes them as red, green, blue.
                var bgColor = Color.FromArgb(255, r, g, b);
                var brush = new SolidColorBrush(bgColor);
                return brush;
            }
        }

        /// <summary>
        /// Foregroundプロパティを取得
        /// </summary>
        public Brush Foreground
        {
            get
            {
                //時間帯毎の文字色をセットする
                var hour = DTLabel.Hour;
                Color fgColor;
                switch (hour)
                {
                    // Hours 10 and 11 are the band whose background is r=255, g=240, b=39, and
                    // they are the only hours that use gray text.
                    case 10:
                    case 11:
                        fgColor = Colors.Gray;
                        break;
                    default:
                        fgColor = Colors.White;
                        break;
                }
                var brush = new SolidColorBrush(fgColor);
                return brush;
            }
        }
        #endregion

        #region 非公開フィールド
        DateTime _dtLabel;
        #endregion

        #region 公開メソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimeLabelViewModel()
        {
            // The default label is 10:00 today. Because _dtLabel starts at DateTime's default
            // value, this assignment differs and raises DTLabel's notification.
            DTLabel = DateTime.Today.AddHours(10);
        }

        /// <summary>
        /// 開始時間までの残り時間を分で取得します
        /// </summary>
        /// <param name="time">開始時間</param>
        /// <returns></returns>
        public int GetMinituesToStartTime(DateTime time)
        {
            // DTLabel minus time is positive when the label is later than the given time.
            var span = this.DTLabel - time;
            // The cast truncates toward zero: a label at 10:00 and a time of 9:15:30 give 44.5
            // minutes, which becomes 44.
            var result = (int)span.TotalMinutes;
            // A time after the label gives a negative span; for example, 10:20 against a 10:00
            // label gives -20, which is clamped to 0.
            return Math.Max(result, 0);
        }
        #endregion
    }
}
