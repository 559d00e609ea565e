/*
 * A pooled chance-card box shown on a board node. Show plays its "Show" clip and, once the clip
 * length has passed, starts the particles and unlocks the game server. Update spins the box
 * whenever no animation plays. End stores a callback and message and plays "End"; when that stops,
 * Update calls the callback with this object and hides it.
 */
using UnityEngine;

namespace DiceClient
{
	public class ChanceCardBox : MonoBehaviour
	{
		public delegate void Callback(sOnGAChanceCardInstall onGAChanceCardInstall, GameObject chanceCardBox);

		Callback callback;

		public int Id { get; private set; }

		public GameObject objAni;
		public ParticleSystem psEff;

		Animation ani;

		sOnGAChanceCardInstall onGAChanceCardInstall;

		bool isEnd = false;

		Vector3 angle = new Vector3(-90f, 0f, 0f);

		void Start()
		{
			ani = GetComponentInChildren<Animation>();
		}

		public void Show(Vector3 pos, int id)
		{
			gameObject.SetActive(true);
			// Show can run on a newly activated object before Start, so it finds the Animation
			// itself.
			if (ani == null)
				ani = GetComponentInChildren<Animation>();
			
			Id = id;
			this.transform.localPosition = pos;
			isEnd = false;

			ani.Play("Show");
			SoundManager.Instance.PlayOnce("make_item", 1f);
			
			AnimationClip clip = ani.GetClip("Show");
			Invoke("UnlockGameServer", clip.length);
		}

		void UnlockGameServer()
		{
			psEff.Play();
			ServerProxyMgr.Instance.GameServerUnlock();
		}

		public void End(Callback callback, sOnGAChanceCardInstall onGAChanceCardInstall)
		{
			this.callback = callback;
			this.onGAChanceCardInstall = onGAChanceCardInstall;

			isEnd = true;

			psEff.Stop();
			ani.Play("End");
			EffectMgr.Instance.Play("GetBox", this.transform.localPosition, false);
			SoundManager.Instance.PlayOnce("get_item", 1f);
		}

		void Update()
		{
			// Returning while any clip plays pauses the spin during Show and End.
			if (ani.isPlaying)
				return;

			if (isEnd && !ani.isPlaying && callback != null)
			{
				callback(onGAChanceCardInstall, gameObject);
				gameObject.SetActive(false);
			}
			else
			{
				// A fixed 1.65 degrees per frame, about 218 frames per turn, so the spin speed
				// depends on the frame rate.
				angle.y -= 1.65f;
				if (angle.y <= -360f)
					angle.y = 0f;

				this.transform.localEulerAngles = angle;
			}
		}
	}
}
