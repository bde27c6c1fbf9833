/*
 * Base story event: editable multi-line text, plus an unlocked flag that is set when its
 * achievement unlocks.
 */
using UnityEngine;

namespace PrivaNia
{
    public class StoryEventData : ScriptableObject
    {
        [TextArea(3, 10)]
        public string text;
        public bool unlocked;
    }
}
