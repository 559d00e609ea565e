/*
 * Plain data holder for one asset bundle entry, with no logic or validation.
 */
using UnityEngine;

namespace DiceClient
{
	public class AssetBundleData
	{
		public int     index;
		public string  bundlename;
		public string  crccode;
		public string  hashcode;
		public ulong   size;
		public int	   version;
	}
}
