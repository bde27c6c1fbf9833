/*
 * Tracks nine achievement flags. Unlock ignores indexes outside 0 to 8 and flags already set, so
 * OnUnlocked fires once per flag. Reset clears every flag without raising events.
 */
using System;

namespace PrivaNia.Presentation
{
	public class LocalAchievementsStatus
    {
        private const int localAchievementsCount = 9;

        public bool[] unlocked = null;

        public event Action<int> OnUnlocked;

        public LocalAchievementsStatus()
        {
            unlocked = new bool[localAchievementsCount];
        }

        public void Unlock(int index)
        {
            if (index < 0 || index >= unlocked.Length) return;
            if (unlocked[index] == true) return;            // Once a local achievement is unlocked it remains that way

            unlocked[index] = true;
            // Listeners hear only real changes; after Reset, an index can unlock and notify again.
            OnUnlocked?.Invoke(index);
        }

        public void Reset()
        {
            for(int i = 0; i < unlocked.Length; i++)
            {
                unlocked[i] = false;
            }
        }
    }
}
