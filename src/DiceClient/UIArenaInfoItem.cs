/*
 * Shows one arena channel's details and the cards obtainable there, rebuilt by a coroutine with an
 * optional fade. UpdateData stores the channel data and starts IESetUI. IESetUI looks the channel
 * up again in the game table and fills the name, minimum-money and bet labels. It colours them
 * against the player's channel and refills the reusable grid with one card per material of that
 * channel. Card clicks come back through OnBtnClickCard, which blocks cards from higher arenas and
 * otherwise opens the card information screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace DiceClient{
	public class UIArenaInfoItemData : IReuseCellData {
	    public int m_Index;
        
        public ChannelTable.Base.Param channelData;
        
        public UIArenaInfoItemData(ChannelTable.Base.Param channelData) {
            this.channelData = channelData;
        }
        
        public int Index{
            get{
                return m_Index;
            }
            set{
                m_Index = value;
            }
        }
	}
	
    public class UIArenaInfoItem : MonoBehaviour {
		public GameObject goUserArena;
        public UISprite spLimitMoneyIcon;
        public UILabel lbArena;
        public UILabel lbArenaLimitMoney;
        public UILabel lbArenaBetMoney;
        
        UIEquipCardItem[] lUIEquipCard;
        
        public UIReuseScrollView scrollView;
        public UIReuseGrid grid;
        /// <summary>
        /// Set true at the start of IESetUI and false at its end, so callers can tell that a
        /// rebuild is under way.
        /// </summary>
        public bool isChanging = false;
        
        private UIArenaInfoItemData itemData;
        /// <summary>
        /// Card prefab instance used as the grid's template; it is made on the first rebuild and
        /// reused afterwards.
        /// </summary>
        private GameObject goArenaItem = null;
        
        public void UpdateData(IReuseCellData CellData, bool isFade)
        {
            itemData = CellData as UIArenaInfoItemData;
            StartCoroutine(IESetUI(isFade));
        }
        
        public IEnumerator IESetUI(bool isFade){
            isChanging = true;
            
            float fadeTime = 0.25f;
            // Fades out from alpha 1.0 to 0.1 over 0.25 s and waits for that before the contents
            // change.
            if(isFade)
            {
                gameObject.GetComponent<UIWidget>().alpha = 1.0f;
                
                TweenAlpha.Begin(gameObject, fadeTime, 0.1f);
                yield return new WaitForSeconds(fadeTime);
            }
            
            // A running SpringPanel is snapped to its end and disabled, so its motion does not
            // carry on over the rebuilt grid.
            if(scrollView.GetComponent<SpringPanel>() != null && scrollView.GetComponent<SpringPanel>().enabled == true){
                scrollView.GetComponent<SpringPanel>().SetEndPosition();
                scrollView.GetComponent<SpringPanel>().enabled = false;
            }
            
            if(goArenaItem == null)
            {
                goArenaItem = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UICardItem.prefab");
                UICardItem uiItemScroll = goArenaItem.GetComponent<UICardItem>();
                uiItemScroll.SetScale(1.2f);
                uiItemScroll.SetOffset(new Vector3(120f, -92f, 0f));
                grid.m_ScrollViewPrefab = goArenaItem;
                grid.InitData(null);
            }
            
            int channel = itemData.channelData.ChannelIndex;
            ChannelTable.Base.Param channelData = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.FindBase(channel);
            // A channel missing from the table ends the coroutine before any label or card is
            // changed.
            if(channelData == null) yield break;


            lbArena.text =  Helper.Bold(string.Format(NJGLocalization.Get("ui_arena"), channelData.ChannelIndex));
            NGUITools.SetActive(spLimitMoneyIcon.gameObject, true);
            

            lbArenaLimitMoney.text = Helper.Bold(channelData.LimitMoneyMin.ToString("n0") + " +");

            // Arenas above the player's channel get a red tint; the player's own arena and lower
            // ones stay white.
            if (channel > MonoSingleton<GameMgr>.Instance.MyInfo.Channel) {
                lbArena.color = new Color(1, 88f / 255, 88f / 255);
                lbArenaLimitMoney.color = new Color(1, 88f / 255, 88f / 255);
            }else{
                lbArena.color = Color.white;
                lbArenaLimitMoney.color = Color.white;
            }

            lbArenaBetMoney.text = Helper.Bold(channelData.SingleBetting.ToString("n0"));
            // The marker is shown only on the arena that matches the player's channel.
            if (channel == MonoSingleton<GameMgr>.Instance.MyInfo.Channel) {
                goUserArena.SetActive(true);
            }else{
                goUserArena.SetActive(false);
            }


            List<MaterialTable.Base.Param> materials = MonoSingleton<GameMgr>.Instance.GameTableData.GetMaterialByChannel(channel);
            // Cards are listed in ascending material Index order.
            materials.Sort((lv, rv) => lv.Index.CompareTo(rv.Index));
            
            grid.ClearItem();
            for (int i = 0; i < materials.Count; i++)
            {
                GoodsType type = MonoSingleton<GameMgr>.Instance.GameTableData.GetCardType(materials[i].Index);
                UICardItemData.eState eState = UICardItemData.eState.OnlyShow;
                // Inside the loop this local hides the field of the same name; the cards get
                // UICardItemData, not the arena data.
                UICardItemData itemData = null;
                switch(type){
                case GoodsType.Character:
                {
                    CharacterTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetCharacterByPiece(materials[i].Index);
                    itemData = new UICardItemData(param, GoodsType.Character, eState, new UICardItemData.CallBackOnClick(OnBtnClickCard));
                }
                break;
                case GoodsType.Dice:
                {
                    DiceTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.GetDiceByPiece(materials[i].Index);
                    itemData = new UICardItemData(param, GoodsType.Dice, eState, new UICardItemData.CallBackOnClick(OnBtnClickCard));
                }
                break;
                }
                
                // In an arena above the player's channel, every card is shown in the NotFound
                // state.
                if(channel > MonoSingleton<GameMgr>.Instance.MyInfo.Channel)
                {

                    itemData.state = UICardItemData.eState.NotFound;

                }
                
                itemData.level=0;
                itemData.IsShowComment = false;
                itemData.IsEnableClick = false;
                itemData.IsEnableClickEvent = true;
                
                itemData.IsShowSlider = false;
                grid.AddItem(itemData); 
            }

            // The grid is reset to its start, and all cells are refreshed only after every card
            // has been added.
            scrollView.ResetPosition();


            grid.UpdateAllCellData();
            
            // Fades back in from 0.1 to 1.0, and only then clears isChanging.
            if(isFade)
            {
                gameObject.GetComponent<UIWidget>().alpha = 0.1f;
                TweenAlpha.Begin(gameObject, fadeTime, 1.0f);
                yield return new WaitForSeconds(fadeTime);
            }
            
           
            
            isChanging = false;
            yield break;
            
        }
        
        void OnBtnClickCard(UICardItemData data, int msgID)
        {
            // A card whose arena is above the player's channel only shows a message naming that
            // arena, whatever the message type.
            int conditionArena = data.conditionArena;
            if(conditionArena > MonoSingleton<GameMgr>.Instance.MyInfo.Channel)
            {   
              MonoSingleton<UIMgr>.Instance.ShowPopupMessage(string.Format(NJGLocalization.Get("ui_findable_arena"),data.conditionArena));
              return;
            }
            
            // msgID is read as UICardItem.eMsgType; only OnClick opens the card information
            // screen, and other types do nothing.
            UICardItem.eMsgType type = (UICardItem.eMsgType)msgID;
            switch(type)
            {
            case UICardItem.eMsgType.OnClick:
                UICardInfomation ui = MonoSingleton<UIMgr>.Instance.PushUI<UICardInfomation>("UICardInfomation","Prefab/UI/Scene/Lobby/UICardInfomation.prefab");   
                ui.SetShow(data.type , data.ID, true);
                break;
                
            }
        }
    }
}
