/*
 * Runs one board node: it holds links to the next nodes, tracks which pawns stand on it, and shows
 * or hides the mine, spring, flypaper-block and goal props along with its marker effects. Awake
 * builds every child effect and prop from prefabs and then records the starting links. Obstacle
 * flags (MineOn, SpringOn, FlypaperOn) and the pawn list are shared state: the ShowMine,
 * ShowSpring and ShowFlypaper methods take a different path when pawns are present, and the
 * IsEmpty and IsObstacleOnNode queries read both. ShowMark drives the number and targeting markers
 * through SetPointerColor, which owns the two flash coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace DiceClient
{
    public class Node : MonoBehaviour
    {
        Transform transform;
        
        public int id;
        public bool root;
        public bool end;

        /// <summary>
        /// Link slots that ResetParents clears one by one, keeping the array length.
        /// </summary>
        public Node[] parents;
        public Node straightLine;
        public Node diagonalLine;

        /// <summary>
        /// Alternative links filled by SetCenterPathNode; chooseCenterPath is read nowhere in this
        /// class.
        /// </summary>
        [Header("Choose Center Path")]
        public bool chooseCenterPath;
        public Node centerStraightLine;
        public Node centerDiagonalLine;

        private SpriteRenderer sprRenderer;
        private Color32 defaultColor;

        private GameObject mine;
        private Animation aniMine;

        private GameObject spring;
        private Animation aniSpring;

        private GameObject block;
        private Animation aniBlock;

        private GameObject goal;
        /// <summary>
        /// Pawns currently on this node, kept free of duplicates by AddPawn; it decides whether
        /// obstacle methods hide props at once or play their "Work" animation.
        /// </summary>
        private List<Pawn> listPawnOnNode = new List<Pawn>();

        private ParticleSystem pointer;
        private List<ParticleSystem> listChangeColorParticles = new List<ParticleSystem>();
        private List<ParticleSystem> listShowHideParticles = new List<ParticleSystem>();

        // 숫자 표시
        private tk2dSprite numberBg;
        private tk2dSprite number;
        /// <summary>
        /// Running flash coroutines, kept so that a new flash or a hide can stop the old one first;
        /// null means none is running.
        /// </summary>
        private Coroutine crNumberBg;
        private Coroutine crNumber;

        private ParticleSystem psLineAttack;
        private ParticleSystem psObstacle;
        private ParticleSystem psTargeting;
        private ParticleSystem psInstallTargeting;

        private Animation ani;

        public bool IsPossibleToInstall { get; private set; }
        public bool MineOn { get; private set; }
        public bool SpringOn { get; private set; }
        public bool FlypaperOn { get; private set; }

        /// <summary>
        /// Snapshot of the links as they were in Awake, so later changes to straightLine or
        /// diagonalLine can be compared against or undone.
        /// </summary>
        public Node InitialStraightLine { get; private set; }
        public Node InitialDiagonalLine { get; private set; }

        private void Awake()
        {
            transform = GetComponent<Transform>();
            sprRenderer = GetComponent<SpriteRenderer>();
            defaultColor = new Color32(255, 255, 255, 0);
            IsPossibleToInstall = false;

            // Order matters: CreatePointer builds psObstacle, and CreateMine, CreateSpring and
            // CreateBlock each call their Show method with false, which deactivates psObstacle.
            // With no pawns yet, that call takes the immediate path and sets each obstacle flag to
            // false.
            CreateEffLineAttack();
            CreatePointer();
            CreateMine();
            CreateSpring();
            CreateBlock();

            // root is a serialized field, so it is already set here; only root nodes get a goal
            // prop.
            if(root)
            {
                CreateGoal();
            }

            // Taken after the serialized links are loaded and before any game code can reassign
            // them.
            InitialStraightLine = straightLine;
            InitialDiagonalLine = diagonalLine;

            ani = GetComponentInChildren<Animation>();
        }

        private void CreateEffLineAttack()
        {
            // The second argument of Instantiate is passed as true for every prefab this class
            // loads.
            GameObject obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Skill/FX_Strongman_Skill_Target.prefab", true);
            if(obj != null)
            {
                psLineAttack = obj.GetComponent<ParticleSystem>();
                psLineAttack.transform.parent = transform;
                psLineAttack.gameObject.InitialTransform();
            }
        }

        private void CreatePointer()
        {
            GameObject obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Node/NodePointer.prefab", true);
            if(obj != null)
            {
                obj.transform.SetParent(transform);
                // Child scale is the inverse of the node's scale so the pointer keeps unit size in
                // x and y; with a node scale of (2, 0.5) the child gets (0.5, 2), giving 1 x 1
                // overall.
                obj.InitialTransform(new Vector3(0, 0, 0), Quaternion.identity, new Vector3(1.0f / transform.localScale.x, 1.0f / transform.localScale.y, 1.0f));

                pointer = obj.GetComponent<ParticleSystem>();
                var particles = obj.GetComponentsInChildren<ParticleSystem>();
                for(int i = 0; i < particles.Length; i++)
                {
                    // Sorts the pointer's particle systems by their start colour: those starting
                    // pure white go to the colour-change list, all others to the show/hide list.
                    if(particles[i].startColor == Color.white)
                    {
                        listChangeColorParticles.Add(particles[i]);
                    }
                    else
                    {
                        listShowHideParticles.Add(particles[i]);
                    }
                }
            }
            // 숫자 배경
            obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/NodeNumberBg.prefab", true);
            if(obj != null)
            {
                obj.SetLayer(8, true);
                obj.transform.SetParent(transform);
                // The negative x scale mirrors the sprite horizontally; the number sprite below
                // uses the same transform so the two line up.
                obj.InitialTransform(new Vector3(0, 0, 0.01f), Quaternion.identity, new Vector3(-1.4f, 1.4f, 1.4f));
                numberBg = obj.GetComponent<tk2dSprite>();
                // The background sorts at 1 and the digit at 2, so the digit draws on top.
                numberBg.SortingOrder = 1;
            }
            // 숫자
            obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/NodeNumber.prefab", true);
            if(obj != null)
            {
                obj.SetLayer(8, true);
                obj.transform.SetParent(transform);
                obj.InitialTransform(new Vector3(0, 0, 0.01f), Quaternion.identity, new Vector3(-1.4f, 1.4f, 1.4f));
                number = obj.GetComponent<tk2dSprite>();
                number.SortingOrder = 2;
            }
            // 장애물 루프
            obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Node/FX_Obstacle_Loop.prefab", true);
            if(obj != null)
            {
                obj.SetLayer(8, true);
                obj.transform.SetParent(transform);
                obj.InitialTransform(new Vector3(0, 0.075f, 0.01f), Quaternion.identity, Vector3.one);
                psObstacle = obj.GetComponent<ParticleSystem>();
            }
            // 설치 가능 타켓팅: 원소환
            obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Node/FX_Select_Obstacle.prefab", true);
            if(obj != null)
            {
                obj.SetLayer(8, true);
                obj.transform.SetParent(transform);
                obj.InitialTransform(Vector3.zero, Quaternion.identity, Vector3.one);
                psTargeting = obj.GetComponent<ParticleSystem>();
            }
            // 설치 가능 타켓팅: 십자가
            obj = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Node/FX_Select_Node.prefab", true);
            if(obj != null)
            {
                obj.SetLayer(8, true);
                obj.transform.SetParent(transform);
                obj.InitialTransform(new Vector3(0, 0, 0.15f), Quaternion.identity, Vector3.one);
                psInstallTargeting = obj.GetComponent<ParticleSystem>();
            }
        }

        private void CreateMine()
        {
            mine = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Mine.prefab", true);
            if(mine != null)
            {
                mine.SetLayer(17, true);
                mine.transform.SetParent(transform);
                mine.InitialTransform(new Vector3(0, 0, -0.3f), Quaternion.Euler(0, 0, 0), Vector3.one);
                aniMine = mine.GetComponentInChildren<Animation>();
                ShowMine(false);
            }
        }

        private void CreateSpring()
        {
            spring = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Spring.prefab", true);
            if(spring != null)
            {
                spring.SetLayer(17, true);
                spring.transform.SetParent(transform);
                spring.InitialTransform(new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0), Vector3.one);
                aniSpring = spring.GetComponentInChildren<Animation>();
                ShowSpring(false);
            }
        }

        private void CreateBlock()
        {
            block = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Block.prefab", true);
            if(block != null)
            {
                block.SetLayer(17, true);
                block.transform.SetParent(transform);
                block.InitialTransform(new Vector3(0, 0, -0.4f), Quaternion.Euler(0, 0, 0), Vector3.one);
                aniBlock = block.GetComponentInChildren<Animation>();
                ShowFlypaper(false);
            }
        }

        private void CreateGoal()
        {
            goal = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Goal.prefab", true);
            // The prefab's parenting, placement and hiding happen only when the check here passes.
            if(spring != null)
            {
                goal.SetLayer(8, true);
                goal.transform.SetParent(transform);
                goal.InitialTransform(new Vector3(0.01f, -0.01f, 0), Quaternion.Euler(35, 90, 90), new Vector3(1.5f, 2.7f, 1));
                ShowGoal(false);
            }
        }

        public void ResetParents()
        {
            for(int i = 0; i < parents.Length; i++)
            {
                parents[i] = null;
            }
        }

        public void SetCenterPathNode(Node node)
        {
            // Copies the other node's current links, not the node itself; passing null throws.
            centerStraightLine = node.straightLine;
            centerDiagonalLine = node.diagonalLine;
        }

        public void AddPawn(Pawn pawn)
        {
            // Uses == on Pawn, so adding the same pawn twice leaves a single entry.
            Pawn find = listPawnOnNode.Find(x => x == pawn);
            if(find == null)
            {
                listPawnOnNode.Add(pawn);
            }
        }

        public void DeletePawn(Pawn pawn)
        {
            Pawn find = listPawnOnNode.Find(x => x == pawn);
            if(find != null)
            {
                listPawnOnNode.Remove(find);
            }
        }

        /// <summary>
        /// Free only when no pawn stands here, no obstacle is set, and this is not an end node.
        /// </summary>
        public bool IsEmpty()
        {
            if(listPawnOnNode.Count <= 0 && !MineOn && !SpringOn && !FlypaperOn && !end)
            {
                return true;
            }else
            {
                return false;
            }
        }

        /// <summary>
        /// A node holding both a pawn and an obstacle reports false, because the obstacle check
        /// runs only when the pawn list is empty.
        /// </summary>
        public bool IsObstacleOnNode()
        {
            if(listPawnOnNode.Count <= 0)
            {
                if(MineOn || SpringOn || FlypaperOn)
                {
                    return true;
                }

            }

            return false;
        }

        public bool IsPawnOnNode()
        {
            if(listPawnOnNode.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears at most one obstacle, checked in order mine, spring, flypaper. The removal effect
        /// plays even when no obstacle was set.
        /// </summary>
        public void Demining()
        {
            if(MineOn)
            {
                ShowMine(false);
            }else if(SpringOn)
            {
                ShowSpring(false);
            }else if(FlypaperOn)
            {
                ShowFlypaper(false);
            }

            MonoSingleton<EffectMgr>.Instance.Play("DeleteObstacle", transform.localPosition, false, false);
        }

        public List<Pawn> GetTargetPawn(Pawn attacker)
        {
            // Enemies only: skips the attacker itself, pawns in the Complete state, and pawns
            // whose owner shares the attacker's team index.
            return listPawnOnNode.FindAll(x => x != attacker && x.State != Pawn.eState.Complete && attacker.Owner.TeamIndex != x.Owner.TeamIndex);
        }

        public Pawn GetMyTeamPawn(Pawn pawn)
        {
            // Returns the first matching teammate in list order, or null if there is none.
            return listPawnOnNode.Find(x => x != pawn && x.State != Pawn.eState.Complete && pawn.Owner.TeamIndex == x.Owner.TeamIndex);
        }

        /// <summary>
        /// Returns the first pawn, in this node's list order, that also appears in listActivePawn;
        /// otherwise null. The cost is the product of the two list sizes.
        /// </summary>
        public Pawn GetPawnOnNode(List<Pawn> listActivePawn)
        {
            for(int i = 0; i < listPawnOnNode.Count; i++)
            {
                for(int j = 0; j < listActivePawn.Count; j++)
                {
                    if(listPawnOnNode[i] == listActivePawn[j])
                    {
                        return listPawnOnNode[i];
                    }
                }
            }
            return null;
        }

        public List<Pawn> GetAllPawnOnNode()
        {
            // Returns a new list, so callers can change it without touching this node's pawn list.
            List<Pawn> listPawn = new List<Pawn>();
            listPawn.AddRange(listPawnOnNode);

            return listPawn;
        }

        // 노드 설치, 캐릭터 이동 가능 지점 표시
        public void ShowMark(bool on, Color color, bool install, int diceValue, int depth = -1)
        {
            // With install set, IsPossibleToInstall follows on. The install-targeting object is
            // toggled here, but SetPointerColor runs afterwards and sets it again, so its final
            // state comes from that call.
            if(on)
            {
                if(install)
                {
                    IsPossibleToInstall = true;
                    psInstallTargeting.gameObject.SetActive(false);
                }

                SetPointerColor(color, true, diceValue);
            }
            else
            {
                if(install)
                {
                    IsPossibleToInstall = false;
                    psInstallTargeting.gameObject.SetActive(true);
                }
                SetPointerColor(color, false, diceValue);
            }
        }

        /// <summary>
        /// play=false hides the install cross and both number sprites and stops any flashes.
        /// play=true picks the marker by diceValue: 0 shows the install cross; -1 shows
        /// "number_back"; any other value shows "number_{value}", for example 3 gives "number_3",
        /// with both sprites tinted by color.
        /// </summary>
        private void SetPointerColor(Color color, bool play, int diceValue)
        {
            if(!play)
            {
                psInstallTargeting.gameObject.SetActive(false);
                if(crNumberBg != null)
                {
                    StopCoroutine(crNumberBg);
                    crNumberBg = null;
                }
                if(crNumber != null)
                {
                    StopCoroutine(crNumber);
                    crNumber = null;
                }
                numberBg.gameObject.SetActive(false);
                number.gameObject.SetActive(false);
            }
            else
            {
                if(diceValue == 0)
                {
                    psInstallTargeting.gameObject.SetActive(true);
                }
                // 숫자
                else 
                {
                    numberBg.gameObject.SetActive(true);
                    number.gameObject.SetActive(true);
                    if(diceValue == -1)
                    {
                        number.SetSprite("number_back");
                    }
                    else
                    {
                        number.SetSprite(string.Format("number_{0}", diceValue));
                    }
                    numberBg.color = color;
                    number.color = color;

                    // Start Flash Tween
                    if(crNumberBg != null)
                    {
                        StopCoroutine(crNumberBg);
                        crNumberBg = null;
                    }
                    crNumberBg = StartCoroutine(numberBg.GetComponent<Flash>().StartFlash());
                    if(crNumber != null)
                    {
                        StopCoroutine(crNumber);
                        crNumber = null;
                    }
                    crNumber = StartCoroutine(number.GetComponent<Flash>().StartFlash());
                }
            }
        }

        public void ShowMine(bool show)
        {
            // When any pawn is on the node, the show argument is not used for the prop: the mine
            // plays "Work" and is hidden with MineOn cleared 0.5 s later. Otherwise the prop and
            // MineOn follow show at once.
            if(listPawnOnNode.Count > 0)
            {
                StartCoroutine("StartMineAni");
            }else
            {
                mine.SetActive(show);
                if(show)
                {
                    MonoSingleton<EffectMgr>.Instance.Play("ShowObstacle", transform.localPosition, false, false);
                    aniMine.Play("Show");
                    // After the 0.5 s "Show" phase, the coroutine switches to "Idle" and turns on
                    // the obstacle loop effect.
                    StartCoroutine("StartIdleMineAni");
                }
                MineOn = show;
            }

            // Runs on both paths, so hiding always stops the loop effect at once, even while the
            // delayed "Work" path is still pending.
            if(!show)
                psObstacle.gameObject.SetActive(false);
        }

        private IEnumerator StartMineAni()
        {
            aniMine.Play("Work");
            yield return new WaitForSeconds(0.5f);
            mine.SetActive(false);
            MineOn = false;
        }

        private IEnumerator StartIdleMineAni()
        {
            yield return new WaitForSeconds(0.5f);
            aniMine.Play("Idle");
            psObstacle.gameObject.SetActive(true);
        }

        public void ShowSpring(bool show)
        {
            // Same two paths as ShowMine: with pawns present, "Work" plays and SpringOn clears
            // after 0.5 s; otherwise the prop and SpringOn follow show at once.
            if(listPawnOnNode.Count > 0)
            {
                StartCoroutine("StartSpringAni");
            }
            else
            {
                spring.SetActive(show);
                if(show)
                {
                    MonoSingleton<EffectMgr>.Instance.Play("ShowObstacle", transform.localPosition, false, false);
                    aniSpring.Play("Show");
                    StartCoroutine("StartIdleSpringAni");
                }
                SpringOn = show;
            }
            
            if(!show)
                psObstacle.gameObject.SetActive(false);
        }

        private IEnumerator StartSpringAni()
        {
            aniSpring.Play("Work");
            yield return new WaitForSeconds(0.5f);
            spring.SetActive(false);
            SpringOn = false;
        }

        private IEnumerator StartIdleSpringAni()
        {
            yield return new WaitForSeconds(0.5f);
            aniSpring.Play("Idle");
            psObstacle.gameObject.SetActive(true);
        }

        public void ShowFlypaper(bool show)
        {
            // Same two paths as ShowMine, applied to the block prop and FlypaperOn.
            if(listPawnOnNode.Count > 0)
            {
                StartCoroutine("StartFlyPaperAni");
            }else
            {
                block.SetActive(show);
                if(show)
                {
                    MonoSingleton<EffectMgr>.Instance.Play("ShowObstacle", transform.localPosition, false, false);
                    aniBlock.Play("Show");
                    StartCoroutine("StartIdleFlypaperAni");
                }
                FlypaperOn = show;
            }

            if(!show)
                psObstacle.gameObject.SetActive(false);
        }

        private IEnumerator StartFlyPaperAni()
        {
            aniBlock.Play("Work");
            yield return new WaitForSeconds(0.5f);
            block.SetActive(false);
            FlypaperOn = false;
        }

        private IEnumerator StartIdleFlypaperAni()
        {
            yield return new WaitForSeconds(0.5f);
            aniBlock.Play("Idle");
            psObstacle.gameObject.SetActive(true);
        }

        public void ShowGoal(bool show)
        {
            goal.SetActive(show);
        }

        /// <summary>
        /// Unless deminingOnly is set, the pawn is removed first. If it was the only pawn, ShowMine
        /// then sees an empty list and hides the mine at once instead of playing "Work". With
        /// deminingOnly set, the pawn stays listed and the delayed "Work" path runs.
        /// </summary>
        public void StepOnMine(Pawn pawn, bool deminingOnly)
        {
            if(!deminingOnly)
            {
                DeletePawn(pawn);
            }
            ShowMine(false);
        }

        public void ShowFlash(bool show)
        {
            if(show)
            {
                psTargeting.gameObject.SetActive(true);
            }else
            {
                psTargeting.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Clears the pawns first so the ShowMine and ShowSpring calls below take the immediate
        /// hide path. It then hides all markers through SetPointerColor.
        /// </summary>
        public void ResetNode()
        {
            listPawnOnNode.Clear();
            ShowMine(false);
            ShowSpring(false);
            IsPossibleToInstall = false;
            SetPointerColor(Color.white, false, 0);
        }

        /// <summary>
        /// Returns the mine when it is set, else the spring, else null; the block prop is never
        /// returned here.
        /// </summary>
        public GameObject GetObstacle()
        {
            if(MineOn)
            {
                return mine;
            }else if(SpringOn)
            {
                return spring;
            }
            return null;
        }

        public Vector3 GetPosition()
        {
            Vector3 pos = transform.localPosition;

            // Raises the local y by Constants.PAWN_Y_POS and keeps x and z, giving the spot where
            // a pawn stands on this node.
            return new Vector3(pos.x, transform.localPosition.y + Constants.PAWN_Y_POS, transform.localPosition.z);
        }

        public void PlayLineAttack()
        {
            psLineAttack.gameObject.SetActive(true);
            psLineAttack.Play();
            // The stop is scheduled after the effect's main duration, so the object is deactivated
            // once one cycle has played.
            Invoke("StopLineAttack", psLineAttack.main.duration);
        }

        private void StopLineAttack()
        {
            psLineAttack.Stop();
            psLineAttack.gameObject.SetActive(false);
        }

        public void PlayScaleAni()
        {
            ani.Play();
        }
    }
}
