/*
 * Extends the NGUI button to run onPressing while held and onPressed once released, with Update
 * dispatching both. OnPress records Pressing on press and Pressed on release. pressedCount blocks
 * further presses until Init clears it after onPressed runs. With mIsExcuteOnce true, onPressing
 * fires once per hold; with false it fires every frame while held. Dragging off the button also
 * resets it and fires onPressed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
	public class UIPressingButton : UIButton {
	
		public enum eBtnState
		{
			None = 0,
			Pressing,
			Pressed,
		}
		
		eBtnState btnState = eBtnState.None;
		int pressedCount = 0;
		bool excuteOnce = false;
		
		public bool mIsExcuteOnce = true;

		public List<EventDelegate> onPressed = new List<EventDelegate>();
		public List<EventDelegate> onPressing = new List<EventDelegate>();
		
		void Init()
		{
			btnState = eBtnState.None;
			pressedCount = 0;
			excuteOnce = false;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		}
		
		protected override void OnDragOut()
		{
			// A drag-out is ignored while the touch is still over this button.
			if(UICamera.currentTouch.current == gameObject)
			{
				return;
			}
			
			base.OnDragOut();
			
			Init();

			EventDelegate.Execute(this.onPressed);
		}
		
		protected override void OnPress (bool isPressed)
		{
			// Once a release is recorded, press events are ignored until Update has run onPressed.
			if (pressedCount > 0)
				return;
			
			base.OnPress(isPressed);
			
			if (!isPressed && btnState == eBtnState.Pressing) {
				btnState = eBtnState.Pressed;
				pressedCount = 1;
			} else if (isPressed)
				btnState = eBtnState.Pressing;
		}
		
		void Update()
		{
			if (btnState == eBtnState.Pressed) {
				btnState = eBtnState.None;

				OnPressed();
			}
			else if(btnState == eBtnState.Pressing)
			{
				OnPressing();
			}
		}
		
		public virtual void OnPressed()
		{
			Init();
			EventDelegate.Execute(this.onPressed);
		}
		
		public virtual void OnPressing()
		{
			if (!excuteOnce || !mIsExcuteOnce) {
				EventDelegate.Execute(this.onPressing);
				excuteOnce = true;
			}
		}
	}

}
