/*
 * Command-line driver that loads one event's XML from a file and hands it to a LunarOccHandler
 * through SetContext. It then uses the handler only through IEventEntryHandler, in this order: the
 * site filter, the text and sort values, the hidden labels, the owner-drawn bar and the details
 * view. ShouldIncludeEvent runs before ShowDetails because, as the tests show, ShowDetails reuses
 * the site recorded by that call.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using OccultWatcher.Core.Events;
using OccultWatcher.LunarOccultations;
using OccultWatcher.WI_Alert.Core.Events;

namespace LunarOccExample
{
    // Does the host program's part: creates the handler for one event and calls it for a site.
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The program needs exactly three arguments; with any other count it prints the usage
            // line and returns from Main, so the exit code is still zero.
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: LunarOccExample.exe <event.xml> <latitude> <longitude>");
                return;
            }

            // Invariant culture makes "51.48" parse the same on every machine. Malformed text
            // throws a FormatException that nothing here catches.
            double latitude = double.Parse(args[1], CultureInfo.InvariantCulture);
            double longitude = double.Parse(args[2], CultureInfo.InvariantCulture);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(args[0]);
            LunarOccHandler lunarOccHandler = new LunarOccHandler();
            lunarOccHandler.SetContext(xmlDoc);
            IEventEntryHandler handler = lunarOccHandler;

            NonAsteroidalEventPositions positions;
            FundamentalPlanPosition asteroidal;
            // The handler gives null for the asteroidal position, which is why the next line
            // prints "none" instead of dereferencing it.
            bool included = handler.ShouldIncludeEvent(latitude, longitude, out positions, out asteroidal);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "Included: {0} (latitude {1}, longitude {2}, mid time {3:yyyy-MM-dd HH:mm:ss} UT, separation {4}, star altitude {5}, asteroidal {6})",
                included, positions.LatitudeObs, positions.LongitudeObs, positions.EventMidTimeUT,
                positions.CentralFPSeparation, positions.StarAltitude, asteroidal == null ? "none" : "given"));

            Console.WriteLine("Caption: " + handler.CaptionText);
            Console.WriteLine("Display name: " + handler.DisplayName);
            Console.WriteLine("Position text:");
            Console.WriteLine(handler.PositionText);
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "Combined magnitude {0}, error in time {1}, rank {2}, star number {3}, Sun distance {4}, Moon distance {5}, Moon phase {6}",
                handler.CombinedMagnitude, handler.ErrorInTime, handler.EventRank, handler.ReducedStarNumber,
                handler.SunDistance, handler.MoonDistance, handler.MoonPhase));
            Console.WriteLine("Labels to hide: " + string.Join(", ", handler.LabelsToHide()));

            // Graphics is disposed before the bitmap it draws on. The tests expect DrawBar to
            // leave the bar unchanged.
            using (Bitmap bar = new Bitmap(200, 16))
            using (Graphics g = Graphics.FromImage(bar))
            {
                handler.DrawBar(g, bar.Width, bar.Height);
                Console.WriteLine("Bar drawn on a 200x16 bitmap");
            }

            // No parent window is passed. The moon map opens for the latitude and longitude given
            // at the ShouldIncludeEvent call.
            handler.ShowDetails(null);
        }
    }
}
