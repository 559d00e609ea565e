/*
 * Shows, hides and restores a pawn's flag objects, tinted by player. Awake sizes the saved-state
 * array, so it must run before ShowFlag, Hide or Restore; ShowFlag and the all-flags Hide record
 * which flags were active, and Restore reapplies that record.
 */
using UnityEngine;

namespace DiceClient
{
    public class PawnFlag : MonoBehaviour
    {
        public GameObject[] flags;
        public Texture[] tex;   // 是玩家颜色
        private bool[] flagsActive; // 显示状态

        void Awake()
        {
            flagsActive = new bool[flags.Length];
        }

        /// <summary>
        /// playerIndex must be a valid index into tex; flags without a SkinnedMeshRenderer in their
        /// children are skipped.
        /// </summary>
        public void Init(int playerIndex)
        {
            for (int i = 0; i < flags.Length; ++i)
            {
                SkinnedMeshRenderer sm = flags[i].GetComponentInChildren<SkinnedMeshRenderer>();
                if (sm == null)
                continue;
                sm.material.mainTexture = tex[playerIndex];
            }
        }

        /// <summary>
        /// Count 1 shows only the middle flag, 2 the outer two, 3 all three; any other count
        /// changes nothing but still records the current state. Needs at least three flags.
        /// </summary>
        public void ShowFlag(int count)
        {
            if (count == 1)
            {
                flags[0].SetActive(false);
                flags[1].SetActive(true);
                flags[2].SetActive(false);
            }
            else if (count == 2)
            {
                flags[0].SetActive(true);
                flags[1].SetActive(false);
                flags[2].SetActive(true);
            }
            else if (count == 3)
            {
                flags[0].SetActive(true);
                flags[1].SetActive(true);
                flags[2].SetActive(true);
            }

            flagsActive[0] = flags[0].activeSelf;
            flagsActive[1] = flags[1].activeSelf;
            flagsActive[2] = flags[2].activeSelf;
        }

        public void Hide()
        {
            flagsActive[0] = flags[0].activeSelf;
            flags[0].SetActive(false);

            flagsActive[1] = flags[1].activeSelf;
            flags[1].SetActive(false);

            flagsActive[2] = flags[2].activeSelf;
            flags[2].SetActive(false);
        }

        /// <summary>
        /// Does not update the saved state, so a later Restore can reactivate this flag.
        /// </summary>
        public void Hide(int index)
        {
            flags[index].SetActive(false);
        }

        public void Restore()
        {
            for (int i = 0; i < flags.Length; ++i)
            {
                flags[i].SetActive(flagsActive[i]);
            }
        }
    }
}
