/*
 * Shows runtime diagnostics on labels: a frame rate sampled every frequency seconds, round-trip
 * ping times to two server proxies, and memory figures in builds with TRACE_ON. Start launches
 * endless coroutines. Each ping loop calls ReqWSPing or ReqBSPing, which set an outstanding flag
 * and a start timestamp. The matching ResWSPong or ResBSPong clears that flag and turns the
 * elapsed UTC time into milliseconds. While a flag stays set, its loop sends no new request, so
 * each channel has at most one ping in flight. Both pong handlers write the same mPing, so Ping
 * holds whichever reply came last.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.Profiling;
using System.Diagnostics;

namespace DiceClient
{
    public class AppInfoDisplay : MonoBehaviour
    {
        public UILabel lbFrame;
        public UILabel lbWSPing;
        public UILabel lbBSPing;
        public UILabel lbAppMemory;
        public UILabel lbAssetBundlesMemory;

        public float frequency = 0.5f;
        public float pingCheckTime = 5f;

        /// <summary>
        /// Ping labels are only written while this is true. mPing and the replay log are updated
        /// either way.
        /// </summary>
        private bool IsShowPing;

        /// <summary>
        /// True from a sent request until the matching pong, and it stops PingWS from sending
        /// another in between.
        /// </summary>
        private bool bReqWSPing;
        private DateTime reqWSPingTime;
        private DateTime resWSPongTime;

        private bool bReqBSPing;
        private DateTime reqBSPingTime;
        private DateTime resBSPongTime;

        private float mPing;

        public int FramesPerSec { get; protected set; }
        public float Ping { get { return mPing; } }
        
        void Start()
        {
            StartCoroutine(PingWS());
            StartCoroutine(PingBS());

            DisplayStart();
        }

        private void DisplayStart()
        {
            StartCoroutine(FPS());
        }

        IEnumerator FPS()
        {
            while (true)
            {
                int lastFrameCount = Time.frameCount;
                float lastTime = Time.realtimeSinceStartup;
                // Frames and unscaled real time are counted across the wait, so timeScale has no
                // effect. For example, 30 frames over 0.5 s gives 60 fps.
                yield return new WaitForSeconds(frequency);
                float timeSpan = Time.realtimeSinceStartup - lastTime;
                int frameCount = Time.frameCount - lastFrameCount;
                FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);

                lbFrame.text = FramesPerSec.ToString() + " fps";
            }
        }

        IEnumerator PingWS()
        {
            while (true)
            {
                // The request is skipped while the previous one is unanswered. If a pong never
                // arrives, no further pings go out on this channel.
                if (bReqWSPing == false)
                {
                    ReqWSPing();
                }
                yield return new WaitForSeconds(pingCheckTime);
            }
        }

        public void ReqWSPing()
        {
            // With no lobby proxy, the label is blanked and the flag stays false, so the next pass
            // of the loop tries again.
            if (MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy != null)
            {
                bReqWSPing = true;

                MonoSingleton<ServerProxyMgr>.Instance.LobbyServerProxy.ReqPing();
            }
            else
            {
                lbWSPing.text = string.Empty;
            }

            // The start time is taken after ReqPing has been issued, so time spent inside that
            // call is not part of the measured round trip.
            if (bReqWSPing == true)
            {
                reqWSPingTime = DateTime.UtcNow;
            }
        }

        public void ResWSPong()
        {
            bReqWSPing = false;

            resWSPongTime = DateTime.UtcNow;

            // Measures from the last recorded request. For example, a request at 12.000 s and a
            // pong at 12.085 s give 85 ms.
            TimeSpan ts = resWSPongTime - reqWSPingTime;

            double diff = ts.TotalMilliseconds;

            if (IsShowPing)
            {
                lbWSPing.text = "WS : " + diff + " ms";
            }

            // ResBSPong writes this same field, so the value is not specific to the lobby channel.
            mPing = (float)diff;
            // While local replay recording is active, the round trip is logged as the 8 bytes of
            // the double.
            if (MonoSingleton<LocalRePlay>.Instance.started)
            {
                MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.MachineEnv, eNetMessageID.MSG_PONG.ToString(), BitConverter.GetBytes(diff));
            }
        }

        IEnumerator PingBS()
        {
            while (true)
            {
                if (bReqBSPing == false)
                {
                    ReqBSPing();
                }
                yield return new WaitForSeconds(pingCheckTime);
            }
        }

        /// <summary>
        /// Same pattern as ReqWSPing, applied to the game server proxy and its own flag and
        /// timestamp.
        /// </summary>
        public void ReqBSPing()
        {
            if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy != null)
            {
                bReqBSPing = true;

                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqPing();
            }
            else
            {
                lbBSPing.text = string.Empty;
            }

            if (bReqBSPing == true)
            {
                reqBSPingTime = DateTime.UtcNow;
            }
        }

        public void ResBSPong()
        {
            bReqBSPing = false;

            resBSPongTime = DateTime.UtcNow;

            TimeSpan ts = resBSPongTime - reqBSPingTime;

            double diff = ts.TotalMilliseconds;

            if (IsShowPing)
            {
                lbBSPing.text = "BS : " + diff + " ms";
            }

            mPing = (float)diff;
            if (MonoSingleton<LocalRePlay>.Instance.started)
            {
                MonoSingleton<LocalRePlay>.Instance.StampLog(LocalRePlay.Type.MachineEnv, eNetMessageID.MSG_PONG.ToString(), BitConverter.GetBytes(diff));
            }
        }

        /// <summary>
        /// Because of Conditional, calls to this method are dropped from builds where TRACE_ON is
        /// not defined.
        /// </summary>
        [Conditional("TRACE_ON")]
        void ShowAppMemory()
        {
            StartCoroutine(AppMomory());
        }

        IEnumerator AppMomory()
        {
            while (true)
            {
                uint monoHeapSize = Profiler.GetMonoHeapSize();
                uint monoUsedSize = Profiler.GetMonoUsedSize();
                uint totalAllocatedMemory = Profiler.GetTotalAllocatedMemory();
                uint totalReservedMemory = Profiler.GetTotalReservedMemory();
                uint totalUnusedReservedMemory = Profiler.GetTotalUnusedReservedMemory();

                lbAppMemory.text = string.Empty;
                // Each figure is bytes divided by 1048576 (one MiB), shown to three decimals. For
                // example, 5242880 bytes shows as 5.000M.
                lbAppMemory.text += string.Format("{0} : {1:F3}M\n", "monoHeapSize", ((float)monoHeapSize / 1048576f));
                lbAppMemory.text += string.Format("{0} : {1:F3}M\n", "monoUsedSize", ((float)monoUsedSize / 1048576f));
                lbAppMemory.text += string.Format("{0} : {1:F3}M\n", "totalAllocatedMemory", ((float)totalAllocatedMemory / 1048576f));
                lbAppMemory.text += string.Format("{0} : {1:F3}M\n", "totalReservedMemory", ((float)totalReservedMemory / 1048576f));
                lbAppMemory.text += string.Format("{0} : {1:F3}M\n", "totalUnusedReservedMemory", ((float)totalUnusedReservedMemory / 1048576f));

                if (MonoSingleton<AssetBundleMgr>.Instance.IsLoaded())
                {
                    // Each bundle's runtime size is listed and summed into a Total line. This
                    // section only runs once the asset bundle manager reports it is loaded.
                    double max = 0;
                    lbAssetBundlesMemory.text = string.Empty;
                    foreach (var pair in MonoSingleton<AssetBundleMgr>.Instance.DicAssetBundle)
                    {
                        int n = Profiler.GetRuntimeMemorySize(pair.Value.mBundle);
                        //1048576;1M
                        lbAssetBundlesMemory.text += string.Format("{0} : {1:F3}M\n", pair.Key, (n / 1048576f));
                        max += n;
                    }
                    lbAssetBundlesMemory.text += string.Format("{0} : {1:F3}M\n", "Total", ((float)max / 1048576f));
                }

                // The memory refresh reuses pingCheckTime as its interval.
                yield return new WaitForSeconds(pingCheckTime);
            }
        }
    }
}
