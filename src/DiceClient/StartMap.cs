/*
 * Plays a timed intro animation for 29 map objects, and maps pointer rays to preview requests on a
 * UIPlay panel. Play sets the component as playing and runs Init, which fetches the UIPlay
 * instance, clears its chance-card preview and shrinks every map object to zero scale. Play then
 * starts the IEPlay coroutine, which waits out gaps taken from the sTime table and pops the
 * objects back in one or two at a time, each with DOTween scale and bounce tweens and a sound. The
 * coroutine clears the playing flag only at its end, and IsPlaying exposes that flag.
 * UpdateSelectChanceCardBox relies on the UIPlay reference that Init stores, and raycasts against
 * two physics layers to pick a chance card box or an obstacle node to preview.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

namespace DiceClient
{
    /// <summary>
    /// IEPlay runs as a coroutine on this component, so Unity halts it if the GameObject is
    /// deactivated or destroyed; Stop then never runs and IsPlaying stays true.
    /// </summary>
    public class StartMap : MonoBehaviour
    {
        /// <summary>
        /// Must hold at least 29 entries: Init zeroes the scale of indices 0 through 28 and IEPlay
        /// reveals each of them once, index 0 last, so a shorter array throws
        /// IndexOutOfRangeException partway through either method.
        /// </summary>
        public GameObject[] mapObject;
        /// <summary>
        /// Cumulative time marks read at indices 0 through 23, so at least 24 entries are needed;
        /// IEPlay waits for the difference between neighbouring marks, so they should ascend, and
        /// each difference is multiplied by timeRate to get seconds.
        /// </summary>
        public float[] sTime;
        /// <summary>
        /// Optional legacy Animation; PlayResultAni does nothing when it is left unassigned.
        /// </summary>
        public Animation aniResult;

        /// <summary>
        /// Set by Play before anything else and cleared by Stop as IEPlay's last step, so it stays
        /// true for the whole reveal sequence.
        /// </summary>
        private bool isPlay = false;

        private float startTime = 0;
        /// <summary>
        /// Converts sTime units to seconds: 16 × 0.001 = 0.016, so a gap of 50 between marks
        /// becomes 50 × 0.016 = 0.8 seconds.
        /// </summary>
        private float timeRate = 16f * 0.001f;

        /// <summary>
        /// Cached by Init from the BasePlayScene singleton; UpdateSelectChanceCardBox dereferences
        /// it directly, so Init has to run before that method.
        /// </summary>
        private UIPlay uiPlay = null;

        private bool touchEnded = false;

        /// <summary>
        /// Reads isPlay, which turns false shortly after the final reveal starts, so a false value
        /// does not mean every tween has finished.
        /// </summary>
        public bool IsPlaying { get { return isPlay; } }

        /// <summary>
        /// Restores the pre-intro state: looks UIPlay up again on every call, asks it to show
        /// chance card preview -1, and sets mapObject entries to zero scale so IEPlay can grow them
        /// back. Positions are not reset here; each object's Y is set again only by its own bounce
        /// tween.
        /// </summary>
        public void Init()
        {
            uiPlay = null;

            touchEnded = false;

            if (uiPlay == null)
            {
                uiPlay = MonoSingleton<BasePlayScene>.Instance.GetUIPlay();
            }
            uiPlay.ShowPreviewChanceCard(-1);
            
            // Covers indices 0 to 28, the same set IEPlay reveals; any entries beyond 28 keep
            // their scale.
            for (int i = 0; i < 29; i++)
            {
                mapObject[i].transform.localScale = new Vector3(0f, 0f, 0f);
            }
        }

        /// <summary>
        /// Order matters: isPlay goes true before Init so IsPlaying reports the run from the start,
        /// and Init must shrink every object before the coroutine reveals it. StartCoroutine
        /// returns at the coroutine's first yield, so Play returns while the sequence continues
        /// over later frames.
        /// </summary>
        public void Play()
        {
            isPlay = true;

            Init();

            TimeReset();

            StartCoroutine(IEPlay());
        }

        /// <summary>
        /// Only IEPlay calls this, as its last step.
        /// </summary>
        private void Stop()
        {
            isPlay = false;
        }

        /// <summary>
        /// Each step waits (sTime[k] - sTime[k-1]) × timeRate seconds, so step k starts sTime[k] ×
        /// 0.016 seconds after the coroutine begins; for marks 10, 30 and 60 the waits are 0.16,
        /// 0.32 and 0.48 seconds, putting the first reveal at 0.96 seconds. The first reveal
        /// follows the wait for mark 2 and the last, for index 0, follows mark 23, giving 22 steps.
        /// The coroutine never waits on tweens, so tweens from neighbouring steps overlap when
        /// marks are closer than 0.8 seconds apart.
        /// </summary>
        public IEnumerator IEPlay()
        {
            int timeIndex = 0;

            // The first wait uses the absolute mark, as if the previous mark were zero.
            yield return new WaitForSeconds(sTime[timeIndex] * timeRate);
            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //0
            mapObject[1].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            // Every reveal uses this pattern: the scale grows from zero to one over 0.8 seconds
            // with an overshoot ease, while a sequence waits 0.1 seconds, raises world Y to 1 in
            // 0.3 seconds, then drops it back to 0 in 0.3 seconds with a bounce, 0.7 seconds in
            // all. PrependInterval places the gap before the tween already appended. The sequence
            // starts playing by itself, so the local variable is not kept.
            Sequence Effect0 = DOTween.Sequence();
            Effect0.Append(mapObject[1].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect0.PrependInterval(0.1f);
            Effect0.Append(mapObject[1].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            // One sound per step, started right after the step's tweens are created.
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);
            //1
            mapObject[2].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect1 = DOTween.Sequence();
            Effect1.Append(mapObject[2].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect1.PrependInterval(0.1f);
            Effect1.Append(mapObject[2].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //2
            mapObject[3].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect2 = DOTween.Sequence();
            Effect2.Append(mapObject[3].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect2.PrependInterval(0.1f);
            Effect2.Append(mapObject[3].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //3
            mapObject[4].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect3 = DOTween.Sequence();
            Effect3.Append(mapObject[4].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect3.PrependInterval(0.1f);
            Effect3.Append(mapObject[4].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //4
            mapObject[5].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect4 = DOTween.Sequence();
            Effect4.Append(mapObject[5].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect4.PrependInterval(0.1f);
            Effect4.Append(mapObject[5].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            // The sound name is chosen per step in this list, not derived from the object index;
            // each string goes to SoundManager.PlayOnce as written.
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesbig");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //5
            mapObject[6].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect5 = DOTween.Sequence();
            Effect5.Append(mapObject[6].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect5.PrependInterval(0.1f);
            Effect5.Append(mapObject[6].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));


            // Steps from here on may reveal two objects at once, here indices 6 and 20, sharing
            // the same timing and a single sound.
            mapObject[20].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect20 = DOTween.Sequence();
            Effect20.Append(mapObject[20].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect20.PrependInterval(0.1f);
            Effect20.Append(mapObject[20].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //6
            mapObject[7].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect6 = DOTween.Sequence();
            Effect6.Append(mapObject[7].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect6.PrependInterval(0.1f);
            Effect6.Append(mapObject[7].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));

            mapObject[21].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect21 = DOTween.Sequence();
            Effect21.Append(mapObject[21].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect21.PrependInterval(0.1f);
            Effect21.Append(mapObject[21].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");


            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //7
            mapObject[8].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect7 = DOTween.Sequence();
            Effect7.Append(mapObject[8].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect7.PrependInterval(0.1f);
            Effect7.Append(mapObject[8].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            mapObject[22].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect22 = DOTween.Sequence();
            Effect22.Append(mapObject[22].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect22.PrependInterval(0.1f);
            Effect22.Append(mapObject[22].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodebig");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //8
            mapObject[9].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect8 = DOTween.Sequence();
            Effect8.Append(mapObject[9].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect8.PrependInterval(0.1f);
            Effect8.Append(mapObject[9].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //9
            mapObject[10].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect9 = DOTween.Sequence();
            Effect9.Append(mapObject[10].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect9.PrependInterval(0.1f);
            Effect9.Append(mapObject[10].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodebig");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //10
            mapObject[11].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect10 = DOTween.Sequence();
            Effect10.Append(mapObject[11].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect10.PrependInterval(0.1f);
            Effect10.Append(mapObject[11].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));

            mapObject[25].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect25 = DOTween.Sequence();
            Effect25.Append(mapObject[25].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect25.PrependInterval(0.1f);
            Effect25.Append(mapObject[25].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //11
            mapObject[12].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect11 = DOTween.Sequence();
            Effect11.Append(mapObject[12].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect11.PrependInterval(0.1f);
            Effect11.Append(mapObject[12].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));

            mapObject[26].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect26 = DOTween.Sequence();
            Effect26.Append(mapObject[26].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect26.PrependInterval(0.1f);
            Effect26.Append(mapObject[26].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //12
            mapObject[13].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect12 = DOTween.Sequence();
            Effect12.Append(mapObject[13].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect12.PrependInterval(0.1f);
            Effect12.Append(mapObject[13].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //13
            mapObject[14].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect13 = DOTween.Sequence();
            Effect13.Append(mapObject[14].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect13.PrependInterval(0.1f);
            Effect13.Append(mapObject[14].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //14
            mapObject[15].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect14 = DOTween.Sequence();
            Effect14.Append(mapObject[15].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect14.PrependInterval(0.1f);
            Effect14.Append(mapObject[15].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodebig");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //14
            mapObject[23].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            // Indices 23 and 27 get their own step, timed by mark 17, right after index 15's step
            // at mark 16; indices 24 and 28 follow at mark 18, then 16 to 19 one per mark.
            Sequence Effect23 = DOTween.Sequence();
            Effect23.Append(mapObject[23].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect23.PrependInterval(0.1f);
            Effect23.Append(mapObject[23].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));

            mapObject[27].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect27 = DOTween.Sequence();
            Effect27.Append(mapObject[27].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect27.PrependInterval(0.1f);
            Effect27.Append(mapObject[27].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //15
            mapObject[24].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect24 = DOTween.Sequence();
            Effect24.Append(mapObject[24].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect24.PrependInterval(0.1f);
            Effect24.Append(mapObject[24].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));

            mapObject[28].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect28 = DOTween.Sequence();
            Effect28.Append(mapObject[28].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect28.PrependInterval(0.1f);
            Effect28.Append(mapObject[28].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //16
            mapObject[16].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect16 = DOTween.Sequence();
            Effect16.Append(mapObject[16].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect16.PrependInterval(0.1f);
            Effect16.Append(mapObject[16].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //17
            mapObject[17].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect17 = DOTween.Sequence();
            Effect17.Append(mapObject[17].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect17.PrependInterval(0.1f);
            Effect17.Append(mapObject[17].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //18
            mapObject[18].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect18 = DOTween.Sequence();
            Effect18.Append(mapObject[18].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect18.PrependInterval(0.1f);
            Effect18.Append(mapObject[18].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //19
            mapObject[19].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBack);
            Sequence Effect19 = DOTween.Sequence();
            Effect19.Append(mapObject[19].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect19.PrependInterval(0.1f);
            Effect19.Append(mapObject[19].transform.DOMoveY(0f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodesmall");

            timeIndex++;
            yield return new WaitForSeconds((sTime[timeIndex] - sTime[timeIndex - 1]) * timeRate);

            //20
            mapObject[0].transform.DOScale(new Vector3(1f, 1f, 1f), 0.8f).SetEase(Ease.OutBounce);
            // Index 0 is revealed last and differs from the rest: its scale tween eases with a
            // bounce instead of an overshoot, and its bounce lands at world Y -0.12 rather than 0.
            Sequence Effect30 = DOTween.Sequence();
            Effect30.Append(mapObject[0].transform.DOMoveY(1f, 0.3f).SetEase(Ease.OutCubic));
            Effect30.PrependInterval(0.1f);
            Effect30.Append(mapObject[0].transform.DOMoveY(-0.12f, 0.3f).SetEase(Ease.OutBounce));
            MonoSingleton<SoundManager>.Instance.PlayOnce("nodebig");

            // A fixed 0.2-second pause before Stop, shorter than the 0.8-second tweens just
            // started, so IsPlaying turns false while index 0 is still animating.
            yield return new WaitForSeconds(0.2f);

            Stop();
        }

        /// <summary>
        /// Called by Play before the coroutine starts; it only zeroes startTime and touches neither
        /// isPlay nor the tweens.
        /// </summary>
        public void TimeReset()
        {
            startTime = 0.0f;
        }

        void Update()
        {
            
        }

        /// <summary>
        /// Decides whether the pointer is over the UI, and if not, casts one ray from the main
        /// camera and asks uiPlay to preview whatever chance card box or obstacle node it hits.
        /// Both lookups run on the same ray independently, so one call can request both previews.
        /// </summary>
        private void UpdateSelectChanceCardBox()
        {
            bool is_ui_touched = false;

            //checking if ray hit the UI 
            if (Application.platform == RuntimePlatform.WindowsEditor | Application.platform == RuntimePlatform.WindowsPlayer | Application.platform == RuntimePlatform.OSXEditor | Application.platform == RuntimePlatform.OSXPlayer)
            {
                is_ui_touched = UICamera.isOverUI;
            }
            else
            {
                if (Input.touchCount > 0)
                {
                    is_ui_touched = UICamera.Raycast(Input.GetTouch(0).position);

                }
            }         

            if (!is_ui_touched)
            {
                // Requires a camera tagged as main; the ray starts at that camera and passes
                // through the pointer's screen position.
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                ChanceCardBox chanceCardBox = SelectChanceCardBox(ray);
                if (chanceCardBox != null)
                {
                    uiPlay.ShowPreviewChanceCard(chanceCardBox.Id);
                }
                Node node = SelectObstacleNode(ray);
                if (node != null)
                {
                    // A mine takes precedence: a node with both MineOn and SpringOn set previews
                    // true, and a node with neither requests no preview.
                    if (node.MineOn == true)
                    {
                        uiPlay.ShowPreviewObstacle(true);
                    }
                    else if (node.SpringOn == true)
                    {
                        uiPlay.ShowPreviewObstacle(false);
                    }
                }
            }
        }

        private ChanceCardBox SelectChanceCardBox(Ray ray)
        {
            RaycastHit hit;
            // The mask 1 << 13 restricts the cast to layer 13, with unlimited distance. The
            // nearest collider on that layer wins, so if it carries no ChanceCardBox the method
            // returns null even when a farther collider on the layer has one.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << 13)))
            {
                ChanceCardBox chanceCardBox = hit.transform.GetComponent<ChanceCardBox>();
                if (chanceCardBox != null)
                {
                    return chanceCardBox;
                }
            }
            return null;
        }

        private Node SelectObstacleNode(Ray ray)
        {
            RaycastHit hit;
            // Same rule as SelectChanceCardBox but on layer 17: only the nearest hit on that layer
            // is checked for a Node component.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << 17)))
            {
                Node node = hit.transform.gameObject.GetComponent<Node>();
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Plays the default clip of aniResult; it is independent of IEPlay and isPlay, so callers
        /// choose when to run it.
        /// </summary>
        public void PlayResultAni()
        {
            if (aniResult != null)
            {
                aniResult.Play();
            }
        }
    }
}
