// Stand-in for plug-ins the game names only in a `using` (BezierSolution, ArabicSupport): each namespace exists, empty.
namespace BezierSolution
{
    internal static class NamedOnly { }
}

namespace ArabicSupport
{
    internal static class NamedOnly { }
}
