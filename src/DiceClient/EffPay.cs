/*
 * Animates pooled coin or gold sprites for a payment in three stages: they appear around a start
 * point, gather at a board node, then fly one by one to a goal and return to the pool. In gold
 * mode every count is divided by 100 and truncated before use. Create builds the pool and reads
 * the points. Each Play takes coins, plays a sound and starts Emit. Collect counts arrivals into
 * Next and IsEnd, and ToGoal starts the last stage. The index field is shared by the emit and goal
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient
{
    public class EffPay : MonoBehaviour
    {
        /// <summary>
        /// Coins live under the key "Coin", loaded from the gold or the coin prefab depending on
        /// the mode.
        /// </summary>
        private ObjectPool pool = new ObjectPool();
        private List<GameObject> listMoney = new List<GameObject>();
        private Vector3 intermediate = Vector3.zero;

        public Vector3 goal = Vector3.zero;
        public Vector3 pos = Vector3.zero;

        private Vector3 dir = Vector3.zero;

        /// <summary>
        /// Next coin to emit or send to the goal; reset to 0 when each coroutine ends.
        /// </summary>
        private int index = 0;
        private float duration = 0;
        private int totalCount = 0;
        private int count = 0;

        /// <summary>
        /// Fractions of duration for the emission spread, the gathering travel and the goal flight.
        /// </summary>
        private float timeStep1Percentage = 0.35f;
        private float timeStep2Percentage = 0.35f;
        private float timeStep3Percentage = 0.3f;

        public Player Owner { get; private set; }
        public bool Next { get; private set; }
        public bool IsEnd { get; private set; }

        /// <summary>
        /// Creates exactly count pooled sprites, where count is 0.01 of the input in gold mode: 250
        /// gives 2, and 99 gives 0. If the board node is missing, it returns before the points,
        /// Init and the sorting orders are set. Sorting order is count * order + i.
        /// </summary>
        public void Create(Player player, int count, int order)
        {
            Owner = player;

            float tempCount = count;

            if (MonoSingleton<GameMgr>.Instance.IsGoldMode())
            {
                tempCount = tempCount * 0.01f;
                count = (int)tempCount;
                pool.Create("Coin", "Prefab/Play/Gold.prefab", count);
            }
            else
            {
                pool.Create("Coin", "Prefab/Play/Coin.prefab", count);
            }

            totalCount = count;
            listMoney = pool.GetAllObject("Coin");
            index = 0;

            Node n = MonoSingleton<Board>.Instance.GetNodeById(20);
            if (n == null)
            {
                return;
            }

            pos = Owner.GetUICoinPosition();
            intermediate = n.transform.position;
            goal = MonoSingleton<BasePlayScene>.Instance.GetAnte3DPos();

            Init();

            for (int i = 0; i < listMoney.Count; ++i)
            {
                tk2dSprite sprite = listMoney[i].GetComponent<tk2dSprite>();
                if (sprite == null)
                {
                    continue;
                }

                sprite.SortingOrder = count * order + i;
            }
        }

        /// <summary>
        /// Clears progress so Next and IsEnd describe only the run being started.
        /// </summary>
        private void Init()
        {
            dir = (intermediate - pos).normalized;
            Quaternion.LookRotation(dir);

            count = 0;
            Next = false;
            IsEnd = false;
        }

        public void Hide()
        {
            for (int i = 0; i < listMoney.Count; ++i)
            {
                pool.Return(listMoney[i]);
            }
        }

        /// <summary>
        /// Applies the same gold-mode scaling as Create, so the caller passes the unscaled amount.
        /// pos and goal keep their values from Create or an earlier call.
        /// </summary>
        public void Play(int count, float duration)
        {
            float tempCount = count;

            if (MonoSingleton<GameMgr>.Instance.IsGoldMode())
            {
                tempCount = tempCount * 0.01f;
                count = (int)tempCount;
            }

            MonoSingleton<SoundManager>.Instance.PlayOnce("coinsmove", 1.0f);
            listMoney = pool.GetObject("Coin", count);
            totalCount = count;
            this.duration = duration;

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count));
        }

        /// <summary>
        /// Also stores goal for this run and later ones.
        /// </summary>
        public void Play(int count, float duration, Vector3 goal)
        {
            float tempCount = count;

            if (MonoSingleton<GameMgr>.Instance.IsGoldMode())
            {
                tempCount = tempCount * 0.01f;
                count = (int)tempCount;
            }

            MonoSingleton<SoundManager>.Instance.PlayOnce("coinsmove", 1.0f);
            listMoney = pool.GetObject("Coin", count);
            totalCount = count;
            this.goal = goal;
            this.duration = duration;

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count));
        }

        /// <summary>
        /// Also stores the start point and goal for this run and later ones.
        /// </summary>
        public void Play(int count, float duration, Vector3 pos, Vector3 goal)
        {
            float tempCount = count;

            if (MonoSingleton<GameMgr>.Instance.IsGoldMode())
            {
                tempCount = tempCount * 0.01f;
                count = (int)tempCount;
            }

            MonoSingleton<SoundManager>.Instance.PlayOnce("coinsmove", 1.0f);
            listMoney = pool.GetObject("Coin", count);
            totalCount = count;
            this.pos = pos;
            this.goal = goal;
            this.duration = duration;

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count));
        }

        /// <summary>
        /// Checks the first index so an empty list emits nothing, then shows one coin every delay
        /// seconds.
        /// </summary>
        private IEnumerator Emit(float delay)
        {
            if (index < listMoney.Count)
            {
                Show(index++);
            }

            while (index < listMoney.Count)
            {
                yield return new WaitForSeconds(delay);
                Show(index++);
            }

            index = 0;
        }

        /// <summary>
        /// Unlike EffMana, this does no range check, so index must be within listMoney. The offset
        /// is 0.1 to 0.3 per axis. The zero-length tween sets the position on completion and chains
        /// into Collect, whose closure uses this call's index.
        /// </summary>
        private void Show(int index)
        {
            listMoney[index].SetActive(true);
            listMoney[index].transform.localPosition = pos;

            float addX = Random.Range(1, 4) * 0.1f;
            if (Random.Range(0, 1) == 0)
            {
                addX *= -1;
            }
            float addY = Random.Range(1, 4) * 0.1f;
            if (Random.Range(0, 1) == 0)
            {
                addY *= -1;
            }

            listMoney[index].transform.DOLocalMove(new Vector3(pos.x + addX, pos.y + addY, 0), 0).SetEase(Ease.InOutCirc).OnComplete(() =>
            {
                Collect(index, addX, addY);
            });
        }

        /// <summary>
        /// Every coin gathers at intermediate plus its offset over duration * 0.35. Next turns on
        /// at half of totalCount (integer division, so 3 of 7), and IsEnd turns on when all coins
        /// have arrived.
        /// </summary>
        private void Collect(int index, float addX, float addY)
        {
            listMoney[index].transform.DOLocalMove(new Vector3(intermediate.x + addX, intermediate.y + addY, 0), duration * timeStep2Percentage).OnComplete(() =>
            {
                ++count;

                if (count >= totalCount / 2)
                {
                    Next = true;
                }

                if (count >= totalCount)
                {
                    IsEnd = true;
                }
            });
        }

        /// <summary>
        /// Sends coins from last to first, 0.01 s apart.
        /// </summary>
        public void ToGoal()
        {
            StartCoroutine(StartToGoal(0.01f));
        }

        private IEnumerator StartToGoal(float delay)
        {
            index = listMoney.Count - 1;

            MoveToGoal(index--);

            while (index >= 0)
            {
                yield return new WaitForSeconds(delay);

                MoveToGoal(index--);
            }

            index = 0;
        }

        /// <summary>
        /// Each flight lasts duration * 0.3, then the coin goes back to the pool; there is no range
        /// check here.
        /// </summary>
        private void MoveToGoal(int index)
        {
            listMoney[index].transform.DOLocalMove(goal, duration * timeStep3Percentage).OnComplete(() =>
            {
                pool.Return(listMoney[index]);
            });
        }

        /// <summary>
        /// True when none of the current coins is active; an empty list gives true.
        /// </summary>
        public bool IsAllEnd()
        {
            for (int i = 0; i < listMoney.Count; ++i)
            {
                if (listMoney[i].activeSelf)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
