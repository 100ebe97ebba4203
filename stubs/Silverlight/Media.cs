// Stand-in for the Silverlight runtime: brushes, colours, projections, images and storyboards.
// Nothing is drawn; the values are kept so that the screen can be printed as text.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", this.A, this.R, this.G, this.B);
        }
    }

    public static class Colors
    {
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    public abstract class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; set; }

        /// <summary>
        /// Two brushes of the same colour compare equal and hash alike here, while Silverlight
        /// brushes keep the reference equality of object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as SolidColorBrush;
            return other != null && other.Color.Equals(this.Color);
        }

        public override int GetHashCode()
        {
            return this.Color.GetHashCode();
        }

        public override string ToString()
        {
            return this.Color.ToString();
        }
    }

    public abstract class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationYProperty = DependencyProperty.Reg<PlaneProjection, double>("RotationY");

        public double RotationY
        {
            get { return (double)GetValue(RotationYProperty); }
            set { SetValue(RotationYProperty, value); }
        }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    /// <summary>
    /// Only Closed, Playing and Stopped are defined; Silverlight has further states such as
    /// Opening, Buffering and Paused, so the numeric values need not match.
    /// </summary>
    public enum MediaElementState
    {
        Closed,
        Playing,
        Stopped,
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            this.UriSource = uriSource;
        }

        public Uri UriSource { get; set; }

        public override string ToString()
        {
            return this.UriSource == null ? string.Empty : this.UriSource.OriginalString;
        }
    }
}

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? To { get; set; }
    }

    public class TimelineCollection : Collection<Timeline>
    {
    }

    /// <summary>Begin sets each animation's target property to its To value at once.</summary>
    [ContentProperty("Children")]
    public class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(string), typeof(Storyboard), null);

        private readonly TimelineCollection _children = new TimelineCollection();

        public TimelineCollection Children
        {
            get { return _children; }
        }

        /// <summary>The element whose names TargetName refers to.</summary>
        internal FrameworkElement Scope { get; set; }

        public static void SetTargetName(Timeline element, string name)
        {
            element.SetValue(TargetNameProperty, name);
        }

        public static string GetTargetName(Timeline element)
        {
            return (string)element.GetValue(TargetNameProperty);
        }

        public static void SetTargetProperty(Timeline element, string path)
        {
            element.SetValue(TargetPropertyProperty, path);
        }

        public static string GetTargetProperty(Timeline element)
        {
            return (string)element.GetValue(TargetPropertyProperty);
        }

        /// <summary>
        /// Duration and BeginTime are ignored. A child that is not a DoubleAnimation, has no To, or
        /// names a target or property that is not found is skipped silently, where Silverlight
        /// throws for a TargetName it cannot resolve.
        /// </summary>
        public void Begin()
        {
            foreach (var animation in _children)
            {
                var doubleAnimation = animation as DoubleAnimation;
                var target = this.Scope == null ? null : this.Scope.FindName(GetTargetName(animation)) as DependencyObject;
                if (doubleAnimation == null || target == null || doubleAnimation.To == null)
                {
                    continue;
                }
                var dp = DependencyProperty.Find(target.GetType(), GetTargetProperty(animation));
                if (dp != null)
                {
                    target.SetValue(dp, doubleAnimation.To.Value);
                }
            }
        }
    }
}
