/*
 * Drives an exposed audio mixer parameter from a linear volume and can be bound to a slider. Each
 * value is clamped, converted to decibels and written to the mixer. The slider is then updated
 * without notifying, so the update does not call back into the same method.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace PrivaNia.Audio
{
    public class MixerVolumeControl : MonoBehaviour
    {
        /// <summary>
        /// The inspector range matches the clamp bounds, so a stored value gives the same decibels
        /// on start.
        /// </summary>
        [SerializeField, Range(0.0001f, 1f)]
        private float volume = 0f;
        [SerializeField] private string parameterExposeName = "";
        [SerializeField] private AudioMixer audioMixer = null;
        [SerializeField] private Slider slider = null;

        private const float minValue = 0.0001f;
        private const float maxValue = 1f;

        private void Start()
        {
            if (slider)
            {
                slider.minValue = minValue;
                slider.maxValue = maxValue;
                slider.onValueChanged.AddListener(ChangeVolume);
            }

            ChangeVolume(volume);
        }

        private void OnDestroy()
        {
            if (slider) slider.onValueChanged.RemoveListener(ChangeVolume);
        }

        public void ChangeVolume(float value)
        {
            value = Mathf.Clamp(value, minValue, maxValue);
            volume = value;

            audioMixer.SetFloat(parameterExposeName, LinearToDecibel(volume));

            if (slider) slider.SetValueWithoutNotify(volume);
        }

        public float GetLinearVolume()
        {
            return this.volume;
        }

        public string GetParameterExposedName()
        {
            return this.parameterExposeName;
        }

        /// <summary>
        /// The formula is 20·log10 of the value: 1 gives 0 dB, 0.5 gives about -6 dB, and the
        /// minimum 0.0001 gives -80 dB, which keeps the log away from zero.
        /// </summary>
        private float LinearToDecibel(float value)
        {
            return Mathf.Log10(value) * 20;
        }
    }
}
