using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PriraTro.UI
{
    /// <summary>
    /// Representation of a view having tabs
    /// </summary>
    [RequireComponent(typeof(ToggleGroup))]
    public class TabbedView : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Array of tab associations
        /// </summary>
        [SerializeField] private TabAssociation[] tabAssociations = null;

        #endregion

        #region Methods

        /// <summary>
        /// Unity called method when this gameobject is initialized
        /// </summary>
        private void Start()
        {
            for (int i = 0; i < tabAssociations.Length; i++)
            {
                // The same ShowPanel delegate is registered on every toggle, so any one change
                // refreshes all panels; OnDestroy must remove this exact method to unregister it.
                tabAssociations[i].toggle.onValueChanged.AddListener(ShowPanel);
            }
            // Syncs panels with the toggles' starting states, since no onValueChanged event fires
            // before the first click.
            ActivatePanelsFromToggle();
        }
        /// <summary>
        /// Unity called method when this gameobject is destroyed
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < tabAssociations.Length; i++)
            {
                tabAssociations[i].toggle.onValueChanged.RemoveListener(ShowPanel);
            }
        }
        /// <summary>
        /// Method to toggle the visibility of the panel associated with the selected toggle
        /// </summary>
        /// <param name="isSelected">is this toggle selected or not</param>
        private void ShowPanel(bool isSelected)
        {
            // The argument is ignored because switching tabs fires for both the toggle turned off
            // and the one turned on; each call rereads every toggle's isOn.
            ActivatePanelsFromToggle();
        }
        /// <summary>
        /// Activates the panel associated with the selected toggle
        /// and deactivates others
        /// </summary>
        private void ActivatePanelsFromToggle()
        {
            for (int i = 0; i < tabAssociations.Length; i++)
            {
                // Each panel follows only its own toggle, so with all toggles off every panel is
                // hidden.
                tabAssociations[i].panel.SetActive(tabAssociations[i].toggle.isOn);
            }
        }
        #endregion
    }

}
