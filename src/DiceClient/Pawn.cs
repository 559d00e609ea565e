/*
 * Drives one pawn on the game board: where it stands, how it moves, its combined state with other
 * pawns, its timed buffs and its skill. Board position lives in a shared sPositionData record of
 * current, previous and center-choice nodes; a child pawn reads that data from its carriage's
 * original main pawn instead. A normal move starts in StartMove, which updates node membership,
 * then chains tweened hops through MoveToNextNode and StartJump until EndMove; skill jumps,
 * position swaps and combines each use their own tween and finish by ending the skill or unlocking
 * the server proxy. Setup must run after Awake and before most other calls, since it creates the
 * flag, pointer, projectile and UI objects used later without null checks. Skills are split into a
 * usability gate (IsActivateSkill), a dispatcher (UseSkill) and an automatic chooser
 * (CheckAutoSkill) that stores targets on the owner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient
{
    public class Pawn : MonoBehaviour
    {
        /// <summary>
        /// Live position record for this pawn. Setup calls Init so CurNode starts at the board root
        /// with no previous node. Move, jump and reset methods rewrite it in place, and
        /// GetPositionData hands out this same instance. For a child pawn, GetCurNode ignores this
        /// record and reads the carriage's original main pawn instead.
        /// </summary>
        private sPositionData positionData = new sPositionData();

        /// <summary>
        /// Hop length for a walk. MoveToNextNode resets it to Constants.MOVE_DURATION before every
        /// hop, so a value set from outside only lasts until the next hop starts.
        /// </summary>
        public float MoveDuration = Constants.MOVE_DURATION;

        /// <summary>
        /// Nodes still to visit on the current walk. Each hop removes the first entry, and an empty
        /// list tells MoveToNextNode to finish with EndMove.
        /// </summary>
        private List<Node> listPath = new List<Node>();

        /// <summary>
        /// Cached in Awake. All position, rotation and tween code in this class goes through this
        /// field.
        /// </summary>
        private Transform transform;

        // 공격 후 destroy 사운드가 끝난 상태에서 실행시키기 위해 callback함수를 넣음
        private Callback callbackAfterHit;

        /// <summary>
        /// Assigned in the inspector. SetTransparent changes the alpha of its material's _Color,
        /// and Setup reads the initial _Emission color from it when the material has that property.
        /// </summary>
        public Renderer mainRenderer;

        string currentAniName = string.Empty;

        /// <summary>
        /// Inspector objects hidden by ShowAtkObjs. EvtAttack hides them before notifying the
        /// owner; null entries are skipped.
        /// </summary>
        public GameObject[] atkObjs = null;

        /// <summary>
        /// Inspector objects shown by ShowSkillObjs(true) when PlayUseSkillAni runs; null entries
        /// are skipped.
        /// </summary>
        public GameObject[] skillObjs = null;

        /// <summary>
        /// None is a solo pawn. Parent leads a carriage and its flag shows the carriage's pawn
        /// count. Child is deactivated, taken off its node, and takes its board position from the
        /// carriage's original main pawn.
        /// </summary>
        public enum eCombineState
        {
            None,
            Parent,
            Child,
        }

    	/// <summary>
    	/// SetState treats Complete as final and will not leave it. Moving is set by StartMove and
    	/// EndMove when the walk ends. Attack and BackToRoot write State directly and so bypass
    	/// that rule.
    	/// </summary>
    	public enum eState
    	{          
    	   None ,
           Moving ,
           EndMove ,
           WaitForSelect ,
           Attack ,
           UnderAttack ,
           StepOnMine ,
           Complete
    	}

        /// <summary>
        /// Captured once in Awake from the BoxCollider's bounds. GetCenterPos, GetHeadPos and
        /// GetFootPos use only its y extents, offset from the local position.
        /// </summary>
        public Bounds Bounds
        {
            get;
            private set;
        }

        /// <summary>
        /// Slot of this pawn within its owner. It keys owner UI calls (cards, effects, skill locks)
        /// and is sent as an sbyte in skill requests.
        /// </summary>
        public int Index
        {
            get;
            private set;
        }

        public int CharacterID
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by SetCarriage or SetAsChild and cleared by BackToRoot. JumpToNode,
        /// StartPositionChange, OnHit, AddPawn and IsInvincible-related auto checks dereference it
        /// without a null check, so a carriage must be assigned before those run.
        /// </summary>
        public Carriage MyCarriage
        {
            get;
            private set;
        }

        /// <summary>
        /// Set by SetAsChild to the carriage's original main pawn. SetAsSolo places the pawn at its
        /// position. Neither SetAsSolo nor BackToRoot clears it.
        /// </summary>
        public Pawn ParentPawn
        {
            get;
            private set;
        }

        public Player Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Normally written through SetState, which keeps Complete once reached. Attack, EndAttack
        /// and BackToRoot assign it directly; BackToRoot is the path that returns a completed pawn
        /// to None.
        /// </summary>
        public eState State
        {
            get;
            private set;
        }

        public int Grade
        {
            get;
            private set;
        }

        public string IconName
        {
            get;
            private set;
        }

        /// <summary>
        /// Character table row given to Setup. It supplies the model name, the skill id, and the
        /// skill effect names, delays and flags used by the jump and attack code.
        /// </summary>
        public CharacterTable.Base.Param Param
        {
            get;
            private set;
        }

        /// <summary>
        /// Node the current hop tweens toward. StartMove first sets it to the path's first entry,
        /// and MoveToNextNode then replaces it with each popped node.
        /// </summary>
        public Node CurDestNode
        {
            get;
            private set;
        }

        public eCombineState CombineState
        {
            get;
            set;
        }

        /// <summary>
        /// Set by both SetStealth overloads and cleared by EndStealth. Only SetStealth(int)
        /// registers or removes this pawn with every player through the play scene.
        /// </summary>
        public bool Stealth
        {
            get;
            private set;
        }

        /// <summary>
        /// Written only by SetStealth(int). EndStealth leaves it unchanged, so HasBuffOrDebuff can
        /// still report a buff after stealth ends if this is above zero.
        /// </summary>
        public int RemainStealthTurn
        {
            get;
            private set;
        }

        /// <summary>
        /// Any value above zero makes IsInvincible return true and keeps the Defence effect
        /// attached. See SetDefenceACS.
        /// </summary>
        public int RemainDefenceACSTurn
        {
            get;
            private set;
        }

        /// <summary>
        /// Any value above zero makes IsDefenceAttack true and keeps the Dodge effect attached. The
        /// EvadeAttack skill is only usable while this is below 2.
        /// </summary>
        public int DefenceAttackCount
        {
            get;
            private set;
        }

        /// <summary>
        /// Looked up from the skill table in Setup. When the lookup returns null, Setup stops early
        /// and this stays null. UseSkill, IsActivateSkill, CheckAutoSkill and PlayUseSkillAni read
        /// it without a check.
        /// </summary>
        public SkillTable.Base.Param ParamSkill
        {
            get;
            private set;
        }

        /// <summary>
        /// Copied from the skill's CostMana in Setup. IsActivateSkill refuses the skill while the
        /// owner's mana is below it.
        /// </summary>
        public int SkillMana
        {
            get;
            private set;
        }

        /// <summary>
        /// UseSkill sets it to 3, and each CheckSkillCoolTime call lowers it by one until 0.
        /// Example: after a use, three calls bring it from 3 to 0, and only then do UseSkill and
        /// IsActivateSkill allow the skill again.
        /// </summary>
        public int SkillCoolTime
        {
            get;
            private set;
        }

        /// <summary>
        /// effMyPos must already be assigned and the object must carry a BoxCollider, because both
        /// are read here. Renderers are gathered now, before Setup parents the flag, pointer,
        /// shadow and effects. Buff counters start at zero.
        /// </summary>
        void Awake()
        {
            transform = GetComponent<Transform>();
            allRenderer = GetComponentsInChildren<Renderer>();
            rendererEffMyPos = effMyPos.GetComponent<Renderer>();
            Bounds = GetComponent<BoxCollider>().bounds;

            State = eState.None;
            CombineState = eCombineState.None;

            Stealth = false;
            RemainStealthTurn = 0;
            remainNoMovementTurn = 0;

            RemainDefenceACSTurn = 0;
            DefenceAttackCount = 0;
        }

        /// <summary>
        /// The child-count HUD is parented to the UI root, not to this pawn, so disabling the pawn
        /// would leave it visible without this explicit hide.
        /// </summary>
        void OnDisable()
        {
            if (hudChildNum != null)
            {
                hudChildNum.Active(false);
            }
        }

        /// <summary>
        /// Callback for sprite animation frame events. The frame's eventInfo string picks the
        /// action: "Attack" calls Owner.OnAttack with this pawn, "Hit" calls Owner.OnUnderAttack
        /// with this index, and any other string or a null one does nothing.
        /// </summary>
        void AnimationEvent(tk2dSpriteAnimator ani, tk2dSpriteAnimationClip clip, int frameId)
        {
            string eventName = clip.frames[frameId].eventInfo;
            if (eventName != null)
            {
                switch (eventName)
                {
                    case "Attack":
                        Owner.OnAttack(this);
                        break;

                    case "Hit":
                        Owner.OnUnderAttack(this.Index);
                        break;
                }
            }
        }

        [Header("Effect")]
        public ParticleSystem effMyPos;

        /// <summary>
        /// Found in SetupAniEvent among the children. Active, the move chain, Win, Lose, Attack,
        /// Hit and BackToRoot call it without a null check.
        /// </summary>
        AniEvent aniEvent;

        Foothold foothold;

        // 투명도 적용시 사용
        Renderer[] allRenderer;

        // myPos에 썼던 Renderer 보관
        Renderer rendererEffMyPos;

        /// <summary>
        /// Root particle system of the team pointer created in CreatePointer. Its start color and
        /// the start color of all its child systems are tinted there.
        /// </summary>
        ParticleSystem pointer;

        ParticleSystem psStealth;

        ProjectileController projectile;
        public string skillIconName;
        public string skillIconAtlasName;

        /// <summary>
        /// Team color passed to Setup. CreatePointer replaces exactly white with a fixed blue tint
        /// for the pointer.
        /// </summary>
        Color color;

        private CharacterTable.CharacterStatus.Param paramStatus;

        /// <summary>
        /// Only read from the material when it has an _Emission property; otherwise it keeps the
        /// default Color value.
        /// </summary>
        Color colorInitialEmissive;

        PawnFlag flag;

        /// <summary>
        /// Spawns the team pointer under the pawn, just above the ground, and stores it in
        /// goTeamNode for AllRendererEnable. If the prefab fails to load, nothing is created and
        /// pointer and goTeamNode stay unset.
        /// </summary>
        void CreatePointer()
        {
            GameObject teamNode = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Pawn/TeamNode.prefab", false);
            if (teamNode != null)
            {
                teamNode.transform.SetParent(transform);
                Helper.InitialTransform(teamNode, new Vector3(0.0f, 0.01f, 0.0f), Quaternion.identity, Vector3.one);
                pointer = teamNode.GetComponent<ParticleSystem>();

                // Example: a white team color gives the pointer (0.13, 0.43, 0.65). Any other
                // color is used as it is. The same color is then written to every child particle
                // system below.
                Color pointerColor = (color == Color.white) ? new Color(0.13f, 0.43f, 0.65f) : color;
                pointer.startColor = pointerColor;

                ParticleSystem[] childParticles = teamNode.GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < childParticles.Length; i++)
                {
                    childParticles[i].startColor = pointerColor;
                }

                goTeamNode = teamNode;
            }
        }

        /// <summary>
        /// The stealth effect is parented to the pawn and hidden at once. The target and
        /// active-skill markers are created with the second argument true and are not parented;
        /// ShowEffTarget and ShowEffActiveSkill later place them in world space. If the target
        /// marker has no ParticleSystem, the method returns before creating the active-skill
        /// marker.
        /// </summary>
        void CreateStealthEffect()
        {
            GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Pawn/FX_Hiding_New.prefab", false);
            if (go != null)
            {
                go.transform.SetParent(transform);
                Helper.InitialTransform(go, Vector3.zero, Quaternion.identity, Vector3.one);
                psStealth = go.GetComponent<ParticleSystem>();
                PlayStealthEffect(false);
            }

            go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Pawn/FX_Select_Target.prefab", true);
            if (go != null)
            {
                effTarget = go.GetComponent<ParticleSystem>();
                if (effTarget == null)
                {
                    return;
                }
            }

            go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Effect/Pawn/FX_Select_Buff.prefab", true);
            if (go != null)
            {
                effActiveSkill = go.GetComponent<ParticleSystem>();
            }
        }

        /// <summary>
        /// Owner must already be set, because Flag.Init takes the owner's index. Setup assigns
        /// Owner before calling this. ShowFlag(1) gives the count for a solo pawn.
        /// </summary>
        void CreateFlag()
        {
            GameObject go = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Play/Flag/Flag_Default.prefab", false);
            if (go != null)
            {
                go.transform.SetParent(transform);
                Helper.InitialTransform(go);
                flag = go.GetComponent<PawnFlag>();
                flag.Init(Owner.Index);
                flag.ShowFlag(1);
            }
        }

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="index"></param>
        /// <param name="color"></param>
        /// <param name="param"></param>
        /// <param name="paramStatus"></param>
        public void Setup(Player owner, int index, Color color, CharacterTable.Base.Param param, CharacterTable.CharacterStatus.Param paramStatus)
        {
            // Identity and table data are stored first, because SetupAniEvent and CreateFlag read
            // them. When the skill row is missing, the early return below also skips the
            // projectile, flag, pointer, stealth and marker effects, shadow and emissive color.
            // Later methods that use those objects assume the skill was found.
            this.Index = index;
            this.Param = param;
            this.CharacterID = param.Index;
            this.Owner = owner;
            this.color = color;
            this.IconName = param.Icon;
            this.paramStatus = paramStatus;
            this.Grade = param.Grade;

            // Loads the animation event file before anything plays an animation on this pawn.
            SetupAniEvent(param);

            // Starts at the board's start position facing 45 degrees. BackToRoot and EndAttack
            // restore the same yaw.
            this.transform.localPosition = MonoSingleton<Board>.Instance.GetStartPos();
            this.transform.localRotation = Quaternion.Euler(0, 45, 0);

            // The child-count label is placed under the UI root and given this pawn as its Parent.
            // OnDisable and ResetPawn hide it, because deactivating the pawn does not hide it.
            hudChildNum = MonoSingleton<ResourceMgr>.Instance.Instantiate<HUDLabel>("Prefab/UI/Scene/Play/UIPawnChildNum.prefab", true);
            hudChildNum.transform.SetParent(MonoSingleton<UIMgr>.Instance.UIRoot.transform);
            hudChildNum.Parent = this.gameObject;
            Helper.InitialTransform(hudChildNum.gameObject);

            // The score popup also sits under the UI root. ShowUIScore positions it over the head
            // and uses the cached Animation and label.
            uiScore = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/UI/Scene/Play/UIScore.prefab", true);
            uiScore.transform.SetParent(MonoSingleton<UIMgr>.Instance.UIRoot.transform);
            Helper.InitialTransform(uiScore);
            aniScore = uiScore.GetComponentInChildren<Animation>();
            lbScore = uiScore.GetComponentInChildren<UILabel>();

            // Puts CurNode at the board root and clears PrevNode and ChooseCenterNode. While
            // PrevNode is null, the pawn counts as not yet on the board.
            positionData.Init();

            ParamSkill = MonoSingleton<GameMgr>.Instance.GameTableData.SkillData.FindBase(param.Skill);
            if (ParamSkill == null)
            {
                return;
            }

            this.skillIconAtlasName = ParamSkill.AtlasName;
            this.skillIconName = ParamSkill.SkillIcon;
            SkillMana = ParamSkill.CostMana;

            // The projectile is parented to the pawn and moved to layer 13. Fire launches it for
            // ranged attacks.
            projectile = MonoSingleton<ResourceMgr>.Instance.Instantiate<ProjectileController>("Prefab/Play/Projectile.prefab", true);
            Helper.SetLayer(projectile.gameObject, 13, true);
            projectile.gameObject.transform.SetParent(this.transform);
            Helper.InitialTransform(projectile.gameObject);

            CreateFlag();

            CreatePointer();

            CreateStealthEffect();

            // shadow
            shadow = MonoSingleton<ResourceMgr>.Instance.Instantiate("Prefab/Pawn/Cha_Shadow.prefab", false);
            if (shadow != null)
            {
                shadow.transform.SetParent(transform);
                Helper.InitialTransform(shadow, new Vector3(0.0f, 0.004f, 0.0f), Quaternion.Euler(-90.0f, 0.0f, 0.0f), Vector3.one * 0.5f);
            }

            // The emission color is read only when the material has the property, because GetColor
            // on a missing property would not give a meaningful value.
            if (mainRenderer != null && mainRenderer.material.HasProperty("_Emission"))
            {
                colorInitialEmissive = mainRenderer.material.GetColor("_Emission");
            }

            JumpAniDuration = 0.0f;
        }

        /// <summary>
        /// Builds the event file name from the model name, after Helper.DeleteExt has adjusted it
        /// in place, plus ".json". It loads that asset from the "prefab" bundle and hands it to the
        /// AniEvent child. With no AniEvent child, nothing loads. A loaded object that is not a
        /// TextAsset reaches LoadEventFile as null.
        /// </summary>
        public void SetupAniEvent(CharacterTable.Base.Param param)
        {
            CharacterID = param.Index;
            string modelName = param.Model;

            Helper.DeleteExt(ref modelName);

            aniEvent = GetComponentInChildren<AniEvent>();
            if (aniEvent != null)
            {
                string fileName = modelName + ".json";

                Object obj = MonoSingleton<ResourceMgr>.Instance.LoadFromAssetBundle("prefab", fileName);
                if (obj != null)
                {
                    TextAsset txt = obj as TextAsset;
                    aniEvent.LoadEventFile(txt);
                }
            }
        }

        /// <summary>
        /// Sets alpha 0.5 when transparent and 1 otherwise, with white RGB in both cases.
        /// Renderer.material creates a per-renderer material instance the first time it is
        /// accessed, so this does not affect other pawns sharing the material.
        /// </summary>
        public void SetTransparent(bool transparent)
        {
            if (mainRenderer == null)
            {
                return;
            }

            if (!transparent)
            {
                mainRenderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 1.0f));
            }
            else
            {
                mainRenderer.material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, 0.5f));
            }
        }

        public void SetCarriage(Carriage carriage)
        {
            MyCarriage = carriage;
        }

        /// <summary>
        /// Takes ownership of the foothold. It is reparented under this pawn at a small height and
        /// hidden until something else shows it.
        /// </summary>
        public void SetFoothold(Foothold foothold)
        {
            this.foothold = foothold;
            this.foothold.transform.SetParent(this.transform);
            Helper.InitialTransform(this.foothold.gameObject, new Vector3(0.0f, 0.07f, 0.0f), Quaternion.identity, Vector3.one);
            this.foothold.gameObject.SetActive(false);
        }

        /// <summary>
        /// Deactivation always goes through. Activation is ignored for a Complete pawn, so finished
        /// pawns cannot reappear. The Idle animation plays only on activation with playAnim true.
        /// </summary>
        public void Active(bool active, bool playAnim = true)
        {
            if (true == active && State == eState.Complete)
            {
                return;
            }

            this.gameObject.SetActive(active);

            if (true == active)
            {
                if (playAnim)
                {
                    aniEvent.PlayAni(eAnimation.Idle);
                }
            }
        }

        // 활성화돼 있는지 체크
        public bool IsActive()
        {
            return this.gameObject.activeSelf;
        }

        // 이동 가능한지 체크 (움직일 수 있는지 체크)
        public bool IsNoMovement(bool nonActive)
        {
            if (CombineState == eCombineState.Child || State == eState.Complete || remainNoMovementTurn > 0)
            {
                return true;
            }
            // 마지막 칸에 위치할 때는 이동할 수 없어야 함
            if (nonActive == true && IsActive() == false)
            {
                return true;
            }
            return false;
        }

        // 게임을 완료한 말인지 체크
        public bool IsComplete()
        {
            if (State == eState.Complete)
            {
                return true;
            }

            return false;
        }

        // 말의 상태 정보 설정
        public void SetState(eState state)
        {
            if (State == eState.Complete)
            {
                // 완료 상태 유지
                return;
            }
            if (state == eState.Complete)
            {
                this.flag.Hide(this.Index);
            }
            State = state;
        }

        /// <summary>
        /// Coroutine. After length seconds, a child pawn sends its card to the main pawn's position
        /// with complete false. Any other pawn plays "CompletePawn{Owner.Index + 1}" (owner index 0
        /// gives "CompletePawn1") and the UI complete effect, then sends its card with complete
        /// true. The card move is started on the Owner, so it keeps running after this pawn
        /// deactivates just below.
        /// </summary>
        public IEnumerator CompletePawnCard(float length)
        {
            yield return new WaitForSeconds(length);

            if (CombineState == eCombineState.Child)
            {
                Owner.StartCoroutine(SetUIPawnCardPosition(this, MyCarriage.OriginMainPawn.transform.localPosition, false));
            }
            else
            {
                string effName = string.Format("CompletePawn{0}", (Owner.Index + 1));
                MonoSingleton<EffectMgr>.Instance.Play(effName, GetPos());
                Owner.GetUIPlayerInfo().PlayEffComplete(Index);
                Owner.StartCoroutine(SetUIPawnCardPosition(this, this.transform.localPosition, true));
            }

            Active(false);
        }

        // 맵상의 그려지는 순서를 위한 depth
        public void SetDepth(int depth)
        {
            rendererEffMyPos.sortingOrder = depth + 1;
        }

        /// <summary>
        /// Created in Setup; it stays null when the prefab fails or Setup returns early, and
        /// ShowShadow does not check for that. StartMove hides it for the walk, and EndMove shows
        /// it again.
        /// </summary>
        GameObject shadow = null;
        void ShowShadow(bool show)
        {
            shadow.SetActive(show);
        }

        // 현재 위치해 있는 노드 리턴
        public Node GetCurNode()
        {
            if (positionData == null)
            {
                return null;
            }

            if(CombineState == eCombineState.Child)
            {
                return MyCarriage.OriginMainPawn.positionData.CurNode;
            }
            
            return positionData.CurNode;
        }

        /// <summary>
        /// Returns -1 when there is no node. A child resolves through the original main pawn's
        /// GetCurNode, so the answer matches GetCurNode in both cases.
        /// </summary>
        public int GetCurNodeId()
        {
            Node node = null;
            if(CombineState == eCombineState.Child)
            {
                node = MyCarriage.OriginMainPawn.GetCurNode();
            }
            else
            {
                node = GetCurNode();
            }
            
            if (node == null)
            {
                return -1;
            }

            return node.id;
        }

        // 원래 위치해 있었던 노드
        public Node GetPrevNode()
        {
            if (positionData == null)
            {
                return null;
            }

            return positionData.PrevNode;
        }

        public bool IsPrevNodeNull()
        {
            if (positionData.PrevNode == null)
            {
                return true;
            }

            return false;
        }

        // choose center path
        public Node GetChooseCenterNode()
        {
            if (positionData == null)
            {
                return null;
            }

            return positionData.ChooseCenterNode;
        }

        public bool IsChooseCenterNodeNull()
        {
            if (positionData.ChooseCenterNode == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads this pawn's own CurNode even for a child, unlike GetCurNode.
        /// </summary>
        public List<Pawn> GetAllPawnOnCurNode()
        {
            if (positionData == null)
            {
                return null;
            }

            return positionData.CurNode.GetAllPawnOnNode();
        }

        /// <summary>
        /// Returns the live record, not a copy. Changes made through it move the pawn's board data
        /// directly. Use the sPositionData(Pawn) constructor for a snapshot.
        /// </summary>
        public sPositionData GetPositionData()
        {
            return positionData;
        }

        public List<Node> GetListPath()
        {
            return listPath;
        }

        public Vector3 GetPos()
        {
            return transform.localPosition;
        }

        HUDLabel hudChildNum = null;
        GameObject uiScore = null;
        Animation aniScore = null;
        UILabel lbScore = null;

        /// <summary>
        /// Example: with bounds max y of 2, this returns the local position raised by 1.
        /// </summary>
        public Vector3 GetCenterPos()
        {
            Vector3 pos = transform.localPosition + (Vector3.up * Bounds.max.y * 0.5f);
            return pos;
        }

        /// <summary>
        /// Only min y is halved. Example: max y 2 and min y 0.4 give a point 2.2 above the local
        /// position.
        /// </summary>
        public Vector3 GetHeadPos()
        {
            Vector3 pos = transform.localPosition + (Vector3.up * (Bounds.max.y + Bounds.min.y * 0.5f));
            return pos;
        }

        /// <summary>
        /// Example: with bounds max y of 2, this returns a point 0.8 below the local position.
        /// </summary>
        public Vector3 GetFootPos()
        {
            Vector3 pos = transform.localPosition + (Vector3.down * Bounds.max.y * 0.4f);
            return pos;
        }

        // 캐릭터가 목적지를 향해 가기 시작할 때 호출됨
        public void StartMove(MovableNode movableNode, int curNodeId)
        {
            // Checked before PrevNode is rewritten below: a pawn leaving the start while its owner
            // is under the no-skill penalty gets the Poison marker.
            if(IsPrevNodeNull() || GetCurNodeId() == 0)
            {
                if(Owner.RemainNoUseSkill > 0)
                {
                    psNoUseSkill = MonoSingleton<EffectMgr>.Instance.AttachPlay("Poison", transform, new Vector3(0.2f, 0.7f, 0.0f), false);
                }
            }

            if (Owner.AddManaPerAttack == true)
            {
                SetAddManaPerAttack(true);
            }

            Node curNode = MonoSingleton<Board>.Instance.GetNodeById(curNodeId);

            // The old current node becomes PrevNode and loses the pawn. EndMove later overwrites
            // PrevNode with the path's first entry.
            this.positionData.PrevNode = this.positionData.CurNode;
            this.positionData.PrevNode.DeletePawn(this);

            if (curNode.chooseCenterPath)
            {
                this.positionData.ChooseCenterNode = curNode;
            }

            this.positionData.CurNode = curNode;
            this.positionData.CurNode.AddPawn(this);

            listPath = movableNode.Path;

            destNode = listPath[listPath.Count - 1];
            curPrevNode = listPath[0];

            CurDestNode = listPath[0];

            listPath.RemoveAt(0);

            // SetState ignores this if the pawn is already Complete, but the hops below still run.
            SetState(eState.Moving);

            ShowShadow(false);

            MoveToNextNode(true);
        }

        /// <summary>
        /// Each call pops one node and starts one tween, whose completion calls back here. Hops
        /// therefore run one after another until the list is empty, and then EndMove runs. The
        /// Jump_Start animation plays only on the first hop, and only if the model has it.
        /// </summary>
        void MoveToNextNode(bool first)
        {
            if (listPath.Count == 0)
            {
                EndMove();
                return;
            }

            CurDestNode = listPath[0];

            listPath.RemoveAt(0);

            MoveDuration = Constants.MOVE_DURATION;

            if (first == true && aniEvent.HasAni(eAnimation.Jump_Start))
            {
                aniEvent.PlayAni(eAnimation.Jump_Start);

                StartJump();
            }
            else
            {
                StartJump();
            }
        }

        /// <summary>
        /// Runs after the target node has been popped, so an empty list here means this is the
        /// final hop; Jump_End then plays as the last hop starts. The tween is a single linear jump
        /// of height 1 lasting MoveDuration. On completion it plays footsteps, stores the position,
        /// animates the landed node and continues the chain.
        /// </summary>
        public void StartJump()
        {
            if (listPath.Count == 0)
            {
                if (aniEvent.HasAni(eAnimation.Jump_End))
                {
                    aniEvent.PlayAni(eAnimation.Jump_End);
                }
            }

            transform.DOLocalJump(CurDestNode.GetPosition(), 1.0f, 1, MoveDuration).SetEase(Ease.Linear).OnComplete(
                () =>
                {
                    MonoSingleton<SoundManager>.Instance.PlayOnce("footsteps", 1.0f);

                    this.positionData.Pos = transform.localPosition;
                    CurDestNode.PlayScaleAni();

                    MoveToNextNode(false);
                }
            );
        }

        Node destNode;
        /// <summary>
        /// First node of the last walk's path. EndMove writes it into PrevNode.
        /// </summary>
        Node curPrevNode;
        float JumpAniDuration;
        // 캐릭터 이동이 끝났을 때 호출됨
        void EndMove()
        {
            // Order matters: the unlock check below reads PrevNode as StartMove left it, which is
            // the node the pawn left. Only after that is PrevNode replaced with curPrevNode.
            listPath.Clear();

            // Example: the owner's own pawn leaves node 0 and lands on a node with no mine, so the
            // owner plays the unlock for this slot.
            if (Owner.IsMine == true && positionData.PrevNode.id == 0 && positionData.CurNode.MineOn == false)
            {
                Owner.PlayUnLockSkill(this.Index);
            }

            this.positionData.PrevNode = curPrevNode;

            SetState(eState.EndMove);
            Owner.HideMovableNode();
            ShowShadow(true);
            MonoSingleton<Board>.Instance.rootNode.ShowGoal(false);
        }

        /// <summary>
        /// On nodes 23 or 24, the center choice is forced to node 10. On 21 or 22 it is forced to
        /// node 5. On every other node the current choice is kept. Skill jumps and the attack lunge
        /// call this after they land.
        /// </summary>
        public void FixChooseCenterNode()
        {
            if (positionData.CurNode.id == 23 ||
               positionData.CurNode.id == 24)
            {
                positionData.ChooseCenterNode = MonoSingleton<Board>.Instance.GetNodeById(10);
            }
            else if (positionData.CurNode.id == 21 ||
                     positionData.CurNode.id == 22)
            {
                positionData.ChooseCenterNode = MonoSingleton<Board>.Instance.GetNodeById(5);
            }
        }

        // 전체 renderer를 enable or disable
        private void AllRendererEnable(bool enable)
        {
            for (int i = 0; i < allRenderer.Length; i++)
            {
                allRenderer[i].enabled = enable;
            }

            if (!enable)
            {
                this.flag.Hide();
                this.goTeamNode.SetActive(enable);
            }
            else
            {
                this.flag.Restore();
                this.goTeamNode.SetActive(enable);
            }
        }

        /// <summary>
        /// An unknown node id makes this do nothing. Node membership is registered for the
        /// carriage's original main pawn, not for this pawn, so one entry stands for the whole
        /// group and MyCarriage must be set.
        /// </summary>
        public void JumpToNode(int nodeId, bool bySkill, Pawn usingSkillPawn = null)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            if (node == null)
            {
                return;
            }

            this.positionData.PrevNode = this.positionData.CurNode;
            this.positionData.PrevNode.ShowSpring(false);

            this.positionData.PrevNode.DeletePawn(MyCarriage.OriginMainPawn);

            if (node.chooseCenterPath)
            {
                this.positionData.ChooseCenterNode = node;
            }

            this.positionData.CurNode = node;

            this.positionData.CurNode.AddPawn(MyCarriage.OriginMainPawn);

            float delay = 0.0f;

            // When this pawn used the skill, or no user is given, its own start effect and delay
            // apply. When another pawn moved it, that pawn's target-start effect and target delay
            // apply instead. Outside skills the delay is 0.
            if (bySkill)
            {
                if (usingSkillPawn == null || usingSkillPawn == this)
                {
                    if (string.IsNullOrEmpty(Param.SkillMoveStart) == false)
                    {
                        MonoSingleton<EffectMgr>.Instance.Play(Param.SkillMoveStart, MonoSingleton<EffectMgr>.Instance.GetLocalPos(Param.SkillMoveStart) + transform.localPosition);
                    }
                    delay = Param.SkillMoveStartDelay;
                }
                else
                {
                    if (string.IsNullOrEmpty(usingSkillPawn.Param.SkillMoveStart) == false)
                    {
                        MonoSingleton<EffectMgr>.Instance.Play(usingSkillPawn.Param.SkillTargetStart, MonoSingleton<EffectMgr>.Instance.GetLocalPos(usingSkillPawn.Param.SkillTargetStart) + transform.localPosition);
                    }
                    delay = usingSkillPawn.Param.SkillTargetStartDelay;
                }
            }
            StartCoroutine(StartJumpToNode(delay, node, bySkill, usingSkillPawn));
        }

        // 모든 renderer 숨기고, skill 최초 이펙트 표시하고, 노드로 이동 후 이동 이펙트 표시하고, 모든 renderer 표시
        private IEnumerator StartJumpToNode(float delay, Node node, bool bySkill, Pawn usingSkillPawn)
        {
            yield return new WaitForSeconds(delay);

            if (bySkill)
            {
                // Renderers are hidden only when the skill flag asks for it and this pawn is the
                // one using the skill. If no user was passed, nothing is hidden.
                if (Param.HideUsingSkill == 1 && this == usingSkillPawn)
                {
                    AllRendererEnable(false);
                }
            }

            this.iceHoldingMoveOnMainPawn = false;

            if (this.psIceHolding != null)
            {
                this.psIceHolding.transform.SetParent(transform);
                Helper.InitialTransform(this.psIceHolding.gameObject, Vector3.zero, psIceHolding.transform.localRotation, Vector3.one);
            }
            else if (this.MyCarriage != null && this.MyCarriage.OriginMainPawn.psIceHolding != null)
            {
                this.iceHoldingMoveOnMainPawn = true;
                this.MyCarriage.OriginMainPawn.psIceHolding.transform.SetParent(transform);
                Helper.InitialTransform(MyCarriage.OriginMainPawn.psIceHolding.gameObject, Vector3.zero, MyCarriage.OriginMainPawn.psIceHolding.transform.localRotation, Vector3.one);
            }

            // Default jump height is 2. A skill with SkillJumpReverse equal to 1 uses -5, which
            // makes the jump arc downward.
            float jumpPower = 2.0f;
            if (bySkill == true)
            {
                if (Param.SkillJumpReverse == 1)
                {
                    jumpPower = -5.0f;
                }
            }

            // On landing the position is snapped to the node, in case the tween left a small
            // error. A skill jump then ends the user's skill and detaches and replays the ice
            // effect at the new spot. A plain jump instead releases the server lock.
            transform.DOLocalJump(node.GetPosition(), jumpPower, 1, Constants.JUMP_DURATION).SetEase(Ease.Linear).OnComplete(() =>
            {
                FixChooseCenterNode();

                this.positionData.Pos = node.GetPosition();

                transform.localPosition = this.positionData.Pos;

                if (bySkill)
                {
                    MonoSingleton<CameraController>.Instance.ZoomOut();

                    if (Param.HideUsingSkill == 1 && this == usingSkillPawn)
                    {
                        AllRendererEnable(true);
                    }

                    if (usingSkillPawn == null || usingSkillPawn == this)
                    {
                        if (string.IsNullOrEmpty(Param.SkillMoveEnd) == false)
                        {
                            MonoSingleton<EffectMgr>.Instance.Play(Param.SkillMoveEnd, MonoSingleton<EffectMgr>.Instance.GetLocalPos(Param.SkillMoveEnd) + transform.localPosition);
                        }
                        Owner.EndUseSkill(true);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(usingSkillPawn.Param.SkillMoveEnd) == false)
                        {
                            MonoSingleton<EffectMgr>.Instance.Play(usingSkillPawn.Param.SkillTargetEnd, MonoSingleton<EffectMgr>.Instance.GetLocalPos(usingSkillPawn.Param.SkillTargetEnd) + transform.localPosition);
                        }
                        usingSkillPawn.Owner.EndUseSkill(true);
                    }

                    if (this.psIceHolding != null)
                    {
                        this.psIceHolding.transform.SetParent(null);
                        this.psIceHolding.Play();
                    }
                    else if (this.iceHoldingMoveOnMainPawn && this.MyCarriage != null && this.MyCarriage.OriginMainPawn.psIceHolding != null)
                    {
                        this.MyCarriage.OriginMainPawn.psIceHolding.transform.SetParent(null);
                        this.MyCarriage.OriginMainPawn.psIceHolding.Play();
                    }
                }
                else
                {
                    // usingSkillPaown이 null || Active인 상태가 아니어도 결국 Lock은 풀린다
                    MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                }
            }
            );
        }

        /// <summary>
        /// Called from AddPawn. It plays the skill user's target-start effect and refreshes the
        /// owner's UI and skill lock for this slot. It then jumps onto the parent's position
        /// carrying any ice effect. On landing it adds itself to the parent's carriage under the
        /// carriage's original main pawn and ends the parent owner's skill.
        /// </summary>
        private void JumpToParentPawn(Pawn parentPawn, Pawn usingSkillPawn, Player parentPawnOwner)
        {
            if (usingSkillPawn != null)
            {
                if (string.IsNullOrEmpty(usingSkillPawn.Param.SkillTargetStart) == false)
                {
                    MonoSingleton<EffectMgr>.Instance.Play(usingSkillPawn.Param.SkillTargetStart, GetPos());
                }
            }

            this.Owner.GetUIPlayerInfo().UpdatePlayerInfo(false, false);

            Owner.PlayUnLockSkill(this.Index);

            this.iceHoldingMoveOnMainPawn = false;

            if (this.psIceHolding != null)
            {
                this.psIceHolding.transform.SetParent(transform);
                Helper.InitialTransform(this.psIceHolding.gameObject, Vector3.zero, psIceHolding.transform.localRotation, Vector3.one);
            }
            else if (this.MyCarriage != null && this.MyCarriage.OriginMainPawn.psIceHolding != null)
            {
                this.iceHoldingMoveOnMainPawn = true;
                this.MyCarriage.OriginMainPawn.psIceHolding.transform.SetParent(transform);
                Helper.InitialTransform(MyCarriage.OriginMainPawn.psIceHolding.gameObject, Vector3.zero, MyCarriage.OriginMainPawn.psIceHolding.transform.localRotation, Vector3.one);
            }

            transform.DOLocalJump(parentPawn.transform.localPosition, 2.0f, 1, Constants.JUMP_DURATION).SetEase(Ease.Linear).OnComplete(() =>
            {
            if (this.psIceHolding != null)
            {
                this.psIceHolding.transform.SetParent(null);
                this.psIceHolding.Play();
            }
            else if (this.iceHoldingMoveOnMainPawn && this.MyCarriage != null && this.MyCarriage.OriginMainPawn.psIceHolding != null)
            {
                this.MyCarriage.OriginMainPawn.psIceHolding.transform.SetParent(null);
                this.MyCarriage.OriginMainPawn.psIceHolding.Play();
            }

                MonoSingleton<CameraController>.Instance.ZoomOut();

                parentPawn.MyCarriage.AddPawn(parentPawn.MyCarriage.OriginMainPawn, this);

                parentPawnOwner.EndUseSkill(true);
            }
        );
        }

        /// <summary>
        /// The Play methods for defence and dodge stop the old instance before starting a new one,
        /// so each field holds at most one running effect.
        /// </summary>
        ParticleSystem psDefence;
        ParticleSystem psDodge;
        ParticleSystem psNoUseSkill;
        ParticleSystem psAddManaPerAttack;
        List<Pawn> listTargetPawn;
        /// <summary>
        /// Stored by StartRangeAttack and read when the projectile lands.
        /// </summary>
        Pawn targetPawn;
        /// <summary>
        /// Overwritten on every SetNoMovement call. The release branch uses it to play the
        /// attacker's end effect.
        /// </summary>
        Pawn attackerPawn;

        [HideInInspector]
        public GameObject goTeamNode;
        /// <summary>
        /// A child needs ParentPawn to have a position to go to. Without one, this returns before
        /// anything changes. Active(true) will not show a completed pawn. In every other case the
        /// pawn ends as solo with a flag count of 1.
        /// </summary>
        public void SetAsSolo()
        {
            if (CombineState == eCombineState.Child)
            {
                if (ParentPawn == null)
                {
                    return;
                }

                transform.position = ParentPawn.GetPos();

                Active(true);
            }
            CombineState = eCombineState.None;
            flag.ShowFlag(1);
        }

        public void SetAsParent()
        {
            CombineState = eCombineState.Parent;
            // The flag shows how many pawns the carriage holds, so call SetCarriage before this.
            this.flag.ShowFlag(MyCarriage.GetPawnCount());
        }

        /// <summary>
        /// Removes the pawn from its own recorded node, hides its UI card and deactivates it.
        /// OnDisable then hides the child-count label.
        /// </summary>
        public void SetAsChild(Carriage carriage)
        {
            CombineState = eCombineState.Child;
            SetCarriage(carriage); // 당장 필요하지 않지만 다시 솔로 플레이로 돌아갈 때 필요해지며 그때 부모 판에 세팅됨 
            ParentPawn = carriage.OriginMainPawn;

            positionData.CurNode.DeletePawn(this);

            Owner.ShowUIPawn(Index, false);

            Active(false);
        }

        public void SetFlagCount(int count)
        {
            flag.ShowFlag(count);
        }
        // 리셋 타임에 호출됨
        public void BackToRoot()
        {
            // Used when the game resets. State is written directly so even a completed pawn
            // returns to None. Position goes back to the start and all buffs and their effects are
            // cleared. The no-skill marker is only removed once the owner's penalty has run out.
            // SkillCoolTime and ParentPawn are left as they are.
            MyCarriage = null;
            State = eState.None;
            CombineState = eCombineState.None;

            positionData.CurNode = MonoSingleton<Board>.Instance.rootNode;
            positionData.PrevNode = null;
            positionData.ChooseCenterNode = null;

            // Writes the start position to both the record and the world position in one
            // statement.
            this.positionData.Pos = this.transform.position = MonoSingleton<Board>.Instance.GetStartPos();
            this.transform.localRotation = Quaternion.Euler(0, 45, 0);

            if (foothold != null)
            {
                foothold.FlipX(false);
            }

            EndStealth();
            EndNoMovement();
            SetDefenceACS(0);
            SetDefenceAttack(0);
            if (Owner != null && Owner.RemainNoUseSkill <= 0)
            {
                EndNoUseSkill();
            }

            if (flag != null)
            {
                flag.ShowFlag(1);
            }

            aniEvent.InitTransform(true);
            Active(false);
        }

        /// <summary>
        /// The current node decides the outcome. deminingOnly is passed through unchanged.
        /// </summary>
        public void StepOnMine(bool deminingOnly = false)
        {
            positionData.CurNode.StepOnMine(this, deminingOnly);
        }

        /// <summary>
        /// Returns the Win animation length from PlayAni so callers can wait for it. Pooled Poison
        /// and Blood effects are cleared only when endGame is true.
        /// </summary>
        public float Win(bool endGame = false)
        {
            if (this.flag != null)
            {
                this.flag.Hide();
            }

            if (endGame)
            {
                MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("Poison", 0.0f);
                MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("Blood", 0.0f);
            }

            StopIceHolding();

            return aniEvent.PlayAni(eAnimation.Win);
        }

        /// <summary>
        /// Unlike Win, this always clears the pooled Poison and Blood effects.
        /// </summary>
        public void Lose()
        {
            if (this.flag != null)
            {
                this.flag.Hide();
            }

            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("Poison", 0.0f);
            MonoSingleton<EffectMgr>.Instance.ReturnAllObjsToPool("Blood", 0.0f);

            StopIceHolding();

            aniEvent.PlayAni(eAnimation.Lose);
        }

        /// <summary>
        /// A repeated tap while Win is still playing is ignored. Otherwise any pending Invoke is
        /// cancelled, so an earlier Idle cannot cut the new animation short, and Idle is scheduled
        /// for when Win ends.
        /// </summary>
        public void PlayLobbySelectAnim()
        {
            eAnimation eSelect = eAnimation.Win;
            if (aniEvent.IsCurrentAniPlaying(eSelect))
            {
                return;
            }

            CancelInvoke();

            float delay = aniEvent.PlayAni(eSelect);

            Invoke("EndLobbySelectAnim", delay);
        }

        void EndLobbySelectAnim()
        {
            aniEvent.PlayAni(eAnimation.Idle);
        }

        /// <summary>
        /// Saved by Attack; EndAttack jumps back to it. Attack must therefore run before EndAttack.
        /// </summary>
        Vector3 beforeAttackPos = Vector3.zero;
        /// <summary>
        /// Lunges 1.1 units along the pawn's right axis in a 0.3-second hop of height 0.25 and
        /// turns to -45 degrees. After landing it fixes the center choice and starts the attack
        /// animation, which returns the pawn on its own.
        /// </summary>
        public void Attack()
        {
            State = eState.Attack;

            beforeAttackPos = transform.localPosition;

            Vector3 targetPos = beforeAttackPos + transform.right * 1.1f;
            transform.localRotation = Quaternion.Euler(0.0f, -45.0f, 0.0f);

            float delay = 0.3f;

            transform.DOLocalJump(targetPos, 0.25f, 1, delay).SetEase(Ease.Linear).OnComplete(()=>
                {
                    FixChooseCenterNode();
                    StartAttackAni();
                });
        }

        /// <summary>
        /// The polling coroutine is started by name. ResetPawn's StopAllCoroutines stops it along
        /// with the rest.
        /// </summary>
        void StartAttackAni()
        {
            aniEvent.PlayAni(eAnimation.Attack);
            StartCoroutine("CheckEndAttack");
        }

        /// <summary>
        /// Checks once per frame until the current animation stops playing, then runs the return
        /// hop.
        /// </summary>
        IEnumerator CheckEndAttack()
        {
            while (aniEvent.IsCurrentAniPlaying(false))
            {
                yield return null;
            }

            EndAttack();
        }

        /// <summary>
        /// Hides the attack props and then reports the attack. The "Attack" frame event in
        /// AnimationEvent reports it without hiding the props.
        /// </summary>
        public void EvtAttack()
        {
            ShowAtkObjs(false);
            Owner.OnAttack(this);
        }

        /// <summary>
        /// Return hop of 0.3 seconds to the saved position. When it finishes, the pawn is back in
        /// State None, faces 45 degrees and plays Idle.
        /// </summary>
        public void EndAttack()
        {
            float delay = 0.3f;

            transform.DOLocalJump(beforeAttackPos, 0.25f, 1, delay).SetEase(Ease.Linear).OnComplete(()=>
                {
                    State = eState.None;
                    transform.localRotation = Quaternion.Euler(0.0f, 45.0f, 0.0f);
                    aniEvent.PlayAni(eAnimation.Idle);
                });
        }

        /// <summary>
        /// Returns the Hit animation length. The callback replaces any one still pending and is run
        /// once by OnHit.
        /// </summary>
        public float Hit(Callback callback = null)
        {
            float delay = aniEvent.PlayAni(eAnimation.Hit);

            callbackAfterHit = callback;

            return delay;
        }

        /// <summary>
        /// Sends cards back, removes the pawn from its node, tells the carriage it was hit, then
        /// runs and clears the stored callback. A parent sends a card for every pawn in its
        /// carriage to this position; any other pawn sends only its own.
        /// </summary>
        public void OnHit()
        {
            Owner.GetUIPlayerInfo().PlayEffDie(Index);

            Vector3 pos = transform.localPosition;

            if (CombineState == eCombineState.Parent)
            {
                HashSet<Pawn>.Enumerator pawnIterator = MyCarriage.GetPawnIterator();
                while (pawnIterator.MoveNext())
                {
                    Owner.StartCoroutine(SetUIPawnCardPosition(pawnIterator.Current, pos, false));
                }
            }
            else
            {
                Owner.StartCoroutine(SetUIPawnCardPosition(this, pos, false));
            }

            //꼭 이동 후 위치해 있는게 아니더라도 이렇게 CurNode로 위치를 결정함
            positionData.CurNode.DeletePawn(this);
            // Runs before the callback, so code in the callback sees the carriage already updated.
            MyCarriage.UnderAttack();

            if (callbackAfterHit != null)
            {
                callbackAfterHit();
                callbackAfterHit = null;
            }

            Owner.UpdateSkillInfo(false, false);
        }

        /// <summary>
        /// Runs on whichever MonoBehaviour started it; callers start it on the Owner. The
        /// 0.25-second wait comes before the owner moves the card.
        /// </summary>
        IEnumerator SetUIPawnCardPosition(Pawn pawn, Vector3 pos, bool complete)
        {
            yield return new WaitForSeconds(0.25f);
            Owner.SetUIPawnCardPosition(pawn, pos, complete);
        }

        /// <summary>
        /// Shows or hides the effect object rather than playing or stopping the particles.
        /// </summary>
        public void PlayStealthEffect(bool play)
        {
            if (psStealth != null)
            {
                psStealth.gameObject.SetActive(play);
            }
        }

        public void SetStealth(int remainTurn)
        {
            // 은신은 2턴 지속하지만 실제로는 1과 1/2라운드가 되야 되기 때문에 이런 처리
            int value = (remainTurn == 0) ? 0 : 1;
            // Example with 2 players: remainTurn 4 gives RemainStealthTurn 2, and remainTurn 1
            // gives 0 by integer division while Stealth is still true.
            Stealth = (value == 1) ? true : false;

            // 1과 1/2라운드가 되기 때문에 2로 나눠준다
            RemainStealthTurn = remainTurn / MonoSingleton<GameMgr>.Instance.GetPlayerCount();

            if (Stealth)
            {
                PlayStealthEffect(true);
                MonoSingleton<BasePlayScene>.Instance.AddStealthPawnToAllPlayer(this);
            }
            else
            {
                PlayStealthEffect(false);
                MonoSingleton<BasePlayScene>.Instance.DeleteStealthPawnToAllPlayer(this);
            }
        }

        // 서버로부터 응답받은 후 변경 하는 것이 아니라 그냥 true로 변경
        public void SetStealth()
        {
            Stealth = true;
            PlayStealthEffect(true);
        }

        /// <summary>
        /// Does not remove the pawn from other players' stealth lists or reset RemainStealthTurn.
        /// </summary>
        public void EndStealth()
        {
            Stealth = false;
            PlayStealthEffect(false);
        }

        // 포지션 체인지되면서 2초 정도 주욱 가다가 자리잡는 모션
        public void PositionChange(sPositionData positionData, bool showEff, string effName)
        {
            StartCoroutine(StartPositionChange(positionData, showEff, effName));
        }

        /// <summary>
        /// After a one-second wait, the given data is copied field by field, so the caller's object
        /// is not kept. Dir is not copied. Group membership moves with the carriage's original main
        /// pawn, which needs MyCarriage. A one-height jump of POSITION_CHANGE_DURATION follows,
        /// with an optional effect at the pawn's center, and the pawn then snaps to the exact spot.
        /// </summary>
        IEnumerator StartPositionChange(sPositionData positionData, bool showEff, string effName)
        {
            yield return new WaitForSeconds(1.0f);
            this.positionData.CurNode.DeletePawn(MyCarriage.OriginMainPawn);
            this.positionData.CurNode = positionData.CurNode;
            this.positionData.PrevNode = positionData.PrevNode;
            this.positionData.ChooseCenterNode = positionData.ChooseCenterNode;
            this.positionData.Pos = positionData.Pos;
            Vector3 destPos = new Vector3(this.positionData.Pos.x, this.positionData.Pos.y, this.positionData.Pos.z);
            this.positionData.CurNode.AddPawn(MyCarriage.OriginMainPawn);

            transform.DOLocalJump(destPos, 1.0f, 1, Constants.POSITION_CHANGE_DURATION).SetEase(Ease.Linear).OnComplete(() =>
            {
                if (showEff && !string.IsNullOrEmpty(effName))
                {
                    MonoSingleton<EffectMgr>.Instance.Play(effName, GetCenterPos());
                }
                transform.localPosition = destPos;
            });
        }

        /// <summary>
        /// Detaches the effect from any parent before handing it to EffectMgr.Stop, then drops the
        /// reference so a later freeze creates a new one.
        /// </summary>
        void StopIceHolding()
        {
            if (psIceHolding == null)
            {
                return;
            }

            psIceHolding.transform.SetParent(null);
            MonoSingleton<EffectMgr>.Instance.Stop(psIceHolding);
            psIceHolding = null;
        }

        /// <summary>
        /// Turns the pawn cannot move. Any value above zero makes IsNoMovement true and counts as a
        /// debuff. Only SetNoMovement, EndNoMovement and Awake write it.
        /// </summary>
        int remainNoMovementTurn = 0;
        public void SetNoMovement(int remainTurn, Pawn attacker)
        {
            // attackerPawn is overwritten first, so the release branch below plays an end effect
            // only if the caller passes the attacker again.
            remainNoMovementTurn = remainTurn;

            attackerPawn = attacker;

            if (remainTurn > 0)
            {
                // With an attacker, its target-start effect plays and a holding effect is created
                // only if none exists yet. The attacker's skill ends with false, and the server
                // unlock is delayed by the start effect's duration.
                if (attackerPawn != null)
                {
                    ParticleSystem ps = MonoSingleton<EffectMgr>.Instance.Play(attackerPawn.Param.SkillTargetStart, MonoSingleton<EffectMgr>.Instance.GetLocalPos(attackerPawn.Param.SkillTargetStart) + GetPos());
                    if (psIceHolding == null)
                    {
                        psIceHolding = MonoSingleton<EffectMgr>.Instance.Play(attackerPawn.Param.SkillTargetHolding, MonoSingleton<EffectMgr>.Instance.GetLocalPos(attackerPawn.Param.SkillTargetHolding) + GetPos(), true);
                    }

                    attacker.Owner.EndUseSkill(false);
                    MonoSingleton<BasePlayScene>.Instance.StartCoroutine(MonoSingleton<BasePlayScene>.Instance.DelayUnlock(ps.main.duration));
                }
                else
                {
                    // Without an attacker, any existing holding effect is replaced by the generic
                    // IceHolding effect.
                    StopIceHolding();
                    psIceHolding = MonoSingleton<EffectMgr>.Instance.Play("IceHolding", MonoSingleton<EffectMgr>.Instance.GetLocalPos("IceHolding") + GetPos(), true);
                }
            }
            else
            {
                // Zero or fewer turns releases the server lock at once, then stops the holding
                // effect and plays the attacker's end effect when there is one.
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
                if (psIceHolding != null)
                {
                    psIceHolding.transform.SetParent(null);
                    MonoSingleton<EffectMgr>.Instance.Stop(psIceHolding);
                    psIceHolding = null;
                    if (attackerPawn != null)
                    {
                        MonoSingleton<EffectMgr>.Instance.Play(attackerPawn.Param.SkillTargetEnd, MonoSingleton<EffectMgr>.Instance.GetLocalPos(attackerPawn.Param.SkillTargetEnd) + GetPos());
                    }
                }
            }
        }

        /// <summary>
        /// Clears the freeze silently: no server unlock and no end effect, unlike SetNoMovement
        /// with zero turns.
        /// </summary>
        public void EndNoMovement()
        {
            remainNoMovementTurn = 0;
            StopIceHolding();
        }

        /// <summary>
        /// Restarting through EndEffDefence keeps a single Defence effect attached, even on
        /// repeated calls.
        /// </summary>
        public void PlayEffDefence()
        {
            EndEffDefence();
            psDefence = MonoSingleton<EffectMgr>.Instance.AttachPlay("Defence", transform, Vector3.zero, false);
        }

        public void EndEffDefence()
        {
            if (psDefence != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psDefence);
                psDefence = null;
            }
        }

        public void PlayEffDodge()
        {
            EndEffDodge();
            psDodge = MonoSingleton<EffectMgr>.Instance.AttachPlay("Dodge", transform, Vector3.zero, false);
        }

        public void EndEffDodge()
        {
            if (psDodge != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psDodge);
                psDodge = null;
            }
        }

        /// <summary>
        /// Example: 2 turns stores 2 and attaches the Defence effect, so IsInvincible is true. 0
        /// stores 0 and removes it.
        /// </summary>
        public void SetDefenceACS(int remainTurn)
        {
            RemainDefenceACSTurn = remainTurn;
            if (remainTurn > 0)
            {
                PlayEffDefence();
            }
            else
            {
                EndEffDefence();
            }
        }

        /// <summary>
        /// Example: a count of 1 shows Dodge and IsDefenceAttack is true. 0 removes it.
        /// </summary>
        public void SetDefenceAttack(int count)
        {
            DefenceAttackCount = count;
            if (count > 0)
            {
                PlayEffDodge();
            }
            else
            {
                EndEffDodge();
            }
        }

        /// <summary>
        /// Attaches the Poison marker slightly up and to the side, then asks the owner to lock this
        /// slot with the true flag.
        /// </summary>
        public void SetNoUseSkill()
        {
            psNoUseSkill = MonoSingleton<EffectMgr>.Instance.AttachPlay("Poison", transform, new Vector3(0.2f, 0.7f, 0.0f), false);
            Owner.PlayLockSkill(Index, true);
        }

        /// <summary>
        /// If the skill is usable right away, the slot unlocks immediately. If the pawn is off the
        /// board, the lock is replayed with false. If the pawn is on the board but the skill is not
        /// usable, the slot is left alone. The Poison marker is removed in every case.
        /// </summary>
        public void EndNoUseSkill()
        {
            if(IsActivateSkill())
            {
                Owner.UnlockSkillImmediate(Index);
            }
            else if(IsOnBoard() == false)
            {
                Owner.PlayLockSkill(Index, false);
            }
            
            if (psNoUseSkill != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psNoUseSkill);
                psNoUseSkill = null;
            }
        }

        public bool IsInvincible()
        {
            if (RemainDefenceACSTurn > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Allies of the given team never count as invincible; only turns above zero protect
        /// against other teams.
        /// </summary>
        public bool IsInvincible(int teamIndex)
        {
            if (Owner.TeamIndex == teamIndex)
                return false;

            if (RemainDefenceACSTurn > 0)
                return true;

            return false;
        }

        public bool IsDefenceAttack()
        {
            if (DefenceAttackCount > 0)
                return true;

            return false;
        }

        /// <summary>
        /// Allies of the given team are never dodged; only a count above zero matters against other
        /// teams.
        /// </summary>
        public bool IsDefenceAttack(int teamIndex)
        {
            if (Owner.TeamIndex == teamIndex)
                return false;

            if (DefenceAttackCount > 0)
                return true;

            return false;
        }

        /// <summary>
        /// The existing Blood effect is always stopped first, so passing false simply removes it
        /// and true replaces it.
        /// </summary>
        public void SetAddManaPerAttack(bool set)
        {
            StopEffBlood();
            if (set == true)
            {
                psAddManaPerAttack = MonoSingleton<EffectMgr>.Instance.AttachPlay("Blood", transform, Vector3.zero, false);
            }
        }

        void StopEffBlood()
        {
            if (psAddManaPerAttack != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psAddManaPerAttack);
                psAddManaPerAttack = null;
            }
        }

        /// <summary>
        /// An unknown id does nothing. Otherwise the pawn is shown, snapped to the node and
        /// registered on it. PrevNode and any earlier node membership are left as they were.
        /// </summary>
        public void SetPosition(int nodeId)
        {
            Node node = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            if (node == null)
            {
                return;
            }

            Active(true);

            this.positionData.Pos = transform.localPosition = node.GetPosition();
            positionData.CurNode = node;
            node.AddPawn(this);
        }

        /// <summary>
        /// Takes CurNode and ChooseCenterNode from the data but does not register the pawn on the
        /// node or change PrevNode.
        /// </summary>
        public void SetPosition(sPositionData data)
        {
            Active(true);

            this.positionData.Pos = transform.localPosition = data.CurNode.GetPosition();
            positionData.CurNode = data.CurNode;
            positionData.ChooseCenterNode = data.ChooseCenterNode;
        }

        /// <summary>
        /// In the tutorial, any active pawn counts, even before other checks. Otherwise a pawn that
        /// has not left the start, a child or a completed pawn is not on a node.
        /// </summary>
        public bool IsOnNode()
        {
            if (MonoSingleton<GameMgr>.Instance.IsTutorial() && this.gameObject.activeSelf)
            {
                return true;
            }

            if (positionData.PrevNode == null || CombineState == eCombineState.Child || State == eState.Complete)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A pawn still at the start, with PrevNode null, never counts as on a mine, even if its
        /// node is mined.
        /// </summary>
        public bool IsOnMine()
        {
            if (positionData.CurNode.MineOn == false)
            {
                return false;
            }

            if (positionData.PrevNode == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// While the cooldown runs, nothing happens. Otherwise the skill type decides: some types
        /// send the request at once with -2 as the last argument, and others open a selection step
        /// on the owner. Every path that passes the cooldown, including an unlisted type, then
        /// starts a 3-turn cooldown and calls Owner.UseSkill.
        /// </summary>
        public void UseSkill()
        {
            if (SkillCoolTime > 0)
            {
                return;
            }

            if (ParamSkill.SkillType == (int)eSkillType.Teleportation ||
                ParamSkill.SkillType == (int)eSkillType.MoveToShortcut ||
                ParamSkill.SkillType == (int)eSkillType.MoveForward)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(ParamSkill.Index, (sbyte)this.Index, (sbyte)Owner.Slot, (sbyte)this.Index, -2);
                // A child is hidden, so the camera follows the carriage's main pawn instead.
                if (CombineState == eCombineState.Child)
                {
                    MonoSingleton<CameraController>.Instance.Follow(MyCarriage.MainPawn.gameObject, this);
                }
                else
                {
                    MonoSingleton<CameraController>.Instance.Follow(this.gameObject, this);
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Separation)
            {
                Owner.PrepareSkillSeparate(this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.LineCombine)
            {
                Owner.PrepareLineCombine(this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.AutoCombine)
            {
                Owner.PrepareSkillCombine(this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.DiceCurse ||
                     ParamSkill.SkillType == (int)eSkillType.DiceSmallerValue)
            {
                Owner.PrepareSelectPlayer(this, "play_select_dice_curse_player");
            }
            else if (ParamSkill.SkillType == (int)eSkillType.RangedAttack ||
                     ParamSkill.SkillType == (int)eSkillType.LeapAttack)
            {
                Owner.PrepareSkillSelectOpponent(this, "play_select_ranged_attack_target_pawn");
            }
            else if (ParamSkill.SkillType == (int)eSkillType.LineAttack)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(ParamSkill.Index, (sbyte)this.Index, (sbyte)Owner.Slot, (sbyte)this.Index, -2);
                MonoSingleton<CameraController>.Instance.ZoomOut();
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Net)
            {
                Owner.PrepareNoMovement(Player.eSelectPawnState.Opponent, this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.DiceDouble ||
                     ParamSkill.SkillType == (int)eSkillType.DiceBack ||
                     ParamSkill.SkillType == (int)eSkillType.DiceLargerValue ||
                     ParamSkill.SkillType == (int)eSkillType.Invincible ||
                     ParamSkill.SkillType == (int)eSkillType.RefillMana ||
                     ParamSkill.SkillType == (int)eSkillType.ScopeAttack ||
                     ParamSkill.SkillType == (int)eSkillType.MoveForwardAll ||
                     ParamSkill.SkillType == (int)eSkillType.MoveToOutside ||
                     ParamSkill.SkillType == (int)eSkillType.EvadeAttack ||
                     ParamSkill.SkillType == (int)eSkillType.CoercionMoveAll ||
                     ParamSkill.SkillType == (int)eSkillType.OneMoreRoll)
            {                
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(ParamSkill.Index, (sbyte)this.Index, (sbyte)Owner.Slot, (sbyte)this.Index, -2);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.NoUseSkill ||
                     ParamSkill.SkillType == (int)eSkillType.ConsumeMana ||
                     ParamSkill.SkillType == (int)eSkillType.ManaRemove)
            {
                Owner.PrepareSelectPlayer(this, "play_select_player");
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Flypaper)
            {
                Owner.PrepareInstallNode(this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.CoercionMove)
            {
                Owner.PrepareSkillSelectPawnToMove(this, null);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.PositionChange)
            {
                Owner.PreparePositionChange(Player.eSelectPawnState.All, this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Vision)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReqUseSkill(ParamSkill.Index, (sbyte)this.Index, (sbyte)Owner.Slot, (sbyte)this.Index, -2);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.ReleaseBuff)
            {
                Owner.PrepareSkillReleaseBuff(this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.DragToMe)
            {
                Owner.PrepareSkillSelectPawnToMove(this, this);
            }
            else if (ParamSkill.SkillType == (int)eSkillType.MoveBack3)
            {
                Owner.PrepareSkillSelectOpponent(this, NJGLocalization.Get("play_select_move_back_3_target_pawn"));
            }

            // Set after dispatch, so a selection step opened above has already started before the
            // cooldown begins.
            SkillCoolTime = 3;

            Owner.SetUsingSkillPawn(this);
            Owner.UseSkill(ParamSkill.SkillType, ParamSkill.CostMana);
        }

        /// <summary>
        /// Example: 2 becomes 1. At 0 or below, the call changes nothing.
        /// </summary>
        public void CheckSkillCoolTime()
        {
            if (SkillCoolTime <= 0)
            {
                return;
            }

            SkillCoolTime -= 1;
        }

        public void SetSkillCoolTime(int skillCoolTime)
        {
            SkillCoolTime = skillCoolTime;
        }

        /// <summary>
        /// With no carriage, it returns false. The shared gate needs None, EndMove or Attack state,
        /// an off-cooldown skill, enough owner mana and no owner penalty. A non-child also needs
        /// its main pawn to have a PrevNode, and a child is exempt from that. Each skill type then
        /// has its own condition, and unlisted types stay false.
        /// </summary>
        public bool IsActivateSkill()
        {
            if (MyCarriage == null)
            {
                return false;
            }
            Node node = MyCarriage.OriginMainPawn.GetPrevNode();
            bool activate = false;

            // 대기/이동 종료/공격 상태가 아니거나, 보드 위에 없거나, 쿨타임·마나 부족·스킬 봉인 중이면 사용 불가
            if ((State != eState.EndMove && State != eState.None && State != eState.Attack) ||
                (CombineState != eCombineState.Child && node == null) ||
                SkillCoolTime > 0 || Owner.Mana < SkillMana|| Owner.RemainNoUseSkill > 0)
            {
                return activate;
            }

            if (ParamSkill.SkillType == (int)eSkillType.MoveForward ||
                ParamSkill.SkillType == (int)eSkillType.DiceCurse ||
                ParamSkill.SkillType == (int)eSkillType.RefillMana ||
                ParamSkill.SkillType == (int)eSkillType.Invincible ||
                ParamSkill.SkillType == (int)eSkillType.NoUseSkill ||
                ParamSkill.SkillType == (int)eSkillType.ConsumeMana)
            {
                activate = true;
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Teleportation)
            {
                int curNodeId = GetCurNodeId();
                // Example: on node 0, 5, 10 or 20 teleport is refused; on node 7 it is allowed.
                switch (curNodeId)
                {
                    case 0: break;
                    case 5: break;
                    case 10: break;
                    case 20: break;
                    default: activate = true; break;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.MoveToShortcut)
            {
                // Nodes 19 and 26 refuse the shortcut; every other node allows it.
                switch (GetCurNodeId())
                {
                    case 19: break;
                    case 26: break;
                    default: activate = true; break;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Separation)
            {
                List<Pawn> findPawns = Owner.FindCombinePawns(Player.eSelectPawnState.Opponent);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.LineCombine)
            {
                List<Pawn> findPawns = Owner.GetMyPawnInSameLine(this);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.AutoCombine)
            {
                List<Pawn> findPawns = Owner.GetWaitingPawn();
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;                    
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.DiceDouble ||
                     ParamSkill.SkillType == (int)eSkillType.DiceBack ||
                     ParamSkill.SkillType == (int)eSkillType.DiceLargerValue ||
                     ParamSkill.SkillType == (int)eSkillType.DiceSmallerValue)
            {
                // Dice skills are refused while the owner is under a dice curse.
                if (Owner.DiceCurse == false)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.RangedAttack ||
                     ParamSkill.SkillType == (int)eSkillType.LeapAttack ||
                     ParamSkill.SkillType == (int)eSkillType.Net)
            {
                List<Pawn> findPawns = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Flypaper)
            {
                if (MonoSingleton<Board>.Instance.HasEmptyNode())
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.ScopeAttack)
            {
                // Looks for an enemy within range 2 first with the last argument false, then with
                // true, and finally for a target on the same node.
                activate = MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(this, GetCurNode(), 2, 0, false);
                if (activate == false)
                {
                    activate = MonoSingleton<Board>.Instance.FindNearbyEnemyPawn(this, GetCurNode(), 2, 0, true);
                    if (activate == false)
                    {
                        List<Pawn> pawns = GetCurNode().GetTargetPawn(this);
                        if (pawns != null && pawns.Count > 0)
                        {
                            activate = true;
                        }
                    }
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.LineAttack)
            {
                List<Pawn> findPawns = Owner.GetOpponentPawnInSameLine(this);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.CoercionMove ||
                     ParamSkill.SkillType == (int)eSkillType.MoveForwardAll ||
                     ParamSkill.SkillType == (int)eSkillType.CoercionMoveAll)
            {
                List<Pawn> findPawns = Owner.FindActivePawns(Player.eSelectPawnState.All, null);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Vision)
            {
                List<Pawn> findPawns = Owner.FindStealthPawn(Player.eSelectPawnState.Opponent);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.ReleaseBuff)
            {
                List<Pawn> findPawns = Owner.FindActivePawns(Player.eSelectPawnState.All, null);                
                if (findPawns != null && findPawns.Count > 0)
                {
                    // 버프가 하나라도 걸려 있는 아군이 있는지 체크
                    for (int i = 0; i < findPawns.Count; i++)
                    {
                        if(findPawns[i].HasBuffOrDebuff())
                        {
                            activate = true;
                            break;
                        }
                    }
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.PositionChange ||
                     ParamSkill.SkillType == (int)eSkillType.DragToMe)
            {
                List<Pawn> findPawns = Owner.FindActivePawns(Player.eSelectPawnState.All, this);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.MoveToOutside)
            {
                List<Pawn> findPawns = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
                if (findPawns != null && findPawns.Count > 0)
                {
                    activate = false;
                    //바깥에 있는 적있는지 체크
                    for (int i = 0; i < findPawns.Count; i++)
                    {
                        // Example: an opponent on node 20 or higher allows the skill; every
                        // opponent below 20 leaves it false.
                        if(findPawns[i].GetCurNodeId() >= 20)
                        {
                            activate = true;
                            break;
                        }
                    }
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.EvadeAttack)
            {
                if (DefenceAttackCount < 2)
                {
                    activate = true;
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.MoveBack3)
            {
                List<Pawn> findPawns = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
                if (findPawns != null && findPawns.Count > 0)
                {
                    // 1번 노드보다 앞에 있는 적이 있는지 체크
                    for (int i = 0; i < findPawns.Count; i++)
                    {
                        // Example: an opponent on node 1 does not count, but one on node 2 does.
                        if (findPawns[i].GetCurNodeId() > 1)
                        {
                            activate = true;
                            break;
                        }
                    }
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.ManaRemove)
            {
                List<Player> players = MonoSingleton<BasePlayScene>.Instance.GetAllPlayers();
                for(int i = 0; i < players.Count; i++)
                {
                    if(players[i] == Owner)
                    {
                        continue;
                    }

                    // Any other player with at least 1 mana is enough; the owner's own mana is
                    // ignored.
                    if(players[i].Mana >= 1.0f)
                    {
                        activate = true;
                        break;
                    }
                }
            }
            else if (ParamSkill.SkillType == (int)eSkillType.OneMoreRoll)
            {
                if (Owner.OneMoreRollCount < Constants.MAX_ROLL_COUNT)
                {
                    activate = true;
                }
            }

            return activate;
        }

        /// <summary>
        /// Shows the child if hidden; Active will not show a completed child. If this pawn is
        /// itself a child, the carriage's original main pawn becomes the parent. The carriage's
        /// MainPawn is passed as the skill user, so MyCarriage must be set.
        /// </summary>
        public void AddPawn(Pawn childPawn)
        {
            if (childPawn.IsActive() == false)
            {
                childPawn.Active(true);
            }

            Pawn parentPawn = this;
            if (CombineState == eCombineState.Child)
            {
                parentPawn = MyCarriage.OriginMainPawn;
            }

            Pawn usingSkillPawn = MyCarriage.MainPawn;
            childPawn.JumpToParentPawn(parentPawn, usingSkillPawn, Owner);
        }

        /// <summary>
        /// The carriage's MainPawn fires, aimed at the head of the target carriage's original main
        /// pawn. The target and the landing callback stay on this pawn.
        /// </summary>
        public void StartRangeAttack(Carriage targetCarriage)
        {
            targetPawn = targetCarriage.OriginMainPawn;
            MyCarriage.MainPawn.Fire(targetCarriage.OriginMainPawn.GetHeadPos(), EndRangeAttack);
        }

        public void StartRangeAttack(Pawn targetPawn)
        {
            this.targetPawn = targetPawn;
            Fire(targetPawn.GetHeadPos(), EndRangeAttack);
        }

        /// <summary>
        /// Runs when the projectile lands. The target plays Hit, and its OnHit later calls back to
        /// end this owner's skill.
        /// </summary>
        void EndRangeAttack()
        {
            targetPawn.Hit(OwnerEndUseSkill);
        }

        void OwnerEndUseSkill()
        {
            Owner.EndUseSkill(true);
        }

        /// <summary>
        /// The camera follows the projectile. It starts 8 units above the center of the carriage's
        /// main pawn, or above this pawn in the tutorial, and is given this pawn's scale.
        /// </summary>
        void Fire(Vector3 targetPos, ProjectileController.Callback callback)
        {
            MonoSingleton<CameraController>.Instance.Follow(projectile.gameObject, this);

            Vector3 offset = Vector3.zero;
            offset.y += 8.0f;

            if (MonoSingleton<GameMgr>.Instance.IsTutorial() == false)
            {
                projectile.Fire(MyCarriage.MainPawn.GetCenterPos() + offset, targetPos, transform.localScale, callback);
            }
            else
            {
                projectile.Fire(GetCenterPos() + offset, targetPos, transform.localScale, callback);
            }
        }

        /// <summary>
        /// Checks run in order. A completed pawn is off the board even in the tutorial, unlike
        /// IsOnNode. In the tutorial, any active pawn counts. A pawn with a PrevNode counts, and so
        /// does a child whose main pawn has one.
        /// </summary>
        public bool IsOnBoard()
        {
            if (State == eState.Complete)
            {
                return false;
            }

            if (MonoSingleton<GameMgr>.Instance.IsTutorial() && this.gameObject.activeSelf)
            {
                return true;
            }

            if (IsPrevNodeNull() == false && State != eState.Complete)
            {
                return true;
            }

            if (CombineState == eCombineState.Child && MyCarriage.OriginMainPawn.IsPrevNodeNull() == false)
            {
                return true;
            }

            return false;
        }

        public void ResetPawn()
        {
            // Pending coroutines (delayed jumps, card moves, attack polling) are stopped before
            // the reset, so none of them acts on the reset pawn.
            StopAllCoroutines();
            BackToRoot();

            if (hudChildNum != null)
            {
                hudChildNum.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets both current and previous node to the given node, so the pawn counts as on the
        /// board right away. The center choice comes from the board, and the pawn snaps to the
        /// node.
        /// </summary>
        public void SetPositionData(int nodeId)
        {
            positionData.CurNode = MonoSingleton<Board>.Instance.GetNodeById(nodeId);
            positionData.CurNode.AddPawn(this);
            positionData.PrevNode = positionData.CurNode;
            positionData.ChooseCenterNode = MonoSingleton<Board>.Instance.FindChooseCenterNode(nodeId);
            transform.localPosition = positionData.Pos = positionData.CurNode.GetPosition();
        }

        /// <summary>
        /// Picks the automatic check for this skill type; several types share one helper. Helpers
        /// may store their chosen target pawn, node or player slot on the Owner for later use.
        /// Unlisted types return false.
        /// </summary>
        public bool CheckAutoSkill()
        {
            switch ((eSkillType)ParamSkill.SkillType)
            {
                case eSkillType.MoveToShortcut:
                    return CheckAutoSkillToShortcut();
                case eSkillType.MoveForward:
                    return CheckAutoSkillMoveForward();
                case eSkillType.Teleportation:
                    return CheckAutoSkillTeleportation();
                case eSkillType.Separation:
                    return CheckAutoSkillRangedAttack(true, false);
                case eSkillType.LineCombine:
                    return CheckAutoSkillLineCombine();
                case eSkillType.AutoCombine:
                    return CheckAutoSkillCombine();
                case eSkillType.DiceLargerValue:
                case eSkillType.OneMoreRoll:
                case eSkillType.DiceDouble:
                    return CheckAutoSkillDiceDouble();
                case eSkillType.DiceSmallerValue:
                case eSkillType.DiceCurse:
                case eSkillType.NoUseSkill:
                    return CheckAutoSkillDiceCurse(false);
                case eSkillType.DiceBack:
                    return CheckAutoSkillDiceBack();
                case eSkillType.Invincible:
                case eSkillType.EvadeAttack:
                    return CheckAutoSkillInvincible();
                case eSkillType.RefillMana:
                    return CheckAutoSkillRefillManaOnAttack();
                case eSkillType.LeapAttack:
                case eSkillType.RangedAttack:
                case eSkillType.MoveBack3:
                    return CheckAutoSkillRangedAttack(false, false);
                case eSkillType.LineAttack:
                    return CheckAutoSkillLineAttack();
                case eSkillType.Net:
                    return CheckAutoSkillNet();
                case eSkillType.ScopeAttack:
                    return CheckAutoSkillScopeAttack();
                case eSkillType.ManaRemove:
                    return CheckAutoSkillDiceCurse(true);
                case eSkillType.Flypaper:
                    return CheckAutoSkillFlypaper();
                case eSkillType.CoercionMove:
                case eSkillType.CoercionMoveAll:
                    return CheckAutoSkillCoercionMove();
                case eSkillType.PositionChange:
                    return CheckAutoSkillPositionChange();
                case eSkillType.Vision:
                    return CheckAutoSkillVision();
                case eSkillType.ReleaseBuff:
                    return CheckAutoSkillReleaseBuff();
                case eSkillType.DragToMe:
                    return CheckAutoSkillRangedAttack(false, true);
                case eSkillType.MoveForwardAll:
                    return CheckAutoSkillMoveForwardAll();
                case eSkillType.MoveToOutside:
                    return CheckAutoSkillMoveToOutside();
                case eSkillType.ConsumeMana:
                    return CheckAutoSkillDiceCurse(true);
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when the straight next node exists and has a diagonal branch, holds one of this
        /// team's pawns, or has id 15; also true when the current node has its own diagonal.
        /// </summary>
        bool CheckAutoSkillMoveForward()
        {
            Node curNode = GetCurNode();
            if (curNode.straightLine != null &&
                (curNode.straightLine.diagonalLine != null || curNode.straightLine.GetMyTeamPawn(this) != null || curNode.straightLine.id == 15))
            {
                return true;
            }

            if (curNode.diagonalLine != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Refused at the root, on a center-choice node, on a node with two or more parents, on
        /// node 21, or within 3 steps of the end. Example: 3 steps left gives false and 4 gives
        /// true if nothing else applies.
        /// </summary>
        bool CheckAutoSkillToShortcut()
        {
            Node curNode = GetCurNode();
            if (curNode == null || curNode == MonoSingleton<Board>.Instance.rootNode)
            {
                return false;
            }

            int length = MonoSingleton<Board>.Instance.GetLengthToEnd(curNode, false);
            if (curNode.chooseCenterPath || curNode.parents.Length >= 2 || curNode.id == 21 || length <= 3)
            {
                return false;
            }

            return true;
        }

        bool CheckAutoSkillLineCombine()
        {
            List<Pawn> findPawns = Owner.GetMyPawnInSameLine(this);
            if (findPawns == null || findPawns.Count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Needs node 10 to exist and be free of mines, the pawn to be off the root, and at most 6
        /// steps left. Example: 6 gives true and 7 gives false.
        /// </summary>
        bool CheckAutoSkillTeleportation()
        {
            Node centerNode = MonoSingleton<Board>.Instance.GetNodeById(10);
            if (centerNode == null || centerNode.MineOn)
            {
                return false;
            }

            Node curNode = GetCurNode();
            if (curNode == null || curNode == MonoSingleton<Board>.Instance.rootNode)
            {
                return false;
            }

            int length = MonoSingleton<Board>.Instance.GetLengthToEnd(curNode, false);
            if (length > 6)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears any earlier target pawn. When on node 10 the length is measured without the
        /// center route. Example: 4 steps left gives true and 5 gives false.
        /// </summary>
        bool CheckAutoSkillCombine()
        {
            Owner.AutoSkillTargetPawn = null;

            bool useCenter = true;
            if (positionData.CurNode.id == 10)
            {
                useCenter = false;
            }

            int length = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, useCenter);
            if (length < 5)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Distance to the end must be 5 to 10 inclusive. Example: 4 gives false, 5 and 10 give
        /// true, 11 gives false.
        /// </summary>
        bool CheckAutoSkillDiceDouble()
        {
            bool useCenter = true;
            if (positionData.CurNode.id == 10)
            {
                useCenter = false;
            }

            int length = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, useCenter);
            if (length >= 5 && length <= 10)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Always true on node 1. Otherwise it is true when any parent node behind the pawn holds a
        /// target for it.
        /// </summary>
        bool CheckAutoSkillDiceBack()
        {
            if (positionData.CurNode.id == 1)
            {
                return true;
            }

            Node[] parents = positionData.CurNode.parents;
            for (int i = 0; i < parents.Length; i++)
            {
                List<Pawn> targetPawns = parents[i].GetTargetPawn(this);
                if (targetPawns.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True for 5 to 10 steps left, when the owner has two or more completed pawns, or when
        /// this carriage holds two or more pawns.
        /// </summary>
        bool CheckAutoSkillInvincible()
        {
            bool useCenter = true;
            if (positionData.CurNode.id == 10)
            {
                useCenter = false;
            }

            int length = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, useCenter);
            if (length >= 5 && length <= 10)
            {
                return true;
            }

            if (Owner.GetCompletePawnCount() >= 2)
            {
                return true;
            }

            if (MyCarriage.GetPawnCount() >= 2)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// gap is this pawn's distance minus the opponent's. Example: this pawn 8 from the end and
        /// an opponent 5 from it gives 3, which is inside 1 to 4, so the result is true.
        /// </summary>
        bool CheckAutoSkillRefillManaOnAttack()
        {
            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            int myLength = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, true);

            for (int i = 0; i < opponents.Count; i++)
            {
                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(opponents[i].GetCurNode(), true);
                int gap = myLength - length;
                if (gap > 0 && gap < 5)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shared by several skills: findCombinePawns searches combined opponents, and
        /// checkMyPosition is the drag variant. In the drag variant, being within 10 steps ends the
        /// search here: it either picks an own pawn more than 10 steps away or returns false. Only
        /// a pawn farther than 10 falls through to the opponent search.
        /// </summary>
        bool CheckAutoSkillRangedAttack(bool findCombinePawns, bool checkMyPosition)
        {
            if (checkMyPosition)
            {
                Node curNode = GetCurNode();
                int myLength = MonoSingleton<Board>.Instance.GetLengthToEnd(curNode, false);
                if (myLength <= 10)
                {
                    // 가까이 있으면 멀리 있는 아군을 끌어온다
                    List<Pawn> myPawns = Owner.GetPawnsOnNode();
                    for (int i = 0; i < myPawns.Count; i++)
                    {
                        if (myPawns[i] == this || myPawns[i].CombineState == eCombineState.Child)
                        {
                            continue;
                        }

                        int length = MonoSingleton<Board>.Instance.GetLengthToEnd(myPawns[i].GetCurNode(), true);
                        if (length > 10)
                        {
                            Owner.AutoSkillTargetPawn = myPawns[i];
                            return true;
                        }
                    }

                    return false;
                }
            }

            List<Pawn> opponents = null;
            if (findCombinePawns == false)
            {
                opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            }
            else
            {
                opponents = Owner.FindCombinePawns(Player.eSelectPawnState.Opponent);
            }

            Owner.AutoSkillTargetPawn = null;

            // Keeps opponents within 5 steps of the end and sorts them farthest first with
            // CompareLength. The pick is the first whose owner has strictly more completed pawns
            // than any before it. Example: lengths 2 and 5 with no completed pawns pick the one at
            // 5.
            List<Pawn> targets = new List<Pawn>();
            for (int i = 0; i < opponents.Count; i++)
            {
                bool useCenter = true;
                if (opponents[i].GetCurNode().id == 10)
                {
                    useCenter = false;
                }

                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(opponents[i].GetCurNode(), useCenter);
                if (length <= 5)
                {
                    targets.Add(opponents[i]);
                }
            }

            if (targets.Count >= 1)
            {
                targets.Sort(CompareLength);

                int maxCompleteCount = 0;
                int targetIndex = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    int completeCount = targets[i].Owner.GetCompletePawnCount();
                    if (completeCount > maxCompleteCount)
                    {
                        maxCompleteCount = completeCount;
                        targetIndex = i;
                    }
                }

                Owner.AutoSkillTargetPawn = targets[targetIndex];
                return true;
            }

            return false;
        }

        bool CheckAutoSkillLineAttack()
        {
            List<Pawn> findPawns = Owner.GetOpponentPawnInSameLine(this);
            // Needs at least two opponents in the line, stricter than IsActivateSkill, which
            // accepts one.
            if (findPawns == null || findPawns.Count < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opponents within 10 steps are ranked like the ranged attack. With none, the pawn picks
        /// itself when the owner has two or more completed pawns and it is still 12 or more steps
        /// away.
        /// </summary>
        bool CheckAutoSkillCoercionMove()
        {
            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            Owner.AutoSkillTargetPawn = null;

            int length = -1;
            bool useCenter = false;
            List<Pawn> targets = new List<Pawn>();
            for (int i = 0; i < opponents.Count; i++)
            {
                useCenter = true;
                if (opponents[i].GetCurNode().id == 10)
                {
                    useCenter = false;
                }

                length = MonoSingleton<Board>.Instance.GetLengthToEnd(opponents[i].GetCurNode(), useCenter);
                if (length <= 10)
                {
                    targets.Add(opponents[i]);
                }
            }

            if (targets.Count >= 1)
            {
                targets.Sort(CompareLength);

                int maxCompleteCount = 0;
                int targetIndex = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    int completeCount = targets[i].Owner.GetCompletePawnCount();
                    if (completeCount > maxCompleteCount)
                    {
                        maxCompleteCount = completeCount;
                        targetIndex = i;
                    }
                }

                Owner.AutoSkillTargetPawn = targets[targetIndex];
                return true;
            }

            useCenter = true;
            if (positionData.CurNode.id == 10)
            {
                useCenter = false;
            }

            length = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, useCenter);
            if (Owner.GetCompletePawnCount() >= 2 && length >= 12)
            {
                Owner.AutoSkillTargetPawn = this;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same 1-to-4 step gap rule as the mana refill, applied to stealthed opponents only.
        /// </summary>
        bool CheckAutoSkillVision()
        {
            int myLength = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, true);
            List<Pawn> stealthPawns = Owner.FindStealthPawn(Player.eSelectPawnState.Opponent);

            for (int i = 0; i < stealthPawns.Count; i++)
            {
                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(stealthPawns[i].GetCurNode(), true);
                int gap = myLength - length;
                if (gap > 0 && gap < 5)
                {
                    return true;
                }
            }

            return false;
        }

        bool CheckAutoSkillReleaseBuff()
        {
            List<Pawn> findPawns = Owner.FindHasBuffActivePawns(Player.eSelectPawnState.All, false, null);
            if (findPawns != null && findPawns.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opponents within 13 steps add their owner's slot, and checkMana also requires that owner
        /// to have at least 1 mana. A slot can appear once per qualifying pawn. The chosen slot is
        /// the first with strictly the most completed pawns, otherwise the first listed.
        /// </summary>
        bool CheckAutoSkillDiceCurse(bool checkMana)
        {
            Owner.AutoSkillTargetPlayerSlot = -1;

            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            List<int> targetSlots = new List<int>();
            for (int i = 0; i < opponents.Count; i++)
            {
                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(opponents[i].GetCurNode(), true);
                if (length <= 13)
                {
                    if (checkMana == false || opponents[i].Owner.Mana >= 1.0f)
                    {
                        targetSlots.Add(opponents[i].Owner.Slot);
                    }
                }
            }

            if (targetSlots.Count >= 1)
            {
                int maxCompleteCount = 0;
                int targetIndex = 0;
                for (int i = 0; i < targetSlots.Count; i++)
                {
                    Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(targetSlots[i]);
                    if (player == null)
                    {
                        continue;
                    }

                    int completeCount = player.GetCompletePawnCount();
                    if (completeCount > maxCompleteCount)
                    {
                        maxCompleteCount = completeCount;
                        targetIndex = i;
                    }
                }

                Owner.AutoSkillTargetPlayerSlot = targetSlots[targetIndex];
                return true;
            }

            return false;
        }

        /// <summary>
        /// An opponent qualifies only if a non-root next node ahead of it is empty, and it is
        /// either within 10 steps of the end or 1 to 5 steps farther from the end than this pawn.
        /// For the chosen opponent the diagonal next node is preferred over the straight one.
        /// </summary>
        bool CheckAutoSkillFlypaper()
        {
            bool useCenter = true;
            if (positionData.CurNode.id == 10)
            {
                useCenter = false;
            }

            Owner.AutoSkillTargetNode = null;

            int myLength = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, useCenter);
            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            List<Pawn> targets = new List<Pawn>();
            Node rootNode = MonoSingleton<Board>.Instance.rootNode;

            for (int i = 0; i < opponents.Count; i++)
            {
                useCenter = true;
                if (opponents[i].GetCurNode().id == 10)
                {
                    useCenter = false;
                }

                Node node = opponents[i].GetCurNode();
                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(node, useCenter);

                // 앞쪽에 비어 있는 노드가 있는지 체크
                bool hasEmptyNextNode =
                    (node.straightLine != null && node.straightLine != rootNode && node.straightLine.IsEmpty()) ||
                    (node.diagonalLine != null && node.diagonalLine != rootNode && node.diagonalLine.IsEmpty());

                if (length <= 10 && hasEmptyNextNode)
                {
                    targets.Add(opponents[i]);
                }

                // Example: this pawn 6 from the end and the opponent 9 gives a gap of 3, so it
                // qualifies.
                int gap = length - myLength;
                if (gap > 0 && gap <= 5 && hasEmptyNextNode)
                {
                    targets.Add(opponents[i]);
                }
            }

            if (targets.Count >= 1)
            {
                targets.Sort(CompareLength);

                int maxCompleteCount = 0;
                int targetIndex = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    int completeCount = targets[i].Owner.GetCompletePawnCount();
                    if (completeCount > maxCompleteCount)
                    {
                        maxCompleteCount = completeCount;
                        targetIndex = i;
                    }
                }

                Node targetNode = targets[targetIndex].GetCurNode();
                if (targetNode.diagonalLine != null)
                {
                    Owner.AutoSkillTargetNode = targetNode.diagonalLine;
                }
                else if (targetNode.straightLine != null)
                {
                    Owner.AutoSkillTargetNode = targetNode.straightLine;
                }
                else
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same selection as the flypaper check without the empty-node condition: within 10 steps
        /// of the end, or 1 to 5 steps farther from it than this pawn.
        /// </summary>
        bool CheckAutoSkillNet()
        {
            bool useCenter = true;
            if (positionData.CurNode.id == 10)
            {
                useCenter = false;
            }

            Owner.AutoSkillTargetPawn = null;

            int myLength = MonoSingleton<Board>.Instance.GetLengthToEnd(positionData.CurNode, useCenter);
            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            List<Pawn> targets = new List<Pawn>();

            for (int i = 0; i < opponents.Count; i++)
            {
                useCenter = true;
                if (opponents[i].GetCurNode().id == 10)
                {
                    useCenter = false;
                }

                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(opponents[i].GetCurNode(), useCenter);
                if (length <= 10)
                {
                    targets.Add(opponents[i]);
                }

                int gap = length - myLength;
                if (gap > 0 && gap <= 5)
                {
                    targets.Add(opponents[i]);
                }
            }

            if (targets.Count >= 1)
            {
                targets.Sort(CompareLength);

                int maxCompleteCount = 0;
                int targetIndex = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    int completeCount = targets[i].Owner.GetCompletePawnCount();
                    if (completeCount > maxCompleteCount)
                    {
                        maxCompleteCount = completeCount;
                        targetIndex = i;
                    }
                }

                Owner.AutoSkillTargetPawn = targets[targetIndex];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Not usable from node 0. Distances are measured without the center route. Example: this
        /// pawn 7 from the end and an opponent 9 away differ by 2, so the result is true.
        /// </summary>
        bool CheckAutoSkillScopeAttack()
        {
            Node curNode = GetCurNode();
            if (curNode == null || curNode.id == 0)
            {
                return false;
            }

            int myLength = MonoSingleton<Board>.Instance.GetLengthToEnd(curNode, false);
            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            if (opponents != null && opponents.Count > 0)
            {
                for (int i = 0; i < opponents.Count; i++)
                {
                    int length = MonoSingleton<Board>.Instance.GetLengthToEnd(opponents[i].GetCurNode(), false);
                    if (Mathf.Abs(myLength - length) <= 2)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        bool CheckAutoSkillPositionChange()
        {
            Owner.AutoSkillTargetPawn = null;

            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            List<Pawn> targets = new List<Pawn>();

            for (int i = 0; i < opponents.Count; i++)
            {
                bool useCenter = true;
                if (opponents[i].GetCurNode().id == 10)
                {
                    useCenter = false;
                }

                Node node = opponents[i].GetCurNode();
                // Opponents on a nonzero node id lower than this pawn's are skipped; those on node
                // 0 stay in.
                if (node.id != 0 && node.id < positionData.CurNode.id)
                {
                    continue;
                }

                int length = MonoSingleton<Board>.Instance.GetLengthToEnd(node, useCenter);
                if (length <= 10)
                {
                    targets.Add(opponents[i]);
                }
            }

            if (targets.Count >= 1)
            {
                targets.Sort(CompareLength);

                int maxCompleteCount = 0;
                int targetIndex = 0;
                for (int i = 0; i < targets.Count; i++)
                {
                    int completeCount = targets[i].Owner.GetCompletePawnCount();
                    if (completeCount > maxCompleteCount)
                    {
                        maxCompleteCount = completeCount;
                        targetIndex = i;
                    }
                }

                Owner.AutoSkillTargetPawn = targets[targetIndex];
                return true;
            }

            return false;
        }

        /// <summary>
        /// First, a mine in front of an opponent whose owner has two or more completed pawns means
        /// use. Next, a mine in front of this pawn means do not. Last, a mine in front of any
        /// opponent means use.
        /// </summary>
        bool CheckAutoSkillMoveForwardAll()
        {
            Node curNode = GetCurNode();
            if (curNode == null || curNode.id == 0)
            {
                return false;
            }

            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            if (opponents == null || opponents.Count <= 0)
            {
                return false;
            }

            // 골에 가까운 상대 앞에 지뢰가 있으면 사용
            for (int i = 0; i < opponents.Count; i++)
            {
                if (opponents[i].Owner.GetCompletePawnCount() >= 2)
                {
                    Node diagonalNode = opponents[i].GetCurNode().diagonalLine;
                    if (diagonalNode != null && diagonalNode.MineOn)
                    {
                        return true;
                    }

                    Node straightNode = opponents[i].GetCurNode().straightLine;
                    if (straightNode != null && straightNode.MineOn)
                    {
                        return true;
                    }
                }
            }

            // 내 앞에 지뢰가 있으면 사용하지 않음
            Node myStraightNode = curNode.straightLine;
            if (myStraightNode != null && myStraightNode.MineOn)
            {
                return false;
            }

            Node myDiagonalNode = curNode.diagonalLine;
            if (myDiagonalNode != null && myDiagonalNode.MineOn)
            {
                return false;
            }

            for (int i = 0; i < opponents.Count; i++)
            {
                Node diagonalNode = opponents[i].GetCurNode().diagonalLine;
                if (diagonalNode != null && diagonalNode.MineOn)
                {
                    return true;
                }

                Node straightNode = opponents[i].GetCurNode().straightLine;
                if (straightNode != null && straightNode.MineOn)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any opponent stands on node 20 or higher.
        /// </summary>
        bool CheckAutoSkillMoveToOutside()
        {
            List<Pawn> opponents = Owner.FindActivePawns(Player.eSelectPawnState.Opponent, null);
            if (opponents != null && opponents.Count > 0)
            {
                for (int i = 0; i < opponents.Count; i++)
                {
                    if (opponents[i].GetCurNodeId() >= 20)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sorts by distance to the end, farthest first. Example: lengths 3 and 7 return 1, so the
        /// pawn at 7 comes before the one at 3.
        /// </summary>
        public int CompareLength(Pawn pawn1, Pawn pawn2)
        {
            int lengthPawn1 = MonoSingleton<Board>.Instance.GetLengthToEnd(pawn1.GetCurNode(), true);
            int lengthPawn2 = MonoSingleton<Board>.Instance.GetLengthToEnd(pawn2.GetCurNode(), true);

            if (lengthPawn1 < lengthPawn2)
            {
                return 1;
            }
            else if (lengthPawn1 > lengthPawn2)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 입장하며 UI 캐릭터 카드 위치 설정
        /// </summary>
        public void PlayIntroPawn()
        {
            // Places the card at node 0's position with the extra flag set to true.
            Owner.SetUIPawnCardPosition(this, MonoSingleton<Board>.Instance.GetNodeById(0).transform.localPosition, false, true);
        }

        public float GetManaCharge()
        {
            return this.paramStatus.CharacterManaCharge;
        }

        /// <summary>
        /// Projects the head position through the UI camera, places the popup there, replays its
        /// animation and shows the score. Example: 5 shows " + 5".
        /// </summary>
        public void ShowUIScore(int score)
        {
            if (uiScore.gameObject.activeSelf == false)
            {
                uiScore.gameObject.SetActive(true);
            }

            Vector3 pos = Helper.Get2DPosFrom3DPos(MonoSingleton<UIMgr>.Instance.UICamera, GetHeadPos(), false);
            uiScore.transform.position = pos;
            this.aniScore.Play();
            this.lbScore.text = string.Format(" + {0}", score);
        }

        /// <summary>
        /// Returns the UseSkill animation length so callers can wait on it. The start sound follows
        /// after that delay, a few skill types start their own effects, and the skill props are
        /// shown.
        /// </summary>
        public float PlayUseSkillAni(int targetPlayerSlot, int targetPawnSlot)
        {
            Owner.ShowSkillInfo(Index);

            float delay = aniEvent.PlayAni(eAnimation.UseSkill);

            StartCoroutine(PlaySkillSound(delay));

            if (ParamSkill.SkillType == (int)eSkillType.AutoCombine)
            {
                // The summon effect starts with no delay on the owner's card at targetPawnSlot.
                StartCoroutine(PlaySummonCardEffect(0.0f, targetPawnSlot));
            }
            else if (ParamSkill.SkillType == (int)eSkillType.Separation)
            {
                StartCoroutine(StartSkillSeparate(delay, targetPlayerSlot, targetPawnSlot));
            }
            else if (ParamSkill.SkillType == (int)eSkillType.DiceCurse)
            {
                StartCoroutine(PlayEffStartUsedSkill(delay, Param.SkillMoveStart));
            }
            else if(ParamSkill.SkillType == (int)eSkillType.MoveToOutside)
            {
                StartCoroutine(PlayEffStartUsedSkill(delay, "FX_Berserker_Skill_Target"));
            }

            ShowSkillObjs(true);
            return delay;
        }

        IEnumerator PlaySummonCardEffect(float delay, int targetPawnSlot)
        {
            yield return new WaitForSeconds(delay);

            Owner.GetUIPlayerInfo().lUIPawn[targetPawnSlot].PlayEffSummon();
        }

        IEnumerator PlaySkillSound(float delay)
        {
            yield return new WaitForSeconds(delay);

            if (string.IsNullOrEmpty(Param.SkillStartSound))
            {
                yield break;
            }

            MonoSingleton<SoundManager>.Instance.PlayOnce(Param.SkillStartSound, 1.0f);
        }

        /// <summary>
        /// Locks the server at once. After the delay it plays the target effect on the chosen pawn
        /// and schedules an unlock 2.5 seconds later, then ends the current skill user's skill.
        /// OnUseSkill does not unlock for this skill type.
        /// </summary>
        IEnumerator StartSkillSeparate(float delay, int targetPlayerSlot, int targetPawnSlot)
        {
            MonoSingleton<ServerProxyMgr>.Instance.GameServerLock();

            yield return new WaitForSeconds(delay);

            Player targetPlayer = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(targetPlayerSlot);
            if (targetPlayer != null)
            {
                //타겟 캐릭터 VFX
                Pawn targetPawn = targetPlayer.GetPawn(targetPawnSlot);
                if (targetPawn != null)
                {
                    MonoSingleton<EffectMgr>.Instance.Play(Param.SkillTargetStart, MonoSingleton<EffectMgr>.Instance.GetLocalPos(Param.SkillTargetStart) + targetPawn.GetPos());
                    MonoSingleton<BasePlayScene>.Instance.StartCoroutine(MonoSingleton<BasePlayScene>.Instance.DelayUnlock(2.5f));
                }
            }

            if (MonoSingleton<BasePlayScene>.Instance.UsingSkillPlayer != null)
            {
                MonoSingleton<BasePlayScene>.Instance.UsingSkillPlayer.EndUseSkill(false);
            }
        }

        /// <summary>
        /// Plays the effect at the world origin and also starts an Animation component on it when
        /// there is one.
        /// </summary>
        IEnumerator PlayEffStartUsedSkill(float delay, string effName)
        {
            yield return new WaitForSeconds(delay);

            ParticleSystem ps =  MonoSingleton<EffectMgr>.Instance.Play(effName, Vector3.zero);
            if (ps != null)
            {
                Animation ani = ps.GetComponent<Animation>();
                if(ani != null)
                {
                    ani.Play();
                }
            }
        }

        // Skill 이펙트가 끝나고 호출됨
        public void OnUseSkill()
        {
            // Only skills with no reaction end here; the others stay open. Separation keeps the
            // server locked, because StartSkillSeparate schedules its own unlock.
            if(ParamSkill.Reaction == (int)eReaction.None)
            {                
                Owner.EndUseSkill(true);
            }

            MonoSingleton<CameraController>.Instance.ZoomOut();

            if (ParamSkill.SkillType != (int)eSkillType.Separation)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerUnlock();
            }
        }

        public void ShowAtkObjs(bool show)
        {
            if (atkObjs == null)
            {
                return;
            }

            for (int i = 0; i < atkObjs.Length; i++)
            {
                if (atkObjs[i] == null)
                {
                    continue;
                }
                atkObjs[i].SetActive(show);
            }
        }

        public void ShowSkillObjs(bool show)
        {
            if (skillObjs == null)
            {
                return;
            }

            for (int i = 0; i < skillObjs.Length; i++)
            {
                if (skillObjs[i] == null)
                {
                    continue;
                }
                skillObjs[i].SetActive(show);
            }
        }

        ParticleSystem psWaitingOnBoard;
        /// <summary>
        /// Skipped when the pawn is off the board, or when the owner has a successful attacker that
        /// is another pawn. Otherwise any previous effect is replaced with a new one at this pawn's
        /// position.
        /// </summary>
        public void PlayEffWaitingOnBoard()
        {
            if (IsOnBoard() == false)
            {
                return;
            }

            StopEffWaitingOnBoard();

            // 공격이 성공한 Player가 있고 자신 pawn이 성공되지 않았을 때
            // pawn 자체는 살아있어서 IsOnBoard() == true가 호출될 수 있음
            if (Owner.succeededAttackPawn != null && Owner.succeededAttackPawn != this)
            {
                return;
            }

            psWaitingOnBoard = MonoSingleton<EffectMgr>.Instance.Play("WaitingMyPawnOnBoard", GetPos());
        }

        public void StopEffWaitingOnBoard()
        {
            if (psWaitingOnBoard != null)
            {
                MonoSingleton<EffectMgr>.Instance.Stop(psWaitingOnBoard);
                psWaitingOnBoard = null;
            }
        }

        ParticleSystem effTarget;
        ParticleSystem effActiveSkill;

        /// <summary>
        /// The marker is switched on if it was hidden, or stopped if already visible, then moved to
        /// the node with a fixed world height of 0.7 and played. Nothing happens without a current
        /// node.
        /// </summary>
        public void ShowEffTarget()
        {
            Node node = GetCurNode();
            if (node == null)
            {
                return;
            }

            if (effTarget.gameObject.activeSelf == false)
            {
                effTarget.gameObject.SetActive(true);
            }
            else
            {
                effTarget.Stop();
            }

            Vector3 pos = node.GetPosition();
            pos.y = 0.7f;
            effTarget.transform.position = pos;

            if (effTarget.gameObject.activeSelf)
            {
                effTarget.Play();
            }
        }

        public void HideEffTarget()
        {
            effTarget.gameObject.SetActive(false);
        }

        /// <summary>
        /// Same show-or-restart logic as the target marker, placed at the node's own height.
        /// </summary>
        public void ShowEffActiveSkill()
        {
            Node node = GetCurNode();
            if (node == null)
            {
                return;
            }

            if (effActiveSkill.gameObject.activeSelf == false)
            {
                effActiveSkill.gameObject.SetActive(true);
            }
            else
            {
                effActiveSkill.Stop();
            }

            Vector3 pos = node.GetPosition();
            effActiveSkill.transform.position = pos;

            if (effActiveSkill.gameObject.activeSelf)
            {
                effActiveSkill.Play();
            }
        }

        public void HideEffActiveSkill()
        {
            effActiveSkill.gameObject.SetActive(false);
        }

        /// <summary>
        /// Holding effect created by SetNoMovement. During a jump, a child can borrow its main
        /// pawn's effect through this field.
        /// </summary>
        public ParticleSystem psIceHolding;
        /// <summary>
        /// Set when a jump borrowed the main pawn's holding effect, so the landing code releases
        /// that effect.
        /// </summary>
        bool iceHoldingMoveOnMainPawn = false;

        /// <summary>
        /// Counts stealth, stealth turns, freeze turns, defence turns and dodge charges. Any one of
        /// them above zero, or active, is enough.
        /// </summary>
        public bool HasBuffOrDebuff()
        {
            if (Stealth == true ||
                RemainStealthTurn > 0 ||
                remainNoMovementTurn > 0 ||
                RemainDefenceACSTurn > 0 ||
                DefenceAttackCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Signature of the one-shot callback that Hit stores and OnHit runs.
        /// </summary>
        public delegate void Callback();
        /// <summary>
        /// A reference type, so the pawn's own instance is shared with whoever calls
        /// GetPositionData.
        /// </summary>
        public class sPositionData
        {
            public Node CurNode = null;  // 현재 위치
            public Node PrevNode = null; // 원래 위치
            public Node ChooseCenterNode = null; // center path 타도록 선택한 노드
            public Vector3 Pos = Vector3.zero;
            public Vector3 Dir = Vector3.zero;

            public sPositionData()
            {

            }

            /// <summary>
            /// Snapshot of another pawn's record, including Pos and Dir.
            /// </summary>
            public sPositionData(Pawn pawn)
            {
                this.CurNode = pawn.positionData.CurNode;
                this.PrevNode = pawn.positionData.PrevNode;
                this.ChooseCenterNode = pawn.positionData.ChooseCenterNode;
                this.Pos = pawn.positionData.Pos;
                this.Dir = pawn.positionData.Dir;
            }

            /// <summary>
            /// Resets the nodes to the root and clears PrevNode and ChooseCenterNode; Pos and Dir
            /// are left unchanged.
            /// </summary>
            public void Init()
            {
                this.CurNode = MonoSingleton<Board>.Instance.rootNode;
                this.PrevNode = null;
                this.ChooseCenterNode = null;
            }
        }
    }
}
