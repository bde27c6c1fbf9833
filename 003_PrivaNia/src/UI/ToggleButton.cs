/*
 * Button that flips isOn on each click, shows the on or off state object to match, then raises
 * OnToggled with the new value. Awake applies the serialized starting value, true by default,
 * before any click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
    /// <summary>
    /// A button that switches between on and off on every click, showing the look of its state.
    /// </summary>
    public class ToggleButton : MonoBehaviour
    {
        [SerializeField] private Button button = null;
        [SerializeField] private GameObject onState = null;
        [SerializeField] private GameObject offState = null;
        [SerializeField] private bool isOn = true;

        public bool IsOn => isOn;

        public event Action<bool> OnToggled;

        private void Awake()
        {
            button.onClick.AddListener(ToggleState);
            UpdateState();
        }

        private void OnDestroy()
        {
            button.onClick.RemoveListener(ToggleState);
        }

        public void ToggleState()
        {
            // The look is updated before OnToggled fires, so listeners see the new state already
            // shown. A call from code flips it just as a click does.
            isOn = !isOn;
            UpdateState();
            OnToggled?.Invoke(isOn);
        }

        private void UpdateState()
        {
            onState.SetActive(isOn);
            offState.SetActive(!isOn);
        }
    }
}
