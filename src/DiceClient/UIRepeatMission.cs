/*
 * Drives a lobby mission-box button through three states: a 12-hour cooldown from MissionBoxDate,
 * waiting for the mission goal count to reach 20, or openable. OnInit creates the glow effect once
 * and, while the object is active, starts UpdateTimebox. UpdateTimebox calls Set at once, aligns
 * to the next whole second of the system clock, then calls Set every second. Set picks the state,
 * swaps the icons, button sprite and animation, and stores the message that OnOpenScoreBox shows
 * instead of sending the open request. During the cooldown a clock hand ticks in quarter turns
 * through RotateClock.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace DiceClient
{
	public class UIRepeatMission : MonoBehaviour
	{
		private enum eState
		{
			Openable,
			LackCount,
			LackTime
		}

		public Animation anim;

		public UILabel lbRemainTime;

		public UISprite btnBG;

		public GameObject goChest;

		public GameObject goFlag;

		public GameObject goClock;

		public UILabel lbCount;

		public Animation animMissionBox;

		public UISprite spClockArrow;

		private float clockDestRot;

		private bool bRotatingClock;

		private Color grayColor = new Color(0.5f, 0.5f, 0.5f);

		private Color normalOutlineColor = new Color(0.078431375f, 0.32156864f, 0.44705883f);

		private Color completeOutlineColor = new Color(0.29803923f, 0.20392157f, 0.015686275f);

		/// <summary>
		/// True unless the box is openable; in that case OnOpenScoreBox shows emptyMsg instead of
		/// requesting the open.
		/// </summary>
		private bool bEmpty;

		private string emptyMsg = string.Empty;

		private eState state;

		private ParticleSystem psChangeOpenableBox;

		/// <summary>
		/// Prevents a second UpdateTimebox from starting; OnDisable clears it so the next OnInit
		/// after re-enabling restarts the loop.
		/// </summary>
		private bool bUpdateTimebox;

		private bool mIsShowTooltip;

		private UILobby uiLobby;

		public void OnInit()
		{
			if (uiLobby == null)
			{
				uiLobby = MonoSingleton<LobbyScene>.Instance.UILobby;
			}
			if (psChangeOpenableBox == null)
			{
				GameObject gameObject = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/UI/OutGame/FX_Box_Glow.prefab", false);
				psChangeOpenableBox = gameObject.GetComponent<ParticleSystem>();
				Transform obj = gameObject.transform;
				// Parented to the animated button with an identity local transform so the glow
				// sits on the button.
				obj.parent = anim.transform;
				obj.localPosition = Vector3.zero;
				obj.localRotation = Quaternion.identity;
				obj.localScale = Vector3.one;
			}
			if (!bUpdateTimebox && base.gameObject.activeInHierarchy)
			{
				StopCoroutine("UpdateTimebox");
				// Reset to Openable so the first Set that finds the box already openable does not
				// play the glow.
				state = eState.Openable;
				StartCoroutine("UpdateTimebox");
				bUpdateTimebox = true;
			}
			StopRotateClock();
		}

		private IEnumerator UpdateTimebox()
		{
			// Passing false keeps this first, unaligned update from starting the clock rotation.
			Set(false);
			int mSec = DateTime.Now.Millisecond;
			if (mSec != 0)
			{
				// Example: at 250 ms past the second the wait is 0.75 s, so later updates land
				// near whole seconds.
				int waitSecond = 1000 - mSec;
				yield return new WaitForSeconds((float)waitSecond / 1000f);
			}
			WaitForSeconds wfs = new WaitForSeconds(1f);
			while (true)
			{
				yield return wfs;
				Set(true);
			}
		}

		public void Set(bool fixSecond)
		{
			DateTime dateTime = Helper.GetDateTime(MonoSingleton<GameMgr>.Instance.MyInfo.MissionBoxDate);
			// The box becomes available 12 hours after MissionBoxDate.
			if (MonoSingleton<GameMgr>.Instance.MyInfo.Now >= dateTime.AddHours(12.0))
			{
				int missionGoalCount = MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount;
				lbCount.text = string.Format("{0}", missionGoalCount);
				Helper.ToBold(lbCount);
				if (missionGoalCount >= 20)
				{
					// The glow plays only on a change into Openable, not on every tick.
					if (state != eState.Openable)
					{
						psChangeOpenableBox.Play();
					}
					state = eState.Openable;
					NGUITools.SetActive(goChest, true);
					NGUITools.SetActive(goFlag, false);
					NGUITools.SetActive(goClock, false);
					btnBG.spriteName = "box_scorechest_completed";
					if (!animMissionBox.isPlaying)
					{
						animMissionBox.Play();
					}
					bEmpty = false;
					emptyMsg = string.Empty;
				}
				else
				{
					state = eState.LackCount;
					NGUITools.SetActive(goChest, false);
					NGUITools.SetActive(goFlag, true);
					NGUITools.SetActive(goClock, false);
					btnBG.spriteName = "box_scorechest_normal";
					if (animMissionBox.isPlaying)
					{
						Helper.StopInit(animMissionBox);
					}
					bEmpty = true;
					// The goal of 20 is formatted into the localized message.
					emptyMsg = string.Format(NJGLocalization.Get("ui_message_missionbox_lack_count"), 20);
				}
			}
			else
			{
				state = eState.LackTime;
				NGUITools.SetActive(goChest, false);
				NGUITools.SetActive(goFlag, false);
				NGUITools.SetActive(goClock, true);
				btnBG.spriteName = "box_scorechest_cooltime";
				TimeSpan ts = dateTime.AddHours(12.0) - MonoSingleton<GameMgr>.Instance.MyInfo.Now;
				lbRemainTime.text = Helper.TimeStringWithColon(ts);
				Helper.ToBold(lbRemainTime);
				int missionGoalCount2 = MonoSingleton<GameMgr>.Instance.MyInfo.MissionGoalCount;
				lbCount.text = string.Format("{0}", missionGoalCount2);
				Helper.ToBold(lbCount);
				if (animMissionBox.isPlaying)
				{
					Helper.StopInit(animMissionBox);
				}
				bEmpty = true;
				emptyMsg = NJGLocalization.Get("ui_message_missionbox_lack_time");
				// Rotation is started once by a per-second update and then keeps itself going
				// through Invoke.
				if (!bRotatingClock)
				{
					if (fixSecond)
					{
						RotateClock();
					}
				}
			}
		}

		public void OnOpenScoreBox()
		{
			if (!MonoSingleton<AppMgr>.Instance.ConfigData.standAlone)
			{
				if (bEmpty)
				{
					MonoSingleton<UIMgr>.Instance.ShowPopupMessage(emptyMsg);
				}
				else
				{
					MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqMissionBoxOpen();
				}
			}
		}

		public void StopAllAnim()
		{
			Helper.StopInit(animMissionBox);
		}

		private void RotateClock()
		{
			bRotatingClock = true;
			// Each call turns the hand a further 90 degrees over 0.5 s and then waits 0.5 s,
			// giving one quarter turn per second.
			clockDestRot -= 90f;
			spClockArrow.transform.DOLocalRotate(new Vector3(0f, 0f, clockDestRot), 0.5f).SetEase(Ease.OutBounce).OnComplete(delegate
			{
				Invoke("RotateClock", 0.5f);
			});
			// After the quarter turn to -360 the target wraps to 0, so the next call targets -90
			// again.
			if (clockDestRot == -360f)
			{
				clockDestRot = 0f;
			}
		}

		public void StopRotateClock()
		{
			if (bRotatingClock)
			{
				// CancelInvoke drops the pending RotateClock call and DOPause halts the running
				// tween before the hand is reset upright.
				CancelInvoke();
				spClockArrow.transform.DOPause();
				bRotatingClock = false;
				clockDestRot = 0f;
				spClockArrow.transform.rotation = Quaternion.identity;
				spClockArrow.transform.localRotation = Quaternion.identity;
			}
		}

		private void OnDisable()
		{
			// Unity stops coroutines when the object is disabled; clearing the flag lets the next
			// OnInit start UpdateTimebox again.
			StopCoroutine("UpdateTimebox");
			bUpdateTimebox = false;
		}
	}
}
