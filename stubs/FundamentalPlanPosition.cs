// Stand-in for the host program's position of an asteroidal event in the fundamental plane. The
// lunar handler only hands back null for it, so it has no members.
namespace OccultWatcher.WI_Alert.Core.Events
{
    public class FundamentalPlanPosition
    {
    }
}
