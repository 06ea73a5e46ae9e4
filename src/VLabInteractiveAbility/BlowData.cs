using System;

namespace VLabInteractiveAbility
{
    /// <summary>
    /// An entry in the blow queue: the owner's id and what to call on a blow.
    /// </summary>
    public class BlowData
    {
        public int id;
        public Action cb;
    }
}
