/*
 * At start-up, attaches either a tutorial scene or a regular play scene component, then hands it
 * the colours, per-player dice positions and dark background set on this manager.
 */
using UnityEngine;

namespace DiceClient
{
public class PlaySceneMgr : MonoSingleton<PlaySceneMgr>
{
    public Color[] color;
	public Color[] teamColor;
	public GameObject[] player1DicesPos;
	public GameObject[] player2DicesPos;
	public GameObject[] player3DicesPos;
	public GameObject[] player4DicesPos;

	public GameObject bgDark;
	public Camera orthoCamera;

	public Camera result3DCamera;

	private BasePlayScene playScene;
	
	public void Start ()
	{
		// The 3D result camera starts hidden.
		MonoSingleton<PlaySceneMgr>.Instance.result3DCamera.gameObject.SetActive( false );

		if( GameMgr.Instance.IsTutorial() )
		{
			playScene = gameObject.AddComponent<TutorialScene>();
		}
		else
		{
			playScene = gameObject.AddComponent<PlayScene>();
		}
		// A component added at runtime has no inspector values, so each reference is assigned here
		// from this manager.
		playScene.color = color;
		playScene.teamColor = teamColor;
		playScene.player1DicesPos = player1DicesPos;
		playScene.player2DicesPos = player2DicesPos;
		playScene.player3DicesPos = player3DicesPos;
		playScene.player4DicesPos = player4DicesPos;
		playScene.bgDark = bgDark;
	}
}
}
