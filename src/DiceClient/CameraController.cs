/*
 * Drives a singleton camera rig: a Perlin-noise shake of the main camera, and DOTween moves of the
 * rig's local position toward pawns, nodes or fixed poses. A private mode field gates the entry
 * points. Most ZoomIn overloads return while a zoom is running, and Follow and FollowPawn start
 * only from None. Completion callbacks set the mode back to None and call
 * UIMgr.EnableRootDisable(false), undoing the true passed at the start. LateUpdate reads the mode
 * each frame to keep tracking a followed object or pawn. Start records the pose that ZoomOut and
 * ResetPos return to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient
{
	public class CameraController : MonoSingleton<CameraController>
	{
		public bool test = false;
		
		[Header("Shake")]
		public float duration = 0.5f;
		public float speed = 1.0f;
		public float magnitude = 0.1f;
		/// <summary>
		/// Stays set for the whole run of Shake, so PlayShake ignores calls until the current shake
		/// ends.
		/// </summary>
		private bool shaking = false;

		/// <summary>
		/// Captured once in Start from the main camera; ZoomOut tweens back to this position and
		/// rotation, and ResetPos snaps back to the position.
		/// </summary>
		public Vector3 CamInitialPos { get; private set; }
		public Vector3 CamInitialRot { get; private set; }
		public float InitialFov { get; private set; }

		enum eZoomMode
		{
			None,
			In,
			Follow,
			FollowPawn,
			ToPawn,
			Out,
		}
		/// <summary>
		/// Checked each LateUpdate and by the entry points; tween completion callbacks move it back
		/// to None, or from ToPawn on to FollowPawn.
		/// </summary>
		eZoomMode zoomMode = eZoomMode.None;

		float zoomDuration = 0.3f;
		float f = 0f;

		Pawn targetPawn = null;
		GameObject target = null;
		Coroutine crZoomOut = null;
		CallbackAfterZoomIn callback = null;

		/// <summary>
		/// Pawn height captured when FollowPawn starts; LateUpdate keeps using it, so the pawn's
		/// vertical motion never moves the camera.
		/// </summary>
		float initialPawnPosY = 0f;
		/// <summary>
		/// Last anchor used by LateUpdate; the rig moves by the change between anchors rather than
		/// onto the anchor, so any offset left when the tween ended is kept.
		/// </summary>
		Vector3 beforePawnPos = Vector3.zero;

		void Start()
		{
			CamInitialPos = Camera.main.transform.localPosition;
			CamInitialRot = Camera.main.transform.localEulerAngles;
			InitialFov = Camera.main.fieldOfView;
		}

		public void PlayShake()
		{
			if (shaking)
				return;

			// Stops every coroutine this component started, including a pending AutoZoomOut,
			// before starting the shake by name.
			StopAllCoroutines();
			StartCoroutine("Shake");
		}

		void LateUpdate()
		{
			if (zoomMode == eZoomMode.Follow)
			{
				// The rig sits 26 units along the pawn's facing from the followed object and 20
				// units up, set each frame with no easing.
				Vector3 pos = target.transform.position + targetPawn.transform.forward * 26f;
				pos.y += 20f;
				transform.localPosition = pos;
			}
			else if (zoomMode == eZoomMode.FollowPawn && targetPawn.State != Pawn.eState.Attack)
			{
				// While the pawn is in its Attack state the rig holds still; afterwards the first
				// delta covers all movement made meanwhile, so the camera catches up in one frame.
				Vector3 pos = targetPawn.transform.position;
				pos.y = initialPawnPosY;
				var targetPos = pos + targetPawn.transform.forward * 23f;
				targetPos.y += 20f;
				// Example: if the anchor moves from (0,20,23) to (2,20,25), the rig shifts by
				// (2,0,2) from wherever it stands.
				transform.localPosition += targetPos - beforePawnPos;

				beforePawnPos = targetPos;
			}
		}

		IEnumerator Shake()
		{
			shaking = true;
			float elapsed = 0f;
			Vector3 originalCamPos = Camera.main.transform.position;
			// A random start along the noise curve gives each shake a different path.
			float randomStart = Random.Range(-1000.0f, 1000.0f);
			while (elapsed < duration)
			{
				elapsed += Time.deltaTime;

				float percentComplete = elapsed / duration;
				// Full strength for the first half, then a linear fade: at 25% done the clamp
				// gives 0 and damper 1, at 75% it gives 0.5 and damper 0.5, at 100% damper 0.
				float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

				// map noise to [-1, 1]
				float alpha = randomStart + speed * percentComplete;
				// Sampling the noise along different axes lets x and y move independently.
				float x = Mathf.PerlinNoise(alpha, 0.0f) * 2.0f - 1.0f;
				float y = Mathf.PerlinNoise(0.0f, alpha) * 2.0f - 1.0f;

				x *= magnitude * damper;
				y *= magnitude * damper;

				// Each frame's offset is applied to the saved start position, and that position is
				// put back at the end.
				Camera.main.transform.position = originalCamPos + new Vector3(x, y, 0);

				yield return null;
			}
			Camera.main.transform.position = originalCamPos;
			shaking = false;
		}

		public void ZoomIn(Pawn targetPawn, bool closeTo = false)
		{
			if (zoomMode == eZoomMode.In)
				return;

			zoomMode = eZoomMode.In;
			f = 0f;

			// A child pawn in a stack is replaced by its carriage's original leader, so the shot
			// frames the stack's leader; the other overloads do the same.
			if (targetPawn.CombineState == Pawn.eCombineState.Child)
				this.targetPawn = targetPawn.MyCarriage.OriginMainPawn;
			else
				this.targetPawn = targetPawn;

			Translate(this.targetPawn.gameObject, zoomDuration, closeTo);
			UIMgr.Instance.EnableRootDisable(true);
		}

		public void ZoomIn(Pawn targetPawn, Node[] destNodes)
		{
			if (zoomMode == eZoomMode.In)
				return;

			zoomMode = eZoomMode.In;
			f = 0f;

			if (targetPawn.CombineState == Pawn.eCombineState.Child)
				this.targetPawn = targetPawn.MyCarriage.OriginMainPawn;
			else
				this.targetPawn = targetPawn;

			// A zero-size box at the pawn grows to hold every destination; its center is the
			// midpoint of the extremes, e.g. pawn at (0,0,0) and nodes at (10,0,4) and (4,0,0)
			// give (5,0,2).
			Bounds bd = new Bounds(this.targetPawn.transform.localPosition, Vector3.zero);
			for (int i = 0; i < destNodes.Length; ++i)
				bd.Encapsulate(destNodes[i].transform.localPosition);

			Vector3 target = bd.center;
			Translate(this.targetPawn.gameObject, target, zoomDuration);
			UIMgr.Instance.EnableRootDisable(true);
		}

		public void ZoomIn(Pawn targetPawn, Pawn myPawn)
		{
			if (zoomMode == eZoomMode.In)
				return;

			zoomMode = eZoomMode.In;
			f = 0f;

			if (targetPawn.CombineState == Pawn.eCombineState.Child)
				this.targetPawn = targetPawn.MyCarriage.OriginMainPawn;
			else
				this.targetPawn = targetPawn;

			Bounds bd = new Bounds(this.targetPawn.transform.localPosition, Vector3.zero);
			// The box holds just the two pawns, so the shot centers halfway between them.
			bd.Encapsulate(myPawn.transform.localPosition);

			Vector3 target = bd.center;
			Translate(this.targetPawn.gameObject, target, zoomDuration);
			UIMgr.Instance.EnableRootDisable(true);
		}

		public void ZoomIn(Pawn targetPawn, float duration)
		{
			// No guard here, so this overload retargets a zoom already in progress; the offset is
			// 15 forward and 12.5 up, over the given duration.
			zoomMode = eZoomMode.In;
			this.targetPawn = targetPawn;

			if (targetPawn.CombineState == Pawn.eCombineState.Child)
				this.targetPawn = targetPawn.MyCarriage.OriginMainPawn;
			else
				this.targetPawn = targetPawn;

			Vector3 origin = targetPawn.transform.position + targetPawn.transform.forward * 15.0f;
			origin.y += 12.5f;
			Translate(origin, duration);
			UIMgr.Instance.EnableRootDisable(true);
		}

		public void ZoomIn(Node node)
		{
			if (zoomMode == eZoomMode.In)
				return;

			zoomMode = eZoomMode.In;
			f = 0f;

			Translate(node, zoomDuration);
			UIMgr.Instance.EnableRootDisable(true);
		}

		public void ZoomOutro(float duration)
		{
			// The mode is left at In and this tween has no completion callback, so guarded ZoomIn
			// overloads, Follow and FollowPawn return early until another call resets the mode.
			zoomMode = eZoomMode.In;

			Vector3 origin = new Vector3(24.0f, 28.0f, 24.0f);
			Vector3 rotation = new Vector3(40.0f, -135.0f, 0.0f);

			transform.DOLocalMove(origin, duration).SetEase(Ease.Linear);
			transform.DOLocalRotate(rotation, duration).SetEase(Ease.Linear);
		}

		IEnumerator AutoZoomOut()
		{
			yield return new WaitForSeconds(1.0f);

			ZoomOut();
		}

		public void ZoomOut()
		{
			// Already at the initial position, so there is nothing to tween and the mode is left
			// as it is.
			if (transform.localPosition == CamInitialPos)
				return;

			zoomMode = eZoomMode.Out;
			f = 0f;

			transform.DOLocalRotate(CamInitialRot, 0.2f);
			// The move reuses the shake duration field, while the rotation takes a fixed 0.2
			// seconds.
			transform.DOLocalMove(CamInitialPos, duration).SetEase(Ease.Linear).OnComplete(() => 
			{
				zoomMode = eZoomMode.None;
				UIMgr.Instance.EnableRootDisable(false);
			});
		}

		public void Follow(GameObject target, Pawn targetPawn)
		{
			if (zoomMode != eZoomMode.None)
				return;

			zoomMode = eZoomMode.Follow;
			
			this.target = target;

			if (targetPawn.CombineState == Pawn.eCombineState.Child)
				this.targetPawn = targetPawn.MyCarriage.OriginMainPawn;
			else
				this.targetPawn = targetPawn;

			UIMgr.Instance.EnableRootDisable(true);
		}

		public void FollowPawn(Pawn targetPawn)
		{
			if (zoomMode != eZoomMode.None)
				return;

			// ToPawn marks the lead-in tween; Translate's callback turns it into FollowPawn for
			// LateUpdate to track, instead of ending in None.
			zoomMode = eZoomMode.ToPawn;
			if (targetPawn.CombineState == Pawn.eCombineState.Child)
				this.targetPawn = targetPawn.MyCarriage.OriginMainPawn;
			else
				this.targetPawn = targetPawn;

			initialPawnPosY = this.targetPawn.transform.localPosition.y;
			
			Vector3 pos = this.targetPawn.transform.position;
			pos.y = initialPawnPosY;
			// Same anchor formula as LateUpdate, so the first tracked frame has a zero delta.
			var targetPos = pos + this.targetPawn.transform.forward * 23f;
			targetPos.y += 20f;
			beforePawnPos = targetPos;
			Translate(targetPos, 0.25f);

			UIMgr.Instance.EnableRootDisable(true);
		}

		public void StopFollow()
		{
			zoomMode = eZoomMode.None;
			UIMgr.Instance.EnableRootDisable(false);
		}

		void Translate(Vector3 targetPos, float duration)
		{
			transform.DOLocalMove(targetPos, duration).SetEase(Ease.Linear).OnComplete(() =>
			{
				// Only the FollowPawn lead-in keeps the UI disabled on arrival; every other move
				// restores it.
				if (zoomMode == eZoomMode.ToPawn)
				{
					zoomMode = eZoomMode.FollowPawn;
				}
				else
				{
					zoomMode = eZoomMode.None;
					UIMgr.Instance.EnableRootDisable(false);
				}
			});
		}

		void Translate(GameObject target, float duration, bool closeTo = false)
		{
			float distanceZZT = 28f;
			float distanceY = 22f;

			if (closeTo)
			{
				// With closeTo the forward distance goes from 28 to 14 and the height from 22 to
				// 12.1.
				distanceZZT *= 0.5f;
				distanceY *= 0.55f;
			}

			Vector3 origin = target.transform.position + target.transform.forward * distanceZZT;
			origin.y += distanceY;
			transform.DOLocalMove(origin, duration).SetEase(Ease.Linear).OnComplete(() =>
			{
				zoomMode = eZoomMode.None;
				UIMgr.Instance.EnableRootDisable(false);
			});
		}
		
		void Translate(Node target, float duration)
		{
			float distance = 25f;
			// A fixed diagonal offset, independent of the node's facing: 25 * (0.75,0.9,0.75) =
			// (18.75,22.5,18.75) from the node.
			Vector3 forward = new Vector3(0.75f, 0.9f, 0.75f);
			Vector3 origin = target.transform.position + forward * distance;
			transform.DOLocalMove(origin, duration).SetEase(Ease.Linear).OnComplete(() =>
			{
				zoomMode = eZoomMode.None;
				UIMgr.Instance.EnableRootDisable(false);
			});
		}

		void Translate(GameObject target, Vector3 targetPos, float duration)
		{
			// The offset follows the target's facing but starts from the given point: 30 forward
			// and 24 up.
			Vector3 origin = targetPos + target.transform.forward * 30f;
			origin.y += 24f;
			transform.DOLocalMove(origin, duration).SetEase(Ease.Linear).OnComplete(() =>
			{
				zoomMode = eZoomMode.None;
				UIMgr.Instance.EnableRootDisable(false);
			});
		}

		public void ResetPos()
		{
			// Snaps without a tween and leaves rotation and UI state unchanged.
			zoomMode = eZoomMode.None;
			transform.localPosition = CamInitialPos;
		}

		public void SetResultCamera()
		{
			zoomMode = eZoomMode.None;
			// A fixed close, nearly level pose; clearing the mode stops LateUpdate's tracking.
			transform.localPosition = new Vector3(6.8f, 0.8f, 6.8f);
			transform.localRotation = Quaternion.Euler(-1f, -135, 0);
		}

		public delegate void CallbackAfterZoomIn();
	}
}
