/*
 * Animates a phone page whenever its orientation changes. Each OrientationChanged event picks a
 * start angle from the previous and new orientation. It then plays one lazily built storyboard
 * that turns the page's PlaneProjection RotationZ from that angle to 0 and fades Opacity from 0 to
 * 1 over 250 ms. For the length of the animation the page gets a bitmap cache and stops hit
 * testing, and both are set back when the storyboard completes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Interactivity;

namespace Dalvatia
{
    public class PageRotationBehavior : Behavior<PhoneApplicationPage>
    {
        private Storyboard _story;
        private CacheMode _cacheMode;
        private bool _isHitTestVisible;
        private PageOrientation _lastOrientation;
        /// <summary>
        /// One shared instance, compared by reference in InitAnim to tell the behavior's own cache
        /// from one the page already had.
        /// </summary>
        internal static readonly CacheMode BitmapCacheMode = new BitmapCache();

        protected override void OnAttached()
        {
            base.OnAttached();
            // Rotation pivots around the page centre; CreateStoryboard targets this exact
            // projection object.
            AssociatedObject.Projection = new PlaneProjection { CenterOfRotationX = 0.5, CenterOfRotationY = 0.5 };

            AssociatedObject.OrientationChanged += AssociatedObjectOrientationChanged;

            _lastOrientation = AssociatedObject.Orientation;
        }

        private void InitAnim()
        {
            // Saving only when the current cache is not the shared instance keeps the page's
            // earlier cache mode from being replaced by our own.
            if (AssociatedObject.CacheMode != BitmapCacheMode)
            {
                _cacheMode = AssociatedObject.CacheMode;
            }
            if (!(_cacheMode is BitmapCache))
            {
                AssociatedObject.CacheMode = BitmapCacheMode;
            }
            _isHitTestVisible = AssociatedObject.IsHitTestVisible;
            if (_isHitTestVisible)
            {
                AssociatedObject.IsHitTestVisible = false;
            }
        }

        protected void Anim(int rotationFrom, int rotationTo)
        {
            InitAnim();

            // Built once on first use and reused, so later calls only overwrite the key frame
            // values.
            if (_story == null)
            {
                _story = CreateStoryboard();
            }

            // Children[0] is the rotation animation because CreateStoryboard adds it first; for
            // Anim(-90, 0) its frames become -90 at 0 ms and 0 at 250 ms.
            var animation = (DoubleAnimationUsingKeyFrames)_story.Children[0];
            animation.KeyFrames[0].Value = rotationFrom;
            animation.KeyFrames[1].Value = rotationTo;

            _story.Completed += StoryCompleted;
            
            try
            {
                _story.Begin();
            }
            catch {}
        }

        /// <summary>
        /// Runs after both animations finish, restoring page state and unhooking itself so each
        /// Begin gets one completion callback.
        /// </summary>
        private void StoryCompleted(object sender, EventArgs e)
        {
            CompleteAnim();
            _story.Completed -= StoryCompleted;
        }

        private Storyboard CreateStoryboard()
        {
            var storyboard = new Storyboard();
            // Stop makes RotationZ and Opacity fall back to their base values once the storyboard
            // ends instead of being held by it.
            storyboard.FillBehavior = FillBehavior.Stop;

            var rotationAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(rotationAnimation, AssociatedObject.Projection);
            Storyboard.SetTargetProperty(rotationAnimation, new PropertyPath( PlaneProjection.RotationZProperty));
            // Placeholder values; Anim replaces both rotation key frame values before every run.
            rotationAnimation.KeyFrames.Add(new EasingDoubleKeyFrame {KeyTime = TimeSpan.FromSeconds(0), Value = 180});
            rotationAnimation.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(250), Value = 0, EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut, Exponent = 1 } });
            storyboard.Children.Add(rotationAnimation);


            var fadeAnimation = new DoubleAnimationUsingKeyFrames();
            Storyboard.SetTarget(fadeAnimation, AssociatedObject);
            Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath( UIElement.OpacityProperty));
            fadeAnimation.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromSeconds(0), Value = 0});
            fadeAnimation.KeyFrames.Add(new EasingDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(250), Value = 1, EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut, Exponent = 1 } });
            storyboard.Children.Add(fadeAnimation);

            return storyboard;
        }

        private void CompleteAnim()
        {
            // The saved mode goes back only when it was not already a bitmap cache, in which case
            // the page's cache was never swapped.
            if (!(_cacheMode is BitmapCache))
            {
                AssociatedObject.CacheMode = _cacheMode;
            }
            if (_isHitTestVisible)
            {
                AssociatedObject.IsHitTestVisible = _isHitTestVisible;
            }
            else
            {
                AssociatedObject.IsHitTestVisible = true;
            }
        }

        void AssociatedObjectOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            var currentOrientation = e.Orientation;

            // Example: LandscapeRight to LandscapeLeft starts at -180; LandscapeLeft to PortraitUp
            // starts at -90. Orientations with no case get no animation, but are still stored
            // below.
            switch (currentOrientation)
            {
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                    if (_lastOrientation == PageOrientation.LandscapeLeft)
                    {
                        Anim(-90, 0);
                    }
                    else
                    {
                        Anim(90, 0);
                    }
                    break;
                case PageOrientation.LandscapeLeft:
                    if (_lastOrientation == PageOrientation.LandscapeRight)
                    {
                        Anim(-180, 0);
                    }
                    else
                    {
                        Anim(90, 0);
                    }
                    break;
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                    // Only PortraitUp as the previous orientation selects -90; any other previous
                    // orientation, including Portrait, starts at 180.
                    if (_lastOrientation == PageOrientation.PortraitUp)
                    {
                        Anim(-90, 0);
                    }
                    else
                    {
                        Anim(180, 0);
                    }
                    break;
            }

            _lastOrientation = currentOrientation;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Only the event handler is removed; the projection set in OnAttached stays on the
            // page.
            AssociatedObject.OrientationChanged -= AssociatedObjectOrientationChanged;
        }
    }
}
