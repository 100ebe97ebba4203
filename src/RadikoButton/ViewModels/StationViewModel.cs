/*
 * Wraps one Station for binding; the station is fixed at construction and exposed read-only. The
 * parameterless constructor supplies a placeholder station with a name and icon so the type can be
 * created without arguments. The other constructor stores whatever station it receives, null
 * included.
 */
using Zenvovan.RadikoButton.Models;

namespace Zenvovan.RadikoButton.ViewModels
{
    public class StationViewModel
    {
        readonly Station _station;

        /// <summary>
        /// 放送局を取得
        /// </summary>
        public Station Station
        {
            get { return _station; }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public StationViewModel()
        {
            //ダミー値
            _station = new Station
            {
                Name = "TBSラジオ",
                Icon = @"http://radiko.jp/station/logo/TBS/logo_xsmall.png",
            };
        }

        /// <summary>
        /// 放送局を指定して初期化を行います
        /// </summary>
        public StationViewModel(Station station)
        {
            _station = station;
        }

    }
}
