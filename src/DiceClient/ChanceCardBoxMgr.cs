/*
 * Builds one ObjectPool per chance card row in the table, each holding two ChanceBox prefabs, and
 * parents the card's model under each box's objAni. ShowItem takes a box from the id's pool,
 * places it on a node and records it by node id. End finds the box by the node id in the install
 * message, hands it the callback and forgets it. Reset returns pooled objects and clears the shown
 * map, while CreateBox clears everything and rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
	public class ChanceCardBoxMgr
	{
		Dictionary<int, ObjectPool> dicChanceCardBox = new Dictionary<int, ObjectPool>();
		Dictionary<int, ChanceCardBox> dicShowObject = new Dictionary<int, ChanceCardBox>();
		
		public Dictionary<int, ChanceCardBox> GetShowObject { get { return this.dicShowObject; } }

		void Init()
		{
			foreach (KeyValuePair<int, ObjectPool> pair in dicChanceCardBox)
				pair.Value.Clear();
			dicChanceCardBox.Clear();

			dicShowObject.Clear();
		}

		public void Reset()
		{
			foreach (KeyValuePair<int, ObjectPool> pair in dicChanceCardBox)
				pair.Value.ReturnAllObjs(pair.Key.ToString());
			dicShowObject.Clear();
		}

		public void CreateBox()
		{
			Init();

			List<ChanceCardTable.Base.Param> params_ = GameMgr.Instance.GameTableData.ChanceCardData.Bases;
			for (int i = 0; i < params_.Count; ++i)
			{
				int nId = params_[i].ID;
				ObjectPool objectPool = new ObjectPool();
				objectPool.Create(nId.ToString(), "Prefab/Play/ChanceBox.prefab", 2);

				List<GameObject> objs = objectPool.GetAllObject(nId.ToString());
				// A pool that created no objects is never added, so ShowItem for that id returns
				// early.
				if (objs.Count <= 0)
					continue;

				for (int j = 0; j < objs.Count; ++j)
				{
					// 전체 모델(앞 부분)
					GameObject obj = ResourceMgr.Instance.Instantiate(params_[i].Model);
					if (obj == null)
						continue;

					// 애니메이션 되는 모델(뒷 부분, 성공, 실패 글씨)
					ChanceCardBox chanceCardBox = objs[j].GetComponent<ChanceCardBox>();
					if (chanceCardBox == null)
						continue;

					obj.transform.SetParent(chanceCardBox.objAni.transform);
					// The model is rotated 90 degrees on X under the animated part.
					Helper.InitialTransform(obj, Vector3.zero, Quaternion.Euler(90, 0, 0), obj.transform.localScale);
					Helper.SetLayer(obj, 13, true);
				}
				dicChanceCardBox.Add(nId, objectPool);
			}
		}

		public void ShowItem(int id, int nodeId)
		{
			ObjectPool objectPool = null;
			if (!dicChanceCardBox.TryGetValue(id, out objectPool))
				return;

			Node node = Board.Instance.GetNodeById(nodeId);
			if (node == null)
				return;

			GameObject obj = objectPool.GetObject(id.ToString());
			if (obj == null)
				return;
				
			ChanceCardBox chanceCardBox = obj.GetComponent<ChanceCardBox>();
			if (chanceCardBox == null)
				return;

			Vector3 nodeCenter = node.GetPosition();
			// The box sits at height 1 over the node center.
			nodeCenter.y = 1f;
			chanceCardBox.Show(nodeCenter, id);

			// Dictionary.Add throws if this node already has a shown box; End removes the entry.
			dicShowObject.Add(nodeId, chanceCardBox);
		}

		public void End(ChanceCardBox.Callback callback, sOnGAChanceCardInstall onGAChanceCardInstall)
		{
			ChanceCardBox chanceCardBox = null;
			if (!dicShowObject.TryGetValue(onGAChanceCardInstall.boardNodeID, out chanceCardBox))
				return;

			chanceCardBox.End(callback, onGAChanceCardInstall);
			dicShowObject.Remove(onGAChanceCardInstall.boardNodeID);
		}
	}
}
