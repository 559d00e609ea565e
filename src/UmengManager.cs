/*
 * Survives scene loads and forwards application pause, resume and quit events to the matching
 * Umeng Analytics session calls.
 */
using UnityEngine;
using Umeng;

public class UmengManager : MonoBehaviour {

	void Awake ()
    {
        DontDestroyOnLoad (gameObject);
	}

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Analytics.onPause();
        }
        else
        {
            Analytics.onResume();
        }
    }

    void OnApplicationQuit()
    {
        Analytics.onKillProcess();
    }
}
