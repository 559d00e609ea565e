/*
 * Draws a path as a chain of pooled arrow sprites along consecutive nodes, tinted with the given
 * color. Create must run first so the "NaviArrow" pool exists. ShowNavi calls Hide, which ends the
 * fades and returns the previous arrows, then refills listShowNavi one segment at a time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
	public class Navigator : MonoBehaviour
	{
		ObjectPool pool = new ObjectPool();
		List<GameObject> listShowNavi = new List<GameObject>();

		/// <summary>
		/// Filled only in tutorial mode, and holds every pooled arrow rather than only the ones on
		/// screen.
		/// </summary>
		List<tk2DSprFade> listSprFade = new List<tk2DSprFade>();

		public void Create(int count = 50)
		{
			pool.Create("NaviArrow", "Prefab/Play/NaviArrow.prefab", count, true, null);
			List<GameObject> list = pool.GetAllObject("NaviArrow", true);

			for (int i = 0; i < list.Count; i++)
			{
				if (!MonoSingleton<GameMgr>.Instance.IsTutorial())
				{
					list[i].transform.SetParent(transform);
				}
				else
				{
					listSprFade.Add(list[i].GetComponent<tk2DSprFade>());
				}
			}
		}

		public void Hide()
		{
			for (int i = 0; i < listSprFade.Count; i++)
			{
				listSprFade[i].End();
			}

			for (int i = 0; i < listShowNavi.Count; i++)
			{
                listShowNavi[i].GetComponent<tk2DSprFade>().End();
				pool.Return(listShowNavi[i]);
			}
			listShowNavi.Clear();
		}

		public void ShowNavi(List<Node> listPath, Color color)
		{
			Hide();

			int index = 0;

			for (int i = 0; i < listPath.Count - 1; i++)
			{
				float distance = Vector3.Distance(listPath[i].transform.localPosition, listPath[i+1].transform.localPosition);

				// Rounds the segment length to the nearest whole number, so 2.4 gives 2 arrows and
				// 2.6 gives 3. A segment shorter than 0.5 gets none and leaves index unchanged.
				int count = (int)(distance + 0.5f);
				if (count <= 0)
					continue;

				for (int c = 0; c < count; c++)
					listShowNavi.Add(pool.GetObject("NaviArrow", false));

				Vector3 pos = listPath[i].transform.localPosition;
				pos.y = 0.1f;
				listShowNavi[index].transform.localPosition = pos;
				listShowNavi[index].transform.localRotation = listPath[i].transform.localRotation;
				listShowNavi[index].transform.LookAt(listPath[i+1].transform);
				// Lays the sprite flat and turns its yaw so its right axis, used for spacing
				// below, points along the segment.
				listShowNavi[index].transform.localRotation = Quaternion.Euler(-90f, listShowNavi[index].transform.localEulerAngles.y - 90f, listShowNavi[index].transform.localEulerAngles.z);
				listShowNavi[index].GetComponent<tk2dSprite>().color = color;

				// Only this segment's arrows lie past index, and each one sits 1.2 units beyond
				// the previous one with the same rotation.
				for (int j = index + 1; j < listShowNavi.Count; j++)
				{
					listShowNavi[j].transform.localPosition = listShowNavi[j-1].transform.localPosition + listShowNavi[j-1].transform.right * 1.2f;
					listShowNavi[j].transform.localRotation = listShowNavi[j-1].transform.localRotation;
					listShowNavi[j].GetComponent<tk2dSprite>().color = color;
				}

				index += count;
			}

			// Starts the fade on every tutorial arrow once all segments are laid out.
			for (int i = 0; i < listSprFade.Count; i++)
			{
				listSprFade[i].StartFade();
			}
		}
	}
}
