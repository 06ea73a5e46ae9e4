// Stand-in for HighlightingSystem's HighlighterBlocker (the renderer effect is not available here).
using UnityEngine;

namespace HighlightingSystem
{
    // Marks an object the highlight renderer leaves out.
    public class HighlighterBlocker : MonoBehaviour
    {
    }
}
