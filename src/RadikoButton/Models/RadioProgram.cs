/*
 * Models one broadcast read from XML and decides, on each Refresh, whether it is on air, whether
 * it is still unfinished, and whether a program marked as scheduled should start or stop playback.
 * Refresh is driven from outside with the current time; it updates IsNowOnAir and IsUnfinished and
 * then runs CheckAndKickSchedule. That check raises ScheduleTrigger with Play when air time is ten
 * seconds away or already running, and with Stop once the program has ended. Setting IsScheduled
 * runs the same check at once, and _isKickedStarted keeps Play from being raised again until a
 * Stop or an unscheduling resets it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Zenvovan.Toolkit.MVC;
using Zenvovan.Toolkit.ExtendedMethod;

public class ScheduleTriggerEventArgs : EventArgs
{
	public PlayMode Mode { get; set; }
}

namespace Zenvovan.RadikoButton.Models
{
    public class RadioProgram : NotifyPropertyBase
    {
		public const string PropNameIsScheduled = "IsScheduled";
		public const string PropNameIsNowOnAir = "IsNowOnAir";

        private string _title;
        private string _performers;
        private string _stationId;
        private DateTime _startTime;
        private DateTime _endTime;
        private string _url;
        private bool _isNowOnAir;
		private bool _isScheduled;
        private bool _isUnfinished;
		/// <summary>
		/// Set when Play has been raised; cleared by the Stop branch or when IsScheduled turns
		/// false.
		/// </summary>
		private bool _isKickedStarted;


		public event EventHandler<ScheduleTriggerEventArgs> ScheduleTrigger;
		protected virtual void OnScheduleTrigger(ScheduleTriggerEventArgs e)
		{
			// Copying the delegate to a local first means a handler removed between the null check
			// and the call cannot make the call throw.
			EventHandler<ScheduleTriggerEventArgs> handler = this.ScheduleTrigger;
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// 一意のIDを返します。
		/// </summary>
		public string Id
		{
			get
			{
				// Built from the station and both times, so two entries for the same station with
				// identical times share an Id; the times are written with DateTime's default
				// current-culture format.
				var sb = new System.Text.StringBuilder();
				sb.Append(StationId).Append(StartTime).Append(EndTime);
				return sb.ToString();
			}
		}

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    SendPropertyChanged("Title");
                }
            }
        }
        public string Performers
        {
            get { return _performers; }
            set
            {
                if (_performers != value)
                {
                    _performers = value;
                    SendPropertyChanged("Performers");
                }
            }
        }
        public string StationId
        {
            get { return _stationId; }
            set
            {
                if (_stationId != value)
                {
                    _stationId = value;
                    SendPropertyChanged("StationId");
                }
            }
        }
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    SendPropertyChanged("StartTime");
                }
            }
        }
        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    SendPropertyChanged("EndTime");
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
        public int Duration
        {
            get 
            { 
                // Gives whole minutes, truncated: a 90.5 minute span gives 90, and an EndTime
                // before StartTime gives a negative value.
                return (int)(EndTime - StartTime).TotalMinutes;
            }
        }
        public bool IsNowOnAir
        {
            get { return _isNowOnAir; }
            set
            {
                if (_isNowOnAir != value)
                {
                    _isNowOnAir = value;
                    SendPropertyChanged(PropNameIsNowOnAir);
                }
            }
        }
		public bool IsScheduled
		{
			get { return _isScheduled; }
			set
			{
				if (_isScheduled != value)
				{
					_isScheduled = value;
					// The notification goes out before the check, so RadioPrograms updates its
					// scheduled list before any Play or Stop that the check raises.
					SendPropertyChanged(PropNameIsScheduled);

					// 監視対象フラグが立ったタイミングで勝手に発火させる
					CheckAndKickSchedule(DateTime.Now);
				}
			}
		}
        public bool IsUnfinished
        {
            get { return _isUnfinished; }
            set
            {
                if(_isUnfinished != value)
                {
                    _isUnfinished = value;
                    SendPropertyChanged("IsUnfinished");
                }
            }
        }

		private void CheckAndKickSchedule(DateTime now)
		{
			// 監視対象になっていれば
			if (IsScheduled)
			{
				// Example: with StartTime 10:00:00 and now 09:59:55, the probe time is 10:00:05,
				// which falls inside the window, so Play is raised five seconds before the start.
				if (!_isKickedStarted && CheckOnAirSchedule(now.AddSeconds(10)))
				{
					// 10秒先が放送時間内なら開始扱いにする
					_isKickedStarted = true;

					// 再生開始を通知
					var arg = new ScheduleTriggerEventArgs() { Mode = PlayMode.Play };
					OnScheduleTrigger(arg);
				}
				else if (!IsUnfinished)
				{
					// Reached when Play is not raised on this call and IsUnfinished is false,
					// meaning the last Refresh found EndTime already passed; a program that is
					// already started and still on air hits neither branch.
					_isKickedStarted = false;

					// 再生終了を通知
					var arg = new ScheduleTriggerEventArgs() { Mode = PlayMode.Stop };
					OnScheduleTrigger(arg);
				}
			}
			else
			{
				// Unscheduling re-arms Play for the next time the program is scheduled.
				_isKickedStarted = false;
			}
		}

		/// <summary>
		/// Reads the child elements in the root's namespace; a missing Performer becomes an empty
		/// string, while a missing StationId, Title or Link leaves null.
		/// </summary>
		public static RadioProgram LoadFromXml(XElement xroot)
		{
			var ns = xroot.Name.Namespace;
			var prog = new RadioProgram()
			{
				StationId = (string)xroot.Element(ns + "StationId"),
				Title = (string)xroot.Element(ns + "Title"),
				Performers = (string)xroot.Element(ns + "Performer") ?? string.Empty,
				StartTime = xroot.Element(ns + "StartTime").ToDateTime(new DateTime(2001, 1, 1)),
				EndTime = xroot.Element(ns + "EndTime").ToDateTime(new DateTime(2001, 1, 1)),
				Url = (string)xroot.Element(ns + "Link"),
			};
			return prog;
		}

		/// <summary>
		/// 指定の時間がStartTimeまであと何分あるかを算出
		/// </summary>
		/// <param name="time"></param>
		/// <returns></returns>
		public int GetMinituesToStartTime(DateTime time)
		{
			// Truncates toward zero and then clamps at zero: StartTime 10:00 and time 09:58:30
			// give 1.5 and then 1, and any time at or past the start gives 0.
			var ts = StartTime - time;
			var min = (int)(ts.TotalMinutes);
			return Math.Max(min, 0);
		}

		/// <summary>
		/// 指定した時刻が、生放送時間に存在するかどうか判定する
		/// </summary>
		/// <param name="dt">指定時刻</param>
		/// <returns></returns>
		public bool CheckOnAirSchedule(DateTime dt)
		{
			// Both ends are inclusive, so a time exactly at EndTime still counts as on air.
			return StartTime <= dt && EndTime >= dt;
		}

		/// <summary>
		/// 指定時刻で放送状態を更新する
		/// </summary>
		/// <param name="now"></param>
		public void Refresh(DateTime now)
		{
			// IsUnfinished is updated before the schedule check because the check's Stop branch
			// reads it.
			IsNowOnAir = CheckOnAirSchedule(now);
			// Unlike IsNowOnAir, this stays true before StartTime, so a scheduled program that is
			// still waiting to start is not stopped.
			IsUnfinished = EndTime >= now;

			CheckAndKickSchedule(now);
		}
	}
}
