/*
 * Opens the shared audio control pop-up when the attached button is clicked, subscribing in Start
 * and unsubscribing on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.Audio
{
    [RequireComponent(typeof(Button))]
    public class AudioButton : MonoBehaviour
    {
        private Button button;

        private void Awake()
        {
            // RequireComponent keeps a Button on this object, so this lookup finds one.
            this.button = GetComponent<Button>();   
        }

        private void Start()
        {
            this.button.onClick.AddListener(this.ShowAudioControls);
        }

        private void OnDestroy()
        {
            this.button.onClick.RemoveListener(this.ShowAudioControls);
        }

        private void ShowAudioControls() => AudioControlPopUpManager.Instance.ShowAudioControls();
    }
}
