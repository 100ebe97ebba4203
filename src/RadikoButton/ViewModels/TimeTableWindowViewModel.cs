/*
 * Keeps two timetable view models, one for the day computed from the current time and one for the
 * day after, and turns them into tab pages. The base date is the current time minus five hours,
 * passed through ToDateTimeHour(5). TabPageConverter builds one view per model in a static cache
 * when the model is created, and every conversion reuses it. Update resets the existing models
 * instead of replacing them, so the cache keys stay valid.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zenvovan.Toolkit.MVC;
using System.Windows.Controls;
using Zenvovan.RadikoButton.Models;
using Zenvovan.Toolkit.ExtendedMethod;
using Zenvovan.RadikoButton.Views;


namespace Zenvovan.RadikoButton.ViewModels
{
    public class TimeTableWindowViewModel : ViewModelBase
    {
        private ObservableCollection<TimeTableViewModel> _timetables;
        public ObservableCollection<TimeTableViewModel> TimeTables 
        {
            get
            {
                if (_timetables == null) 
                {
                    _timetables = new ObservableCollection<TimeTableViewModel>();
                    var date = DateTime.Now.AddHours(-5).ToDateTimeHour(5);
                    // i takes the values 0 and 1, so the collection holds two days. Each model is
                    // registered in the converter cache before it is added, so GetBindingView can
                    // find its view.
                    for (int i = 0; i <= 1; i++)
                    {
                        var tvm = new TimeTableViewModel(date.AddDays(i));
                        TabPageConverter.AddViewModel(tvm);
                        _timetables.Add(tvm); 
                    }


                }
                return _timetables;
            }
        }

        public TimeTableWindowViewModel() { }


        public void Update() 
        {
            // Models are reset in collection order: index 0 gets the base date and index 1 the
            // next day. Reading TimeTables creates the models if they do not exist yet.
            var date = DateTime.Now.AddHours(-5).ToDateTimeHour(5);
            int i = 0;
            foreach (var t in TimeTables)
            {
                t.Reset(date.AddDays(i));
                i++;
            }
        }



        


    }

    /// <summary>
    /// ViewModelからViewを生成しそれをタブページに入れて返す
    /// </summary>
    public class TabPageConverter : IValueConverter
    {
        public static Dictionary<TimeTableViewModel, TimeTableView> _dataBindCache
                                         = new Dictionary<TimeTableViewModel, TimeTableView>();

        /// <summary>
        ///     キャッシュに入っているViewModelを削除
        /// </summary>
        /// <param name="vm">削除したいViewModel</param>
        public static void RemoveViewModel( TimeTableViewModel vm )
        {
            if ( _dataBindCache.ContainsKey( vm ) )
            {
                _dataBindCache.Remove( vm );
            }
        }

        public static void AddViewModel(TimeTableViewModel vm)
        {
            // The indexer replaces any view already cached for this model, whereas Add would throw
            // on a duplicate key.
            _dataBindCache[vm] = new TimeTableView()
            {
                DataContext = vm
            };
        
        }

        public static TimeTableView GetBindingView(TimeTableViewModel vm)
        {
            // The indexer throws KeyNotFoundException for a model that was never added or has been
            // removed.
            return _dataBindCache[vm];
        }

        public object Convert( object value, Type targetType, object paramater, System.Globalization.CultureInfo culture )
        {
            var col = value as ObservableCollection<TimeTableViewModel>;
            // Any value other than the timetable collection, including null, converts to null.
            if ( col == null )
            {
                return null;
            }

            var items = new List<TabItem>();
            foreach (var vm in col)
            {
                    // The header formats the model's start as month, day and abbreviated weekday
                    // name in the converter's culture.
                    var item = new TabItem()
                    {
                        Header = vm.DTStart.ToString("MM月dd日(ddd)", culture),
                        Content = TabPageConverter.GetBindingView(vm)
                    };
                    items.Add(item);
                }

            return items;
        }

        public object ConvertBack( object value, Type targetType, object paramater, System.Globalization.CultureInfo culture )
        {
            throw new NotImplementedException();
        }
    }
}
