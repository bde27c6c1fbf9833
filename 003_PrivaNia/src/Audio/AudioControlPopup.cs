/*
 * Keeps a list of mixer volume controls, each paired with a remembered linear value that serves as
 * its restore point. Each time the popup opens, it takes a snapshot of the current volumes.
 * ConfirmChanges writes the volumes to PlayerPrefs, keyed by each control's exposed parameter
 * name. ResetVolumes pushes the snapshot back into the mixer. Both then raise the dismissal event.
 * LoadData applies any stored values at startup and snapshots the rest.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace PrivaNia.Audio
{
    /// <summary>
    ///     Handles the Audio Control Popup
    /// </summary>
    public class AudioControlPopup : MonoBehaviour
    {
        /// <summary>
        ///     Volume Parameter list
        /// </summary>
        [SerializeField] private List<VolumeParameter> parameterList = new List<VolumeParameter>();

        /// <summary>
        ///     Called when the popup is dismissed.
        /// </summary>
        public  event Action OnPopUpDismissed;


        /// <summary>
        /// The snapshot is retaken on every enable, so a later ResetVolumes undoes only the changes
        /// made while the popup was open.
        /// </summary>
        private void OnEnable()
        {
            if (parameterList.Count > 0)
            {
                foreach (VolumeParameter volumeParameter in parameterList)
                {
                    volumeParameter.parameterValue = volumeParameter.volumeControl.GetLinearVolume();
                    
                }
            }

        }


        public void ConfirmChanges()
        {
            SaveData();

            OnPopUpDismissed?.Invoke();

        }


        /// <summary>
        /// Puts each control back to its snapshot value without writing to PlayerPrefs, so the
        /// stored preferences keep their last confirmed values.
        /// </summary>
        public void ResetVolumes()
        {

            if (parameterList.Count > 0)
            {
                foreach (VolumeParameter volumeParameter in parameterList)
                {
                    volumeParameter.volumeControl.ChangeVolume(volumeParameter.parameterValue);
                }
            }

            OnPopUpDismissed?.Invoke();

        }

        private void SaveData()
        {
            foreach (VolumeParameter volumeParameter in parameterList)
            {
                volumeParameter.parameterValue = volumeParameter.volumeControl.GetLinearVolume();

                // The key is the control's exposed parameter name, which is the same key LoadData
                // checks and reads.
                PlayerPrefs.SetFloat(volumeParameter.volumeControl.GetParameterExposedName(), volumeParameter.parameterValue);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        ///     Loads the data regarding the user preferences for the audio settings.
        /// </summary>
        public void LoadData()
        {
            foreach (VolumeParameter volumeParameter in parameterList)
            {
                if (PlayerPrefs.HasKey(volumeParameter.volumeControl.GetParameterExposedName()))
                {
                    volumeParameter.parameterValue = PlayerPrefs.GetFloat(volumeParameter.volumeControl.GetParameterExposedName());
                    volumeParameter.volumeControl.ChangeVolume(volumeParameter.parameterValue);
                }
                else
                {
                    // With no stored key the mixer is left untouched, and its current linear
                    // volume becomes the restore point.
                    volumeParameter.parameterValue = volumeParameter.volumeControl.GetLinearVolume();
                }
            }
        }
    }


    /// <summary>
    ///     Volume Parameter class
    /// </summary>
    [Serializable]
    public class VolumeParameter
    {
        /// <summary>
        ///     Value of the volume parameter
        /// </summary>
        public float parameterValue = 0f;

        /// <summary>
        /// Gives this entry its PlayerPrefs key, through its exposed parameter name, and reads and
        /// sets its linear volume.
        /// </summary>
        public MixerVolumeControl volumeControl = null;
    }
}
