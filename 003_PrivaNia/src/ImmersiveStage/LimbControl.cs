/*
 * Switches a UI Image between active and inactive color and sprite pairs and shows or hides a
 * linked rotator object, so the control mirrors one on/off state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.ImmersiveStage
{
    //Helper class for providing visual feedback to user based on character editor state.
    public class LimbControl : MonoBehaviour
    {
        private Image image = null;

        [SerializeField] private Color activeColor;
        [SerializeField] private Color inactiveColor;
        [SerializeField] private Sprite activeSprite;
        [SerializeField] private Sprite inactiveSprite;

        [SerializeField] private GameObject rotatorControl = null;

        void Awake()
        {
            // Activate and Deactivate use this cached Image, so the object needs an Image
            // component and Awake must run before either is called.
            image = GetComponent<Image>();
        }

        public void Activate()
        {
            image.color = activeColor;
            image.sprite = activeSprite;
            // The rotator is visible only between Activate and the next Deactivate.
            rotatorControl.SetActive(true);
        }

        public void Deactivate()
        {
            image.color = inactiveColor;
            image.sprite = inactiveSprite;
            rotatorControl.SetActive(false);
        }
    }
}
