/*
 * Tests PageRotationBehavior on a page turned by hand. Attaching centres the page's
 * PlaneProjection, and after Detach a turn changes nothing. A turn sets RotationZ by the previous
 * and the new orientation, drops Opacity to 0, bitmap-caches the page and turns hit testing off.
 * Each test reads the page through State and waits for the spin to end by polling
 * IsHitTestVisible.
 */
using System.Threading;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Xunit;

namespace Dalvatia.Tests
{
    public class PageRotationBehaviorTests
    {
        /// <summary>
        /// This is RotationZ 0, Opacity 1, no bitmap cache and hit-testable: an attached page with
        /// no spin under way.
        /// </summary>
        private const string AtRest = "0 1 False True";

        private static PhoneApplicationPage AttachAndTurn(PhoneApplicationPage page, PageOrientation orientation)
        {
            new PageRotationBehavior().Attach(page);
            page.Turn(orientation);
            return page;
        }

        // RotationZ, Opacity, bitmap-cached, hit-testable.
        private static string State(PhoneApplicationPage page)
        {
            // A page that was never attached has no Projection, so the cast gives null and reading
            // RotationZ throws.
            return string.Join(" ", ((PlaneProjection)page.Projection).RotationZ, page.Opacity, page.CacheMode is BitmapCache, page.IsHitTestVisible);
        }

        private static void WaitForSpinEnd(PhoneApplicationPage page)
        {
            // This polls up to 500 times at 10 ms each, about five seconds. On timeout the loop
            // just stops and leaves the following assert to fail.
            for (var i = 0; i < 500 && !page.IsHitTestVisible; i++)
            {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void AttachCentresProjectionAndDetachStopsListening()
        {
            var page = new PhoneApplicationPage();
            var behavior = new PageRotationBehavior();
            behavior.Attach(page);
            var projection = (PlaneProjection)page.Projection;
            Assert.Equal(0.5, projection.CenterOfRotationX);
            Assert.Equal(0.5, projection.CenterOfRotationY);

            behavior.Detach();
            // Once detached, the turn leaves the page at rest.
            page.Turn(PageOrientation.LandscapeLeft);
            Assert.Equal(AtRest, State(page));
        }

        [Theory]
        [InlineData(PageOrientation.LandscapeLeft, PageOrientation.PortraitUp, "-90 0 True False")]
        [InlineData(PageOrientation.LandscapeRight, PageOrientation.PortraitUp, "90 0 True False")]
        [InlineData(PageOrientation.LandscapeRight, PageOrientation.LandscapeLeft, "-180 0 True False")]
        [InlineData(PageOrientation.PortraitUp, PageOrientation.LandscapeLeft, "90 0 True False")]
        [InlineData(PageOrientation.PortraitUp, PageOrientation.LandscapeRight, "-90 0 True False")]
        [InlineData(PageOrientation.LandscapeLeft, PageOrientation.LandscapeRight, "180 0 True False")]
        [InlineData(PageOrientation.PortraitUp, PageOrientation.PortraitDown, AtRest)]
        public void TurnStartsSpinChosenByPreviousAndNewOrientation(PageOrientation previous, PageOrientation next, string state)
        {
            var page = new PhoneApplicationPage();
            // Turning before Attach sets the page's Orientation with no handler listening, so the
            // behaviour's first turn starts from previous. For example, LandscapeLeft to
            // PortraitUp gives -90, the reverse gives 90, and PortraitUp to PortraitDown starts no
            // spin.
            page.Turn(previous);
            Assert.Equal(state, State(AttachAndTurn(page, next)));
        }

        [Fact]
        public void SpinEndRestoresPageAndNextTurnStartsFromLastOrientation()
        {
            // The page starts in PortraitUp, so turning to LandscapeRight gives a spin of -90.
            var page = AttachAndTurn(new PhoneApplicationPage(), PageOrientation.LandscapeRight);
            WaitForSpinEnd(page);
            Assert.Equal(AtRest, State(page));

            page.Turn(PageOrientation.LandscapeLeft);
            // Going from LandscapeRight to LandscapeLeft gives -180, which shows the orientation
            // from the finished spin was kept.
            Assert.Equal("-180 0 True False", State(page));
            page.Turn(PageOrientation.PortraitUp);
            WaitForSpinEnd(page);
            // The cache is null because the page had no cache of its own before the spin.
            Assert.Null(page.CacheMode);
        }

        [Fact]
        public void PageKeepsOwnBitmapCacheAndIsHitTestableAfterSpin()
        {
            var cache = new BitmapCache();
            // The page's own cache survives the spin, but hit testing is on afterwards even though
            // it started off.
            var page = AttachAndTurn(new PhoneApplicationPage { CacheMode = cache, IsHitTestVisible = false }, PageOrientation.LandscapeLeft);
            Assert.Same(cache, page.CacheMode);
            WaitForSpinEnd(page);
            Assert.Same(cache, page.CacheMode);
            Assert.True(page.IsHitTestVisible);
        }
    }
}
