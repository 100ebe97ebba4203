/*
 * Keeps the program list for a set of stations, loaded asynchronously through DataService, and
 * tracks which scheduled program is playing. RefreshProgramsAsync requests the XML; its callback
 * parses the result with LoadProgramsFromXml, raises RadioProgramLoadCompleted and sets IsReady.
 * Parsing wires each program's ScheduleTrigger to CurrentPlayingProgram and its PropertyChanged to
 * the scheduled list and to ProgramOnAirChanged. It then hooks the application timer so that every
 * tick calls Refresh on all programs. Assigning CurrentPlayingProgram unschedules the program it
 * replaces, so a new Play takes over from the old one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.Models
{
	public class ProgramOnAirChangedEventArgs : EventArgs
	{
		public RadioProgram Program { get; set; }

		public ProgramOnAirChangedEventArgs(RadioProgram prog)
		{
			Program = prog;
		}
	}

	/// <summary>
	///  複数の局にまたがったRadioProgramコレクションです。
	/// </summary>
	public class RadioPrograms : NotifyPropertyBase
	{
		public const string PropNameCurrentPlayingProgram = "CurrentPlayingProgram";
		public const string PropNameIsReady = "IsReady";

		/// <summary>番組の放送中フラグが変わった時に発火する</summary>
		public event EventHandler<ProgramOnAirChangedEventArgs> ProgramOnAirChanged;
		protected virtual void OnProgramOnAirChanged(ProgramOnAirChangedEventArgs e)
		{
			EventHandler<ProgramOnAirChangedEventArgs> handler = this.ProgramOnAirChanged;
			if (handler != null) handler(this, e);
		}

		private RadioProgram _currentProgram;
		private bool _isReady;

        public RadioProgram CurrentPlayingProgram
        {
            get { return _currentProgram; }
            set
            {
                if (_currentProgram != value)
                {
                    // Unscheduling the outgoing program first raises its IsScheduled change, which
                    // removes it from _scheduledPrograms and clears its started flag, all before
                    // the new value is stored.
                    if (_currentProgram != null) _currentProgram.IsScheduled = false; 
					
                    _currentProgram = value;
					SendPropertyChanged(PropNameCurrentPlayingProgram);
                }
            }
        }


		public bool IsReady
		{
			get { return _isReady; }
			set
			{
				if (_isReady != value)
				{
					_isReady = value;
					SendPropertyChanged(PropNameIsReady);
				}
			}
		}


		public event EventHandler RadioProgramLoadCompleted;
		protected virtual void OnRadioProgramLoadCompleted()
		{
			EventHandler handler = this.RadioProgramLoadCompleted;
			if (handler != null) handler(this, new EventArgs());
		}

		/// <summary>
		/// Holds the scheduled programs, kept unique by Id through RadioProgramIsScheduledChanged.
		/// </summary>
		private List<RadioProgram> _scheduledPrograms = new List<RadioProgram>();
		/// <summary>
		/// The handler currently attached to the application timer, kept so that the next load can
		/// detach it.
		/// </summary>
		private EventHandler _timerTickedHandler;
        private ObservableCollection<RadioProgram> _radioPrograms = new ObservableCollection<RadioProgram>();

        public RadioPrograms()
        {
        }

        public List<RadioProgram> GetPrograms(Func<RadioProgram, bool> filter)
        {
            // Returns a new list, so callers can change it without touching the bound collection.
            return _radioPrograms.Where(p => filter(p)).ToList();
        }

        /// <summary>
        /// 各局の番組情報を読み込みます。
        /// </summary>
        public void RefreshProgramsAsync(IEnumerable<Station> stations)
        {
            // A null or empty station list makes no request and leaves IsReady and the program
            // list as they are.
            if(stations == null || stations.Count() <= 0) return;

            // 引数で指定した局の番組情報を読み込む
            var stationIds = stations.Select(s => s.Id).ToArray();
            var ds = new DataService();
            var programsXmlUri = ds.GetProgramsApi(stationIds);
            Action<XElement> loadCompletedAction = (xml) =>
            {
                // Any exception from parsing or from the handlers is shown to the user, and IsReady
                // stays false.
                try
                {
                    // A null result skips parsing but still raises RadioProgramLoadCompleted and
                    // sets IsReady, keeping the previous programs.
                    if (xml != null)
                    {
                        LoadProgramsFromXml(xml);
                    }
                    OnRadioProgramLoadCompleted();
                    IsReady = true;
                }
                catch (Exception ex)
                {
                    ((App)Application.Current).ShowExceptionMessage(ex);
                }
            };
            // あとは非同期で取れるままに
            ds.LoadXml(programsXmlUri, xml => loadCompletedAction(xml));
        }

		/// <summary>
		/// XMLパース
		/// </summary>
		/// <param name="xml"></param>
		private void LoadProgramsFromXml(XElement xml)
		{
			var ns = xml.Name.Namespace;
			var parsed = new List<RadioProgram>();
			foreach (var e in xml.Elements(ns + "RadioProgram"))
			{
				var prog = RadioProgram.LoadFromXml(e);
				//　監視対象フラグを立てたときのイベントをフックして、初回放送開始と放送終了設定を行う
				prog.ScheduleTrigger += (sender, e2) =>
					{
						var p = sender as RadioProgram;
						if (p == null) return;

						switch (e2.Mode)
						{
							// Making this program current unschedules whichever program was
							// current before.
							case PlayMode.Play: // 再生モード開始
								// 再生中の番組として設定
								this.CurrentPlayingProgram = p;
								break;

							// Clears the current program only when it is this broadcast, compared
							// by Id; the setter then also turns that program's IsScheduled off.
							case PlayMode.Stop: // 再生モード終了
								// 再生中の番組を解除
								if (this.CurrentPlayingProgram != null && this.CurrentPlayingProgram.Id == p.Id)
									this.CurrentPlayingProgram = null;
								break;
						}
					};
				// 監視対象フラグが立ったときのイベントをフックして、監視対象を管理するリストから出し入れする
				prog.PropertyChanged += (sender, e2) =>
					{
						var p = sender as RadioProgram;
						if (p == null) return;

						if (e2.PropertyName == RadioProgram.PropNameIsScheduled)
							this.RadioProgramIsScheduledChanged(p);
						else if (e2.PropertyName == RadioProgram.PropNameIsNowOnAir)
							this.OnProgramOnAirChanged(new ProgramOnAirChangedEventArgs(p));
					};
				parsed.Add(prog);
			}
			_radioPrograms.Clear();		// 念のため、クリアしてあげる
			// Programs are stored in start time order; OrderBy is stable, so programs with equal
			// start times keep their parse order.
			var result = parsed.OrderBy(p => p.StartTime);
			foreach (var prog in result)
				_radioPrograms.Add(prog);

			// アプリのタイマーで情報を更新する
			Action tickAction = () =>
			{
				foreach (var prog in _radioPrograms)
					prog.Refresh(DateTime.Now);
			};
			tickAction(); // 最初に一回実行
			// 以後はタイマー発火
			App app = Application.Current as App;
			// The handler of an earlier load is taken away first, so each tick refreshes once.
			app.ApplicationTimerTicked -= _timerTickedHandler;
			_timerTickedHandler = (sender, e) => { tickAction(); };
			app.ApplicationTimerTicked += _timerTickedHandler;
		}

		private void RadioProgramIsScheduledChanged(RadioProgram prog)
		{
			// Matching by Id rather than by reference treats a reloaded copy of the same broadcast
			// as already present, and removes it by Id too.
			var existed = _scheduledPrograms.Any(p => p.Id == prog.Id);
			// Adds only a program that is newly scheduled and not yet present, and removes only
			// one that is present and no longer scheduled; any other combination changes nothing.
			if (!existed && prog.IsScheduled)
			{
				_scheduledPrograms.Add(prog);
			}
			else if (existed && !prog.IsScheduled)
			{
				_scheduledPrograms.RemoveAll(p => p.Id == prog.Id);
			}
		}
	}
}
