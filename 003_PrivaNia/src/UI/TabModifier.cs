using UnityEngine;

namespace PrivaNia.UI
{
    /// <summary>
    /// Switches a tab between its selected and its unselected look.
    /// </summary>
    public class TabModifier : MonoBehaviour
    {
        [SerializeField] private GameObject onState = null;
        [SerializeField] private GameObject offState = null;

        public void TurnOn()
        {
            offState.SetActive(false);
            onState.SetActive(true);
        }

        public void TurnOff()
        {
            onState.SetActive(false);
            offState.SetActive(true);
        }
    }
}
