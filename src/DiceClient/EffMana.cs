/*
 * Animates a batch of pooled mana sprites for one player in three timed stages: they burst out
 * around a start point, gather at a board node or stay near their pawn, then fly one after another
 * to a goal and go back to the pool. Create builds the pool and reads the start, gathering and
 * goal points. Each Play overload takes coins from the pool, can override those points, and starts
 * an Emit coroutine. Show and Collect tween each coin and count arrivals, raising Next at half and
 * IsEnd at all, which callers can poll before calling ToGoal for the last stage. The index field
 * is shared by the emit and goal coroutines, so those stages must not overlap.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient
{
    public class EffMana : MonoBehaviour
    {
        /// <summary>
        /// Pool keyed by name; every coin here lives under the key "Mana".
        /// </summary>
        private ObjectPool pool = new ObjectPool();
        /// <summary>
        /// Coins of the current run. Create fills it with all pooled coins, and each Play replaces
        /// it with the coins taken for that run.
        /// </summary>
        private List<GameObject> listMoney = new List<GameObject>();
        /// <summary>
        /// Gathering point: the world position of the board node fetched in Create.
        /// </summary>
        private Vector3 intermediate = Vector3.zero;

        public Vector3 goal = Vector3.zero;
        public Vector3 pos = Vector3.zero;

        private Vector3 dir = Vector3.zero;

        /// <summary>
        /// Next coin to emit or send to the goal. Both coroutines set it back to 0 when they
        /// finish, so the next run starts from the first coin.
        /// </summary>
        private int index = 0;
        private float duration = 0;
        /// <summary>
        /// Number of leading coins (indices below this value) that gather at intermediate; the rest
        /// settle around their own start point. Only the pawn overload of Play makes it differ from
        /// the coin count.
        /// </summary>
        private int systemManaCount = 0;
        private int totalCount = 0;
        /// <summary>
        /// Coins that have finished gathering; this count drives Next and IsEnd.
        /// </summary>
        private int count = 0;

        /// <summary>
        /// Fractions of duration: stage 1 spreads emission over 0.3 of it, stage 2 is each coin's
        /// travel to the gathering point, and stage 3 is each coin's flight to the goal.
        /// </summary>
        private float timeStep1Percentage = 0.3f;
        private float timeStep2Percentage = 0.3f;
        private float timeStep3Percentage = 0.25f;
        /// <summary>
        /// Chooses the emission style in Show: true tweens each coin outward over 0.15 s, false
        /// places it at once and pops its scale.
        /// </summary>
        public bool mIsCenterMove = false;

        public Player Owner { get; private set; }
        public bool Next { get; private set; }
        public bool IsEnd { get; private set; }

        /// <summary>
        /// Prepares count + 5 pooled coins and the three points. If the board node is missing, it
        /// returns before pos, goal, Init and the sorting orders are set. Sorting order is count *
        /// order + i, so with count 10 and order 2, coin 0 gets 20 and coin 3 gets 23.
        /// </summary>
        public void Create(Player player, int count, int order)
        {
            Owner = player;

            pool.Create("Mana", "Prefab/Play/Mana.prefab", count + 5);

            totalCount = count;
            listMoney = pool.GetAllObject("Mana");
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
        /// Resets the progress counters so Next and IsEnd reflect only the run that is starting;
        /// every Play calls this before emitting.
        /// </summary>
        private void Init()
        {
            dir = (intermediate - pos).normalized;
            Quaternion.LookRotation(dir);

            count = 0;
            Next = false;
            IsEnd = false;
        }

        /// <summary>
        /// Returns every coin of the current list to the pool at once, with no tweens.
        /// </summary>
        public void Hide()
        {
            for (int i = 0; i < listMoney.Count; ++i)
            {
                pool.Return(listMoney[i]);
            }
        }

        /// <summary>
        /// Uses pos and goal as left by Create or an earlier Play. The emit delay spreads coins
        /// over the first stage: a duration of 2 s with 10 coins gives 2 * 0.3 / 10 = 0.06 s
        /// between coins.
        /// </summary>
        public void Play(int count, float duration)
        {
            listMoney = pool.GetObject("Mana", count);
            systemManaCount = count;
            totalCount = count;
            this.duration = duration;

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count));
        }

        /// <summary>
        /// Same as the two-argument Play, but first stores goal, which stays in effect for later
        /// calls.
        /// </summary>
        public void Play(int count, float duration, Vector3 goal)
        {
            listMoney = pool.GetObject("Mana", count);
            systemManaCount = count;
            totalCount = count;
            this.goal = goal;
            this.duration = duration;

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count));
        }

        /// <summary>
        /// Also overrides the start point; both points stay in effect for later calls.
        /// </summary>
        public void Play(int count, float duration, Vector3 pos, Vector3 goal)
        {
            listMoney = pool.GetObject("Mana", count);
            systemManaCount = count;
            totalCount = count;
            this.pos = pos;
            this.goal = goal;
            this.duration = duration;

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count));
        }

        /// <summary>
        /// Splits the mana between the board and the pawns on the node: one coin per pawn plus the
        /// remaining system coins, with at least one system coin. changeMana 5 with 2 pawns gives 3
        /// system coins and 5 in all; changeMana 1 with 3 pawns gives 1 system coin and 4 in all.
        /// </summary>
        public void Play(int changeMana, float duration, Vector3 pos, List<Pawn> listPawnsOnNode, Vector3 goal)
        {
            systemManaCount = Mathf.Max(1, changeMana - listPawnsOnNode.Count);

            int count = systemManaCount + listPawnsOnNode.Count;
            listMoney = pool.GetObject("Mana", count);
            for (int i = 0; i < listMoney.Count; ++i)
            {
                Helper.InitialTransform(listMoney[i]);
            }
            totalCount = count;
            this.pos = pos;
            this.goal = goal;
            this.duration = duration;

            // Start positions line up with coin indices: system coins come first at pos, then one
            // per pawn at its head, projected into the orthographic camera's 2D space.
            List<Vector3> listMoneyPos = new List<Vector3>();
            for (int i = 0; i < systemManaCount; ++i)
            {
                listMoneyPos.Add(pos);
            }

            for (int i = 0; i < listPawnsOnNode.Count; ++i)
            {
                Pawn mainPawn = listPawnsOnNode[i];
                // A null pawn still gets an entry, so later pawns keep their indices.
                if (mainPawn == null)
                {
                    listMoneyPos.Add(pos);
                    continue;
                }

                // A child pawn in a carriage uses the head of the carriage's origin main pawn
                // instead of its own.
                if (listPawnsOnNode[i].CombineState == Pawn.eCombineState.Child)
                {
                    mainPawn = listPawnsOnNode[i].MyCarriage.OriginMainPawn;
                }
                listMoneyPos.Add(Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, mainPawn.GetHeadPos(), true));
            }


            List<Vector3> listMoneyScale = new List<Vector3>();
            for(int i = 0; i < systemManaCount;++i)
            {
                listMoneyScale.Add(Vector3.one);
            }
            for(int i = 0;i < listPawnsOnNode.Count;++i)
            {
                listMoneyScale.Add(Vector3.one);
            }

            Init();

            StartCoroutine(Emit(duration * timeStep1Percentage / count, listMoneyPos, listMoneyScale));
        }

        /// <summary>
        /// Shows the first coin at once, then one every delay seconds until the list is done. Show
        /// ignores an index outside the list.
        /// </summary>
        private IEnumerator Emit(float delay)
        {
            Show(index++, pos, Vector3.one);

            while (index < listMoney.Count)
            {
                yield return new WaitForSeconds(delay);
                Show(index++, pos, Vector3.one);
            }

            index = 0;
        }

        /// <summary>
        /// Reads listPos and listScale at each coin index, so both must hold an entry for every
        /// coin; the pawn Play builds each with exactly count entries.
        /// </summary>
        private IEnumerator Emit(float delay, List<Vector3> listPos, List<Vector3> listScale)
        {
            Show(index, listPos[index], listScale[index]);
            ++index;

            while (index < listMoney.Count)
            {
                yield return new WaitForSeconds(delay);
                Show(index, listPos[index], listScale[index], false);
                ++index;
            }

            index = 0;
        }

        /// <summary>
        /// Activates the coin at the start point and picks an offset of 0.1, 0.2 or 0.3 on each
        /// axis (the integer Random.Range excludes its upper bound), then tweens it and hands it to
        /// Collect. Coins below systemManaCount gather at intermediate; later ones settle around
        /// their own start point.
        /// </summary>
        private void Show(int index, Vector3 pos, Vector3 scale,bool addPos = true)
        {
            if (listMoney == null || listMoney.Count <= 0  || index < 0 || index >= listMoney.Count)
            {
                return;
            }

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

            if(mIsCenterMove)
            {
                // The callbacks capture the parameter index, not the field, so each coin keeps its
                // own index after Emit has moved on.
                listMoney[index].transform.DOLocalMove(new Vector3(pos.x + addX, pos.y + addY, 0), 0.15f).SetEase(Ease.InOutCirc).OnComplete(() =>
                {
                    if (index < systemManaCount)
                    {
                        Collect(intermediate, index, addX, addY, scale);
                    }
                    else
                    {
                        Collect(pos, index, addX, addY, scale);
                    }
                });
            }
            else
            {
                    // Places the coin at once and jumps it to 1.5 times its scale with a
                    // zero-length tween; Collect then eases it back to scale over 0.15 s.
                    listMoney[index].transform.localPosition = new Vector3(pos.x + addX, pos.y + addY, 0.15f);
                    listMoney[index].transform.localScale = scale;
                    listMoney[index].transform.DOScale(scale * 1.5f, 0).SetEase(Ease.InOutCirc).OnComplete(() =>
                    {
                        if (index < systemManaCount)
                        {
                            Collect(intermediate, index, addX, addY, scale);
                        }
                        else
                        {
                            Collect(pos, index, addX, addY, scale);
                        }
                    });
            }
        }

        /// <summary>
        /// Gathers a coin at intermediate plus its offset over duration * 0.3 and counts its
        /// arrival the same way as the other overload.
        /// </summary>
        private void Collect(int index, float addX, float addY, Vector3 scale)
        {
            if (listMoney == null || listMoney.Count <= 0  || index < 0 || index >= listMoney.Count)
            {
                return;
            }

            listMoney[index].transform.DOScale(scale, 0.15f).SetEase(Ease.InOutCirc);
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
        /// Eases the coin back to scale and moves it to v plus its offset over the second-stage
        /// time. On each arrival count rises; Next turns on at half of totalCount, rounded down by
        /// integer division, and IsEnd turns on when all coins have arrived. With 5 coins, Next
        /// turns on after 2 and IsEnd after 5.
        /// </summary>
        private void Collect(Vector3 v, int index, float addX, float addY, Vector3 scale)
        {
            if (listMoney == null || listMoney.Count <= 0  || index < 0 || index >= listMoney.Count)
            {
                return;
            }

            listMoney[index].transform.DOScale(scale, 0.15f).SetEase(Ease.InOutCirc);
            listMoney[index].transform.DOLocalMove(new Vector3(v.x + addX, v.y + addY, 0), duration * timeStep2Percentage).OnComplete(() =>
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
        /// Starts the last stage: coins leave from the last index to the first, 0.01 s apart.
        /// </summary>
        public void ToGoal()
        {
            StartCoroutine(StartToGoal(0.01f));
        }

        /// <summary>
        /// Walks index down from the end; MoveToGoal ignores out-of-range indexes.
        /// </summary>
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

        private void MoveToGoal(int index)
        {
            if (listMoney == null || listMoney.Count <= 0  || index < 0 || index >= listMoney.Count)
            {
                return;
            }

            // Each coin travels over duration * 0.25 and is returned to the pool on arrival. The
            // closure uses the parameter index, so it returns the matching coin.
            listMoney[index].transform.DOLocalMove(goal, duration * timeStep3Percentage).OnComplete(() =>
            {
                pool.Return(listMoney[index]);
            });
        }

        /// <summary>
        /// True when no coin of the current list is active; an empty list also gives true.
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
