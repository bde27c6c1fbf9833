/*
 * Loads one Addressable ElementContentData asset when the component starts, shows its sprite and
 * name in the UI, and plays its sound when the button is clicked. Start registers the button
 * listener and then begins the asynchronous load. The completion callback stores the asset in a
 * field that the click handler reads, so clicks before loading finishes do nothing. OnDestroy
 * removes the listener and releases the asset handle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace PrivaNia.Tests
{
    /// <summary>Class that handles testing consuming Addressable assets at runtime.</summary>
    [RequireComponent(typeof(AudioSource))]
    public class AddressablesTest : MonoBehaviour
    {
        [SerializeField] private AssetReference assetReference = null;

        [SerializeField] private Image preview = null;
        [SerializeField] private TMP_Text text = null;

        [SerializeField] private Button playSoundButton = null;

        private AudioSource audioSource;

        private ElementContentData contentData;

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        private void Start()
        {
            playSoundButton.onClick.AddListener(PlayAssetSound);

            LoadAsset();
        }

        private void OnDestroy()
        {
            playSoundButton.onClick.RemoveListener(PlayAssetSound);

            UnloadAsset();
        }

        private void LoadAsset()
        {
            // The callback runs once the load ends. On failure nothing is stored, so the preview
            // stays unchanged and the button stays silent.
            assetReference.LoadAssetAsync<ElementContentData>().Completed += (handle) =>
            {
                if (handle.Status == AsyncOperationStatus.Succeeded)
                    LoadPreview(handle.Result);
                else
                    Debug.LogError("The asset failed to load.", gameObject);
            };
        }

        private void UnloadAsset()
        {
            // Released whether or not the load has finished; if no load was started, nothing is
            // released here.
            if (assetReference.OperationHandle.IsValid())
                assetReference.ReleaseAsset();
        }

        private void LoadPreview(ElementContentData contentData)
        {
            this.contentData = contentData;
            
            if (contentData != null)
            {
                preview.sprite = contentData.fullSprite;
                text.text = contentData.name;
            }
        }

        private void PlayAssetSound()
        {
            // Unity's implicit bool check treats a null or destroyed asset as false, so no sound
            // plays.
            if (contentData)
                audioSource.PlayOneShot(contentData.sound);
        }
    }
}
