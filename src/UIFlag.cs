/*
 * Animates a row of flags. Awake records each flag's start position, and Init restores those
 * positions and hides the flags. Each Move then shows the next flag and slides it to its parent's
 * origin over 1.2 seconds.
 */
using UnityEngine;
using DG.Tweening;

public class UIFlag : MonoBehaviour
{
	public GameObject[] flags;
	private Vector3[] initialPos;
	private int curMoveIndex;

	#region Unity_Member_Function
	private void Awake()
	{
		initialPos = new Vector3[flags.Length];
		for ( int i = 0; i < flags.Length; ++i )
			initialPos[i] = flags[i].transform.localPosition;
	}
	#endregion

	#region Public_Member_Function
	public void Init()
	{
		for ( int i = 0; i < flags.Length; ++i )
		{
			flags[i].transform.localPosition = initialPos[i];
			flags[i].SetActive( false );
		}
		curMoveIndex = 0;
	}

	public void Move()
	{
		flags[curMoveIndex].SetActive( true );
		flags[curMoveIndex].transform.DOLocalMove( Vector3.zero, 1.2f ).SetEase( Ease.InOutQuint );
		++curMoveIndex;
	}
	#endregion
}
