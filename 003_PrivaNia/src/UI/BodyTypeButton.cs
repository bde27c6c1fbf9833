/*
 * Turns a click on any Button in this object's hierarchy into an OnBodyTypeSelected event that
 * carries the body type set in the inspector. Buttons are gathered in Awake, subscribed in Start
 * and unsubscribed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    public class BodyTypeButton : MonoBehaviour
    {
        [SerializeField]
        private BodyType bodyType = BodyType.Adult;

        public event System.Action<BodyType> OnBodyTypeSelected;

        private Button[] buttons;

        private void Awake()
        {
            buttons = GetComponentsInChildren<Button>();
        }

        private void Start()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].onClick.AddListener(OnSelectBodyType);
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].onClick.RemoveListener(OnSelectBodyType);
            }
        }

        public void OnSelectBodyType()
        {
            // Every button raises the same body type, so the event does not say which child was
            // clicked.
            OnBodyTypeSelected?.Invoke(bodyType);
        }
    }
}
