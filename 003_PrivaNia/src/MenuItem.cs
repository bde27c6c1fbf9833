/*
 * Fills a menu entry's icon, label and new-item marker from an IMenuItemData. The method is
 * virtual so derived items can extend it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace PrivaNia
{
    public class MenuItem : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] protected Image itemIcon = null;
        [SerializeField] protected TMP_Text itemText = null;
        [SerializeField] protected GameObject newSign = null;

        public virtual void SetMenuItemData(IMenuItemData menuItemData)
        {
            Sprite itemSprite = menuItemData.GetItemSprite();
            string itemText = menuItemData.GetItemText();
            bool isNew = menuItemData.IsNew();

            // A null sprite or empty text keeps what is already shown, but the new sign is always
            // synced.
            if (this.itemIcon && itemSprite != null) this.itemIcon.sprite = itemSprite;
            if (this.itemText && !string.IsNullOrEmpty(itemText)) this.itemText.text = itemText;
            if (this.newSign) this.newSign.SetActive(isNew);
        }
    }
}
