/*
 * Models one radio station as read from and written to XML, with change notification on each
 * field. CreateFromXml and ToXElement use the same element names, and CheckAndCopy merges a
 * freshly read station into an existing one field by field, so only real changes raise
 * notifications. PlayerUri and the static HomePlayerUri build player page addresses from
 * DataService.PlayerUrl and cache them on first read. OnAirProgram keeps OnAirInformation, the
 * line shown in the station list, in step with the current program, and CreateMute builds the
 * special mute station that IsMute recognises.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Zenvovan.RadikoButton.Resources;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.Models
{
	public class Station : NotifyPropertyBase
	{
		/// <summary>
		/// The Type value given to the mute station built by CreateMute.
		/// </summary>
		private const string SpecialStationType = "SPECIAL";

        private string _id;
        private string _name;
        private string _stationType;
        private string _icon;
        private string _url;
        private string _asciiName;
        private string _asxUrl;

        /// <summary>
        /// Shared by all stations and filled on the first read of HomePlayerUri.
        /// </summary>
        private static Uri _homePlayerUri = null;

        /// <summary>
        /// Per-station cache filled on the first read of PlayerUri.
        /// </summary>
        private Uri _playerUri;
        private RadioProgram _onAirProgam;
        private string _onAirInformation;

        public string Id
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    SendPropertyChanged("Id");
                }
            }
		}
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    SendPropertyChanged("Name");
                }
            }
        }
        public string StationType
        {
            get { return _stationType; }
            set
            {
                if (_stationType != value)
                {
                    _stationType = value;
                    SendPropertyChanged("StationType");
                }
            }
        }
        public string Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    SendPropertyChanged("Icon");
                }
            }
        }
        public string Url
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    SendPropertyChanged("Url");
                }
            }
        }
        public string AsciiName
        {
            get { return _asciiName; }
            set
            {
                if (_asciiName != value)
                {
                    _asciiName = value;
                    SendPropertyChanged("AsciiName");
                }
            }
        }
		public string AsxUrl
		{
			get { return _asxUrl; }
			set
			{
				if (_asxUrl != value)
				{
					_asxUrl = value;
					SendPropertyChanged("AsxUrl");
				}
			}
		}


		public static Uri HomePlayerUri 
		{
			get
			{
				if (Station._homePlayerUri == null)
				{
					// For a version value V the address is the player URL, then "/_HOME_", then
					// "?ver=V"; it is built once per process and never rebuilt.
					var url = string.Format("{0}?ver={1}", GetPlayerUrl("_HOME_"), App.Version);
					Station._homePlayerUri = new Uri(url);
				}
				return Station._homePlayerUri;
			}
		}

        /// <summary>
        /// プレイヤーViewで利用するページのURL
        /// </summary>
        public Uri PlayerUri
        {
            get
            {
				// Built once, so changing Id, AsxUrl or the UseMediaElement setting after the
				// first read does not change the returned address.
				if (_playerUri == null)
				{
					var id = this.Id;
					// MediaElementからasxにアクセスするときはIDを置き換える
					var settings = (Application.Current as App).Settings;
					// With UseMediaElement on and an AsxUrl present, Id "ABC" becomes "_ABC_",
					// giving the player URL plus "/_ABC_"; otherwise the result is the player URL
					// plus "/ABC".
					if (settings.UseMediaElement && !string.IsNullOrEmpty(this.AsxUrl))
					{
						id = string.Format("_{0}_", this.Id);
					}
					_playerUri = new Uri(GetPlayerUrl(id));
				}
                return _playerUri;
            }
        }

        private static string GetPlayerUrl(string id)
		{
			var url = string.Format("{0}/{1}", DataService.PlayerUrl, id);
			return url;
		}

		/// <summary>
		/// 放送中の番組情報
		/// </summary>
		public RadioProgram OnAirProgram
		{
			get { return _onAirProgam; }
			set
			{
				if (_onAirProgam != value)
				{
					_onAirProgam = value;
					// Example: a program from 09:00 to 11:30 gives "09:00 - 11:30 " followed by
					// its title and performers, and a null program empties the text;
					// OnAirInformation raises its own notification before OnAirProgram's.
					if (OnAirProgram != null)
					{
						OnAirInformation = string.Format("{0:HH:mm} - {1:HH:mm} {2} {3}",
							OnAirProgram.StartTime, OnAirProgram.EndTime, OnAirProgram.Title, OnAirProgram.Performers ?? String.Empty);
					}
					else
					{
						OnAirInformation = String.Empty;
					}
					SendPropertyChanged("OnAirProgram");
				}
			}
		}
		/// <summary>
		/// 放送中の番組情報を整形した文字列。局一覧にバインドさせる。
		/// </summary>
		public string OnAirInformation
		{
			get { return _onAirInformation; }
			set
			{
				if (_onAirInformation != value)
				{
					_onAirInformation = value;
					SendPropertyChanged("OnAirInformation");
				}
			}
		}

		/// <summary>
		/// ミュート用局かどうか判定する
		/// </summary>
		public bool IsMute
		{
			// Only the station built by CreateMute, or any other station with that exact Id,
			// counts as mute.
			get { return Id == "_MUTE_"; }
		}

        public Station()
        {
        }

        public static Station CreateFromXml(XElement xroot)
        {
            var ns = xroot.Name.Namespace;
            // Every missing child becomes an empty string except Id, which stays null.
            var station = new Station()
            {
                Id = (string)xroot.Element(ns + "Id"),
                Name = (string)xroot.Element(ns + "Name") ?? String.Empty,
                StationType = (string)xroot.Element(ns + "Type") ?? String.Empty,
                Icon = (string)xroot.Element(ns + "LogoSmall") ?? String.Empty,
                Url = (string)xroot.Element(ns + "Link") ?? String.Empty,
				AsxUrl = (string)xroot.Element(ns + "AsxUrl") ?? String.Empty,
            };
            return station;
        }

		/// <summary>
		/// 渡されたstationと各パラメータを比較してコピーする
		/// </summary>
		/// <param name="station"></param>
		/// <returns>違いがあり、コピーしたならtrueを返す。同じならfalseを返す。</returns>
		public bool CheckAndCopy(Station station)
		{
			// Compares all six serialized fields; each one that differs is copied and raises its
			// own notification. OnAirProgram and the cached PlayerUri are left untouched, so a
			// changed Id or AsxUrl does not rebuild PlayerUri.
			var copied = false;

			if (Id != station.Id) { Id = station.Id; copied = true; }
			if (Name != station.Name) { Name = station.Name; copied = true; }
			if (StationType != station.StationType) { StationType = station.StationType; copied = true; }
            if (Icon != station.Icon) { Icon = station.Icon; copied = true; }
            if (Url != station.Url) { Url = station.Url; copied = true; }
			if (AsxUrl != station.AsxUrl) { AsxUrl = station.AsxUrl; copied = true; }

            return copied;
		}

		public XElement ToXElement()
		{
			// The elements carry no namespace, and CreateFromXml reads children in the root's
			// namespace, so this output reads back under the same names; a null field gives an
			// empty element, which reads back as an empty string.
			var xroot = new XElement(
				"Station",
				new XElement("Id", Id),
				new XElement("Name", Name),
				new XElement("Type", StationType),
				new XElement("LogoSmall", Icon),
				new XElement("Link", Url),
				new XElement("AsxUrl", AsxUrl)
			);
			return xroot;
		}

		/// <summary>
		/// ミュート用の局を返す。
		/// </summary>
		/// <returns></returns>
		public static Station CreateMute()
        {
            // AsxUrl is left null, so PlayerUri never switches this station to the
            // underscore-wrapped form.
            var station = new Station()
            {
                Id = "_MUTE_",
                Name = Resources.Resources.SpecialSwitchMute,
                StationType = Station.SpecialStationType,
                Icon = "/RadikoButton2;component/Resources/Images/muteB.png",
                Url = "http://radiko.jp/#",
            };
            return station;
        }
    }
}
