using System;

namespace DiceClient
{
	[Serializable]
	public class Reward
	{
		public int Type		= 0;		// 보상 종류
		public int SubType	= 0;		// 세부 종류
		public int Number	= 0;		// 수량
	}
}
