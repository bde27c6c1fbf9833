/*
 * Loads character items set in the inspector into an ItemSelectorMenu and logs the item text
 * whenever the menu reports that its selection changed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrivaNia.Tests
{
    public class ItemSelectorMenuTest : MonoBehaviour
    {
        #region Variables
        [SerializeField]
        private ItemSelectorMenu itemSelectorMenu = null;

        [SerializeField]
        private List<CharacterItemData> itemsData = null;

        private void Start()
        {
            // The handler is attached before LoadItems, so a selection change raised while loading
            // is logged as well.
            itemSelectorMenu.OnSelectionChanged += (IMenuItemData selectorItemData) => 
            {
                Debug.Log("The current selection changed");
                Debug.Log("Text: " + selectorItemData.GetItemText());
            };
            
            
            itemSelectorMenu.LoadItems(itemsData);
        }

        #endregion
    }
}
