/*
 * Shows one channel's arena details at a time, starting from the player's own channel, with
 * left/right arrows and a row of direct-move buttons, one per channel. SetShow records the
 * player's channel, then OnInit calls PreLoad to build the buttons, copies that channel into
 * currentChannel and pushes its table row to uiArenaInfoItem. PreChannel and NextChannel step
 * currentChannel and repeat the same update. Arrow moves and closing are ignored while
 * uiArenaInfoItem reports a transition in progress.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIArenaInfo : UIDialog
	{
		public UIArenaInfoItem uiArenaInfoItem;
		public UIReuseCenterOnChild centerOnChild;
		public UIGrid directMoveGrid;
		public UIButton btnLeft;
		public UIButton btnRight;

		private GameObject goArenaItem;
		private GameObject[] lGoDirectMove;

		/// <summary>
		/// Channel numbers run from 1 to totalChannel; -1 marks a value not yet read, and the arrow
		/// handlers ignore input while currentChannel is -1.
		/// </summary>
		private int		myChannel = -1;
		private int		currentChannel = -1;
		private int 	totalChannel = -1;

		/// <summary>
		/// False while OnInit runs and after the hide finishes, true in between.
		/// </summary>
		private bool bInit	= false;

		public void SetShow()
		{
			// Set before OnInit because OnInit copies myChannel into currentChannel.
			myChannel = MonoSingleton<GameMgr>.Instance.MyInfo.Channel;

			OnInit();
			OnShow();
		}

		public void PreLoad()
		{
			// IsLoad keeps the buttons from being built again on later SetShow calls, and
			// totalChannel is read only here.
			if(IsLoad == true) return;

			totalChannel = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.Bases.Count;

			if(lGoDirectMove == null)
			{
				lGoDirectMove = new GameObject[totalChannel];
				for (int i = 0; i < lGoDirectMove.Length; i++)
				{
					GameObject newObj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Lobby/UIItems/UIArenaBtnDirectMove.prefab");
					lGoDirectMove[i] = newObj;

					// Each button's click passes its own GameObject to OnBtnDirectMove as the
					// single parameter.
					EventDelegate ev = new EventDelegate(this, "OnBtnDirectMove");
					ev.parameters[0] = NGUITools.MakeParameter(lGoDirectMove[i], typeof(GameObject));
					EventDelegate.Add(lGoDirectMove[i].GetComponent<UIButton>().onClick, ev);

					// Buttons are named by channel number, so index 0 is "1" and channel n maps to
					// lGoDirectMove[n - 1].
					lGoDirectMove[i].name = (i + 1).ToString();

					Transform tc = newObj.transform;
					tc.parent = directMoveGrid.transform;
					tc.localPosition = Vector3.zero;
					tc.localRotation = Quaternion.identity;
					tc.localScale    = Vector3.one;

					newObj.layer = directMoveGrid.gameObject.layer;
				}

				// Laid out once, after every button has been parented to the grid.
				directMoveGrid.Reposition();
			}

			IsLoad = true;
		}

		public override void OnInit()
		{
			bInit = false;
			base.OnInit();

			PreLoad();
			int count = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.Bases.Count;
			
			currentChannel = myChannel;

			// false shows the starting channel without the fade that the arrow buttons use.
			SetCurrentChannel(false);
			UpdateButtonState();

			bInit = true;
		}

		private void SetCurrentChannel(bool isFade)
		{
			ChannelTable.Base.Param param = MonoSingleton<GameMgr>.Instance.GameTableData.ChannelData.FindBase(currentChannel);
				
			UIArenaInfoItemData data = new UIArenaInfoItemData(param);
			uiArenaInfoItem.UpdateData(data, isFade);

			// Turns on the toggle of the channel's own button, e.g. channel 3 sets
			// lGoDirectMove[2].
			lGoDirectMove[currentChannel - 1].GetComponent<UIToggle>().value = true;
		}

		private void OnCenter(GameObject go)
		{
		}

		public void PreChannel()
		{
			// Input is dropped while the info item is still changing, so a press cannot start a
			// second transition.
			if(uiArenaInfoItem.isChanging == true) return;

			if(currentChannel == -1 ) return;
			// Stops at the first channel; NextChannel stops likewise at totalChannel, e.g. with 5
			// channels a press on channel 5 does nothing.
			if(currentChannel <= 1) return;

			currentChannel--;

			SetCurrentChannel(true);
			UpdateButtonState();
		}

		public void NextChannel()
		{
			if(uiArenaInfoItem.isChanging == true) return;

			if(currentChannel == -1 ) return;
			if(currentChannel >= totalChannel) return;

			currentChannel++;
			
			SetCurrentChannel(true);
			UpdateButtonState();
		}

		private void UpdateButtonState()
		{
			// With only one channel this first branch wins, hiding left and showing right.
			if(currentChannel == 1)
			{
				NGUITools.SetActive(btnLeft.gameObject, false);
				NGUITools.SetActive(btnRight.gameObject, true);
			}
			else if(currentChannel == totalChannel)
			{
				NGUITools.SetActive(btnLeft.gameObject, true);
				NGUITools.SetActive(btnRight.gameObject, false);
			}
			else
			{
				NGUITools.SetActive(btnLeft.gameObject, true);
				NGUITools.SetActive(btnRight.gameObject, true);
			}
		}

		public void OnBtnDirectMove(GameObject go)
		{
		}

		public override void OnBtnClose()
		{
			// Close is ignored while the item transition runs.
			if(uiArenaInfoItem.isChanging == true) return;
			base.OnBtnClose();
		}

		public override void OnFinishedPopupHide()
		{
			base.OnFinishedPopupHide();
			bInit = false;
			// The dialog removes itself from the UI stack only after the hide has finished.
			MonoSingleton<UIMgr>.Instance.PopUI();
		}
	}
}
