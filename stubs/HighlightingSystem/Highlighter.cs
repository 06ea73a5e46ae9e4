// Stand-in for HighlightingSystem's Highlighter (the renderer effect is not available here).
using UnityEngine;

namespace HighlightingSystem
{
    public class Highlighter : MonoBehaviour
    {
        // Stand-in only: what the renderer would show.
        public bool highlighted { get; private set; }

        public void Highlight(bool flag, Color color)
        {
            highlighted = flag;
        }
    }
}
