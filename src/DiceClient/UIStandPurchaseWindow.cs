/*
 * Shows a single foothold card in a purchase window and runs a caller-supplied callback after the
 * window hides.
 */
using UnityEngine;

namespace DiceClient
{
    public class UIStandPurchaseWindow : UIDialog
    {
        public UIEquipCardItem uiEquipCard;

        public UICardItemData itemData;
        public CallBack finishe;

        public void Set(UICardItemData data, CallBack callback)
        {
            // Data that is not a foothold is ignored, leaving the previous item and callback in
            // place.
            if (data.type != GoodsType.Foothold)
                return;

            itemData = data;
            finishe = callback;
            OnInit();
        }

        public override void OnInit()
        {
            base.OnInit();
            uiEquipCard.Set(0, itemData);
        }

        public void ResStandBuy(ushort errorCode)
        {
            // The window is shown whatever errorCode holds.
            OnShow();
        }

        public override void OnFinishedPopupHide()
        {
            base.OnFinishedPopupHide();
            UIMgr.Instance.PopUI();
            // The callback runs after PopUI, and only if Set supplied one.
            if(finishe != null)
            {
                finishe();
            }
        }
    }
}
