/*
 * Runs coin and mana transfer effects during play as two small state machines, one for pay and one
 * for mana, that Update advances once per frame. Init must run first: it takes the current UIPlay
 * and adds EffPay and EffMana components, one slot per player count, plus five EffNumbering
 * components to this GameObject. The public Start* methods record the player index and amount, set
 * the state and start the matching effect. UpdateEffPay and UpdateEffMana then poll the effect's
 * IsEnd and IsAllEnd to move to the next state, until they return to None. The intro pay sequence
 * plays each player's ante in turn, sends all coins to the goal, collects the ante and then shows
 * the ordering cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DiceClient
{
	public class PlayDirector : MonoSingleton<PlayDirector>
	{
        /// <summary>
        /// The intro runs StartIntroPay → CollectCoin → EndCollectCoin → None, and a single
        /// transfer runs UpdateCoin → EndUpdateCoin → None.
        /// </summary>
        public enum ePayDirecting { None, StartIntroPay, CollectCoin, EndCollectCoin, UpdateCoin, EndUpdateCoin }
        public enum eManaDirecting { None, StartIntroMana, CollectMana, EndCollectMana, UpdateMana, EndUpdateMana }

        private UIPlay uiPlay = null;
        /// <summary>
        /// Indexed by player index; effPayIndex selects the effect that the pay state machine is
        /// watching.
        /// </summary>
        private EffPay[] effPay = null;
        private int effPayIndex = 0;
        private ePayDirecting payDirecting = ePayDirecting.None;
        /// <summary>
        /// The sign gives the direction: positive amounts are credited at once in StartPay, and
        /// negative ones are debited later in StartPayCoin.
        /// </summary>
        private long changeCoin = 0;

        private EffMana[] effMana = null;
        private int effManaIndex = 0;
        private eManaDirecting manaDirecting = eManaDirecting.None;
        private long changeMana = 0;

        /// <summary>
        /// A fixed pool of five, so at most five number animations run at once.
        /// </summary>
        private EffNumbering[] effNumbering = new EffNumbering[5];

        private void Update()
        {
            UpdateEffPay();
            UpdateEffMana();
        }

        public void Init()
        {
            // When no UIPlay is current, Init creates no effects.
            uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
            if (uiPlay == null)
                return;

            CreateEffPay();
            CreateNumbering();
            CreateManaPay();
        }

        private void CreateEffPay()
        {
            // Tutorial games get no pay effects, so effPay stays null.
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
                return;

            // Slots whose RoomPlayer or scene Player is missing stay null.
            this.effPay = new EffPay[MonoSingleton<GameMgr>.Instance.GetPlayerCount()];
            for (int i = 0; i < this.effPay.Length; i++)
            {
                RoomPlayer player = MonoSingleton<GameMgr>.Instance.GetPlayer(i);
                if (player == null) continue;
                Player playerObj = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(player.slot);
                if (playerObj == null)
                    continue;
                effPay[i] = this.gameObject.AddComponent<EffPay>();
                // Binds the effect to its Player, which becomes Owner, along with that player's
                // betting money and index.
                this.effPay[i].Create(playerObj, (int)player.bettingMoney, i);
            }
            effPayIndex = 0;
        }

        private void CreateManaPay()
        {
            // Every mana effect is created with a fixed starting amount of 10.
            int initialMana = 10;
            this.effMana = new EffMana[MonoSingleton<GameMgr>.Instance.GetPlayerCount()];
            for (int i = 0; i < effMana.Length; i++)
            {
                RoomPlayer player = MonoSingleton<GameMgr>.Instance.GetPlayer(i);
                if (player == null) continue;
                Player playerObj = MonoSingleton<BasePlayScene>.Instance.GetPlayerBySlot(player.slot);
                if (playerObj == null)
                    continue;
                effMana[i] = this.gameObject.AddComponent<EffMana>();
                effMana[i].Create(playerObj, initialMana, i);
            }
            effManaIndex = 0;
        }

        private void CreateNumbering()
        {
            for (int i = 0; i < effNumbering.Length; i++)
                effNumbering[i] = this.gameObject.AddComponent<EffNumbering>();
        }

        public void StartIntroPay()
        {
            // Only sets the state; the next Update plays player 0's ante.
            payDirecting = ePayDirecting.StartIntroPay;
        }

        public void StartPayToSystem(int index, long changeCoin)
        {
            StartPay(index, changeCoin);
            // Coins fly from the player's UI coin position to the ante position. The amount is
            // cast to int and then made positive, so -300 plays as 300.
            effPay[effPayIndex].Play(Mathf.Abs((int)changeCoin), Constants.EFF_PAY_DURATION, effPay[effPayIndex].Owner.GetUICoinPosition(), MonoSingleton<BasePlayScene>.Instance.GetAnte3DPos());
        }

        public void StartPayFromSystem(int index, long changeCoin)
        {
            StartPay(index, changeCoin);
            // The same flight in reverse, from the ante position to the player's UI.
            effPay[effPayIndex].Play(Mathf.Abs((int)changeCoin), Constants.EFF_PAY_DURATION, MonoSingleton<BasePlayScene>.Instance.GetAnte3DPos(), effPay[effPayIndex].Owner.GetUICoinPosition());
        }

        public void StartManaFromSystem(int index, long changeMana, bool chargeByChanceCard = false)
        {
            // 튜토리얼일때는 마나 회득 안보여준다
            if (MonoSingleton<GameMgr>.Instance.IsTutorial())
            {
                return;
            }
            
            // The first mana gain after re-entering only clears the flag: no state change and no
            // effect.
            if (MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReEnterFirstAddMana)
            {
                MonoSingleton<ServerProxyMgr>.Instance.GameServerProxy.ReEnterFirstAddMana = false;
                return;
            }

            StartMana(index, changeMana);
            Player player = MonoSingleton<BasePlayScene>.Instance.GetPlayerByIndex(index);
            // Pawns on the player's current node decide which Play overload runs below.
            List<Pawn> listPawnOnNode = player.GetPawnsOnNode();

            // 기회카드로 충전시 마나충전 이펙트가 바로 플레이 되도록 수정 20151013
            if (chargeByChanceCard || listPawnOnNode.Count <= 0)
            {
                effMana[effManaIndex].Play(Mathf.Abs((int)changeMana), Constants.EFF_Mana_DURATION, MonoSingleton<BasePlayScene>.Instance.GetMana3DPos(), effMana[effManaIndex].Owner.GetUIManaPosition());
            }
            // 말이 도착할 때 마나가 충전되는 걸 표시하기 위해 delay를 건다
            else if (!chargeByChanceCard)
            {
                effMana[effManaIndex].Play(Mathf.Abs((int)changeMana), Constants.EFF_Mana_DURATION, MonoSingleton<BasePlayScene>.Instance.GetMana3DPos(), listPawnOnNode, effMana[effManaIndex].Owner.GetUIManaPosition());
            }
        }

        public void StartManaToSystem(int index, long changeMana)
        {
            StartMana(index, changeMana);
            effMana[effManaIndex].Play(Mathf.Abs((int)changeMana), Constants.EFF_Mana_DURATION, effMana[effManaIndex].Owner.GetUIManaPosition(), MonoSingleton<BasePlayScene>.Instance.GetMana3DPos());
        }

        /// <summary>
        /// Replaces any pay directing in progress. Gains start the info animation and are credited
        /// through TakeMoney right away.
        /// </summary>
        private void StartPay(int index, long changeCoin)
        {
            payDirecting = ePayDirecting.UpdateCoin;
            effPayIndex = index;
            if (changeCoin > 0)
            {
                uiPlay.PlayInfoAni();
                effPay[effPayIndex].Owner.TakeMoney(changeCoin);
            }
            this.changeCoin = changeCoin;
        }

        private void StartMana(int index, long changeMana)
        {
            // Only one mana effect is tracked at a time; a new call replaces the previous index
            // and amount.
            manaDirecting = eManaDirecting.UpdateMana;
            effManaIndex = index;
            this.changeMana = changeMana;
        }
        
        private void UpdateEffPay()
        {
            if (payDirecting == ePayDirecting.None)
                return;

            switch (payDirecting)
            {
                case ePayDirecting.StartIntroPay:
                    // The intro always starts at player 0. PayMoney gets the negated ante, so the
                    // ante is deducted.
                    effPayIndex = 0;
                    int bettingMoney = MonoSingleton<GameMgr>.Instance.GetPlayerBettingMoney(effPayIndex);
                    effPay[effPayIndex].Play(bettingMoney, Constants.EFF_PAY_DURATION);
                    effPay[effPayIndex].Owner.PayMoney(-bettingMoney);

                    payDirecting = ePayDirecting.CollectCoin;
                    break;
                case ePayDirecting.CollectCoin:
                    // Once the index has passed the last player, the machine waits until every
                    // effect reports IsEnd. It then sends them to the goal from the last to the
                    // first and starts the ante collection.
                    if (effPayIndex >= this.effPay.Length)
                    {
                        bool isAllEnd = true;
                        for (int i = 0; i < this.effPay.Length; i++)
                        {
                            if (effPay[i].IsEnd == false)
                            {
                                isAllEnd = false;
                                break;
                            }
                        }
                        if (isAllEnd == true)
                        {
                            for (int j = this.effPay.Length - 1; j >= 0; j--)
                                effPay[j].ToGoal();
                            StartCoroutine("StartCollectAnte");
                            payDirecting = ePayDirecting.EndCollectCoin;
                        }
                    }
                    else
                    {
                        // The next player's ante starts only after the current effect sets Next.
                        // With 3 players: 0 plays, then 1, then 2; after that the index becomes 3,
                        // which is at least Length, so the branch above waits for all effects to
                        // end.
                        if (effPay[effPayIndex].Next == true)
                        {
                            effPayIndex++;
                            if (effPayIndex < this.effPay.Length)
                            {
                                int betting = MonoSingleton<GameMgr>.Instance.GetPlayerBettingMoney(effPayIndex);        
                                effPay[effPayIndex].Play(betting, Constants.EFF_PAY_DURATION);
                                effPay[effPayIndex].Owner.PayMoney(-betting);
                            }                            
                        }
                    }
                    break;
                case ePayDirecting.EndCollectCoin:
                    // The end of the whole collection is judged by effect 0's IsAllEnd.
                    if (effPay[0].IsAllEnd() == true)
                    {
                        MonoSingleton<BasePlayScene>.Instance.ShowOrderingCards();
                        payDirecting = ePayDirecting.None;
                    }
                    break;
                case ePayDirecting.UpdateCoin:
                    {
                        // When the flight ends, the coins go to the goal. Only losses start
                        // StartPayCoin, which updates the system coin and debits the player.
                        if (effPay[effPayIndex].IsEnd)
                        {
                            effPay[effPayIndex].ToGoal();
                            if (changeCoin < 0)
                                StartCoroutine("StartPayCoin");

                            payDirecting = ePayDirecting.EndUpdateCoin;
                        }
                    }
                    break;
                case ePayDirecting.EndUpdateCoin:
                    {
                        if (effPay[effPayIndex].IsAllEnd() == true)
                        {
                            // StartPay only starts the info animation for gains, so only gains
                            // stop it here; for losses StartPayCoin passes StopInfoAni as its
                            // callback.
                            if (changeCoin > 0)
                                uiPlay.StopInfoAni();
                            effPay[effPayIndex].Hide();
                            payDirecting = ePayDirecting.None;
                        }
                    }
                    break;
            }
        }

        private IEnumerator StartCollectAnte()
        {
            // Waits 0.1 s before the sound and the info animation.
            yield return new WaitForSeconds(0.1f);
            MonoSingleton<SoundManager>.Instance.PlayOnce("coinssum", 1.0f);
            uiPlay.PlayInfoAni();
            // StopInfoAni runs as the completion callback once the ante is collected.
            uiPlay.CollectAnte(MonoSingleton<GameMgr>.Instance.Ante,uiPlay.StopInfoAni);
        }

        private IEnumerator StartPayCoin()
        {
            yield return new WaitForSeconds(0.1f);
            MonoSingleton<SoundManager>.Instance.PlayOnce("coinssum", 1.0f);
            uiPlay.PlayInfoAni();
            uiPlay.UpdateSystemCoin(effPay[effPayIndex].Owner, Mathf.Abs((int)changeCoin),uiPlay.StopInfoAni);
            // Debits with the still-negative changeCoin, for example PayMoney(-300).
            effPay[effPayIndex].Owner.PayMoney(changeCoin);
        }

        private void UpdateEffMana()
        {
            if (manaDirecting == eManaDirecting.None)
                return;

            switch (manaDirecting)
            {
                case eManaDirecting.UpdateMana:
                    {
                        if (effMana[effManaIndex].IsEnd)
                        {
                            effMana[effManaIndex].ToGoal();
                            manaDirecting = eManaDirecting.EndUpdateMana;
                        }
                    }
                    break;
                case eManaDirecting.EndUpdateMana:
                    {
                        if (effMana[effManaIndex].IsAllEnd() == true)
                        {
                            // Hides every mana effect, not only the one at effManaIndex.
                            EffManaHideAll();
                            manaDirecting = eManaDirecting.None;
                        }
                    }
                    break;
            }
        }

        public void EffManaHideAll()
        {
            for (int i = 0; i < effMana.Length; i++)
                effMana[i].Hide();
        }

        public void StartNumbering(long from, long to, UILabel label, string format, float duration, EffNumbering.Callback callback = null)
        {
            for (int i = 0; i < this.effNumbering.Length; i++)
            {
                // The first idle effect takes the request and the loop breaks. When all five are
                // busy, the request is dropped.
                if (effNumbering[i].Using)
                    continue;

                effNumbering[i].StartNumbering(from, to, label, format, duration, callback);
                break;
            }
        }
    }
}
