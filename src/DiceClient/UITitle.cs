/*
 * IUIScene component whose next and previous button handlers both perform no action.
 */
using UnityEngine;

namespace DiceClient
{
	public class UITitle : MonoBehaviour, IUIScene
	{
	    public void OnBtnNext()
	    {
	    }
	
	    public void OnBtnPrev()
	    {
	    }
	}
}
