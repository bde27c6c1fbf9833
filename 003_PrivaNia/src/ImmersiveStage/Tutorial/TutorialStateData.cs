/*
 * Tracks whether one tutorial is completed. Completed is kept out of serialization, so runtime
 * changes are not saved to the asset, and each deserialization resets it from completed.
 */
using UnityEngine;

namespace PrivaNia.ImmersiveStage.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial State Data", menuName = "ScriptableObjects/Tutorial State Data")]
    public class TutorialStateData : ScriptableObject, ISerializationCallbackReceiver
    {
        [System.NonSerialized]
        public bool Completed = false;

        private bool completed = false;

        public void OnAfterDeserialize()
        {
            Completed = completed;
        }
        public void OnBeforeSerialize()
        {
        }
    }
}
