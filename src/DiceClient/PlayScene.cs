/*
 * Runs the shared play-scene start-up, then sizes the play UI to the current player count.
 */
using UnityEngine;

namespace DiceClient
{
public class PlayScene : BasePlayScene
{
	protected override void Start()
	{
		base.Start();
		uiPlay.Init( GameMgr.Instance.GetPlayerCount() );
	}

	protected override void SetupAllPlayer()
	{
		base.SetupAllPlayer();
	}
}
}
