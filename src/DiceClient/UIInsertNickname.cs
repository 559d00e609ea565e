/*
 * Nickname dialog that shows up to three server-recommended names, lets the player pick one or
 * refresh for the next, and registers the choice. SetShow resets state and calls OnInit with
 * bFirst set, which requests recommendations. OnUserNameRecommand appends them and calls
 * OnRefresh, which moves one name at a time into the shown queues and selects it. Free-text entry
 * is handed to UIInsertNickNamePopup, and a successful name set from either path leads to
 * OnBtnClose.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient{
	
	public class UIInsertNickname : UIDialog
	{
		public UIButton btnOK;
		public UIButton btnRefresh;
		public UISprite refreshIcon;
		public UIButton btnInsertNameCancel;
		public UINickNameItem[] lNickNameItem;
		public UIGrid grid;
		
		public GameObject goNickNameWnd;
		
		public UIInsertNickNamePopup uiInsertNickNamePopup;
		
		private bool mTutorial;
		private UINickNameItem curItem = null;
		private int curRecommendStringIndex = 0;
		private int maxShowNickName = 0;
		private bool bFirst = false;
		private bool bRefresh = false;
		
		private int vibrato = 0;
		private float elasticity = 0;
		private float strength = 10f;
		private float power = 0.1f;
		private float gapY = 126f;
		private float rotCount = 2f;
		private float duration = 2.5f;
		
		private DG.Tweening.Ease rotEase = DG.Tweening.Ease.OutCirc;
		
		/// <summary>
		/// Name items not currently shown; OnRefresh takes from the front and returns items pushed
		/// out of the shown queue to the back.
		/// </summary>
		private List<UINickNameItem> lRemainNickNameItem = new List<UINickNameItem>();
		private List<string> lRecommendStr = new List<string>();
		/// <summary>
		/// queShowNickNameItem and queShowNickName run in step, oldest first, so item i shows
		/// string i.
		/// </summary>
		private Queue<UINickNameItem> queShowNickNameItem = new Queue<UINickNameItem>();
		private Queue<string> queShowNickName = new Queue<string>();
		
		public override void OnConnectEvents()
		{
			base.OnConnectEvents();
			
			Events.Subscribe<string[]>(EventEnum.OnUserNameRecommand, OnUserNameRecommand);
			Events.Subscribe<ushort>(EventEnum.OnUserNameSet, ResInsetName);
			Events.Subscribe(EventEnum.OnNickNameInsertClose, OnBtnClose);
		}
		
		public void SetShow(bool bTutorial = false)
		{
			bFirst = true;
			uiInsertNickNamePopup.gameObject.SetActive (false);
			lRecommendStr.Clear();
			queShowNickName.Clear();
			queShowNickNameItem.Clear();
			
			mTutorial = bTutorial;
			
			lRemainNickNameItem.Clear();
			lRemainNickNameItem.AddRange(lNickNameItem);
			for(int i = 0; i < lRemainNickNameItem.Count; ++i)
			{
				lRemainNickNameItem[i].SetUIDiable();
			}
			
			curItem = null;
			for (int i = 0; i < lRemainNickNameItem.Count; ++i)
			{
				lRemainNickNameItem[i].gameObject.SetActive(false);
			}
			
			OnInit();
			OnShow();
		}
		
		public override void OnInit(){
			base.OnInit();
			
			curItem = null;
			
			string[] strArray = queShowNickName.ToArray();
			UINickNameItem[] itemArray = queShowNickNameItem.ToArray();
			for(int i = 0; i < strArray.Length; ++i)
			{
				itemArray[i].gameObject.SetActive(true);
				itemArray[i].Set(this, strArray[i]);
				// Layout by count, oldest at the top, with gapY 126: two names sit at 189 and 63,
				// and three at 252, 126 and 0. A single name keeps the position OnRefresh gave it.
				if(strArray.Length == 2)
				{
					SpringPosition.Begin(itemArray[i].gameObject, new Vector3(0f, (strArray.Length - 1 - i) * gapY + gapY / 2f, 0f), strength);
				}
				else if(strArray.Length != 1)
				{
					SpringPosition.Begin(itemArray[i].gameObject, new Vector3(0f, (strArray.Length - 1 - i) * gapY, 0f), strength);
				}
			}
			
			if(bFirst == true)
			{
				bFirst = false;
				curRecommendStringIndex = 0;
				ReqRecommandNickName();
			}
		}
		
		void ReqRecommandNickName()
		{
			eLanguageType lt = eLanguageType.English;
			switch (MonoSingleton<AppMgr>.Instance.language)
			{
			case SystemLanguage.Korean:
				lt = eLanguageType.Korean;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				lt = eLanguageType.Chinese;
				break;
			default:
				lt = eLanguageType.English;
				break;
			}
			
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserNameRecommand ((sbyte)lt);
		}
		
		public void OnBtnInsertName(string msg)
		{
			uiInsertNickNamePopup.SetShow (msg, mTutorial);
		}
		
		public void OnRegister(){
			
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserNameSet (curItem.nickName);
			
			if(mTutorial == true)
			{
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(126);
			}
		}
		
		public void OnRefresh()
		{
			// The icon spins two turns over 2.5 s, but not on the first fill, when nothing is
			// shown yet.
			if(queShowNickName.Count > 0)
			{
				refreshIcon.transform.DOLocalRotate(new Vector3(0.0f, 0.0f, 360.0f * rotCount), duration, DG.Tweening.RotateMode.LocalAxisAdd).SetEase(rotEase);
			}
			
			for(int i = 0; i < lRemainNickNameItem.Count; ++i)
			{
				lRemainNickNameItem[i].SetUIDiable();
			}
			curItem = null;
			
			// With no recommended string after the current index, more are requested; the reply
			// re-enters OnRefresh through OnUserNameRecommand.
			if(lRecommendStr.Count <= (curRecommendStringIndex + 1))
			{
				ReqRecommandNickName();
			}
			else
			{
				UINickNameItem item = null;
				curRecommendStringIndex++;
				// At three shown names the oldest is dropped, and its item springs up to gapY*3
				// (378) and goes back to the pool.
				if(queShowNickName.Count >= 3)
				{
					queShowNickName.Dequeue();
					item = queShowNickNameItem.Dequeue();
					lRemainNickNameItem.Add(item);
					
					SpringPosition.Begin(item.gameObject, new Vector3(0f, gapY * 3f, 0f), strength);
				}
				item = lRemainNickNameItem[0];
				lRemainNickNameItem.RemoveAt(0);
				
				item.transform.DOPunchScale(Vector3.one * power, 0.3f, vibrato, elasticity);
				
				// The new item starts at 126 when it will be the first or second name shown,
				// otherwise at 0, before OnInit springs it into place.
				if(queShowNickName.Count <= 1)
				{
					item.transform.localPosition = new Vector3(0f, gapY * 1f, 0f);
				}
				else
				{
					item.transform.localPosition = new Vector3(0f, 0f, 0f);
				}
				
				queShowNickNameItem.Enqueue(item);
				queShowNickName.Enqueue(lRecommendStr[curRecommendStringIndex]);
				
				OnInit();
				
				// The newest name is selected, so OnRegister sends it unless the player picks
				// another.
				OnClickNickName(item);
			}
		}
		
		public void OnClickNickName(UINickNameItem item)
		{
			UINickNameItem[] itemArray = queShowNickNameItem.ToArray();
			foreach (UINickNameItem it in itemArray)
			{
				it.SetUIDiable();
			}
			
			item.SetUISelect();
			curItem = item;
		}
		
		public void ResInsetName(ushort errorCode){
			if (errorCode == 0) {
				OnBtnClose();		
			}
		}
		
		public override void OnFinishedPopupHide(){
			base.OnFinishedPopupHide();
			
			// Hiding clears the recommendation state, so the next SetShow starts a fresh request.
			bRefresh = false;
			bFirst = false;
			
			lRecommendStr.Clear();
			queShowNickName.Clear();
			queShowNickNameItem.Clear();
			
			curRecommendStringIndex = 0;
			curItem = null;
			
			MonoSingleton<UIMgr>.Instance.PopUI();
		}
		
		public void OnUserNameRecommand(string[] userNames)
		{
			// An empty list opens the free-text popup and requests nothing more.
			if(userNames.Length == 0)
			{
				OnBtnInsertName(NJGLocalization.Get("ui_nickname_templatename_full"));
				return;
			}
			
			lRecommendStr.AddRange(userNames);
			
			OnRefresh();
		}	
	}
}
