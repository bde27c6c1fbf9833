using UnityEngine;
using UnityEngine.UI;

namespace PriraTro.UI
{
    /// <summary>
    /// Class to associate toggle with its panel
    /// </summary>
    [System.Serializable]
    public class TabAssociation
    {
        /// <summary>
        /// Toggle associated with this panel
        /// </summary>
        public Toggle toggle = null;

        /// <summary>
        /// The UI panel to show or hide when toggle is changed
        /// </summary>
        public GameObject panel = null;        
    }
}
