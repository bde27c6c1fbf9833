/*
 * Gives a UI button a selected or deselected look and reports its clicks. Awake caches the Button,
 * Start subscribes to its click, and OnDestroy unsubscribes. A click raises OnSelected with this
 * instance, so the owner can decide which button is selected and call SetSelected back.
 * SetSelected reads every color it applies from Colors, so Colors should be assigned before the
 * first call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia
{
    [RequireComponent(typeof(Button))]
    public class CategoryButton : MonoBehaviour
    {
        [Header("Button References")]
        [SerializeField] Image buttonIcon = null;
        [SerializeField] TMP_Text buttonText = null;
        [SerializeField] Image[] otherIcons = null;

        public CategoryButtonColors Colors { get; set; }

        private Button button;

        public event System.Action<CategoryButton> OnSelected;

        private void Awake()
        {
            button = GetComponent<Button>();
        }

        private void Start()
        {
            button.onClick.AddListener(OnSelect);
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(OnSelect);
        }

        private void OnSelect()
        {
            OnSelected?.Invoke(this);
        }

        public void SetSelected(bool isSelected)
        {
            if(isSelected)
            {
                button.image.color = Colors.selectedButtonColor;
                // The icon and text references are optional, and unassigned ones are skipped.
                if (buttonIcon)
                    buttonIcon.color = Colors.selectedIconColor;
                if (buttonText)
                    buttonText.color = Colors.selectedTextColor;
                // Icons are paired with colors by index. Icons past the end of the color array
                // keep their current color, so three icons with two colors leave the third
                // unchanged.
                if (otherIcons != null && Colors.otherIconsSelectedColors != null)
                {
                    for (int i = 0; i < otherIcons.Length; i++)
                        if (i < Colors.otherIconsSelectedColors.Length)
                            otherIcons[i].color = Colors.otherIconsSelectedColors[i];
                }                    
            }
            else
            {
                button.image.color = Colors.deselectedButtonColor;
                if (buttonIcon)
                    buttonIcon.color = Colors.deselectedIconColor;
                if (buttonText)
                    buttonText.color = Colors.deselectedTextColor;
                if (otherIcons != null && Colors.otherIconsDeselectedColors != null)
                {
                    for (int i = 0; i < otherIcons.Length; i++)
                        if (i < Colors.otherIconsDeselectedColors.Length)
                            otherIcons[i].color = Colors.otherIconsDeselectedColors[i];
                }
            }
        }        
    }
}
