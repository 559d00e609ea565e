#if NGUI || UGUI
using DiceClient;
#endif
using UnityEngine;

namespace DiceClient
{
	public class UpdateScene : MonoBehaviour
	{
		void Start ()
		{
		}
		
	}
}
