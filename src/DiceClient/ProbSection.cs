using UnityEngine;

namespace	DiceClient
{
	/// <summary>
	/// One probability range for a card index; the code does not check that minSection ≤
	/// maxSection.
	/// </summary>
	public class ProbSection
	{
		public int index;		// 승부카드 인덱스
		public int minSection;		// 승부 구간 확률 최소값
		public int maxSection;	// 승부 구간 확률 최대값

		public ProbSection(int idx, int minSec, int maxSec)
		{
			index = idx;
			minSection = minSec;
			maxSection = maxSec;
		}
	}
}
