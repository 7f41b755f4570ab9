/*
 * Demonstrates PageRotationBehavior from the console. It attaches the behaviour to a page and
 * turns the page to each orientation named in args. After each turn it prints the page's rotation,
 * opacity, cache mode and hit testing twice: once right after the turn, and again when hit testing
 * is back on or about five seconds have passed.
 */
using System;
using System.Threading;
using System.Windows.Media;
using Microsoft.Phone.Controls;

namespace Dalvatia.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var page = new PhoneApplicationPage();
            var behavior = new PageRotationBehavior();
            behavior.Attach(page);
            foreach (var name in args)
            {
                // Enum.Parse throws ArgumentException for a name that is not a PageOrientation
                // member, which ends the run before Detach.
                page.Turn((PageOrientation)Enum.Parse(typeof(PageOrientation), name));
                Print(name + " turned", page);
                for (var i = 0; i < 500 && !page.IsHitTestVisible; i++)
                {
                    Thread.Sleep(10);
                }
                Print(name + " ended", page);
            }
            behavior.Detach();
        }

        private static void Print(string label, PhoneApplicationPage page)
        {
            Console.WriteLine("{0}: RotationZ {1}, Opacity {2}, CacheMode {3}, IsHitTestVisible {4}", label,
                ((PlaneProjection)page.Projection).RotationZ, page.Opacity,
                page.CacheMode == null ? "none" : page.CacheMode.GetType().Name, page.IsHitTestVisible);
        }
    }
}
