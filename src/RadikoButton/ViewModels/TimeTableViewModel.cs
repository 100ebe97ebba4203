/*
 * Builds the data for a one-day programme timetable from a target date. It picks a start time,
 * collects each configured station's programmes that overlap the span from that start to the
 * target plus one day, sorted by start time, and makes one label per hour of the same span. Reset
 * is the single entry point. It returns early when the start it computes equals the current
 * DTStart, so a repeat call rebuilds nothing. DTStart is set last, and TimeTableView redraws on
 * that change notification, so the view only reads RadioPrograms and Labels once both are
 * refilled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Linq;
using Zenvovan.RadikoButton.Models;
using Zenvovan.RadikoButton.ViewModels;
using Zenvovan.Toolkit.ExtendedMethod;
using Zenvovan.Toolkit.MVC;

namespace Zenvovan.RadikoButton.ViewModels
{
    public class TimeTableViewModel : ViewModelBase
    {
        const int _oneHour = 60;
        const int _oneDay = 24;
        const int _maxTimelines = _oneDay * _oneHour;   // 1 day
        /// <summary>
        /// Days added to the target date to get the end limit in Reset; with 1, a target of 00:00
        /// gives an end limit of 00:00 the next day.
        /// </summary>
        const int _maxDays = 1;
        const int _maxHours = 24;

        /// <summary>
        /// TimeTableView switches on this exact string to decide when to redraw, so renaming the
        /// property without it stops redraws.
        /// </summary>
        public const string PropertyNameDTStart = "DTStart";

        DateTime _dtstart;
        public DateTime DTStart
        {
            get
            {
                return this._dtstart;
            }
            private set
            {
                // Notification fires only on a real change, so assigning the same start twice
                // triggers no second redraw.
                if (_dtstart != value)
                {
                    _dtstart = value;
                    this.SendPropertyChanged(PropertyNameDTStart);
                }
            }
        }
      

        /// <summary>
        /// Created on first access; Reset clears and refills this same list instead of replacing
        /// it.
        /// </summary>
        public List<TimeLabelViewModel> Labels 
        {
            get 
            {
                if (_labels == null)
                {
                    _labels = new List<TimeLabelViewModel>();
                }
                return _labels;                    
            }
        }
        List<TimeLabelViewModel> _labels;

        /// <summary>
        /// Reset writes one entry per station in the settings, replacing that station's previous
        /// list.
        /// </summary>
        public Dictionary<Station, List<RadioProgram>> RadioPrograms
        {
            get
            {
                if (_radioPrograms == null)
                {
                    _radioPrograms = new Dictionary<Station, List<RadioProgram>>();
                }
                return this._radioPrograms;
            }
        }
        Dictionary<Station, List<RadioProgram>> _radioPrograms;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimeTableViewModel()
        {
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dttarget"></param>
        public TimeTableViewModel(DateTime dttarget)
        {
            // _dtstart starts at default(DateTime), so this first Reset only returns early if the
            // computed start is that same default value.
            this.Reset(dttarget);
        }

        /// <summary>
        /// 選択された日付が表示する放送局の最も早く到着したオンエア中の番組よりも前であった場合
        /// その番組開始時刻からスタートする。
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        DateTime GetOldestProgramDateTime(DateTime dt)
        {
            DateTime start = dt.ToDateTimeHour();
            App app = App.Current as App;
            ObservableCollection<Station> stations = app.Settings.Stations;
            try
            {
                // Gathers the on-air programme of each station that has one, ordered so the
                // earliest start comes first.
                var query = stations.Where((s) => s.OnAirProgram != null).Select((s) => s.OnAirProgram).OrderBy((p) => p.StartTime);
                // With no on-air programme, FirstOrDefault yields null and reading StartTime
                // throws; the empty catch then leaves start as computed from dt.
                DateTime dtprog = query.FirstOrDefault().StartTime.ToDateTimeHour();
                // Start only ever moves later: with start 05:00 and the earliest on-air programme
                // at 06:00, start becomes 06:00; with the programme at 04:00, it stays 05:00.
                if (start < dtprog)
                {
                    start = dtprog;
                }
            }
            catch (Exception) { }
            return start;
        }

        /// <summary>
        /// タイムテーブル生成に必要な情報を指定した日付ですべて消去し、再取得して画面を再描画する
        /// </summary>
        /// <param name="dttarget"></param>
        public void Reset(DateTime dttarget)
        {
            // The end limit comes from the unadjusted target, so moving the start later shortens
            // the window rather than shifting it.
            DateTime dtEndLimit = dttarget.AddDays(_maxDays);   // 対象日のあけがた
            DateTime dtstart = this.GetOldestProgramDateTime(dttarget);
            // Same start as last time means the data is already current.
            if (dtstart == this.DTStart)
            {
                return;
            }
            //----------------------------------------
            App app = App.Current as App;
            ObservableCollection<Station> stations = app.Settings.Stations;
            foreach (Station station in stations)
            {
                // Overlap test: a programme from 04:30 to 05:30 is kept for a start of 05:00,
                // because its end is after the start and its beginning is before the limit.
                IOrderedEnumerable<RadioProgram> programs = 
                    app.RadioPrograms.GetPrograms( (p) => p.StationId == station.Id
                                                   && (p.EndTime > dtstart && p.StartTime < dtEndLimit)
                                                   ).OrderBy((p) => p.StartTime);
                this.RadioPrograms[station] = new List<RadioProgram>(programs);
            }
            //----------------------------------------
            this.Labels.Clear();
            //----------------------------------------
            int nUnit = (int)((dtEndLimit - dtstart).TotalHours);
            // nUnit is the truncated whole hours from start to end limit; a start of 06:00 for a
            // target of 00:00 gives 18 labels, and a start past the limit makes the count
            // negative, which Enumerable.Range rejects with an exception.
            var range = Enumerable.Range(0, nUnit);
            foreach (int i in range)
            {
                // Label i marks the hour i hours after the start.
                TimeLabelViewModel label = new TimeLabelViewModel
                {
                    DTLabel = dtstart.AddHours(i),
                };
                this.Labels.Add(label);
            }
            //----------------------------------------
            this.DTStart = dtstart;
        }

    } // class
} // namespace
