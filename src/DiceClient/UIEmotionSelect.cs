/*
 * Offers emotion buttons in a wait room. Init labels each button from the wait room's emotion
 * strings and names it after its index; a click sends that index to the wait room and closes the
 * popup.
 */
using UnityEngine;

namespace DiceClient
{
	public class UIEmotionSelect : MonoBehaviour
	{
		public UIButton[] lBtn;

		UIWaitRoom uiWaitRoom;

		public void SetData(UIWaitRoom parent)
		{
			uiWaitRoom = parent;
		}

		public void Init()
		{
			for(int i = 0; i < lBtn.Length; i++)
			{
				// The button name holds its index so OnBtnEmotion can recover it with int.Parse.
				// SetData must run before Init, and lStringEmotion needs at least lBtn.Length
				// entries.
				lBtn[i].name = i.ToString();
				lBtn[i].GetComponentInChildren<UILabel>().text = uiWaitRoom.lStringEmotion[i];
			}
		}

		public void OnBtnEmotion(GameObject obj)
		{
			// The first argument is always 0; only the emotion index varies.
			uiWaitRoom.ShowEmotion(0, int.Parse(obj.name));
			MonoSingleton<UIMgr>.Instance.PopUI();
		}

		public void OnBtnClose()
		{
			MonoSingleton<UIMgr>.Instance.PopUI();
		}
	}
}
