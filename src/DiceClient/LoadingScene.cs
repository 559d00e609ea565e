/*
 * Runs a queue of registered loading coroutines one after another while a progress bar and a
 * percentage label track them. Register stores either an int-int step or a string-string-int step
 * and counts it. StartLoading stores the end callback and starts Loading. Loading advances the bar
 * per step, hides the loading UI, empties the queue and finally invokes the callback. IsLoading
 * reads the same UI object's active flag, so it turns false once Loading finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
    public class LoadingScene : MonoSingleton<LoadingScene>
    {

        public delegate void EndLoadCall();
        EndLoadCall callback = null;

        public GameObject uiLoading;
        public UILabel uiLabel;
        public UIProgressBar uiProgress;
        public UILabel labelPercentage;
        public UILabel labelDebug;

        /// <summary>
        /// One queued step: the constructor used decides whether Func or Func1 is set, and Loading
        /// checks Func first; Arg1 serves both shapes.
        /// </summary>
        class sLoadFunc
        {
            public System.Func<int, int, IEnumerator> Func;
            public System.Func<string, string, int, IEnumerator> Func1;
            public int Arg1;
            public int Arg2;
            public string StrArg1;
            public string StrArg2;
            public sLoadFunc(System.Func<int, int, IEnumerator> func, int arg1, int arg2)
            {
                Func = func;
                Arg1 = arg1;
                Arg2 = arg2;
            }

            public sLoadFunc(Func<string, string, int, IEnumerator> func, string strArg1, string strArg2, int arg1)
            {
                Func1 = func;
                StrArg1 = strArg1;
                StrArg2 = strArg2;
                Arg1 = arg1;
            }
        }

        List<sLoadFunc> listLoadFunc = new List<sLoadFunc>();

        /// <summary>
        /// Denominator for the per-step progress increment; for example with 4 steps each adds
        /// 0.25, so a bar starting at 0 shows 25%, 50%, 75%, then 100%.
        /// </summary>
        int totalLoadObjCount;


        public void ClearCallBack()
        {
            callback = null;
        }
        public void Register(System.Func<int, int, IEnumerator> func, int arg1 = 0, int arg2 = 0)
        {
            sLoadFunc DummyLoadFunc = new sLoadFunc(func, arg1, arg2);
            listLoadFunc.Add(DummyLoadFunc);
            ++totalLoadObjCount;
        }





        public void Register(Func<string, string, int, IEnumerator> func, string strArg1, string strArg2, int arg1)
        {
            sLoadFunc DummyLoadFunc = new sLoadFunc(func, strArg1, strArg2, arg1);
            listLoadFunc.Add(DummyLoadFunc);
            ++totalLoadObjCount;
        }

        /// <summary>
        /// Replaces any earlier callback; calling with no argument clears it so nothing runs at the
        /// end.
        /// </summary>
        public void StartLoading(EndLoadCall callback = null)
        {
            this.callback = callback;
            StartCoroutine(Loading());
        }

        IEnumerator Loading()
        {
            SetDebugText("Start loading");

            // With nothing registered, the bar still animates from 0 to 1 over 1.5 seconds of
            // frame time so the loading screen is visible briefly.
            if (listLoadFunc.Count == 0)
            {
                float zeroWaitTime = 1.5f;
                float time = 0;
                while (time < zeroWaitTime)
                {
                    uiProgress.value = time / zeroWaitTime;
                    labelPercentage.text = Helper.Bold(string.Format("{0}%", (int)(uiProgress.value * 100)));
                    time += Time.deltaTime;
                    yield return null;
                }
            }



            for (int i = 0; i < listLoadFunc.Count; ++i)
            {
                SetDebugText("Loading");
                // The bar is raised before the step runs, so it reflects steps started rather than
                // steps finished.
                uiProgress.value += (float)1 / totalLoadObjCount;
                labelPercentage.text = Helper.Bold(string.Format("{0}%", (int)(uiProgress.value * 100)));

                // Yielding the started coroutine waits until that step completes, which keeps the
                // steps strictly sequential and in registration order.
                if (null != listLoadFunc[i].Func)
                    yield return StartCoroutine(listLoadFunc[i].Func(listLoadFunc[i].Arg1, listLoadFunc[i].Arg2));
                else if (null != listLoadFunc[i].Func1)
                    yield return StartCoroutine(listLoadFunc[i].Func1(listLoadFunc[i].StrArg1, listLoadFunc[i].StrArg2, listLoadFunc[i].Arg1));

            }
            SetDebugText("End loading");
            // Sets a full bar outright so float rounding from the repeated increments cannot leave
            // it short of 100%.
            uiProgress.value = 1;
            labelPercentage.text = Helper.Bold(string.Format("{0}%", (int)(uiProgress.value * 100)));

            uiLoading.SetActive(false);
            // Emptying the queue means a later StartLoading runs only steps registered after this
            // point.
            listLoadFunc.Clear();

            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// Returns false when no loading UI is assigned; otherwise it follows the UI's own active
        /// flag.
        /// </summary>
        public bool IsLoading()
        {
            if (null == uiLoading)
                return false;

            if (uiLoading.activeSelf)
                return true;

            return false;
        }

        public void SetDebugText(string str)
        {
        }

    }
}
