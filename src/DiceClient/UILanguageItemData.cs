/*
 * Cell data for one language row: it holds the name, the click callback and a selection flag that
 * UILanguageItem reads when it redraws.
 */
namespace DiceClient
{
    using System;

    public class UILanguageItemData : IReuseCellData
    {
        public int m_Index;
        public UILanguageItemData.CallBackOnClick callBackSelectBtn;
        public string language;
        public bool mIsSelected;

        public UILanguageItemData(string language, UILanguageItemData.CallBackOnClick callBackSelectBtn)
        {
            this.language = language;
            // The row starts selected when the localized "Language" entry equals this language
            // name, so the current language is marked when the row is created.
            this.mIsSelected = NJGLocalization.Get("Language") == this.language;
            this.callBackSelectBtn = callBackSelectBtn;
        }

        public int Index
        {
            get
            {
                return this.m_Index;
            }
            set
            {
                this.m_Index = value;
            }
        }

        /// <summary>
        /// Select and ReleaseSelect only change the flag; the row shows the change on its next
        /// UpdateData.
        /// </summary>
        public void Select()
        {
            this.mIsSelected = true;
        }

        public void ReleaseSelect()
        {
            this.mIsSelected = false;
        }

        public delegate void CallBackOnClick(UILanguageItemData data);
    }
}
