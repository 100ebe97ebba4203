/*
 * Checks the toolkit pieces the views rely on: when DelegateCommand tells its listeners, that
 * ViewModelBase hands out one command per name and refreshes its commands on a change, what each
 * visibility converter gives for true, false, null, empty and other values, and how the text, XML
 * and date conversions fall back to a default.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;
using Xunit;
using Zenvovan.RadikoButton.ViewModels;
using Zenvovan.Toolkit.Converters;
using Zenvovan.Toolkit.ExtendedMethod;
using Zenvovan.Toolkit.MVC;

namespace RadikoButton2.Tests
{
    /// <summary>The toolkit's commands, converters and conversions.</summary>
    public class ToolkitTests
    {
        /// <summary>A view model that refreshes its commands on every change, one of them taking a number.</summary>
        private class CountViewModel : ViewModelBase
        {
            /// <summary>
            /// With IsForceRefreshCommand set, every property change refreshes the commands this
            /// view model made through GetCommand.
            /// </summary>
            public CountViewModel()
            {
                this.IsForceRefreshCommand = true;
            }

            public System.Windows.Input.ICommand StepCommand
            {
                get { return GetCommand("StepCommand", () => new DelegateCommand<int>(n => { }, n => n >= 0)); }
            }

            public void Change()
            {
                this.SendPropertyChanged("Count");
            }
        }

        [Fact]
        public void CommandTellsOnlyChangesAndIsMadeOnce()
        {
            // CanExecute raises CanExecuteChanged itself, and only when its answer differs from
            // the last one: the first call counts, the repeat does not, and the switch to false
            // counts again.
            var allowed = true;
            var command = new DelegateCommand(o => { }, o => allowed);
            var raised = 0;
            command.CanExecuteChanged += (s, e) => raised++;
            command.CanExecute(null);
            command.CanExecute(null);
            Assert.Equal(1, raised);
            allowed = false;
            Assert.False(command.CanExecute(null));
            Assert.Equal(2, raised);

            // The home view model is built only after a host has started the app; GetCommand gives
            // back the same command on every read.
            AppSession.Start(false);
            var home = new HomeViewModel();
            Assert.Same(home.HomeStartCommand, home.HomeStartCommand);

            // A change refreshes a command that takes a number with no parameter at hand.
            var counter = new CountViewModel();
            var step = counter.StepCommand;
            counter.Change();
            Assert.True(step.CanExecute(null));
        }

        [Fact]
        public void ConvertersShowOrCollapse()
        {
            var culture = CultureInfo.InvariantCulture;
            // Each converter is asked for a Visibility. The Null converters test for null only, so
            // false and the empty string count as values, and EmptyVisibleConverter shows a value
            // that is not a string, such as 5, but hides a string that is not empty.
            Func<System.Windows.Data.IValueConverter, object, object> convert = (c, v) => c.Convert(v, typeof(Visibility), null, culture);
            Assert.Equal(Visibility.Visible, convert(new TrueToVisibleConverter(), true));
            Assert.Equal(Visibility.Collapsed, convert(new TrueToVisibleConverter(), false));
            Assert.Equal(Visibility.Collapsed, convert(new FalseToVisibleConverter(), true));
            Assert.Equal(Visibility.Visible, convert(new NullVisibleConverter(), null));
            Assert.Equal(Visibility.Collapsed, convert(new NullVisibleConverter(), false));
            Assert.Equal(Visibility.Visible, convert(new NullInvisibleConverter(), string.Empty));
            Assert.Equal(Visibility.Collapsed, convert(new NullInvisibleConverter(), null));
            Assert.Equal(Visibility.Visible, convert(new EmptyVisibleConverter(), 5));
            Assert.Equal(Visibility.Collapsed, convert(new EmptyVisibleConverter(), "a"));
            Assert.Equal(Visibility.Collapsed, convert(new EmptyInvisibleConverter(), string.Empty));
            Assert.Equal(Visibility.Visible, convert(new EmptyInvisibleConverter(), "a"));
        }

        [Fact]
        public void ConversionsFallBackToTheDefault()
        {
            // ToLimitedString cuts the text to the length and keeps null unless asked for the
            // empty string; ToInt, ToEnum, ToDecimal and ToBoolean give the default when the text
            // is missing or does not parse, and ToEnum also takes a number, so 2 gives Tuesday.
            Assert.Equal("rad", "radio".ToLimitedString(3));
            Assert.Null(((string)null).ToLimitedString(3));
            Assert.Equal(string.Empty, ((string)null).ToLimitedString(3, true));
            Assert.Equal(7, "x".ToInt(7));
            Assert.Equal(-2, "-2".ToInt(7));
            Assert.Equal(DayOfWeek.Tuesday, "2".ToEnum(DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, "Funday".ToEnum(DayOfWeek.Monday));
            Assert.Equal(2.5m, "x".ToDecimal(2.5m));
            Assert.True(((XAttribute)null).ToBoolean(true));
            // ToDateTime gives null for text that is not a date, and the given default for a
            // missing element.
            Assert.Null(new XElement("t", "later").ToDateTime());
            Assert.Equal(new DateTime(2001, 1, 1), ((XElement)null).ToDateTime(new DateTime(2001, 1, 1)));
            // ToDateTimeHour drops the minutes and seconds, so 14:35:10 gives 14:00; given an
            // hour, it puts that hour on the same day, giving 05:00.
            Assert.Equal(new DateTime(2026, 12, 14, 14, 0, 0), new DateTime(2026, 12, 14, 14, 35, 10).ToDateTimeHour());
            Assert.Equal(new DateTime(2026, 12, 14, 5, 0, 0), new DateTime(2026, 12, 14, 14, 35, 10).ToDateTimeHour(5));
        }
    }
}
