/*
 * Draws the timetable into two grids: TimetableArea, with one row per minute and one time-label
 * column followed by one column per station, and LogoArea, holding station headers in matching
 * columns. A redraw runs on Loaded and each time the view model raises its DTStart change. It
 * clears both grids, rebuilds rows and columns from the view model's Labels and RadioPrograms, and
 * places each label and programme view at its minute offset from DTStart. Horizontal scrolling of
 * the timetable scroller is copied onto the logo scroller through a per-instance attached property
 * bound to HorizontalOffset. Hovering a programme writes its details into ProgramInfo.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zenvovan.RadikoButton.Models;
using Zenvovan.RadikoButton.ViewModels;


namespace Zenvovan.RadikoButton.Views
{
    public partial class TimeTableView : UserControl
    {
        const double _widthTimeLabel = 50;
        const double _widthProgram = 110;
        /// <summary>
        /// Rows are Auto-sized but capped at this height, so one hour of 60 minute-rows is at most
        /// 360 units tall.
        /// </summary>
        const double _heightOneMin = 6;

        /// <summary>
        /// Null until a TimeTableViewModel is the DataContext, which is why every use is guarded.
        /// </summary>
        TimeTableViewModel TimetableVm
        {
            get
            {
                return this.DataContext as TimeTableViewModel;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimeTableView()
        {
            InitializeComponent();
            // Named parts exist only after InitializeComponent, so scroll tracking is wired here,
            // once per instance.
            ScrollViewer sv = this.TimetableAreaSV;
            this.TrackScrollViewer(sv);
            this.Loaded += this.TimeTableView_Loaded;
            this.Unloaded += this.TimeTableView_Unloaded;
        }

        /// <summary>
        /// TimeTableView_Loadedイベント ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeTableView_Loaded(object sender, RoutedEventArgs e)
        {
            // データバインドすぐのDataContextはnull
            if (this.TimetableVm != null)
            {
                // Draws right away, since the view model may have raised its DTStart change before
                // this handler was attached.
                this.RenderTimeTable();
                // Attached on each Loaded event and taken away on Unloaded, so a view loaded again
                // still redraws once.
                this.TimetableVm.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
            }
        }

        /// <summary>
        /// TimeTableView_Unloadedイベント ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimeTableView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.TimetableVm != null)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the one added on Loaded.
                this.TimetableVm.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(vm_PropertyChanged);
            }
        }

        /// <summary>
        /// PropertyChangedイベント ハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the DTStart change causes a redraw, because Reset sets it after all other data
            // is ready; other property names are ignored.
            if (e != null)
            {
                switch (e.PropertyName)
                {
                    case TimeTableViewModel.PropertyNameDTStart:
                        this.RenderTimeTable();
                        break;
                }
            }
        }

        /// <summary>
        /// タイムテーブルを描画します。
        /// </summary>
        private void RenderTimeTable()
        {
            // 上にスクロール
            this.TimetableAreaSV.ScrollToTop();
            // 左にスクロール
            this.LogoAreaSV.ScrollToLeft();
            // The scroll reset happens even without a view model, so an empty view still shows its
            // top-left corner.
            if (this.TimetableVm != null)
            {
                // The labels and programme blocks of an earlier drawing are taken away first.
                this.TimetableArea.Children.Clear();
                // Header views are rebuilt along with the programmes, or logos from an earlier
                // drawing would remain.
                this.LogoArea.Children.Clear();
                // One programme column per dictionary key, including stations whose list is empty.
                int stationCounts = this.TimetableVm.RadioPrograms.Keys.Count;
                this.RenderTimeLabel(stationCounts);

                // Columns follow the dictionary's enumeration order, and each station goes one
                // column to the right because column 0 holds the time labels.
                int nColumn = 0;
                foreach (Station station in this.TimetableVm.RadioPrograms.Keys)
                {
                    this.RenderProgam(station, this.TimetableVm.RadioPrograms[station], nColumn);
                    nColumn++;
                }
            }
        }

        /// <summary>
        /// 時刻ラベル（左側の列）と横線の描画
        /// </summary>
        /// <param name="stationCounts">放送局数</param>
        void RenderTimeLabel(int stationCounts)
        {
            // Both grids get the same column widths, so each logo sits over its programme column.
            Grid[] grids = { this.TimetableArea, this.LogoArea };
            var labels = this.TimetableVm.Labels;

            // 行定義
            this.TimetableArea.RowDefinitions.Clear();
            // One row per minute: 18 labels give 1080 rows. LogoArea gets no rows.
            for (int row = 0; row < (labels.Count * 60); row++)
            {
                RowDefinition rd = new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Auto),
                    MaxHeight = _heightOneMin,
                };

                this.TimetableArea.RowDefinitions.Add(rd);
            }
            // 列定義
            foreach (Grid grid in grids)
            {
                grid.ColumnDefinitions.Clear();
                // stationCounts plus one columns: 3 stations give a 50-wide label column followed
                // by three 110-wide columns.
                for (int col = 0; col < stationCounts + 1; col++)
                {
                    ColumnDefinition cdef = new ColumnDefinition();
                    if (col == 0)
                    {
                        cdef.Width = new GridLength(_widthTimeLabel);
                    }
                    else
                    {
                        cdef.Width = new GridLength(_widthProgram);
                    }
                    grid.ColumnDefinitions.Add(cdef);
                }
            } // foreach                

            // 時刻ラベル生成
            foreach (TimeLabelViewModel label in labels)
            {
                TimeLableView tlView = new TimeLableView { DataContext = label };

                Grid.SetColumn(tlView, 0);
                // The row comes from the label's minute offset from DTStart, and the span of 60
                // covers one hour of minute-rows.
                Grid.SetRow(tlView, label.GetMinituesToStartTime(this.TimetableVm.DTStart));
                Grid.SetRowSpan(tlView, (60 * 1));
                this.TimetableArea.Children.Add(tlView);
            } // foreach
        }

        /// <summary>
        /// Station列と番組がを描画
        /// </summary>
        /// <param name="station">データバインドするViewModel</param>
        /// <param name="progs"></param>
        /// <param name="nColumn"></param>
        void RenderProgam(Station station, List<RadioProgram> progs, int nColumn)
        {
            // Station列
            StationLogoView logoView = new StationLogoView { DataContext = station };
            Grid.SetColumn(logoView, nColumn + 1);
            this.LogoArea.Children.Add(logoView);

            // Program
            foreach (RadioProgram prog in progs)
            {
                ProgramView progView = new ProgramView { DataContext = prog };
                // Each programme view shares one handler, which reads the hovered view's own
                // DataContext.
                progView.MouseEnter += new MouseEventHandler(progView_MouseEnter);
                Grid.SetColumn(progView, nColumn + 1);
                // The start row and the span are both in minutes, matching the one-row-per-minute
                // layout built in RenderTimeLabel.
                Grid.SetRow(progView, prog.GetMinituesToStartTime(this.TimetableVm.DTStart));
                Grid.SetRowSpan(progView, prog.Duration);
                this.TimetableArea.Children.Add(progView);
            }
        }

        public void Activate()
        {
        }

        /// <summary>
        /// マウスポインタ位置にある番組の情報を表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void progView_MouseEnter(object sender, MouseEventArgs e)
        {
            ProgramView pView = sender as ProgramView;
            if (pView != null)
            {
                RadioProgram prog = pView.DataContext as RadioProgram;
                if (prog != null)
                {
                    // Shows, for example, "06:00 - 08:30: " followed by the title and the
                    // performers.
                    this.ProgramInfo.Text = string.Format("{0:HH:mm} - {1:HH:mm}: {2} {3}", prog.StartTime, prog.EndTime, prog.Title, prog.Performers);
                }
            }
        }


        /// <summary>
        /// 時刻表スクロールビューアーのHorizontalOffsetがLogoAreaのスクロールビューアーにも反映されるように
        /// トラッキングするための設定
        /// </summary>
        /// <param name="sv"></param>
        void TrackScrollViewer(ScrollViewer sv)
        {
            // A static counter suffixes the name, so each view instance registers its own distinct
            // attached property, and the change callback is bound to this instance.
            DependencyProperty HorizontalOffsetTracker = DependencyProperty.RegisterAttached(
                "HorizontalOffsetTracker" + HorizontalOffsetAttachedPropertyCounter, typeof(double), typeof(TimeTableView),
                new PropertyMetadata(0.0, HorizontalOffsetTracker_PropertyChanged));
            HorizontalOffsetAttachedPropertyCounter++;

            // Binding the scroller's own HorizontalOffset into the attached property makes its
            // change callback run on each horizontal scroll.
            Binding myBinding = new Binding("HorizontalOffset");
            myBinding.Source = sv;

            sv.SetBinding(HorizontalOffsetTracker, myBinding);
        }

        /// <summary>
        /// Shared by all instances and increased once per constructed view.
        /// </summary>
        static int HorizontalOffsetAttachedPropertyCounter = 0;

        /// <summary>
        /// トラッキング プロパティ設定ハンドラ
        /// </summary>
        /// <param name="o"></param>
        /// <param name="e"></param>
        void HorizontalOffsetTracker_PropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // Copies only the horizontal offset, keeping logos aligned with their columns while
            // the header stays fixed vertically.
            this.LogoAreaSV.ScrollToHorizontalOffset((double)e.NewValue);
        }
    }
}
