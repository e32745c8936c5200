// Stand-in for the outside moon-map viewer, which draws the Moon and the star at its limb from
// its own catalogue and ephemeris. This one only writes one line to standard output with the
// values it was handed, so a user can see what the handler asked it to show.
using System;
using System.Globalization;

namespace OccultWatcher.LunarOccultations
{
    public static class MoonMapWrapper
    {
        public static void ShowMoonMap(string starNumber, string eventPhase, double longitude, double latitude, DateTime eventTimeUT)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                "Moon map: star {0}, phase {1}, longitude {2}, latitude {3}, time {4:yyyy-MM-dd HH:mm:ss} UT",
                starNumber, eventPhase, longitude, latitude, eventTimeUT));
        }
    }
}
