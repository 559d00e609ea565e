/*
 * Status-bar widget that shows a connection icon, chosen from ping and reachability, next to the
 * clock. A coroutine refreshes both once a second, aligned to whole seconds; OnInit restarts it
 * and OnDisable stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace DiceClient
{

    public class UINetworkStatus:MonoBehaviour
    {
        public UISprite                                   spNetworkStatus;

        public UILabel                                    lbTime;


		private                                      float pingRate_1 = 100.0f;
		private                                      float pingRate_2 = 300.0f;

        public void OnInit()
        {
            if (gameObject.activeInHierarchy)
            {
                // Stopping first keeps a repeated OnInit from running two loops, and the string
                // name lets StopCoroutine find it.
                StopCoroutine("UpdateTime");
                StartCoroutine("UpdateTime");
            }
        }




        IEnumerator UpdateTime()
        {
            Set();
			// The first wait uses up the rest of the current second, e.g. at 250 ms it waits 0.75
			// s, so later ticks land near second boundaries.
			int millisec = (int)DateTime.Now.Millisecond;

			if (0 != millisec) {
				int waitMillisec = 1000 - millisec;
				yield return new WaitForSeconds (waitMillisec / 1000.0f);
			}

			WaitForSeconds wfs = new WaitForSeconds (1.0f);
			while (true) {
				yield return wfs;
				Set();
			}
        }

        public void Set()
        {
            float ping = MonoSingleton<UIMgr>.Instance.AppInfoDisplay.Ping;

            // Rank is 1 below 100, 2 from 100 up to 300, and 3 from 300 up.
            int rank = 0;
            string path = string.Empty;

            //etc
            if (ping < pingRate_1)
            {
                rank = 1;
            }
            else if (ping < pingRate_2 && ping >= pingRate_1)
            {
                rank = 2;
            }
            else
            {
                rank = 3;
            }


            //network state check
            switch (Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    path = string.Empty;
                    break;
                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    path = "icon_network_lte_";
                    break;
                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    path = "icon_network_wifi_";
                    break;
            }

            // The sprite name joins prefix and rank, e.g. Wi-Fi with ping 150 gives
            // icon_network_wifi_2.
            spNetworkStatus.spriteName = path + rank;
            // "hh" gives a 12-hour clock.
            lbTime.text = DateTime.Now.ToString("hh:mm");

            Helper.ToBold( lbTime );
        }

        private void OnDisable()
        {
            StopCoroutine("UpdateTime");
        }
    }

}
