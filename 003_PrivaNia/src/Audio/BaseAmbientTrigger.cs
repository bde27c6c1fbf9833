using UnityEngine;

namespace PrivaNia.Audio
{
    /// <summary>
    ///     Allows to specify an ambient sound to be played when an object with this script enters a collider that is marked as "trigger".
    ///     The script needs to be attached to a GameObject that also has AudioSource script attached, so please make sure to attach one to be re-used by the script.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class BaseAmbientTrigger : MonoBehaviour
    {
        /// <summary>
        ///     Sound to be played when the collider this script is attached to is entered by an object.
        /// </summary>
        [SerializeField]
        private AudioClip ambientSound = null;

        /// <summary>
        ///     Retrieves the <see cref="ambientSound"/>
        /// </summary>
        public AudioClip AmbientSound
        {
            get => ambientSound;
            set => ambientSound = value;
        }

        /// <summary>
        ///     Plays <see cref="ambientSound"/> in AmbientSoundSceneManager using its PlayAmbientSoundWithCrossFade function.
        /// </summary>
        public void PlayAmbientSoundRequest()
        {
            // Fails if no AmbientSoundSceneManager has set sceneInstance yet.
            AmbientSoundSceneManager.sceneInstance.PlayAmbientSoundWithCrossFade(ambientSound);
        }
    }
}
