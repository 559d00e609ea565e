using UnityEngine;

namespace DiceClient {
public class TestAppMgr : MonoBehaviour
{
    /// <summary>
    /// Channel popup, assigned in the inspector.
    /// </summary>
    public UIPopupList plChannel;

    void OnEnable()
    {
    }
	public void OnChangePopupList()
	{
	}
	public void Toast()
	{
	}
	public void Local()
	{
	}
	public void RePlay()
	{
		// The log named by LocalRePlay.LoadLogFileName in the inspector.
		MonoSingleton<LocalRePlay>.Instance.ProcessLog(MonoSingleton<LocalRePlay>.Instance.LoadLogPath);
	}
}
}
