// Stand-in for the Silverlight runtime: buttons, links, check boxes and resize thumbs.
using System;
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    /// <summary>A click raises Click, then runs Command when it can; IsEnabled follows the command.</summary>
    public abstract class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Reg<ButtonBase, ICommand>("Command", null, (b, e) => b.OnCommandChanged((ICommand)e.OldValue, (ICommand)e.NewValue));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Reg<ButtonBase, object>("CommandParameter", null, (b, e) => b.UpdateCanExecute());

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public event RoutedEventHandler Click;

        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                oldCommand.CanExecuteChanged -= this.CommandCanExecuteChanged;
            }
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += this.CommandCanExecuteChanged;
            }
            this.UpdateCanExecute();
        }

        private void CommandCanExecuteChanged(object sender, EventArgs e)
        {
            this.UpdateCanExecute();
        }

        private void UpdateCanExecute()
        {
            this.IsEnabled = this.Command == null || this.Command.CanExecute(this.CommandParameter);
        }

        protected virtual void OnClick()
        {
            if (this.Click != null)
            {
                this.Click(this, new RoutedEventArgs());
            }
            var command = this.Command;
            if (command != null && command.CanExecute(this.CommandParameter))
            {
                command.Execute(this.CommandParameter);
            }
        }

        /// <summary>The host's user clicked the button.</summary>
        internal void PerformClick()
        {
            if (this.IsEnabled)
            {
                this.OnClick();
            }
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Reg<ToggleButton, bool?>("IsChecked", false);

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnClick()
        {
            // From null this stub goes to true, where Silverlight goes to false. There is no
            // IsThreeState, and no Checked, Unchecked or Indeterminate event is raised.
            this.IsChecked = this.IsChecked != true;
            base.OnClick();
        }
    }

    public class DragDeltaEventArgs : RoutedEventArgs
    {
        public DragDeltaEventArgs(double horizontalChange, double verticalChange)
        {
            this.HorizontalChange = horizontalChange;
            this.VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
    }

    public delegate void DragDeltaEventHandler(object sender, DragDeltaEventArgs e);

    public class Thumb : Control
    {
        public event DragDeltaEventHandler DragDelta;

        /// <summary>The host's user dragged the thumb by that much.</summary>
        internal void RaiseDragDelta(double horizontalChange, double verticalChange)
        {
            if (this.DragDelta != null)
            {
                this.DragDelta(this, new DragDeltaEventArgs(horizontalChange, verticalChange));
            }
        }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Controls.Primitives;

    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    /// <summary>A click asks the host to open NavigateUri in the user's browser.</summary>
    public class HyperlinkButton : ButtonBase
    {
        public static readonly DependencyProperty NavigateUriProperty = DependencyProperty.Reg<HyperlinkButton, Uri>("NavigateUri");
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Reg<HyperlinkButton, string>("TargetName");

        public Uri NavigateUri
        {
            get { return (Uri)GetValue(NavigateUriProperty); }
            set { SetValue(NavigateUriProperty, value); }
        }

        public string TargetName
        {
            get { return (string)GetValue(TargetNameProperty); }
            set { SetValue(TargetNameProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (this.NavigateUri != null)
            {
                // Nothing is opened: the host is only told the address, where Silverlight
                // navigates the browser to it.
                Silverlight.Host.Tell("open link: " + this.NavigateUri.OriginalString + (string.IsNullOrEmpty(this.TargetName) ? string.Empty : " (" + this.TargetName + ")"));
            }
        }
    }
}
