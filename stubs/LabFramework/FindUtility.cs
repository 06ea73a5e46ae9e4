// Stand-in for the reaction system's find helper (the host program is not available here).
using UnityEngine;

namespace ReactionSystem
{
    public static class FindUtility
    {
        // The child at the path below root, else the first descendant with that name.
        public static Transform FindChild(Transform root, string path)
        {
            Transform found = root.Find(path);
            for (int i = 0; found == null && i < root.childCount; i++)
            {
                found = FindChild(root.GetChild(i), path);
            }
            return found;
        }
    }
}
