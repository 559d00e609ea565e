/*
 * Drives a pawn's legacy Animation component from a JSON event file. LoadEventFile maps each
 * top-level key to an animation name, indexed by eAnimation value, and builds per-animation lists
 * of timed events that carry particle effects, sound clips and a behaviour. PlayAni switches the
 * current state and stamps a start time. Each Update then clears the fired flags of the animation
 * just left, fires events whose frame has been reached, and chains follow-up animations such as
 * Jump_Start to Jump_Loop. Nothing runs until a file has been loaded.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace DiceClient
{
    [RequireComponent(typeof(Animation))]
    public class AniEvent : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake, or in InitTransform if that runs first; it hides the inherited
        /// transform property.
        /// </summary>
        private new Transform transform;
        private Animation ani;
        /// <summary>
        /// Previous state; CheckChangeAniState uses it to re-arm the events of the animation just
        /// left.
        /// </summary>
        private AnimationState beforeAniState;
        private AnimationState currentAniState;
        private eAnimation curAni;

        /// <summary>
        /// Holds the JSON keys in file order, so the integer value of an eAnimation selects its
        /// animation name; every lookup by eAnimation bounds-checks against this array.
        /// </summary>
        private string[] aniNames;
        public TextAsset EventFile { get; private set; }
        Dictionary<string, List<sEvent>> dicAniEvent = new Dictionary<string, List<sEvent>>();
        public Dictionary<string, List<sEvent>> DicAniEvent
        {
            get { return dicAniEvent; }
        }

        private Pawn ownerPawn;
        private Player currentPlayer;

        private void Awake()
        {
            transform = GetComponent<Transform>();
            ani = GetComponent<Animation>();
            // Requires a parent object; its Pawn receives the hit, skill and attack callbacks.
            ownerPawn = transform.parent.GetComponent<Pawn>();
        }

        public bool LoadEventFile(TextAsset textAsset)
        {
            if (textAsset == null) return false;

            var jsonObj = new JSONObject(textAsset.text);
            if (jsonObj == null || jsonObj.Count == 0)
                return false;

            // Reloading replaces all previous events, and aniNames is rebuilt at the new key
            // count.
            dicAniEvent.Clear();
            aniNames = new string[jsonObj.Count];
            for (int i = 0; i < jsonObj.Count; ++i)
            {
                dicAniEvent.Add(jsonObj.keys[i], new List<sEvent>() { });
                aniNames[i] = jsonObj.keys[i];

                // An animation with no events still gets its name and an empty list, so it can be
                // played.
                if (jsonObj.list[i].Count == 0) continue;
                foreach (var value in jsonObj.list[i])
                {
                    sEvent ev = new sEvent();

                    value.GetField(out ev.aniEndFrame, "AniEndFrame");
                    value.GetField(out ev.frame, "Frame");
                    // An event placed exactly on the last frame is moved half a frame earlier. For
                    // example, end frame 30 and frame 30 become 29.5, which CheckEvent's
                    // end-of-clip test (frame >= end - 0.5) then matches.
                    if (ev.frame == ev.aniEndFrame) ev.frame -= 0.5f;

                    int behaviour;
                    value.GetField(out behaviour, "Behaviour");
                    ev.behaviour = (eBehaviour)behaviour;

                    value.GetField(out ev.effectSize, "EffectSize");
                    if (ev.effectSize > 0) // 이펙트 정보
                    {
                        ev.effects = new ParticleSystem[ev.effectSize];
                        ev.effInitialPos = new Vector3[ev.effectSize];
                        var eList = value.GetField("Effects");
                        for (int j=0; j<eList.Count; ++j)
                        {
                            var path = eList.list[j].str;
                            // Paths are made relative to the asset bundle root before loading.
                            path = path.Replace("/Data/AssetBundle/", string.Empty);
                            var resObj = ResourceMgr.Instance.LoadFromAssetBundle("prefab", path);
                            // An effect that fails to load leaves a null slot, which
                            // PlayEventParticles skips.
                            if (resObj == null) continue;
                            ev.effects[j] = ResourceMgr.Instance.Instantiate<ParticleSystem>(ref resObj);
                            if (ev.effects[j] == null) continue;

                            ev.effects[j].Stop();
                            // The prefab's own local offset is kept so it can be added to the
                            // pawn's position each time the effect plays.
                            ev.effInitialPos[j] = ev.effects[j].transform.localPosition;
                            ev.effects[j].gameObject.SetActive(false);
                        }
                    }

                    value.GetField(out ev.soundEffSize, "SoundEffSize");
                    if (ev.soundEffSize > 0) // 사운드 정보
                    {
                        ev.soundEffs = new AudioClip[ev.soundEffSize];
                        var eList = value.GetField("SoundEffs");
                        for (int j=0; j<eList.Count; ++j)
                        {
                            var path = eList.list[j].str;
                            path = path.Replace("/Data/AssetBundle/", string.Empty);
                            // Clips are looked up by file name without folder or extension.
                            string name = Helper.GetNameFromPath(path);
                            Helper.DeleteExt(ref name);
                            ev.soundEffs[j] = SoundManager.Instance.GetClip(name);
                        }
                    }
                    dicAniEvent[jsonObj.keys[i]].Add(ev);
                }
            }
            // Resets the transform and turns off every effect just created.
            InitTransform();
            return true;
        }
        private void Update()
        {
            // Until LoadEventFile succeeds, no events, chaining or callbacks run.
            if (dicAniEvent.Count <= 0) return;

            // Order matters: flags of the animation just left are cleared before the current one
            // is checked.
            CheckChangeAniState();
            CheckEvent();

            // curAni stays Hit after the clip ends, so OnHit is called on every frame until
            // another animation is played.
            if (curAni == eAnimation.Hit && !IsCurrentAniPlaying())
            {
                ownerPawn.OnHit();
            }
            else if (curAni == eAnimation.Jump_Start && !IsCurrentAniPlaying())
            {
                PlayAni(eAnimation.Jump_Loop);
            }
            else if (curAni == eAnimation.Jump_End && !IsCurrentAniPlaying())
            {
                PlayAni(eAnimation.Idle);
            }
            else if (curAni == eAnimation.UseSkill && !IsCurrentAniPlaying(true))
            {
                ownerPawn.OnUseSkill();
                PlayAni(eAnimation.Idle);
            }
        }
        // 애니메이션 종료
        // - 현재 애니메이션이 무한반복이고 다른 애니메이션으로 변경시 현재 애니메이션 이벤트들을 취소한다.
        // - 이벤트 목록이 하나도 없으면 애니메이션 이벤트가 적용되지 않는다.
        private void CheckChangeAniState()
        {
            // beforeAniState keeps its value after a switch, so this reset repeats each frame
            // until the next PlayAni; it only clears flags.
            if (beforeAniState == null || beforeAniState == currentAniState) return;
            List<sEvent> aniEvent = dicAniEvent[beforeAniState.name];
            if (aniEvent == null || aniEvent.Count <= 0) return;
            for (int i = 0; i < aniEvent.Count; ++i)
            {
                sEvent ev = aniEvent[i];
                if (ev == null) continue;
                ev.startEvent = false;
            }
        }
        // 이벤트가 있으면 실행하도록 체크
        private void CheckEvent()
        {
            // Null before the first PlayAni and after StopAni.
            if (currentAniState == null) return;
            List<sEvent> aniEvent = dicAniEvent[currentAniState.name];
            if (aniEvent == null || aniEvent.Count <= 0) return;

            // 이벤트 파일에서 불러온 이벤트들을 체크한다
            for (int i = 0; i < aniEvent.Count; ++i)
            {
                sEvent ev = aniEvent[i];
                if (ev == null) continue;

                // 루프 애니메이션이 아니고, 마지막 애니 스킬 타이밍일 때
                if (!ev.startEvent && (currentAniState.wrapMode != WrapMode.Loop)
                    && (ev.frame >= ev.aniEndFrame - 0.5f && IsEndSkillTime()))
                {
                    ev.startEvent = true;
                    PlayEventParticles(ev.effects, ev.effInitialPos, true);
                    PlaySound(ev.soundEffs);
                    PlayBehaviour(ev.behaviour);
                }
                else
                {
                    // Frame position from the state's time. For example, 0.5 s at 30 fps is frame
                    // 15, so an event at frame 15 fires now.
                    var curFrame = currentAniState.time * currentAniState.clip.frameRate;
                    if (!ev.startEvent && curFrame >= ev.frame)
                    {
                        // startEvent makes each event fire once until it is reset.
                        ev.startEvent = true;
                        PlayEventParticles(ev.effects, ev.effInitialPos, true);
                        PlaySound(ev.soundEffs);
                        PlayBehaviour(ev.behaviour);
                    }
                }
            }
        }
        public void SetCurrentPlayer(Player currentPlayer)
        {
            this.currentPlayer = currentPlayer;
        }
        /// <summary>
        /// Only Attack does anything here; every other behaviour is ignored.
        /// </summary>
        private void PlayBehaviour(eBehaviour behaviour)
        {
            switch (behaviour)
            {
                case eBehaviour.Attack:
                    ownerPawn.EvtAttack();
                    break;
                default:
                    break;
            }
        }
        private void PlayEventParticles(ParticleSystem[] effects, Vector3[] effInitialPos, bool play)
        {
            if (effects == null) return;

            var max = effects.Length;
            for (int i = 0; i < max; ++i)
            {
                var eff = effects[i];
                if (eff == null) continue;
                if (play)
                {
                    eff.gameObject.SetActive(true);
                    // The position is the stored prefab offset plus the pawn's local position,
                    // recomputed on each play.
                    eff.transform.localPosition = effInitialPos[i] + ownerPawn.transform.localPosition;
                    eff.Play();
                    // Hides the effect after its main duration, apart from the stop path below.
                    StartCoroutine(StopEff(eff));

                    // Also starts an Animation component on the effect when it has one.
                    var animation = eff.GetComponent<Animation>();
                    if (animation != null)
                        animation.Play();
                }
                else
                {
                    eff.Stop();
                    eff.gameObject.SetActive(false);
                }
            }
        }
        private IEnumerator StopEff(ParticleSystem ps)
        {
            // Waits for the particle system's configured duration, not until its particles die
            // out.
            yield return new WaitForSeconds(ps.main.duration);
            ps.gameObject.SetActive(false);
        }
        private void PlaySound(AudioClip[] soundEffs)
        {
            if (soundEffs == null) return;
            var length = soundEffs.Length;
            for (int i = 0; i < length; ++i)
                SoundManager.Instance.PlayOnce(soundEffs[i].name);
        }
        public float PlayAni(eAnimation aniType)
        {
            if (ani == null) return 0f;
            // Replaying the same animation while it plays does nothing and returns 0, so its
            // events and start time are not reset.
            if (ani.isPlaying)
            {
                if (curAni == aniType) return 0f;
            }
            var aniName = (int)aniType;
            // Returns 0 when no data is loaded or when the enum value has no matching key.
            if (dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return 0f;

            // Start time read by IsEndSkillTime.
            checkAniLengthTime = Time.timeSinceLevelLoad;
            curAni = aniType;
            var name = aniNames[aniName];
            // Shifting the state lets CheckChangeAniState re-arm the previous animation's events
            // on the next Update.
            beforeAniState = currentAniState;
            currentAniState = ani[name] as AnimationState;
            if (aniType == eAnimation.Attack)
                ownerPawn.ShowAtkObjs(true);
			// StopAll stops any other animation on the component.
			ani.Play(name, PlayMode.StopAll);
			// Callers get the state length in seconds.
			return currentAniState.length;
		}
		public void StopAni(eAnimation aniType)
		{
			var aniName = (int)aniType;
			if (ani == null || dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return;

			var name = aniNames[aniName];

			// 이벤트 꺼놓기
			List<sEvent> aniEvent = dicAniEvent[name];
			if (aniEvent != null)
			{
				// Re-arms this animation's events so a later play fires them again.
				for (int i = 0; i < aniEvent.Count; ++i)
				{
					sEvent ev = aniEvent[i];
					if (ev == null) continue;
					ev.startEvent = false;
				}
			}

			// With the start time zeroed, IsEndSkillTime measures from level load.
			checkAniLengthTime = 0f;
			ani.Stop(name);
			// With no current state, CheckEvent stops firing and IsCurrentAniPlaying reports only
			// isPlaying.
			currentAniState = null;
		}
		/// <summary>
		/// Time.timeSinceLevelLoad at the last PlayAni.
		/// </summary>
		private float checkAniLengthTime;
		private bool IsEndSkillTime()
		{
			// For example, started at 10.0 with length 1.2, this is true from 11.2 on; it needs a
			// current state.
			if ((Time.timeSinceLevelLoad - checkAniLengthTime) >= currentAniState.length)
				return true;

			return false;
		}
		public bool IsCurrentAniPlaying(bool checkByAniLength = false)
		{
			if (currentAniState != null)
			{
				if (checkByAniLength)
				{
					// With checkByAniLength, reports stopped once the state length has elapsed,
					// even if the component is still playing.
					if (IsEndSkillTime()) return false;
				}
			}
			return ani.isPlaying;
		}
		public bool IsCurrentAniPlaying(eAnimation aniType)
		{
			return IsCurrentAniPlaying() && curAni == aniType;
		}
		/// <summary>
		/// Only checks that the enum value is within the loaded names, not that the Animation holds
		/// a clip with that name.
		/// </summary>
		public bool HasAni(eAnimation aniType)
		{
			var aniName = (int)aniType;
			if (ani == null || dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return false;
			return true;
		}
		/// <summary>
		/// Returns the first event of that animation with the given behaviour, or null.
		/// </summary>
		public sEvent GetEvent(eAnimation aniType, eBehaviour behaviour)
		{
			var aniName = (int)aniType;
			if (ani == null || dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return null;

			var name = aniNames[aniName];

			List<sEvent> aniEvent = dicAniEvent[name];
			if (aniEvent != null)
			{
				for (int i = 0; i < aniEvent.Count; ++i)
				{
					sEvent ev = aniEvent[i];
					if (ev == null) continue;
					if (behaviour == ev.behaviour)
						return ev;
				}
			}

			return null;
		}
		public float GetEndFrame(eAnimation aniType)
		{
			var aniName = (int)aniType;
			if (ani == null || dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return 0f;

			var name = aniNames[aniName];
			var animState = ani[name] as AnimationState;
			// Total frame count; for example, 30 fps times 2 s is 60.
			return animState.clip.frameRate * animState.clip.length;
		}
		public float GetLengthAtFrame(eAnimation aniType, float frame)
		{
			var aniName = (int)aniType;
			if (ani == null || dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return 0f;

			var name = aniNames[aniName];
			var animState = ani[name] as AnimationState;
			var allFrame = animState.clip.frameRate * animState.clip.length;
			// Seconds per frame, which is 1/frameRate; frame 15 at 30 fps gives 0.5 s.
			var frameSpeed = animState.clip.length / allFrame;
			return frameSpeed * frame;
		}
		public float GetAniLength(eAnimation aniType)
		{
			var aniName = (int)aniType;
			if (ani == null || dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return 0f;

			var name = aniNames[aniName];
			var animState = ani[name] as AnimationState;
			return animState.length;
		}
		public AnimationClip GetAniClip(eAnimation aniType)
		{
			var aniName = (int)aniType;
			// Unlike its siblings, this does not test for a missing Animation component.
			if (dicAniEvent.Count <= 0 || aniName < 0 || aniName >= aniNames.Length) return null;

			var name = aniNames[aniName];
			var animState = ani[name] as AnimationState;
			return animState.clip;
		}

		public void InitTransform(bool transformOnly = false)
		{
			// Covers a call made before Awake has cached the transform.
			if (transform == null) transform = GetComponent<Transform>();
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;

			foreach (var eventList in dicAniEvent)
			{
				for (int i = 0; i < eventList.Value.Count; ++i)
				{
					var eff = eventList.Value[i];
					if (eff == null) continue;
					eff.startEvent = false;
					// Stops and hides every effect and re-arms every event.
					PlayEventParticles(eff.effects, eff.effInitialPos, false);
				}
			}
		}

		/// <summary>
		/// One timed event: once its frame is reached it plays its effects and sounds and runs its
		/// behaviour.
		/// </summary>
		public class sEvent
		{
			public float sampleFrame;
			public eBehaviour behaviour;
			/// <summary>
			/// Set when fired; cleared on an animation change, StopAni or InitTransform.
			/// </summary>
			public bool startEvent;
			public ParticleSystem[] effects { get; set; }
			public AudioClip[] soundEffs { get; set; }

			public float aniEndFrame;
			/// <summary>
			/// Frame at which the event fires, compared against state time times frameRate.
			/// </summary>
			public float frame;
			public int effectSize;
			public Vector3[] effInitialPos;
			public int soundEffSize;

			public bool showGUI = true;
			public bool showEffect = true;
			public bool showSoundEff = true;
		}
	}
}
