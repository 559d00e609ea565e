/*
 * Serialized list pairing each publisher with a server type and a bundle identifier. The
 * three-argument constructor sets all three fields, while the empty one leaves them at their
 * defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiceClient
{
	[Serializable]
	public class PublisherConfig : ScriptableObject
	{
		[Serializable]
		public class PublisherData
		{
			public ePublisher type;
			public Config.eServerType serverType;
			public string bundleIdentifier; 

			public PublisherData()
			{
			}

			public PublisherData(ePublisher _type, Config.eServerType _serverType, string _bundleIdentifier)
			{
				type = _type;
				serverType = _serverType;
				bundleIdentifier = _bundleIdentifier;
			}
		}
		public List<PublisherData> lPublisherData;	
	}
}
