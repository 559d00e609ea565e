/*
 * Base behaviour for popup dialogs that tracks a show/hide step in State. OnShow plays every child
 * Animation forward and, through a coroutine polling each frame, sets ShowEnd once all have
 * stopped. OnBtnClose stops coroutines and marks the hide finished at once. Subclasses wire their
 * events in OnConnectEvents, which OnInit calls only on its first run per instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class UIDialog : MonoBehaviour
    {
        bool mIsLoad;
        List<Animation> _anim;
        [HideInInspector]
        public bool mIsConnectEvents = false;

        public DialogStep State { get; set; }


        public bool IsLoad { get { return mIsLoad; } set { mIsLoad = value; } }

        /// <summary>
        /// Built lazily on first read from the Animation components of direct children only, then
        /// cached. Children added later are not picked up.
        /// </summary>
        public List<Animation> Anim
        {
            get
            {
                if (_anim == null)
                {
                    _anim = new List<Animation>();
                    Animation anim = null;
                    for (int child = 0; child < transform.childCount; child++)
                    {
                        anim = transform.GetChild(child).GetComponent<Animation>();
                        if (anim != null) { _anim.Add(anim); }
                    }
                }
                return _anim;
            }
        }

        public virtual bool IsShowBackground
        {
            get { return false; }
        }

        #region EVENTS
        public virtual void OnInit()
        {
            if (!mIsConnectEvents)
            {
                OnConnectEvents();
                mIsConnectEvents = true;
            }
        }
        public virtual void OnShow()
        {
            State = DialogStep.ShowStart;
            PlayAnimation(true, OnFinishedPopupShow);
        }

        public virtual void OnFinishedPopupShow()
        {
            State = DialogStep.ShowEnd;
        }

        /// <summary>
        /// StopAllCoroutines also ends WaitAnimation, so closing during the show animation means
        /// OnFinishedPopupShow never runs. State then moves through HideStart to HideEnd with no
        /// hide animation.
        /// </summary>
        public virtual void OnBtnClose()
        {
            State = DialogStep.HideStart;
            StopAllCoroutines();
            OnFinishedPopupHide();
        }

        public virtual void OnFinishedPopupHide()
        {
            State = DialogStep.HideEnd;
        }

        public virtual void OnDisableUI() { }
        #endregion

        #region Event subscribtion
        public virtual void OnConnectEvents() { }
        #endregion

        public virtual void SetImmedUserInfo() { }

        void PlayAnimation(bool bFoward, CallBack callback)
        {
            // Reading Anim here also builds the _anim list used below. With no animations the
            // callback runs at once, inside this call.
            if (Anim == null || Anim.Count == 0)
            {
                if (callback != null) { callback(); }
                return;
            }

            for (int i = 0; i < _anim.Count; i++)
            {
                foreach (AnimationState state in _anim[i])
                {
                    // The sign of the speed sets the direction while its size is kept. Time starts
                    // at 0 going forward, or at the clip length going backward, so the clip plays
                    // in full either way.
                    float weight = Mathf.Abs(state.speed);
                    state.speed = weight * (bFoward ? 1f : -1f);

                    if (!bFoward) { state.time = state.length; }
                    else if (bFoward) { state.time = 0f; }
                }
                _anim[i].Play();
            }
            StartCoroutine(WaitAnimation(callback));
        }

        IEnumerator WaitAnimation(CallBack callback)
        {
            while (true)
            {
                // Yields before the first check, then fires the callback on the first frame where
                // no animation is playing.
                yield return null;

                bool isPlaying = false;

                for (int i = 0; i < _anim.Count; i++)
                {
                    if (_anim[i].isPlaying) { isPlaying = true; }
                }

                if (!isPlaying) { break; }
            }
            if (callback != null) { callback(); }
        }
    }
}
