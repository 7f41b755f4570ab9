// Stand-in for the Windows Phone runtime (Silverlight's System.Windows, Microsoft.Phone.Controls) and
// System.Windows.Interactivity, with only what PageRotationBehavior uses; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;

namespace System.Windows
{
    public class DependencyProperty
    {
        internal readonly object DefaultValue;

        internal DependencyProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty property)
        {
            object value;
            return _values.TryGetValue(property, out value) ? value : property.DefaultValue;
        }

        public void SetValue(DependencyProperty property, object value)
        {
            _values[property] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = new DependencyProperty(1.0);

        public UIElement()
        {
            IsHitTestVisible = true;
        }

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }

        public Projection Projection { get; set; }

        public CacheMode CacheMode { get; set; }

        public bool IsHitTestVisible { get; set; }
    }

    public class PropertyPath
    {
        internal readonly DependencyProperty Property;

        public PropertyPath(object parameter)
        {
            Property = (DependencyProperty)parameter;
        }
    }
}

namespace System.Windows.Media
{
    public class CacheMode
    {
    }

    public class BitmapCache : CacheMode
    {
    }

    public class Projection : DependencyObject
    {
    }

    public class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationZProperty = new DependencyProperty(0.0);

        /// <summary>
        /// In this stub both centres default to 0, whereas Silverlight's PlaneProjection defaults
        /// CenterOfRotationX and CenterOfRotationY to 0.5.
        /// </summary>
        public double CenterOfRotationX { get; set; }

        public double CenterOfRotationY { get; set; }

        public double RotationZ
        {
            get { return (double)GetValue(RotationZProperty); }
            set { SetValue(RotationZProperty, value); }
        }
    }
}

namespace System.Windows.Media.Animation
{
    public enum FillBehavior
    {
        HoldEnd,
        Stop
    }

    public enum EasingMode
    {
        EaseOut
    }

    public class ExponentialEase
    {
        public EasingMode EasingMode { get; set; }

        public double Exponent { get; set; }
    }

    public struct KeyTime
    {
        internal TimeSpan TimeSpan;

        public static implicit operator KeyTime(TimeSpan timeSpan)
        {
            return new KeyTime { TimeSpan = timeSpan };
        }
    }

    public class EasingDoubleKeyFrame
    {
        public KeyTime KeyTime { get; set; }

        public double Value { get; set; }

        public ExponentialEase EasingFunction { get; set; }
    }

    public class Timeline
    {
        internal DependencyObject Target;
        internal DependencyProperty Property;
    }

    public class DoubleAnimationUsingKeyFrames : Timeline
    {
        public readonly List<EasingDoubleKeyFrame> KeyFrames = new List<EasingDoubleKeyFrame>();
    }

    public class Storyboard
    {
        public readonly List<Timeline> Children = new List<Timeline>();

        public FillBehavior FillBehavior { get; set; }

        public event EventHandler Completed;

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.Target = target;
        }

        public static void SetTargetProperty(Timeline timeline, PropertyPath path)
        {
            timeline.Property = path.Property;
        }

        /// <summary>
        /// Unlike Silverlight, which interpolates each key frame with its easing over time on the
        /// UI thread, this Begin jumps each target straight to its first key frame value and
        /// ignores easing. After the largest key time it sets the last value, or the value read
        /// before Begin when FillBehavior is Stop, and raises Completed from a Task.Delay
        /// continuation.
        /// </summary>
        public void Begin()
        {
            var animations = Children.Cast<DoubleAnimationUsingKeyFrames>().ToList();
            var before = animations.Select(a => a.Target.GetValue(a.Property)).ToList();
            foreach (var animation in animations)
            {
                animation.Target.SetValue(animation.Property, animation.KeyFrames[0].Value);
            }
            var duration = animations.SelectMany(a => a.KeyFrames).Max(k => k.KeyTime.TimeSpan);
            Task.Delay(duration).ContinueWith(task => End(animations, before));
        }

        private void End(List<DoubleAnimationUsingKeyFrames> animations, List<object> before)
        {
            for (var i = 0; i < animations.Count; i++)
            {
                var value = FillBehavior == FillBehavior.Stop ? before[i] : animations[i].KeyFrames.Last().Value;
                animations[i].Target.SetValue(animations[i].Property, value);
            }
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }
    }
}

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        Portrait,
        PortraitUp,
        PortraitDown,
        Landscape,
        LandscapeLeft,
        LandscapeRight
    }

    public class OrientationChangedEventArgs : EventArgs
    {
        public OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; private set; }
    }

    public class PhoneApplicationPage : UIElement
    {
        public PhoneApplicationPage()
        {
            Orientation = PageOrientation.PortraitUp;
        }

        public PageOrientation Orientation { get; private set; }

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        /// <summary>
        /// The real page has no Turn and gets OrientationChanged from the device. Here Turn sets
        /// Orientation and raises the event synchronously on the caller's thread.
        /// </summary>
        public void Turn(PageOrientation orientation)
        {
            Orientation = orientation;
            if (OrientationChanged != null)
            {
                OrientationChanged(this, new OrientationChangedEventArgs(orientation));
            }
        }
    }
}
