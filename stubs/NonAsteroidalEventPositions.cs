// Stand-in for the host program's type that a handler fills in for an observing site when the
// event is not asteroidal. It holds only the values the handler sets.
using System;

namespace OccultWatcher.Core.Events
{
    public class NonAsteroidalEventPositions
    {
        public double LatitudeObs { get; set; }
        public double LongitudeObs { get; set; }
        public DateTime EventMidTimeUT { get; set; }
        public double CentralFPSeparation { get; set; }
        public double StarAltitude { get; set; }
    }
}
