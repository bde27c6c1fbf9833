/*
 * Drives an item button that, when selected, leaves its placeholder slot, moves onto the
 * placeholder's parent at the same position, draws on top and scales up. When deselected, it
 * returns under the placeholder. A click raises OnSelected, and the owner answers with
 * SetSelectionState, which applies the outline, parent and scale before raising
 * OnSelectedStateChange. Placeholder and SelectionSettings must be set before that call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia
{
    [RequireComponent(typeof(Button), typeof(LayoutElement))]
    public class SelectorItemButton : MenuItem
    {
        [Header("UI References")]
        [SerializeField] GameObject selectedPanel = null;
        [SerializeField] Outline selectionOutline = null;

        public Transform Placeholder { get; set; }

        public ItemSelectionSettings SelectionSettings { get; set; }

        public int ItemIndex { get; set; }

        private Button button;

        public event System.Action<SelectorItemButton> OnSelected;
        public event System.Action<bool> OnSelectedStateChange;

        private void Awake()
        {
            button = GetComponent<Button>();
        }

        private void Start()
        {
            // The layout group must not position this button, because its place comes from the
            // placeholder instead.
            GetComponent<LayoutElement>().ignoreLayout = true;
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

        public void SetSelectionState(bool isSelected)
        {
            if (selectedPanel)
                selectedPanel.SetActive(isSelected);

            if(isSelected)
            {
                // The y offset is negated, so a width of 3 gives an offset of (3, -3).
                selectionOutline.effectDistance = new Vector2(SelectionSettings.selectedWidth, -SelectionSettings.selectedWidth);
                selectionOutline.effectColor = SelectionSettings.selectedColor;
                transform.SetParent(Placeholder.parent);                
                transform.SetPositionAndRotation(Placeholder.position, Quaternion.identity);
                // Being the last sibling under the shared parent makes the button render above the
                // other items.
                transform.SetAsLastSibling();
                transform.localScale = SelectionSettings.selectedScale;
            }
            else
            {
                selectionOutline.effectDistance = new Vector2(SelectionSettings.deselectedWidth, -SelectionSettings.deselectedWidth);
                selectionOutline.effectColor = SelectionSettings.deselectedColor;
                transform.SetParent(Placeholder);   
                transform.localScale = Vector3.one;
            }

            // This event is raised last, so listeners see the final parent, scale and outline.
            OnSelectedStateChange?.Invoke(isSelected);
        }
    }
}
