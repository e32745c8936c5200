// Stand-in for the host program's interface that it calls each event's handler through. The host
// is not part of this project; this declares only the members the handler implements.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace OccultWatcher.Core.Events
{
    public interface IEventEntryHandler
    {
        bool IsAsteroidalEvent { get; }
        bool HasCustomFiltering { get; }
        bool HasCustomDetails { get; }
        bool HasCustomPositionText { get; }
        bool HasCustomCaptionText { get; }
        bool HasOwnerDrawBar { get; }

        double CombinedMagnitude { get; }
        double ErrorInTime { get; }
        int EventRank { get; }
        long ReducedStarNumber { get; }
        double SunDistance { get; }
        double MoonDistance { get; }
        double MoonPhase { get; }

        string DisplayName { get; }
        string PositionText { get; }
        string CaptionText { get; }

        bool ShouldIncludeEvent(double latitude, double longitude, out NonAsteroidalEventPositions nonAsteroidals, out OccultWatcher.WI_Alert.Core.Events.FundamentalPlanPosition asteroidals);
        void ShowDetails(IWin32Window parentWindow);
        void DrawBar(Graphics g, int width, int height);
        List<string> LabelsToHide();
    }
}
