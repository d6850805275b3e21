// Stand-in for the maker's help library (AlraLio.Help.UI). This program has no help pages, so the help event
// the controllers are handed carries nothing.
namespace AlraLio.Help.UI
{
    public class HelpEvent
    {
    }
}
