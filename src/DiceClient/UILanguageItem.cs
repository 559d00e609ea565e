/*
 * Reusable scroll-view row for one language. UpdateData binds a UILanguageItemData when the view
 * assigns this cell, shows the language name and marks the selected one, and OnClickBtn passes
 * that data to its callback.
 */
namespace DiceClient
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class UILanguageItem : UIReuseScrollViewCell
    {
        public GameObject goSelected;
        public UILabel lbLanguage;
        private UILanguageItemData itemData;

        public override void UpdateData(IReuseCellData CellData)
        {
            // The as cast gives null for any other data type, and the next line reads it, so only
            // UILanguageItemData may be passed here.
            this.itemData = CellData as UILanguageItemData;
            this.lbLanguage.text = this.itemData.language;
            Helper.ToBold(this.lbLanguage);
            // The selected row shows goSelected and a tinted label from Helper.GetColor; every
            // other row is white.
            if (this.itemData.mIsSelected)
            {
                this.goSelected.SetActive(true);
                this.lbLanguage.color = Helper.GetColor(194f, 255f, 140f, 255f);
            }
            else
            {
                this.goSelected.SetActive(false);
                this.lbLanguage.color = Color.white;
            }
        }

        public void OnClickBtn()
        {
            // Taps before the first UpdateData are ignored.
            if (this.itemData == null)
            {
                return;
            }
            if (this.itemData.callBackSelectBtn != null)
            {
                this.itemData.callBackSelectBtn(this.itemData);
            }
        }
    }
}
