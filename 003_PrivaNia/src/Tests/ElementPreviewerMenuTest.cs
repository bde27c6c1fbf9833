/*
 * Loads preview items set in the inspector into an ElementPreviewerMenu and logs the item text
 * each time the menu reports a selection change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class ElementPreviewerMenuTest : MonoBehaviour
    {
        #region Variables
        [SerializeField]
        private ElementPreviewerMenu previewElementMenu = null;

        [SerializeField]
        private List<ElementItemData> previewsData = null;

        private void Start()
        {
            // Subscribing before LoadItems means any selection change raised during loading is
            // logged too.
            previewElementMenu.OnSelectionChanged += (IMenuItemData menuItemData) => 
            {
                Debug.Log("The current preview changed");
                Debug.Log("Text: " + menuItemData.GetItemText());
            };
            
            previewElementMenu.LoadItems(previewsData);
        }

        #endregion
    }
}
