/*
 * Popup where the player types a nickname, which is checked and sent to the lobby server. SetShow
 * clears the input, shows the help text and slides the window up while darkening the background.
 * The server reply comes back through the OnUserNameSet event subscribed in Start. On success the
 * popup hides at once and raises OnNickNameInsertClose; on failure it shows a name-taken message.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace DiceClient{
	public class UIInsertNickNamePopup : MonoBehaviour{
		public GameObject goWnd;
		public UISprite spBlack;
		public UIInput inputNickName;
		public UILabel lbInsertNameHelpMsg;
		
		private bool mTutorial;
		private string helpMsg = string.Empty;
		
		private float initYPos = -500f;
		private float endYPos = -124f;
		private Color initColor = new Color(0f, 0f, 0f, 0f);
		private Color destColor = new Color(0f, 0f, 0f, 0.75f);
		private float duration = 0.4f;
		private DG.Tweening.Ease openEase = DG.Tweening.Ease.OutBack;
		private DG.Tweening.Ease closeEase = DG.Tweening.Ease.InBack;
		
		/// <summary>
		/// The limit applies to the trimmed text: 12 characters pass and 13 are rejected.
		/// </summary>
		private int mMaxNicknameLength = 12;
		
		// Use this for initialization
		private void Start(){
			Events.Subscribe<ushort>(EventEnum.OnUserNameSet, ResInsetName);
		}
		
		public void SetShow(string _helpMsg, bool tutorial){
			mTutorial = tutorial;
			inputNickName.value = string.Empty;
			
			helpMsg = _helpMsg;
			
			Set ();
			
			spBlack.color = initColor;
			TweenColor.Begin(spBlack.gameObject, duration, destColor);
			
			Vector3 _pos = goWnd.transform.localPosition;
			_pos.y = initYPos;
			goWnd.transform.localPosition = _pos;
			goWnd.transform.DOLocalMoveY(endYPos, duration).SetEase(openEase);
		}
		
		public void Set(){
			SetUI ();
		}
		
		public void SetUI(){
			gameObject.SetActive (true);
			
			lbInsertNameHelpMsg.text = helpMsg;
		}
		
		public void OnBtnInsertNickNameRegister()
		{
			// Trimming first means that spaces alone count as empty and that surrounding spaces do
			// not count toward the length limit.
			inputNickName.value = inputNickName.value.Trim();
			
			if(inputNickName.value == string.Empty )
			{
				lbInsertNameHelpMsg.text = NJGLocalization.Get("ui_nickname_needname");
				return;
			}
			
			if( inputNickName.value.Length > mMaxNicknameLength )
			{
				lbInsertNameHelpMsg.text = NJGLocalization.Get("ui_nickname_limitcount_warning");
				return;
			}
			
			MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserNameSet (inputNickName.value);
			if(mTutorial == true)
			{
				// In tutorial mode the step request is sent right after the name request, without
				// waiting for its result.
				MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqUserTutorialStep(126);
			}
		}
		
		public void ResInsetName(ushort errorCode){
			if (errorCode == 0) {
				OnBtnCloseDirect();
			}else{
				lbInsertNameHelpMsg.text = NJGLocalization.Get("ui_nickname_samename");
			}
		}
		
		public void OnBtnClose(){
			spBlack.color = destColor;
			TweenColor.Begin(spBlack.gameObject, duration, initColor);
			
			// The background fades back to transparent while the window drops to its start
			// position; the object is deactivated only when the move completes.
			goWnd.transform.DOLocalMoveY(initYPos, duration).SetEase(closeEase).OnComplete(()=>{
				OnFinishedPopupHide();
			});
		}
		
		private void OnBtnCloseDirect()
		{
			OnFinishedPopupHide ();
			
			Events.Invoke(EventEnum.OnNickNameInsertClose);
		}
		
		public void OnFinishedPopupHide(){
			gameObject.SetActive(false);
		}
	}
}
